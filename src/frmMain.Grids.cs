/*
 * Keeps the lap-time grids and the database in step and prepares the main window's grids, menus
 * and print target. SetdgvLapData fills a lap grid with one column per distance by pivoting
 * ラップタイムDB. dgvLap_RowValidated later compares each edited lap row with its original values and
 * writes inserts, updates or deletes back. It can skip rows because SetdgvLapData calls
 * AcceptChanges after loading. SetmiView builds the View menu's checkable items, SetColumnWidth
 * stores widths in Settings, and SetdgvPrint hands the grid for the current view to PrintModule.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	public partial class frmMain : Form
	{
		
		/// <summary>
		/// Writes one edited lap row back to ラップタイムDB when the row loses focus, then may update the
		/// parent grid's 記録 cell. The parent is dgvIndivisual for dgvIndivisualLap and dgvRace for
		/// any other lap grid.
		/// </summary>
		private void dgvLap_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			
			DataGridViewEX dgv = (DataGridViewEX) sender;
			DataGridViewEX dgvSelect = null;
			if (object.ReferenceEquals(dgv, dgvIndivisualLap)) {
				dgvSelect = dgvIndivisual;
			} else {
				dgvSelect = dgvRace;
			}
			
			DataTable dt = ((DataTable) (dgv.DataSource));
			// intLapKeyID packs the race ID and a one-digit lane ID, so 123 selects race 12, lane
			// 3.
			DataRow[] dr = dt.Select("レースID = " + (intLapKeyID / 10).ToString() + "AND レーンID = " + (intLapKeyID % 10).ToString());
			// 記録IDとレースIDとレーンIDから列を延べ更新
			if (dr.Length == 0) {
				return;
			}
			
			// Rows loaded by SetdgvLapData or already saved here were accepted, so nothing is
			// written for them.
			if (dr[0].RowState == DataRowState.Unchanged) {
				return;
			}
			
			using (OleDbConnection cnn = new OleDbConnection(MainModule.Provider)) {
				using (OleDbCommand cmd = cnn.CreateCommand()) {
					cnn.Open();
					
					if (dr[0].RowState == DataRowState.Added) {
						// Every column after 記録 is a distance column whose name is the distance,
						// which is stored as 距離. A new row inserts one record per non-empty
						// distance.
						for (int i = dgv.Columns["記録"].Index + 1; i < dgv.Columns.Count; i++) {
							if (dr[0][i] == DBNull.Value) {
								continue;
							}
							cmd.CommandText = "INSERT INTO ラップタイムDB (記録ID, レースID, レーンID, 距離, ラップタイム, 登録日時, 登録者ID) VALUES (?, ?, ?, ?, ?, ?, ?)";
							cmd.Parameters.Clear();
							cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
							cmd.Parameters.AddWithValue("?", dr[0]["レースID"]);
							cmd.Parameters.AddWithValue("?", dr[0]["レーンID"]);
							cmd.Parameters.AddWithValue("?", dgv.Columns[i].Name);
							cmd.Parameters.AddWithValue("?", dr[0][i]);
							cmd.Parameters.Add("?", OleDbType.Date).Value = DateTime.Now;
							cmd.Parameters.AddWithValue("?", MainModule.strUserID);
							cmd.ExecuteNonQuery();
						}
					} else if (dr[0].RowState == DataRowState.Modified) {
						// A changed race or lane moves the existing lap records first, matched by
						// the original race ID, before the per-distance comparison.
						if (!dr[0]["レースID"].Equals(dr[0]["レースID", DataRowVersion.Original]) | !dr[0]["レーンID"].Equals(dr[0]["レーンID", DataRowVersion.Original])) {
							cmd.CommandText = "UPDATE ラップタイムDB SET レースID = ?, レーンID = ?, 登録日時 = ?, 登録者ID = ? WHERE 記録ID = ? AND レースID = ?";
							cmd.Parameters.Clear();
							cmd.Parameters.AddWithValue("?", dr[0]["レースID"]);
							cmd.Parameters.AddWithValue("?", dr[0]["レーンID"]);
							cmd.Parameters.Add("?", OleDbType.Date).Value = DateTime.Now;
							cmd.Parameters.AddWithValue("?", MainModule.strUserID);
							cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
							cmd.Parameters.AddWithValue("?", dr[0]["レースID", DataRowVersion.Original]);
							cmd.ExecuteNonQuery();
						}
						for (int i = dgv.Columns["記録"].Index + 1; i < dgv.Columns.Count; i++) {
							// Each changed distance cell maps to one statement: cleared deletes
							// the record, newly filled inserts it, and changed updates its time.
							if (!dr[0][i].Equals(dr[0][i, DataRowVersion.Original])) {
								cmd.Parameters.Clear();
								if (dr[0][i] == DBNull.Value) {
									cmd.CommandText = "DELETE FROM ラップタイムDB WHERE 記録ID = ? AND レースID = ? AND レーンID = ? AND 距離 = ?";
									cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レースID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レーンID"]);
									cmd.Parameters.AddWithValue("?", dgv.Columns[i].Name);
								} else if (dr[0][i, DataRowVersion.Original] == DBNull.Value) {
									cmd.CommandText = "INSERT INTO ラップタイムDB (記録ID, レースID, レーンID, 距離, ラップタイム, 登録日時, 登録者ID) VALUES (?, ?, ?, ?, ?, ?, ?)";
									cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レースID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レーンID"]);
									cmd.Parameters.AddWithValue("?", dgv.Columns[i].Name);
									cmd.Parameters.AddWithValue("?", dr[0][i]);
									cmd.Parameters.Add("?", OleDbType.Date).Value = DateTime.Now;
									cmd.Parameters.AddWithValue("?", MainModule.strUserID);
								} else {
									cmd.CommandText = "UPDATE ラップタイムDB SET ラップタイム = ?, 登録日時 = ?, 登録者ID = ? WHERE 記録ID = ? AND レースID = ? AND レーンID = ? AND 距離 = ?";
									cmd.Parameters.AddWithValue("?", dr[0][i]);
									cmd.Parameters.Add("?", OleDbType.Date).Value = DateTime.Now;
									cmd.Parameters.AddWithValue("?", MainModule.strUserID);
									cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レースID"]);
									cmd.Parameters.AddWithValue("?", dr[0]["レーンID"]);
									cmd.Parameters.AddWithValue("?", dgv.Columns[i].Name);
								}
								cmd.ExecuteNonQuery();
							}
						}
					}
					
					// 記録セルの更新
					string strColumnName = dgv.Columns[dgv.Columns.Count - 1].Name;
                    // 記録DB is only updated when the final lap time is smaller than the value in
                    // the selected cell of the parent grid or that cell is empty, so a slower
                    // time never replaces a better one there.
                    if (dgvSelect.CurrentCell.Value == DBNull.Value || Convert.ToDouble(dr[0][strColumnName]) < Convert.ToDouble(dgvSelect.CurrentCell.Value)) {
						cmd.CommandText = "UPDATE 記録DB SET 記録 = ? WHERE 記録ID = ?";
						cmd.Parameters.Clear();
						cmd.Parameters.AddWithValue("?", dr[0][strColumnName]);
						cmd.Parameters.AddWithValue("?", dr[0]["記録ID"]);
						cmd.ExecuteNonQuery();
						dgvSelect.CurrentCell.Value = dr[0][strColumnName];
					}
					// The lap grid's own 記録 cell always shows the final lap, even when the parent
					// and 記録DB were not improved.
					dgv.CurrentRow.Cells["記録"].Value = dr[0][strColumnName];
					
					// Accepting here marks the row Unchanged, so the next validation of the same
					// row returns early unless it is edited again.
					dr[0].AcceptChanges();
					cnn.Close();
				}
			}
			tsStatusLabel.Text = "";
		}
		
		
		/// <summary>
		/// Rebuilds the View menu for the given grid, with every item checked by default. Each item
		/// is wired to tsmiView_Click. dgvDatabase and dgvEvent return straight after clearing,
		/// with no items at all, not even the separator.
		/// </summary>
		private void SetmiView(DataGridViewEX dgv, int intIndex)
		{
			miView.DropDownItems.Clear();
			if (object.ReferenceEquals(dgv, dgvDatabase) | object.ReferenceEquals(dgv, dgvEvent)) {
				return;
			} else if (object.ReferenceEquals(dgv, dgvGraphName)) {
				miView.DropDownItems.Clear();
				// For the graph grid, items are events in distance order, labelled like "500m" and
				// tagged with the event ID rather than a column.
				foreach (DataRow dr in MainModule.GetTableFromSQL("SELECT * FROM 競技情報 ORDER BY 距離").Rows) {
					ToolStripMenuItem tsmi = new ToolStripMenuItem();
					tsmi.Text = dr["距離"] + "m";
					tsmi.Tag = dr["競技ID"];
					tsmi.Checked = true;
					tsmi.CheckOnClick = true;
					tsmi.CheckState = CheckState.Checked;
					tsmi.Click += tsmiView_Click;
					miView.DropDownItems.Add(tsmi);
				}
				
			} else {
				foreach (DataGridViewColumn col in dgv.Columns) {
					// Only columns after intIndex get items. For dgvRace, hidden columns are left
					// out as well.
					if (col.Index <= intIndex) {
						continue;
					}
					if (object.ReferenceEquals(dgv, dgvRace) && !col.Visible) {
						continue;
					}
					
					ToolStripMenuItem tsmi = new ToolStripMenuItem();
					tsmi.Text = col.HeaderText;
					tsmi.Checked = true;
					tsmi.CheckOnClick = true;
					tsmi.CheckState = CheckState.Checked;
					tsmi.Click += tsmiView_Click;
					miView.DropDownItems.Add(tsmi);
					
				}
			}
			
			// Every menu that gets this far ends with a separator and a "show all" item.
			ToolStripSeparator tstp = new ToolStripSeparator();
			miView.DropDownItems.Add(tstp);
			ToolStripMenuItem tsmiAll = new ToolStripMenuItem("すべて表示");
			tsmiAll.Click += tsmiViewAll_Click;
			miView.DropDownItems.Add(tsmiAll);
		}
		
		
		/// <summary>
		/// Loads lap times for the record ID held in dgvLap.Tag. The pivot's top distance is the
		/// event distance of the column selected in dgv, whose name is used as 競技ID.
		/// </summary>
		private void SetdgvLapData(DataGridViewEX dgv, DataGridViewEX dgvLap)
		{
			
			string strsql = "TRANSFORM MIN(ラップタイムDB.ラップタイム) SELECT ラップタイムDB.記録ID, ラップタイムDB.レースID, レースマスタ.レース, ラップタイムDB.レーンID, レーンマスタ.レーン, 記録DB.記録";
			strsql += " FROM (((ラップタイムDB LEFT JOIN レースマスタ ON ラップタイムDB.レースID = レースマスタ.レースID) LEFT JOIN レーンマスタ ON ラップタイムDB.レーンID = レーンマスタ.レーンID) LEFT JOIN 記録DB ON ラップタイムDB.記録ID = 記録DB.記録ID)";
			strsql += " WHERE ラップタイムDB.記録ID = " + dgvLap.Tag.ToString();
			strsql += " GROUP BY ラップタイムDB.記録ID, ラップタイムDB.レースID, レースマスタ.レース, ラップタイムDB.レーンID, レーンマスタ.レーン, 記録DB.記録";
			strsql += " ORDER BY ラップタイムDB.記録ID, ラップタイムDB.レースID, ラップタイムDB.レーンID";
			strsql += " PIVOT ラップタイムDB.距離 IN (";
			int intMaxLength = Convert.ToInt32(MainModule.GetValuefromSQL("SELECT 距離 FROM 競技情報 WHERE 競技ID = " + dgv.Columns[dgv.CurrentCell.ColumnIndex].Name));
			// Columns run every 400 up to the distance. 1000 gives "IN (400, 800" and then the
			// remainder step adds 1000. A distance of 300 skips the loop, so no comma is needed
			// and the result is "IN (300)".
			for (int i = 400; i <= intMaxLength; i += 400) {
				if (i != 400) {
					strsql += ", ";
				}
				strsql += i.ToString();
			}
			
			if (intMaxLength % 400 != 0) {
				//余りがある場合
				if (!strsql.EndsWith("(")) {
					strsql += ", ";
				}
				strsql += intMaxLength.ToString();
			}
			
			strsql += ")";
			
			dgvLap.DataSource = MainModule.GetTableFromSQL(strsql);
			dgvLap.SetDataGridViewComboBoxColumn("レース");
			dgvLap.SetDataGridViewComboBoxColumn("レーン");
			
			for (int i = 0; i < dgvLap.Columns.Count; i++) {
				dgvLap.SetDataGridViewColumn(i);
				// The first visible column found sets the current cell in row 0. Later columns
				// leave it alone because CurrentCell is no longer null.
				if (dgvLap.Rows.Count > 0 & dgvLap.CurrentCell == null & dgvLap.Columns[i].Visible) {
					dgvLap.CurrentCell = dgvLap.Rows[0].Cells[i];
				}
			}
			
			// 記録 shows the lap at the full distance. Copying it before AcceptChanges keeps this
			// fill from counting as an edit in dgvLap_RowValidated.
			if (dgvLap.Columns.Contains(intMaxLength.ToString())) {
				foreach (DataGridViewRow dr in dgvLap.Rows) {
                    dr.Cells["記録"].Value = dr.Cells[intMaxLength.ToString()].Value;
                }
			}
			
			((DataTable) (dgvLap.DataSource)).AcceptChanges();
			
			//表
			dgvLap.Columns["記録"].Frozen = true;
			dgvLap.AlternatingRowsDefaultCellStyle.BackColor = Settings.Instance.RowsDefaultBackColor;
		}
		
		/// <summary>
		/// Empties a lap grid without replacing its DataSource. The view is filtered to 記録ID -1,
		/// and the レース column and every column after it are hidden.
		/// </summary>
		private void SetdgvLapDataNothing(DataGridViewEX dgvLap)
		{
			DataTable dtSource = ((DataTable) (dgvLap.DataSource));
			dtSource.DefaultView.RowFilter = "記録ID = -1";
			//表
			dgvLap.RowHeadersVisible = false;
			
			foreach (DataGridViewColumn col in dgvLap.Columns)
            {
				if (col.Index < dgvLap.Columns["レース"].Index)
                {
					continue;
				}
				col.Visible = false;
			}
			
		}
		
		/// <summary>
		/// Applies one width to the columns after intIndex and saves it at once. Grids whose Name
		/// contains "Lap" store LapColumnWidth; all others share RecordColumnWidth.
		/// </summary>
		private void SetColumnWidth(DataGridViewEX dgv, int intIndex, int intWidth)
		{
			foreach (DataGridViewColumn col in dgv.Columns) {
				if (col.Index <= intIndex) {
					continue;
				}
				col.Width = intWidth;
			}
			
			if (dgv.Name.Contains("Lap")) {
				Settings.Instance.LapColumnWidth = intWidth;
			} else {
				Settings.Instance.RecordColumnWidth = intWidth;
			}
			
			Settings.SaveToBinaryFile();
		}
		
		
		/// <summary>
		/// Resets the progress bar to 0 through Count and shows strInfo. An empty strInfo hides the
		/// bar. Refresh repaints the status strip so the text appears before the long-running work
		/// that follows.
		/// </summary>
		private void ResettsProgressBar(string strInfo, int Count)
		{
			tsProgressBar.Visible = !strInfo.Equals("");
			tsProgressBar.Minimum = 0;
			tsProgressBar.Maximum = Count;
			tsProgressBar.Value = 0;
			tsStatusLabel.Text = strInfo;
			ssStatus.Refresh();
		}
		
		/// <summary>
		/// Chooses the grid to print from the view selector's index, from 0 to 5. Its Tag carries
		/// the print titles, with "すべて" (all) removed from the sex filter text. Any other index
		/// leaves PrintModule unchanged.
		/// </summary>
		private void SetdgvPrint()
		{
			if (tscbSelectView.SelectedIndex == 0) {
				PrintModule.dgvPrint = dgvBesttime;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, cbBesttimeSex.Text.Replace("すべて", "") };
			} else if (tscbSelectView.SelectedIndex == 1) {
				PrintModule.dgvPrint = dgvIndivisual;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, lbIndivisualName.Text };
			} else if (tscbSelectView.SelectedIndex == 2) {
				PrintModule.dgvPrint = dgvRace;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, (lbRaceName.Text + "   " + cbRaceSex.Text.Replace("すべて", "")).Trim() };
			} else if (tscbSelectView.SelectedIndex == 3) {
				PrintModule.dgvPrint = dgvGraphName;
				// Only the graph view also passes the View menu, so printing can follow its
				// checked items.
				PrintModule.miPrint = miView;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, mtxtGraphScope1.Text, mtxtGraphScope2.Text, mtxtGraphRecord1.Text, mtxtGraphRecord2.Text };
			} else if (tscbSelectView.SelectedIndex == 4) {
				PrintModule.dgvPrint = dgvEvent;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, (cbEventSex.Text.Replace("すべて", "") + " " + cbEventEvent.Text).Trim() };
			} else if (tscbSelectView.SelectedIndex == 5) {
				PrintModule.dgvPrint = dgvDatabase;
				PrintModule.dgvPrint.Tag = new string[] { tscbSelectView.Text, lbDatabaseTable.Text };
			}
		}
	}
}
