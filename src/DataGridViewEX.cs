/*
 * Makes a DataGridView behave, when running on Mono, like the .NET grid at the row level. Moving
 * to another row or letting focus leave the grid runs ValidateCurrentRow, which raises
 * RowValidating and RowValidated by hand. A row the user adds is put into the bound DataTable at
 * once and kept in drAdded until a cell edit ends; if the user leaves it untouched, it is removed.
 * Cell text is validated before CellParsing runs, and the parsed value is written in
 * OnCellEndEdit. The overrides share drAdded, isAdding and parsed, and they expect DataSource to
 * be a DataTable.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	public class DataGridViewEX : DataGridView
	{
		// Mono's DataGridView raises no RowValidating, RowValidated, CellParsing or
		// DefaultValuesNeeded, parses a cell before its CellValidating, and loses the new row of a
		// bound table. Under Mono the members below take those steps in .NET's order, so the
		// window's handlers run as they do on Windows.
		private static readonly bool isMono = Type.GetType("Mono.Runtime") != null;
		// 新しい行として追加し、まだ入力のない行
		private DataRow drAdded;
		/// <summary>
		/// Set while this class adds or removes a bound row itself, so the current-cell moves those
		/// steps cause skip row validation in SetCurrentCellAddressCore.
		/// </summary>
		private bool isAdding;
		/// <summary>
		/// Parsing arguments from the last Mono cell validation that passed; OnCellEndEdit writes
		/// their Value into the cell if a handler set ParsingApplied, then clears them.
		/// </summary>
		private DataGridViewCellParsingEventArgs parsed;

		// Mono は IsCurrentCellDirty を設定しない：編集中の値が変わったかどうか
		public new bool IsCurrentCellDirty
		{
			// On Mono a cell counts as dirty only in edit mode, when the edited text differs from
			// the shown text as strings; e.g. changing "12.5" to "12.50" is dirty even though both
			// are the same number.
			get { return isMono ? IsCurrentCellInEditMode && !Convert.ToString(CurrentCell.EditedFormattedValue).Equals(Convert.ToString(CurrentCell.FormattedValue)) : base.IsCurrentCellDirty; }
		}

		protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick)
		{
			// Only a move to a different data row counts as leaving the row; moves within the row,
			// to a header (rowIndex below 0), or made while isAdding go straight to the base.
			if (isMono && !isAdding && CurrentCell != null && rowIndex >= 0 && rowIndex != CurrentCell.RowIndex) {
				if (!ValidateCurrentRow()) {
					return false;
				}
				// Validation may have removed the abandoned new row, so the target is clamped;
				// e.g. with Rows.Count now 5, a request for row 5 becomes row 4.
				rowIndex = Math.Min(rowIndex, Rows.Count - 1);
			}
			return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			// Runs only when focus has left the grid entirely; a failed row validation cancels the
			// focus change. On .NET, Cancel starts false here.
			e.Cancel = isMono && CurrentCell != null && !ContainsFocus && !ValidateCurrentRow();
			base.OnValidating(e);
		}

		/// <summary>
		/// Returns false when the user must stay on the row, either because the pending cell edit
		/// was rejected or because a RowValidating handler cancelled.
		/// </summary>
		private bool ValidateCurrentRow()
		{
			// EndEdit failing while the cell is still in edit mode means the cell's own validation
			// refused the text.
			if (!EndEdit() && IsCurrentCellInEditMode) {
				return false;
			}
			// drAdded is still set only if no cell edit has ended since the row was added, because
			// OnCellEndEdit clears it.
			if (drAdded != null && CurrentRow.DataBoundItem is DataRowView && ((DataRowView)CurrentRow.DataBoundItem).Row == drAdded) {
				// 入力のないまま離れた新しい行は捨てる
				RemoveRow(drAdded);
				return true;
			}
			DataGridViewCellCancelEventArgs e = new DataGridViewCellCancelEventArgs(CurrentCell.ColumnIndex, CurrentCell.RowIndex);
			OnRowValidating(e);
			if (!e.Cancel) {
				// Ends the edit on the bound item before RowValidated, so handlers see the
				// committed row values.
				BindingContext[DataSource].EndCurrentEdit();
				OnRowValidated(new DataGridViewCellEventArgs(CurrentCell.ColumnIndex, CurrentCell.RowIndex));
			}
			return !e.Cancel;
		}

		private void RemoveRow(DataRow dr)
		{
			// drAdded is cleared first, so the removed row is no longer treated as the untouched
			// new row.
			drAdded = null;
			// isAdding keeps the current-cell change caused by the removal from validating the row
			// being deleted.
			isAdding = true;
			dr.Table.Rows.Remove(dr);
			((CurrencyManager)BindingContext[DataSource]).Refresh();
			isAdding = false;
		}

		protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
		{
			if (!isMono) {
				base.OnUserAddedRow(e);
				return;
			}
			// Remembers the column so the cursor lands on the same column of the real row.
			int intColumn = CurrentCellAddress.X;
			DataTable dt = (DataTable)DataSource;
			DataRow dr = dt.NewRow();
			isAdding = true;
			// On Mono the placeholder row has no DataRow behind it, so a real row is added and the
			// binding refreshed.
			dt.Rows.Add(dr);
			((CurrencyManager)BindingContext[DataSource]).Refresh();
			// After the refresh, the added row sits just above the placeholder row, at NewRowIndex
			// - 1.
			CurrentCell = Rows[NewRowIndex - 1].Cells[intColumn];
			isAdding = false;
			// DefaultValuesNeeded is raised by hand after the move, so handlers fill in the cells
			// of the real row.
			OnDefaultValuesNeeded(new DataGridViewRowEventArgs(CurrentRow));
			// The row is marked as untouched only after the defaults are in, so the default values
			// do not count as input.
			drAdded = dr;
		}

		protected override void OnCellValidating(DataGridViewCellValidatingEventArgs e)
		{
			if (!isMono) {
				base.OnCellValidating(e);
				return;
			}
			// 入力された文字列で検証し、その後 CellParsing
			DataGridViewCellValidatingEventArgs text = GetTextValidatingEventArgs(e.ColumnIndex, e.RowIndex);
			base.OnCellValidating(text);
			e.Cancel = text.Cancel;
			if (!e.Cancel) {
				// Handlers can set Value and ParsingApplied on these arguments; OnCellEndEdit then
				// applies them.
				parsed = new DataGridViewCellParsingEventArgs(e.RowIndex, e.ColumnIndex, text.FormattedValue, CurrentCell.ValueType, CurrentCell.InheritedStyle);
				OnCellParsing(parsed);
			}
		}

		// 入力された文字列の CellValidating 引数（コンストラクターは公開されていない）
		private DataGridViewCellValidatingEventArgs GetTextValidatingEventArgs(int intColumn, int intRow)
		{
			// Built by reflection through the non-public constructor that takes column, row and
			// value.
			return (DataGridViewCellValidatingEventArgs)Activator.CreateInstance(typeof(DataGridViewCellValidatingEventArgs), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { intColumn, intRow, CurrentCell.EditedFormattedValue }, null);
		}

		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			// 変換できない文字列も、まず CellValidating で検証する
			if (isMono && e.Context == DataGridViewDataErrorContexts.Commit) {
				DataGridViewCellValidatingEventArgs text = GetTextValidatingEventArgs(e.ColumnIndex, e.RowIndex);
				base.OnCellValidating(text);
				if (text.Cancel) {
					return;
				}
				if (Convert.ToString(text.FormattedValue).Equals("")) {
					// 空の入力は値なし
					CancelEdit();
					Focus();
					// Leaving edit mode first lets the cell take DBNull directly. CellEndEdit is
					// raised by hand because the edit ended without a commit.
					CurrentCell.Value = DBNull.Value;
					OnCellEndEdit(new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex));
					return;
				}
			}
			base.OnDataError(displayErrorDialogIfNoHandler, e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// 空にしたセルは、クリックした先へ移る前に入力を終える
			if (isMono && IsCurrentCellInEditMode && Convert.ToString(CurrentCell.EditedFormattedValue).Equals("")) {
				EndEdit();
			}
			base.OnMouseDown(e);
		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			// Clearing drAdded here marks a newly added row as having input, so leaving it no
			// longer removes it.
			if (parsed != null && parsed.ParsingApplied) {
				Rows[e.RowIndex].Cells[e.ColumnIndex].Value = parsed.Value;
			}
			parsed = null;
			drAdded = null;
			base.OnCellEndEdit(e);
		}

		protected override bool ProcessDataGridViewKey(KeyEventArgs e)
		{
			// ESC：入力中は入力を取り消し、そうでなければ行の変更を取り消す（保存前の新しい行は削除）
			if (isMono && e.KeyCode == Keys.Escape) {
				if (IsCurrentCellInEditMode) {
					CancelEdit();
					Focus();
				} else if (CurrentRow != null && CurrentRow.DataBoundItem is DataRowView) {
					DataRow dr = ((DataRowView)CurrentRow.DataBoundItem).Row;
					// An Added row has never been saved, so it is removed; other rows go back to
					// their original values.
					if (dr.RowState == DataRowState.Added) {
						RemoveRow(dr);
					} else {
						dr.RejectChanges();
					}
				}
				return true;
			}
			return base.ProcessDataGridViewKey(e);
		}

		// 表示名の列 strName を、strName + "ID" に結び付けたコンボボックス列（strName + "マスタ" の一覧）に置き換える
		public void SetDataGridViewComboBoxColumn(string strName)
		{
			// The new column goes in at the old column's index so the column order stays the same;
			// e.g. for "会場" it binds 会場ID and lists 会場マスタ ordered by 会場ID.
			int intIndex = Columns[strName].Index;
			Columns.RemoveAt(intIndex);
			DataGridViewComboBoxColumn col = new DataGridViewComboBoxColumn();
			col.CellTemplate = new ComboBoxCell();
			col.Name = strName;
			col.HeaderText = strName;
			col.DataPropertyName = strName + "ID";
			col.DataSource = MainModule.GetTableFromSQL("SELECT " + strName + "ID, " + strName + " FROM " + strName + "マスタ ORDER BY " + strName + "ID");
			col.ValueMember = strName + "ID";
			col.DisplayMember = strName;
			col.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
			Columns.Insert(intIndex, col);
		}

		// 表示名と値を対応させるコンボボックスのセル（Mono の DataGridViewComboBoxCell は変換しない）
		private class ComboBoxCell : DataGridViewComboBoxCell
		{
			/// <summary>
			/// Scans the column's DataTable for the first row whose strFrom value matches value as
			/// a string, and returns that row's strTo value or objNone.
			/// </summary>
			private object Find(string strFrom, object value, string strTo, object objNone)
			{
				foreach (DataRow dr in ((DataTable)DataSource).Rows) {
					if (Convert.ToString(dr[strFrom]).Equals(Convert.ToString(value))) {
						return dr[strTo];
					}
				}
				return objNone;
			}

			public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
			{
				// Display text to ID; text with no match stores DBNull.
				return Find(DisplayMember, formattedValue, ValueMember, DBNull.Value);
			}

			protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
			{
				// ID to display text; a null or unknown ID shows as empty.
				return Find(ValueMember, value, DisplayMember, "");
			}
		}

		// 列の表示：ID 列は非表示、日付は yyyy/MM/dd、記録列は 0.00（競技ID の列は競技名、距離の列は距離が見出し）
		public void SetDataGridViewColumn(int intIndex)
		{
			DataGridViewColumn col = Columns[intIndex];
			int intName;
			// The checks run in order: any name ending in ID is hidden first, even if it is also
			// numeric.
			if (col.Name.EndsWith("ID")) {
				col.Visible = false;
			} else if (col.ValueType == typeof(DateTime)) {
				col.DefaultCellStyle.Format = "yyyy/MM/dd";
			} else if (int.TryParse(col.Name, out intName) || col.Name.Equals("記録")) {
				col.DefaultCellStyle.Format = "0.00";
				col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				// The grid's own Name decides the width: lap grids use LapColumnWidth, all others
				// RecordColumnWidth.
				col.Width = Name.Contains("Lap") ? Settings.Instance.LapColumnWidth : Settings.Instance.RecordColumnWidth;
				if (!Name.Contains("Lap") && !col.Name.Equals("記録")) {
					// In grids other than lap grids, a numeric column name is a 競技ID from the
					// pivot, so the header becomes that competition's name; e.g. column "3" gets
					// 競技 of 競技ID 3.
					col.HeaderText = Convert.ToString(MainModule.GetValuefromSQL("SELECT 競技 FROM 競技DB WHERE 競技ID = ?", intName));
				}
			}
		}
	}
}
