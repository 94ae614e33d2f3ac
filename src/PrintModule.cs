/*
 * Prints the grid in dgvPrint through a PrintDocument. For the graph grid, each checked distance
 * item in miPrint that has a Tag gets one page with a line chart of the selected players' records.
 * Any other grid prints as a paged table of its visible columns and rows. The static intRow and
 * intChart keep the position between PrintPage calls and are reset on BeginPrint, so dgvPrint, its
 * string[] Tag and miPrint must be set before printing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	// 印刷：表示中の画面の一覧（グラフ画面ではグラフ）
	static class PrintModule
	{
		// 印刷する一覧：Tag は題名（画面名、表示内容）
		public static DataGridViewEX dgvPrint;
		// グラフ画面：チェックされた距離をグラフにする
		public static ToolStripMenuItem miPrint;
		// 次に印刷する行・グラフ
		private static int intRow;
		/// <summary>
		/// Index into the checked menu items of the chart page to print next.
		/// </summary>
		private static int intChart;

		public static PrintDocument GetPrintDocument()
		{
			PrintDocument pd = new PrintDocument();
			// Resetting on each BeginPrint lets the same document be previewed and then printed
			// from the start.
			pd.BeginPrint += (sender, e) => { intRow = 0; intChart = 0; };
			pd.PrintPage += PrintPage;
			return pd;
		}

		public static void ShowPrintPreview()
		{
			using (PrintPreviewDialog dlg = new PrintPreviewDialog()) {
				dlg.Document = GetPrintDocument();
				dlg.WindowState = FormWindowState.Maximized;
				dlg.ShowDialog();
			}
		}

		private static void PrintPage(object sender, PrintPageEventArgs e)
		{
			string[] strTag = (string[])dgvPrint.Tag;
			Graphics g = e.Graphics;
			Font font = dgvPrint.Font;
			Rectangle rc = e.MarginBounds;
			// Row height is the font height plus 4 pixels of padding.
			float h = font.GetHeight(g) + 4;
			if (dgvPrint.Name.Equals("dgvGraphName")) {
				// Only checked items with a Tag become pages; the Tag is passed on as the 競技ID for
				// the chart query.
				ToolStripMenuItem[] items = miPrint.DropDownItems.OfType<ToolStripMenuItem>().Where(i => i.Checked && i.Tag != null).ToArray();
				if (items.Length > 0) {
					g.DrawString(strTag[0] + "   " + items[intChart].Text, font, Brushes.Black, rc.Left, rc.Top);
					DrawChart(g, font, new RectangleF(rc.Left + 60, rc.Top + h * 2, rc.Width - 60, rc.Height - h * 4), strTag, items[intChart].Tag);
				}
				// With no such items the page is blank and no more pages follow.
				e.HasMorePages = ++intChart < items.Length;
				return;
			}
			g.DrawString(string.Join("   ", strTag), font, Brushes.Black, rc.Left, rc.Top);
			DataGridViewColumn[] cols = dgvPrint.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToArray();
			DataGridViewRow[] rows = dgvPrint.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow && r.Visible).ToArray();
			// Scaling only shrinks; e.g. columns 1000 wide on an 800 margin give 0.8, and narrower
			// tables keep scale 1.
			float scale = Math.Min(1f, rc.Width / (float)cols.Sum(c => c.Width));
			float y = rc.Top + h * 2;
			// Starting at intRow - 1 makes the first line of each page the header row, because
			// only that index is below intRow; the loop stops when the next line would pass the
			// bottom margin.
			for (int i = intRow - 1; i < rows.Length && y + h <= rc.Bottom; i++, y += h) {
				float x = rc.Left;
				foreach (DataGridViewColumn col in cols) {
					g.DrawRectangle(Pens.Black, x, y, col.Width * scale, h);
					g.DrawString(Convert.ToString(i < intRow ? col.HeaderText : rows[i].Cells[col.Index].FormattedValue), font, Brushes.Black, new RectangleF(x + 2, y + 2, col.Width * scale - 4, h - 4));
					x += col.Width * scale;
				}
				// After a data row, intRow becomes the count of data rows printed so far; the
				// header line leaves it unchanged.
				intRow = Math.Max(intRow, i + 1);
			}
			e.HasMorePages = intRow < rows.Length;
		}

		// 選択された選手ごとに、日付と記録の折れ線（範囲は Tag、空ならデータの範囲）
		private static void DrawChart(Graphics g, Font font, RectangleF rc, string[] strTag, object objDisciplineID)
		{
			// Each selected row gives a name and its points, with X as date ticks and Y as the
			// record, from a separate query per player.
			var lines = dgvPrint.SelectedRows.Cast<DataGridViewRow>().Select(r => new {
				Name = Convert.ToString(r.Cells["氏名"].Value),
				Points = MainModule.GetTableFromSQL("SELECT 大会情報.日付, 記録DB.記録 FROM 記録DB INNER JOIN 大会情報 ON 記録DB.大会ID = 大会情報.大会ID WHERE 記録DB.選手ID = ? AND 記録DB.競技ID = ? ORDER BY 大会情報.日付", r.Cells["選手ID"].Value, objDisciplineID)
					.Rows.Cast<DataRow>().Select(dr => new PointF(Convert.ToDateTime(dr[0]).Ticks, Convert.ToSingle(dr[1]))).ToArray()
			}).ToArray();
			// DefaultIfEmpty adds one (0,0) point when there is no data, so Min and Max do not
			// throw.
			PointF[] all = lines.SelectMany(l => l.Points).DefaultIfEmpty().ToArray();
			DateTime d;
			double v;
			// Tag entries 1 to 4 set the date and record range; text that does not parse, such as
			// an empty masked box, falls back to the data's range.
			float x1 = DateTime.TryParse(strTag[1], out d) ? d.Ticks : all.Min(p => p.X);
			float x2 = DateTime.TryParse(strTag[2], out d) ? d.Ticks : all.Max(p => p.X);
			float y1 = double.TryParse(strTag[3], out v) ? (float)v : all.Min(p => p.Y);
			float y2 = double.TryParse(strTag[4], out v) ? (float)v : all.Max(p => p.Y);
			g.DrawRectangle(Pens.Black, rc.X, rc.Y, rc.Width, rc.Height);
			g.DrawString(y2.ToString("0.00"), font, Brushes.Black, rc.Left - 55, rc.Top);
			g.DrawString(y1.ToString("0.00"), font, Brushes.Black, rc.Left - 55, rc.Bottom - 12);
			g.DrawString(new DateTime((long)x1).ToString("yyyy/MM/dd"), font, Brushes.Black, rc.Left, rc.Bottom + 2);
			g.DrawString(new DateTime((long)x2).ToString("yyyy/MM/dd"), font, Brushes.Black, rc.Right - 70, rc.Bottom + 2);
			// Colors repeat after six players.
			Color[] colors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown };
			for (int i = 0; i < lines.Length; i++) {
				// Points outside the range are dropped. X is mapped left to right, and Y is
				// flipped because screen y grows downward; e.g. x1 0, x2 100 and p.X 25 land a
				// quarter of the way across. A range of zero width puts points in the middle.
				PointF[] pts = lines[i].Points.Where(p => p.X >= x1 && p.X <= x2 && p.Y >= y1 && p.Y <= y2)
					.Select(p => new PointF(rc.Left + (x2 > x1 ? (p.X - x1) / (x2 - x1) : 0.5f) * rc.Width, rc.Bottom - (y2 > y1 ? (p.Y - y1) / (y2 - y1) : 0.5f) * rc.Height)).ToArray();
				using (Pen pen = new Pen(colors[i % colors.Length], 2)) {
					// DrawLines needs at least two points; a single point is drawn only as a
					// circle.
					if (pts.Length > 1) {
						g.DrawLines(pen, pts);
					}
					foreach (PointF p in pts) {
						g.DrawEllipse(pen, p.X - 3, p.Y - 3, 6, 6);
					}
					// Legend entries are stacked 16 pixels apart at the top right.
					g.DrawString(lines[i].Name, font, pen.Brush, rc.Right - 100, rc.Top + 4 + i * 16);
				}
			}
		}
	}
}
