using System;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	public class DataGridViewEX : DataGridView
	{
		// 表示名の列 strName を、strName + "ID" に結び付けたコンボボックス列（strName + "マスタ" の一覧）に置き換える
		public void SetDataGridViewComboBoxColumn(string strName)
		{
			int intIndex = Columns[strName].Index;
			Columns.RemoveAt(intIndex);
			DataGridViewComboBoxColumn col = new DataGridViewComboBoxColumn();
			col.Name = strName;
			col.HeaderText = strName;
			col.DataPropertyName = strName + "ID";
			col.DataSource = MainModule.GetTableFromSQL("SELECT " + strName + "ID, " + strName + " FROM " + strName + "マスタ ORDER BY " + strName + "ID");
			col.ValueMember = strName + "ID";
			col.DisplayMember = strName;
			col.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
			Columns.Insert(intIndex, col);
		}

		// 列の表示：ID 列は非表示、日付は yyyy/MM/dd、記録列は 0.00（競技ID の列は競技名、距離の列は距離が見出し）
		public void SetDataGridViewColumn(int intIndex)
		{
			DataGridViewColumn col = Columns[intIndex];
			int intName;
			if (col.Name.EndsWith("ID")) {
				col.Visible = false;
			} else if (col.ValueType == typeof(DateTime)) {
				col.DefaultCellStyle.Format = "yyyy/MM/dd";
			} else if (int.TryParse(col.Name, out intName) || col.Name.Equals("記録")) {
				col.DefaultCellStyle.Format = "0.00";
				col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				col.Width = Name.Contains("Lap") ? Settings.Instance.LapColumnWidth : Settings.Instance.RecordColumnWidth;
				if (!Name.Contains("Lap") && !col.Name.Equals("記録")) {
					col.HeaderText = Convert.ToString(MainModule.GetValuefromSQL("SELECT 競技 FROM 競技DB WHERE 競技ID = ?", intName));
				}
			}
		}
	}
}
