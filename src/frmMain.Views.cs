/*
 * Fills and handles the form's six stacked views. Switching views brings a panel to the front and
 * reloads its grid through SetdgvData, which binds a query result and formats each column. Record
 * grids use a TRANSFORM/PIVOT query with one column per 競技ID after the column at intFrozenIndex.
 * Leaving an edited row writes each changed record cell to 記録DB as a delete, insert or update.
 * Selecting a record cell loads its lap times into the lower grid. The database view writes edited
 * rows of its table on RowValidated, storing combo columns as IDs.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	public partial class frmMain
	{
		// 記録列の直前の列
		private int intFrozenIndex;
		// 行検証時のキー（個人：大会ID、レース：選手ID）
		private int intKeyID;
		// ラップタイムのキー（レースID * 10 + レーンID）
		private int intLapKeyID;
		private const string CANCEL_STRING = "ESCキーで入力をキャンセルできます。";
		// 自動補完：個人は大会名、レースは氏名 / 会場名
		private AutoCompleteStringCollection acSource1 = new AutoCompleteStringCollection();
		private AutoCompleteStringCollection acSource2 = new AutoCompleteStringCollection();

		// 画面ごとの一覧（tscbSelectView の順）
		private DataGridViewEX[] Views
		{
			// The order must match the items of tscbSelectView and the pnlViews array.
			get { return new DataGridViewEX[] { dgvBesttime, dgvIndivisual, dgvRace, dgvGraphName, dgvEvent, dgvDatabase }; }
		}

		public frmMain()
		{
			InitializeComponent();
		}

		private void frmMain_Load(object sender, EventArgs e)
		{
			// Setting the index raises SelectedIndexChanged, which loads the first view.
			tscbSelectView.SelectedIndex = 0;
		}

		// 画面の切り替え
		private void tscbSelectView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// 画面は重ねてあり、選んだ画面を前面に出す（裏の画面も同じ大きさを保つ）
			pnlViews[tscbSelectView.SelectedIndex].BringToFront();
			// The venue list is refreshed on every switch, whatever view is chosen.
			SetAutoCompleteSource(acSource2, "SELECT 会場 FROM 会場マスタ");
			switch (tscbSelectView.SelectedIndex) {
				case 0:
					SetdgvBesttime(sender, e);
					break;
				case 1:
					SetAutoCompleteSource(acSource1, "SELECT 大会 FROM 大会DB");
					SetListControl(lbIndivisualName, "SELECT 選手ID, 氏名 FROM 選手DB ORDER BY ﾌﾘｶﾞﾅ");
					break;
				case 2:
					SetAutoCompleteSource(acSource1, "SELECT 氏名 FROM 選手DB");
					SetListControl(lbRaceName, "SELECT 大会ID, 大会 FROM 大会DB ORDER BY 日付 DESC");
					break;
				case 3:
					SetdgvGraphName();
					break;
				case 4:
					SetListControl(cbEventEvent, "SELECT 競技ID, 競技 FROM 競技情報 ORDER BY 距離");
					break;
				case 5:
					// On the first visit, selecting table 0 raises SelectedIndexChanged, which
					// loads the grid; after that the grid is reloaded directly.
					if (lbDatabaseTable.SelectedIndex < 0) {
						lbDatabaseTable.SelectedIndex = 0;
					} else {
						SetdgvDatabase(sender, e);
					}
					break;
			}
			// ラップタイム欄の高さ
			foreach (SplitContainer sc in new SplitContainer[] { scBesttimeView1, scIndivisualView1, scRaceView1 }) {
				// Gives the lower panel ViewLapHeight; e.g. height 600 and 150 give a distance of
				// 450, never less than Panel1MinSize.
				sc.SplitterDistance = Math.Max(sc.Panel1MinSize, sc.Height - Settings.Instance.ViewLapHeight);
			}
		}

		// Mono は設定した SplitterDistance を 1 ずらすことがあり、SplitterMoved が繰り返されるため、処理中の呼び出しは無視する
		private bool isSplitterMoving;

		private void SplitContainer_SplitterMovedOnce(object sender, SplitterEventArgs e)
		{
			// The flag stops the nested SplitterMoved calls that SplitContainer_SplitterMoved can
			// set off.
			if (!isSplitterMoving) {
				isSplitterMoving = true;
				SplitContainer_SplitterMoved(sender, e);
				isSplitterMoving = false;
			}
		}

		private void SetAutoCompleteSource(AutoCompleteStringCollection ac, string strSQL)
		{
			ac.Clear();
			ac.AddRange(MainModule.GetTableFromSQL(strSQL).Rows.Cast<DataRow>().Select(dr => dr[0].ToString()).ToArray());
		}

		// 一覧（列 0 が値、列 1 が表示）：選択していた値を選び直す
		private void SetListControl(ListControl lc, string strSQL)
		{
			// Read before DataSource is replaced, because rebinding changes the selection.
			object value = lc.SelectedValue;
			DataTable dt = MainModule.GetTableFromSQL(strSQL);
			lc.DisplayMember = dt.Columns[1].ColumnName;
			lc.ValueMember = dt.Columns[0].ColumnName;
			// The members are set before DataSource so the binding uses them at once.
			lc.DataSource = dt;
			if (value != null) {
				lc.SelectedValue = value;
			}
		}

		// 一覧にデータを表示する（intIndex は記録列の直前の列）
		private void SetdgvData(DataGridViewEX dgv, int intIndex, string strSQL, params object[] values)
		{
			DataTable dt = MainModule.GetTableFromSQL(strSQL, values);
			ResettsProgressBar(tscbSelectView.Text + " を読み込んでいます...", dt.Columns.Count);
			intFrozenIndex = intIndex;
			// 前回のコンボボックス列も残さない
			dgv.Columns.Clear();
			dgv.DataSource = dt;
			for (int i = 0; i < dgv.Columns.Count; i++) {
				dgv.SetDataGridViewColumn(i);
				// One progress step per column formatted.
				tsProgressBar.Value++;
			}
			dgv.AlternatingRowsDefaultCellStyle.BackColor = Settings.Instance.RowsDefaultBackColor;
			SetmiView(dgv, intIndex);
			ResettsProgressBar("", 0);
		}

		// 競技ごとの記録のクロス集計（競技がなければ集計のみ）
		private string GetRecordSQL(string strSelect, string strFrom, string strWhere, string strOrder)
		{
			// Ordering by 距離 fixes the order of the pivot columns.
			string strIDs = string.Join(", ", MainModule.GetTableFromSQL("SELECT 競技ID FROM 競技情報 ORDER BY 距離").Rows.Cast<DataRow>().Select(dr => dr[0].ToString()));
			string strSQL = "SELECT " + strSelect + " FROM " + strFrom + " WHERE " + strWhere + " GROUP BY " + strSelect + " ORDER BY " + strOrder;
			// e.g. IDs "1, 2, 5" give PIVOT 記録DB.競技ID IN (1, 2, 5), one column per ID, each
			// holding MIN, the fastest record; with no IDs the plain grouped query is used.
			return strIDs.Equals("") ? strSQL : "TRANSFORM MIN(記録DB.記録) " + strSQL + " PIVOT 記録DB.競技ID IN (" + strIDs + ")";
		}

		// ベストタイム：選手ごと、競技ごとの最高記録
		private void SetdgvBesttime(object sender, EventArgs e)
		{
			// The sex text is passed twice, once for each ? mark; "すべて" turns the filter off.
			// Index 2 leaves 選手ID, 氏名 and 性別 in front of the record columns.
			SetdgvData(dgvBesttime, 2, GetRecordSQL("選手情報.選手ID, 選手情報.氏名, 選手情報.性別", "記録DB INNER JOIN 選手情報 ON 記録DB.選手ID = 選手情報.選手ID", "(? = 'すべて' OR 選手情報.性別 = ?)", "選手情報.氏名"), cbBesttimeSex.Text, cbBesttimeSex.Text);
		}

		// 個人：選手の大会ごとの記録
		private void SetdgvIndivisual(object sender, EventArgs e)
		{
			// Index 4 is 選手ID, the last of the five grouping columns.
			SetdgvData(dgvIndivisual, 4, GetRecordSQL("記録DB.大会ID, 大会情報.大会, 大会情報.日付, 大会情報.会場, 記録DB.選手ID", "記録DB INNER JOIN 大会情報 ON 記録DB.大会ID = 大会情報.大会ID", "記録DB.選手ID = ?", "大会情報.日付"), lbIndivisualName.SelectedValue);
		}

		// レース：大会の選手ごとの記録
		private void SetdgvRace(object sender, EventArgs e)
		{
			SetdgvData(dgvRace, 3, GetRecordSQL("記録DB.大会ID, 記録DB.選手ID, 選手情報.氏名, 選手情報.性別ID", "記録DB INNER JOIN 選手情報 ON 記録DB.選手ID = 選手情報.選手ID", "記録DB.大会ID = ? AND (? = 'すべて' OR 選手情報.性別 = ?)", "選手情報.氏名"), lbRaceName.SelectedValue, cbRaceSex.Text, cbRaceSex.Text);
		}

		// グラフ：選手の一覧（選択を保つ）
		private void SetdgvGraphName()
		{
			// The selection is taken before rebinding and restored by 選手ID.
			object[] selected = dgvGraphName.SelectedRows.Cast<DataGridViewRow>().Select(row => row.Cells["選手ID"].Value).ToArray();
			SetdgvData(dgvGraphName, 0, "SELECT 選手ID, 氏名, 性別, グループ FROM 選手情報 ORDER BY ﾌﾘｶﾞﾅ");
			dgvGraphName.ClearSelection();
			foreach (DataGridViewRow row in dgvGraphName.Rows) {
				row.Selected = selected.Contains(row.Cells["選手ID"].Value);
			}
		}

		// 種目：競技の選手ごとの最高記録（速い順）
		private void SetdgvEvent(object sender, EventArgs e)
		{
			// Ordered by best record, fastest first.
			SetdgvData(dgvEvent, 0, "SELECT 選手情報.氏名, 選手情報.性別, MIN(記録DB.記録) AS 記録 FROM 記録DB INNER JOIN 選手情報 ON 記録DB.選手ID = 選手情報.選手ID WHERE 記録DB.競技ID = ? AND (? = 'すべて' OR 選手情報.性別 = ?) GROUP BY 選手情報.選手ID, 選手情報.氏名, 選手情報.性別 ORDER BY MIN(記録DB.記録)", cbEventEvent.SelectedValue, cbEventSex.Text, cbEventSex.Text);
		}

		// 新しい行を登録済みの大会（個人）・選手（レース）に結び付ける
		private void dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			string strName = dgv.Columns[e.ColumnIndex].Name;
			DataGridViewRow row = dgv.Rows[e.RowIndex];
			string strID;
			// A change to any of 大会, 日付 or 会場 looks the tournament up again by all three; no match
			// leaves 大会ID null.
			if (dgv == dgvIndivisual && (strName.Equals("大会") || strName.Equals("日付") || strName.Equals("会場"))) {
				strID = MainModule.GetIDfromName("大会情報", new string[] { "大会", "日付", "会場" }, new string[] { Convert.ToString(row.Cells["大会"].Value), Convert.ToString(row.Cells["日付"].Value), Convert.ToString(row.Cells["会場"].Value) }, new Type[] { typeof(string), typeof(DateTime), typeof(string) });
				row.Cells["大会ID"].Value = strID.Equals("") ? (object)DBNull.Value : strID;
			} else if (dgv == dgvRace && strName.Equals("氏名")) {
				strID = MainModule.GetIDfromName("選手DB", new string[] { "氏名" }, new string[] { Convert.ToString(row.Cells["氏名"].Value) }, new Type[] { typeof(string) });
				row.Cells["選手ID"].Value = strID.Equals("") ? (object)DBNull.Value : strID;
				if (!strID.Equals("")) {
					row.Cells["性別ID"].Value = MainModule.GetValuefromSQL("SELECT 性別ID FROM 選手DB WHERE 選手ID = ?", strID);
				}
			}
		}

		// 行を離れたとき、追加・変更・削除された記録を記録DB に書き込む（intKeyID で行を探す）
		private void dgv_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			// The edited row is found in the bound table by intKeyID in the key column of this
			// grid.
			DataRow[] dr = ((DataTable)dgv.DataSource).Select((dgv == dgvIndivisual ? "大会ID" : "選手ID") + " = " + intKeyID);
			if (dr.Length == 0 || dr[0].RowState == DataRowState.Unchanged) {
				return;
			}
			for (int i = intFrozenIndex + 1; i < dgv.Columns.Count; i++) {
				string strName = dgv.Columns[i].Name;
				// An Added row has no Original version, so DBNull means there was no earlier
				// record.
				object original = dr[0].RowState == DataRowState.Added ? DBNull.Value : dr[0][strName, DataRowVersion.Original];
				object[] keys = { dr[0]["大会ID"], dr[0]["選手ID"], strName };
				// The record comes first, then the keys, to match the order of the ? marks in
				// INSERT and UPDATE.
				object[] values = new object[] { dr[0][strName] }.Concat(keys).ToArray();
				if (dr[0][strName].Equals(original)) {
					continue;
				} else if (dr[0][strName] == DBNull.Value) {
					MainModule.ExecuteSQL("DELETE FROM 記録DB WHERE 大会ID = ? AND 選手ID = ? AND 競技ID = ?", keys);
				} else if (original == DBNull.Value) {
					MainModule.ExecuteSQL("INSERT INTO 記録DB (記録, 大会ID, 選手ID, 競技ID) VALUES (?, ?, ?, ?)", values);
				} else {
					MainModule.ExecuteSQL("UPDATE 記録DB SET 記録 = ? WHERE 大会ID = ? AND 選手ID = ? AND 競技ID = ?", values);
				}
			}
			// AcceptChanges makes the row Unchanged, so the next validation does not write it
			// again.
			dr[0].AcceptChanges();
		}

		// 記録のセルを選ぶと、その記録のラップタイムを下の一覧に表示する（記録がまだなければ Tag は "-1"）
		private void dgv_CurrentCellChanged(object sender, EventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			DataGridViewEX dgvLap = dgv == dgvIndivisual ? dgvIndivisualLap : dgvRaceLap;
			// Only record columns of a saved row show lap times.
			if (dgv.CurrentCell != null && dgv.CurrentCell.ColumnIndex > intFrozenIndex && !dgv.CurrentRow.IsNewRow) {
				dgvLap.Tag = Convert.ToString(MainModule.GetValuefromSQL("SELECT 記録ID FROM 記録DB WHERE 大会ID = ? AND 選手ID = ? AND 競技ID = ?", dgv.CurrentRow.Cells["大会ID"].Value, dgv.CurrentRow.Cells["選手ID"].Value, dgv.CurrentCell.OwningColumn.Name));
				// "-1" marks a record cell that has nothing stored yet.
				if (dgvLap.Tag.Equals("")) {
					dgvLap.Tag = "-1";
				}
				// Mono では新しい行のセルに値を設定できないため、表示中は新しい行を出さない
				dgvLap.AllowUserToAddRows = false;
				// 前回のコンボボックス列も残さない
				dgvLap.Columns.Clear();
				SetdgvLapData(dgv, dgvLap);
				// New rows are allowed again only after the lap grid is loaded.
				dgvLap.AllowUserToAddRows = true;
			} else if (dgvLap.DataSource != null) {
				dgvLap.Tag = "";
				SetdgvLapDataNothing(dgvLap);
			}
		}

		// 記録列の幅をそろえる
		private void dgv_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			// In lap grids the record columns start at 記録; in main grids they follow
			// intFrozenIndex.
			int intIndex = dgv.Name.Contains("Lap") ? dgv.Columns["記録"].Index - 1 : intFrozenIndex;
			// Only a width that differs from the stored setting triggers SetColumnWidth.
			if (e.Column.Index > intIndex && e.Column.Width != (dgv.Name.Contains("Lap") ? Settings.Instance.LapColumnWidth : Settings.Instance.RecordColumnWidth)) {
				SetColumnWidth(dgv, intIndex, e.Column.Width);
			}
		}

		// データベース：選手・大会・競技は情報クエリ、その他はマスタ
		private string GetDatabaseSource(string strSuffix)
		{
			string strTable = lbDatabaseTable.Text;
			// e.g. 選手 with "情報" gives 選手情報, while 会場 gives 会場マスタ.
			return strTable + (new string[] { "選手", "大会", "競技" }.Contains(strTable) ? strSuffix : "マスタ");
		}

		private void SetdgvDatabase(object sender, EventArgs e)
		{
			SetdgvData(dgvDatabase, 0, "SELECT * FROM " + GetDatabaseSource("情報"));
			foreach (string strName in new string[] { "性別", "グループ", "会場" }) {
				// Lookup columns become combo boxes unless the table being edited is that lookup
				// table itself.
				if (dgvDatabase.Columns.Contains(strName) && !lbDatabaseTable.Text.Equals(strName)) {
					dgvDatabase.SetDataGridViewComboBoxColumn(strName);
				}
			}
			gbDatabaseFilter.Visible = lbDatabaseTable.Text.Equals("選手");
			if (gbDatabaseFilter.Visible) {
				ComboBox cb = (ComboBox)gbDatabaseFilter.Controls["cbFilter"];
				cb.DisplayMember = "グループ";
				// A 'すべて' row comes first in the filter list.
				cb.DataSource = MainModule.GetTableFromSQL("SELECT 'すべて' AS グループ UNION ALL SELECT グループ FROM グループマスタ");
			}
		}

		// 入力値の重複を確認する
		private void dgvDatabase_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			// The duplicate check runs only when the text was changed.
			if (dgvDatabase.IsCurrentCellDirty && CheckDuplication(Convert.ToString(e.FormattedValue), dgvDatabase.Columns[e.ColumnIndex].Name, dgvDatabase.Columns[e.ColumnIndex].ValueType)) {
				e.Cancel = true;
			}
		}

		// 行の内容をテーブルに書き込む：新しい行は ID を受け取る
		private void dgvDatabase_RowValidated(object sender, DataGridViewCellEventArgs e)
		{
			DataRowView drv = dgvDatabase.Rows[e.RowIndex].DataBoundItem as DataRowView;
			if (drv == null) {
				return;
			}
			// Commits the pending edit so RowState reflects it.
			drv.EndEdit();
			if (drv.Row.RowState == DataRowState.Unchanged) {
				return;
			}
			// Writes go to the base table, e.g. 選手DB rather than the 選手情報 shown in the grid;
			// masters stay マスタ.
			string strTable = GetDatabaseSource("DB");
			string strID = lbDatabaseTable.Text + "ID";
			// 表示名の列（コンボボックス列）は ID 列で書き込む
			string[] strColumns = drv.Row.Table.Columns.Cast<DataColumn>().Select(col => col.ColumnName).Where(name => name != strID && !(dgvDatabase.Columns[name] is DataGridViewComboBoxColumn)).ToArray();
			object[] values = strColumns.Select(name => drv.Row[name]).ToArray();
			if (drv.Row[strID] == DBNull.Value) {
				MainModule.ExecuteSQL("INSERT INTO " + strTable + " (" + string.Join(", ", strColumns) + ") VALUES (" + string.Join(", ", strColumns.Select(name => "?")) + ")", values);
				// The new row's ID is read back as the largest ID in the table.
				drv.Row[strID] = MainModule.GetValuefromSQL("SELECT MAX(" + strID + ") FROM " + strTable);
			} else {
				// The ID is added last to match the ? of the WHERE clause.
				MainModule.ExecuteSQL("UPDATE " + strTable + " SET " + string.Join(", ", strColumns.Select(name => name + " = ?")) + " WHERE " + strID + " = ?", values.Concat(new object[] { drv.Row[strID] }).ToArray());
			}
			drv.Row.AcceptChanges();
		}

		private void DatabaseFilter_Changed(object sender, EventArgs e)
		{
			SetRowFilter();
		}

		// 印刷：表示中の画面の印刷プレビュー
		private void tsmiPrint_Click(object sender, EventArgs e)
		{
			SetdgvPrint();
			PrintModule.ShowPrintPreview();
		}

		// 表示メニュー：列の表示・非表示（グラフ画面はチェックのみ）
		private void tsmiView_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
			DataGridViewEX dgv = Views[tscbSelectView.SelectedIndex];
			// In the graph view the items are only checks, later read when printing.
			if (dgv == dgvGraphName) {
				return;
			}
			foreach (DataGridViewColumn col in dgv.Columns) {
				// Columns are matched to the item by header text, and only record columns are
				// affected.
				if (col.Index > intFrozenIndex && col.HeaderText.Equals(tsmi.Text)) {
					col.Visible = tsmi.Checked;
				}
			}
		}

		// 表示メニュー：すべて表示
		private void tsmiViewAll_Click(object sender, EventArgs e)
		{
			foreach (ToolStripItem item in miView.DropDownItems) {
				ToolStripMenuItem tsmi = item as ToolStripMenuItem;
				// Only checkable items are column toggles.
				if (tsmi != null && tsmi.CheckOnClick) {
					tsmi.Checked = true;
					tsmiView_Click(tsmi, e);
				}
			}
		}
	}
}
