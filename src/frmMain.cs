/*
 * Handles editing in the main form's grids. CheckDuplication looks up rows in the database that
 * share the edited row's key fields, leaving out the row's own ID. SetRowFilter builds a DataView
 * row filter from the filter box controls. The record grids (dgvIndivisual, dgvRace) and their lap
 * grids share begin-edit, default-value, parsing and validation handlers, which fill foreign-key
 * cells from the parent grid's current row or from the selected list item. A lap grid's Tag holds
 * the current record ID as a string, with "-1" meaning not yet looked up. Row validation stores
 * the last key in intKeyID and intLapKeyID, and the status label shows CANCEL_STRING from the
 * start of an edit until CellEndEdit clears it.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Returns true, after showing an error box, only when another row with the same key
		/// already exists. It returns false for an empty value, an unparsable date, a match-free
		/// query, or a table and column pair it does not check. The new value has not reached the
		/// row yet, so it is merged with the row's other cells before the query.
		/// </summary>
		private bool CheckDuplication(string strValue, string strColumnName, Type t)
		{
			// DataGridView編集中のデータの重複を判定する
			if (!strValue.Equals("")) {
				// The table label plus "ID" gives the key column, for example "選手" gives "選手ID";
				// it is used to leave the edited row out of the match.
				string strIDColumnName = lbDatabaseTable.Text + "ID";
				if (lbDatabaseTable.Text.Equals("選手")) {
					// 選手情報：氏名、ふりがな、性別、生年月日が全て一致
					string strPlayerName = dgvDatabase.CurrentRow.Cells["氏名"].Value.ToString();
					string strPlayerKana = dgvDatabase.CurrentRow.Cells["ﾌﾘｶﾞﾅ"].Value.ToString();
					// Birth date and sex are read as displayed text, not as the underlying cell
					// values, so they compare the same way as the typed value.
					string strPlayerBLD = dgvDatabase.CurrentRow.Cells["生年月日"].FormattedValue.ToString();
					string strPlayerSEX = dgvDatabase.CurrentRow.Cells["性別"].FormattedValue.ToString();

					// Only the column being edited takes the new value; the other key fields keep
					// what the row currently holds.
					switch (strColumnName) {
						case "氏名":
							strPlayerName = strValue;
							break;
						case "ﾌﾘｶﾞﾅ":
							strPlayerKana = strValue;
							break;
						case "生年月日":
							// The edited date is reformatted as yyyy/MM/dd like the displayed
							// dates; an unparsable string matches no row and is left to the grid.
							DateTime datetime;
							if (!DateTime.TryParse(strValue, out datetime)) {
								return false;
							}
							strPlayerBLD = datetime.ToString("yyyy/MM/dd");
							break;
						case "性別":
							strPlayerSEX = strValue;
							break;
					}

					// A new row has a DBNull ID and excludes nothing. An existing row with ID 12
					// adds " AND 選手ID <> 12", so re-saving a row never matches itself.
					string strRowID = "";
					if (dgvDatabase.CurrentRow.Cells[strIDColumnName].Value != DBNull.Value) {
						strRowID = " AND " + strIDColumnName + " <> " + dgvDatabase.CurrentRow.Cells[strIDColumnName].Value.ToString();
					}
					// Single quotes in text are doubled inside the literals. The birth date goes
					// in as the single parameter, and a blank date is sent as DBNull.
					DataTable dt = MainModule.GetTableFromSQL("SELECT 選手ID FROM 選手情報 WHERE 氏名 = '" + strPlayerName.Replace("'", "''") + "' AND ﾌﾘｶﾞﾅ = '" + strPlayerKana.Replace("'", "''") + "' AND 生年月日 = ? AND 性別 = '" + strPlayerSEX.Replace("'", "''") + "'" + strRowID, strPlayerBLD.Equals("") ? DBNull.Value : (object)Convert.ToDateTime(strPlayerBLD));
					if (dt.Rows.Count != 0) {
						MessageBox.Show("氏名 " + strPlayerName + ", ﾌﾘｶﾞﾅ " + strPlayerKana + ", 生年月日 " + strPlayerBLD + ", 性別 " + strPlayerSEX + " は既に登録されています。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return true;
					}

				} else if (lbDatabaseTable.Text.Equals("大会")) {
					// 大会情報 : 大会、日付、会場が全て一致
					string strRaceName = dgvDatabase.CurrentRow.Cells["大会"].Value.ToString();
					string strRaceDate = dgvDatabase.CurrentRow.Cells["日付"].Value.ToString();
					string strRacePlace = dgvDatabase.CurrentRow.Cells["会場"].FormattedValue.ToString();

					switch (strColumnName) {
						case "大会":
							strRaceName = strValue;
							break;
						case "日付":
							DateTime datetime;
							if (!DateTime.TryParse(strValue, out datetime)) {
								return false;
							}
							// The edited race date is normalised to yyyy/MM/dd before it is
							// converted back into the date parameter below.
							strRaceDate = datetime.ToString("yyyy/MM/dd");
							break;
						case "会場":
							strRacePlace = strValue;
							break;
					}

					string strRowID = "";
					if (dgvDatabase.CurrentRow.Cells[strIDColumnName].Value != DBNull.Value) {
						strRowID = " AND " + strIDColumnName + " <> " + dgvDatabase.CurrentRow.Cells[strIDColumnName].Value.ToString();
					}
					// Same pattern as the player check: name and place go in as escaped literals,
					// the date as a parameter, and the row's own ID is excluded.
					DataTable dt = MainModule.GetTableFromSQL("SELECT 大会ID FROM 大会情報 WHERE 大会 = '" + strRaceName.Replace("'", "''") + "' AND 日付 = ? AND 会場 = '" + strRacePlace.Replace("'", "''") + "'" + strRowID, strRaceDate.Equals("") ? DBNull.Value : (object)Convert.ToDateTime(strRaceDate));
					if (dt.Rows.Count != 0) {
						MessageBox.Show("大会 " + strRaceName + ", 日付 " + strRaceDate + ", 会場 " + strRacePlace + " は既に登録されています。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return true;
					}
				} else if (lbDatabaseTable.Text.Equals("競技")) {
					// 競技マスター : 距離が一致
					string strRowID = "";
					if (dgvDatabase.CurrentRow.Cells[strIDColumnName].Value != DBNull.Value) {
						strRowID = " AND " + strIDColumnName + " <> " + dgvDatabase.CurrentRow.Cells[strIDColumnName].Value.ToString();
					}
					// Events are unique by distance alone; MainModule.GetDataString formats the
					// typed value for SQL according to the column type t.
					DataTable dt = MainModule.GetTableFromSQL("SELECT 競技ID FROM 競技DB WHERE 距離 = " + MainModule.GetDataString(strValue, t) + strRowID);
					if (dt.Rows.Count != 0) {
						MessageBox.Show(strValue + " は既に登録されています。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return true;
					}
				} else {
					// 上記以外は、テーブル名と列名が等しい
					string strTableName = strColumnName;
					switch (strTableName) {
						case "グループ":
						case "会場":
						case "距離":
						case "レース":
							// テーブル名
							string strRowID = "";
							if (dgvDatabase.CurrentRow.Cells[strIDColumnName].Value != DBNull.Value) {
								strRowID = " AND " + strIDColumnName + " <> " + dgvDatabase.CurrentRow.Cells[strIDColumnName].Value.ToString();
							}
							DataTable dt = MainModule.GetTableFromSQL("SELECT " + strColumnName + "ID FROM " + strColumnName + "マスタ WHERE " + strColumnName + " = " + MainModule.GetDataString(strValue, t) + strRowID);
							if (dt.Rows.Count != 0) {
								MessageBox.Show(strValue + " は既に登録されています。", "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return true;
							}
							break;
					}
				}
			}

			return false;
		}
		/// <summary>
		/// Each non-empty RichTextBox in the filter group adds "Tag LIKE '%text%'", with its Tag
		/// naming the column, and the clauses are joined with AND. For example, Tag 氏名 with text 山
		/// gives 氏名 LIKE '%山%'.
		/// </summary>
		private void SetRowFilter()
		{
			// グループによるフィルター
			string strFilter = "";
			foreach (object o in gbDatabaseFilter.Controls) {
				// フィルターテキストボックスによるフィルター
				if (o.GetType() != typeof(RichTextBox)) {
					continue;
				}

				RichTextBox rt = (RichTextBox)o;
				if (rt.Text.Equals("")) {
					continue;
				}

				if (!strFilter.Equals("")) {
					strFilter += " AND ";
				}
				strFilter += rt.Tag.ToString() + " LIKE '%" + rt.Text.Replace("'", "''") + "%'";
			}

			if (lbDatabaseTable.Text.Equals("選手")) {
				// 選手情報の場合
				ComboBox cb = (ComboBox)gbDatabaseFilter.Controls["cbFilter"];
				// グループ
				if (cb.SelectedIndex != 0) {
					if (!strFilter.Equals(""))
						strFilter += " AND ";
					strFilter += "グループID = " + MainModule.GetValuefromSQL("SELECT グループID FROM グループマスタ WHERE グループ = '" + cb.Text.Replace("'", "''") + "'").ToString();
				}
			}

			((DataTable)dgvDatabase.DataSource).DefaultView.RowFilter = strFilter;
		}
		// SplitContainerでのサイズ設定
		private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// With no views in the selector, the move is neither saved nor copied to the other
			// containers.
			if (tscbSelectView.Items.Count == 0) {
				return;
			}

			SplitContainer sp = (SplitContainer)sender;
			// The lower pane height is the container height minus the splitter distance, capped at
			// 200. For example, 600 − 350 = 250, which becomes 200.
			int intHeight = sp.Height - sp.SplitterDistance;
			if (intHeight > 200) {
				intHeight = 200;
			}
			// The height is stored and written to file before it is applied, so all three view
			// containers keep the same lower pane height.
			Settings.Instance.ViewLapHeight = intHeight;

			// 保存ファイル出力
			Settings.SaveToBinaryFile();

			// 個人・レース用
			scBesttimeView1.SplitterDistance = scBesttimeView1.Height - intHeight;
			scIndivisualView1.SplitterDistance = scIndivisualView1.Height - intHeight;
			scRaceView1.SplitterDistance = scRaceView1.Height - intHeight;
		}

		// 大会情報に新規行を挿入しようとしたときの挙動
		private void dgv_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			// Shared by both record grids: the individual grid requires its 大会 key and the race
			// grid its 選手 key before record cells can be edited.
			DataGridViewEX dgv = (DataGridViewEX)sender;
			string strColName = "";

			if (dgv == dgvIndivisual) {
				strColName = "大会";
			} else {
				strColName = "選手";
			}

			// Columns past intFrozenIndex hold records; editing them is cancelled while the row's
			// required key ID is still DBNull.
			if (dgv.CurrentCell.ColumnIndex > intFrozenIndex & dgv.CurrentRow.Cells[strColName + "ID"].Value == DBNull.Value) {
				MessageBox.Show(strColName + "情報が入力されていません。入力後、記録の入力を行ってください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			} else {
				// Fills foreign keys that are still DBNull. The individual grid takes 選手ID from
				// the selected player. The race grid gets 性別ID 1 and takes 大会ID from the selected
				// race.
				if (dgv == dgvIndivisual) {
					// 個人データ - 選手ID を設定
					if (dgv.Rows[e.RowIndex].Cells["選手ID"].Value == DBNull.Value)
						dgv.Rows[e.RowIndex].Cells["選手ID"].Value = lbIndivisualName.SelectedValue;
				} else {
					// レースデータ - 性別ID と大会ID を設定
					if (dgv.Rows[e.RowIndex].Cells["性別ID"].Value == DBNull.Value)
						dgv.Rows[e.RowIndex].Cells["性別ID"].Value = 1;
					if (dgv.Rows[e.RowIndex].Cells["大会ID"].Value == DBNull.Value)
						dgv.Rows[e.RowIndex].Cells["大会ID"].Value = lbRaceName.SelectedValue;
				}
				// The status text stays until DataGridViewEX_CellEndEdit clears it.
				tsStatusLabel.Text = CANCEL_STRING;
			}
		}

		// テキスト入力時自動補完対応
		private void dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			string strCurrentcolumn = "";

			if (dgv == dgvIndivisual) {
				strCurrentcolumn = "大会";
			} else {
				strCurrentcolumn = "氏名";
			}
			// The name column suggests from acSource1, and the individual grid's 会場 column
			// suggests from acSource2. Both casts expect a text box editing control.
			if (dgv.CurrentCell.ColumnIndex == dgv.Columns[strCurrentcolumn].Index) {
				DataGridViewTextBoxEditingControl txt = (DataGridViewTextBoxEditingControl)e.Control;
				// 大会名 or 氏名
				txt.AutoCompleteMode = AutoCompleteMode.Suggest;
				txt.AutoCompleteSource = AutoCompleteSource.CustomSource;
				txt.AutoCompleteCustomSource = acSource1;
			} else if (dgv == dgvIndivisual && dgv.CurrentCell.ColumnIndex == dgvIndivisual.Columns["会場"].Index) {
				DataGridViewTextBoxEditingControl txt = (DataGridViewTextBoxEditingControl)e.Control;
				// 会場
				txt.AutoCompleteMode = AutoCompleteMode.Suggest;
				txt.AutoCompleteSource = AutoCompleteSource.CustomSource;
				txt.AutoCompleteCustomSource = acSource2;
			}
		}

		// 大会情報の行の検証
		private void dgv_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			string strColName = "";

			if (dgv == dgvIndivisual) {
				strColName = "大会";
			} else {
				strColName = "選手";
			}

			// 空の行のとき無視
			if (dgv.CurrentRow.IsNewRow) {
				return;
			} else if (dgv.CurrentRow.Cells[strColName + "ID"].Value == DBNull.Value) {
				// 入力を強制する大会・選手列が未入力である場合
				MessageBox.Show(strColName + "情報の入力が完了していません。（ESCキーでキャンセル）", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			} else if (dgv.CurrentRow.Cells[strColName + "ID"].Value != null) {
				// 現在のキー IDを保存
				intKeyID = Convert.ToInt32(dgv.CurrentRow.Cells[strColName + "ID"].Value);
			}
		}

		// 個人・レースラップタイムをには新規行を挿入できる
		private void dgvLap_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
		{
			DataGridViewEX dgv;
			DataGridViewEX dgvLap = (DataGridViewEX)sender;

			// 親ビューへの参照
			if (dgvLap.Name.Equals("dgvIndivisualLap")) {
				dgv = dgvIndivisual;
			} else {
				dgv = dgvRace;
			}

			// With Tag "-1", the event ID is found from the header text of the parent's current
			// column. The record ID then comes from the parent row's 大会ID and 選手ID plus that event
			// ID. No match resets Tag to "-1", so the next new row tries again.
			if (dgvLap.Tag.ToString().Equals("-1")) {
				// 競技ID取得
				string strDisciplineID = MainModule.GetIDfromName("競技DB", new string[] { "競技" }, new string[] { dgv.Columns[dgv.CurrentCell.ColumnIndex].HeaderText }, new Type[] { typeof(string) });

				// 現在の記録IDを算出
				dgvLap.Tag = Convert.ToString(MainModule.GetValuefromSQL("SELECT 記録ID FROM 記録DB WHERE 大会ID = " + dgv.CurrentRow.Cells["大会ID"].Value.ToString() + " AND 選手ID = " + dgv.CurrentRow.Cells["選手ID"].Value.ToString() + " AND 競技ID = " + strDisciplineID));

				// 既に同一条件のレースが登録されていない場合対応
				if (dgvLap.Tag.Equals("")) {
					dgvLap.Tag = "-1";
				}
			}
			// A new lap row gets the record ID, lane 1, and the parent cell's time as 記録.
			e.Row.Cells["記録ID"].Value = dgvLap.Tag;

			// 初期値を代入
			if (dgvLap == dgvIndivisualLap) {
				if (dgvIndivisual.CurrentCell == null) {
					return;
				}
				e.Row.Cells["レーンID"].Value = 1;
				e.Row.Cells["記録"].Value = dgvIndivisual.CurrentCell.Value;

				// 距離を算出
				int intDiscipline = Convert.ToInt32(MainModule.GetValuefromSQL("SELECT 距離 FROM 競技情報 WHERE 距離 = " + dgvIndivisual.Columns[dgvIndivisual.CurrentCell.ColumnIndex].HeaderText.Replace("m", "")));
				// 同一距離列が存在する場合
				if (dgvLap.Columns.Contains(intDiscipline.ToString())) {
					e.Row.Cells[intDiscipline.ToString()].Value = dgvIndivisual.CurrentCell.Value;
				}
			} else {
				if (dgvRace.CurrentCell == null) {
					return;
				}
				e.Row.Cells["レーンID"].Value = 1;
				e.Row.Cells["記録"].Value = dgvRace.CurrentCell.Value;

				// 距離を算出
				int intDiscipline = Convert.ToInt32(MainModule.GetValuefromSQL("SELECT 距離 FROM 競技情報 WHERE 距離 = " + dgvRace.Columns[dgvRace.CurrentCell.ColumnIndex].HeaderText.Replace("m", "")));
				// 同一距離列が存在する場合
				if (dgvLap.Columns.Contains(intDiscipline.ToString())) {
					e.Row.Cells[intDiscipline.ToString()].Value = dgvRace.CurrentCell.Value;
				}
			}
		}

		private void dgvLap_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;

			// レースを新規作成することはできない
			if (e.ColumnIndex > dgv.Columns["記録"].Index & (dgv.CurrentRow.Cells["レースID"].Value == DBNull.Value | dgv.CurrentRow.Cells["レーンID"].Value == DBNull.Value)) {
				MessageBox.Show("レース情報が入力されていません。入力後、記録の入力を行ってください。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			} else {
				DataGridViewEX dgvParent = null;

				// 親ビューへの参照
				if (dgv == dgvIndivisualLap) {
					dgvParent = dgvIndivisual;
				} else {
					dgvParent = dgvRace;
				}

				// Any empty cell gets a default: lane 1, record ID from Tag, and 記録 plus the last
				// column both from the parent's current cell.
				if (dgv.Rows[e.RowIndex].Cells["レーンID"].Value == DBNull.Value)
					dgv.Rows[e.RowIndex].Cells["レーンID"].Value = 1;
				if (dgv.Rows[e.RowIndex].Cells["記録ID"].Value == DBNull.Value)
					dgv.Rows[e.RowIndex].Cells["記録ID"].Value = dgv.Tag;
				if (dgv.Rows[e.RowIndex].Cells["記録"].Value == DBNull.Value)
					dgv.Rows[e.RowIndex].Cells["記録"].Value = dgvParent.CurrentCell.Value;
				if (dgv.Rows[e.RowIndex].Cells[dgv.Columns.Count - 1].Value == DBNull.Value)
					dgv.Rows[e.RowIndex].Cells[dgv.Columns.Count - 1].Value = dgvParent.CurrentCell.Value;

				tsStatusLabel.Text = CANCEL_STRING;
			}
		}

		// 入力終了：STATUSBAR のテキストを削除
		private void DataGridViewEX_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			tsStatusLabel.Text = "";
		}

		// 入力データを検証する
		private void dgvLap_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;

			// MainModule.GetDatabaseValue converts the text using the column name and whether it
			// is a lap column. An empty result is stored as DBNull, and lap columns become Single.
			e.Value = MainModule.GetDatabaseValue(e.Value, dgv.Columns[e.ColumnIndex].Name, dgv.CurrentCell.ColumnIndex > dgv.Columns["記録"].Index);

			if (e.Value.Equals("")) {
				e.Value = DBNull.Value;
			} else if (dgv.CurrentCell.ColumnIndex > dgv.Columns["記録"].Index) {
				// 記録列の値を Single 型に変換する
				e.Value = Convert.ToSingle(e.Value);
			}

			// Marking parsing as applied keeps the grid from running its own conversion on the
			// value.
			e.ParsingApplied = true;
		}

		// 入力値の検証：最小値・最大値の設定
		private void dgvLap_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			DataGridViewEX dgv = (DataGridViewEX)sender;
			// Unchanged cells are not checked. CheckError returns an empty string when the value
			// is valid; otherwise cancelling keeps focus in the cell.
			if (!dgv.IsCurrentCellDirty) {
				return;
			}

			// 入力チェック
			string strValue = Convert.ToString(MainModule.GetDatabaseValue(e.FormattedValue, dgv.Columns[e.ColumnIndex].Name, dgv.CurrentCell.ColumnIndex > dgv.Columns["記録"].Index));

			string strError = MainModule.CheckError(dgv.Columns[e.ColumnIndex].Name, strValue, dgv.CurrentCell.ColumnIndex > dgv.Columns["記録"].Index);
			if (!strError.Equals("")) {
				MessageBox.Show(strError, "入力エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}

		// ラップタイムの行検証
		private void dgvLap_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
		{
			DataGridViewEX dgvLap = (DataGridViewEX)sender;
			// An empty Tag means no record context, so the row is not validated.
			if (dgvLap.Tag.ToString().Equals(""))
				return;

			// 親ビューへの参照
			DataGridViewEX dgv = null;
			if (dgvLap == dgvIndivisualLap) {
				dgv = dgvIndivisual;
			} else {
				dgv = dgvRace;
			}

			if (dgv.CurrentCell == null) {
				return;
			}

			// 現在の選手・レースのラップIDを保存
			intLapKeyID = 0;
			if (dgvLap.CurrentRow.Cells["レースID"].Value != DBNull.Value)
				intLapKeyID = Convert.ToInt32(dgvLap.CurrentRow.Cells["レースID"].Value) * 10 + Convert.ToInt32(dgvLap.CurrentRow.Cells["レーンID"].Value);

			if (dgvLap.CurrentRow.Cells["レースID"].Value == DBNull.Value) {
				// 空白のとき無視
				return;
			}

			// 現在の種目の最終距離を取得 - 最終距離が空白の場合、エラーを出力
			string discipline = Convert.ToString(MainModule.GetValuefromSQL("SELECT 距離 FROM 競技情報 WHERE 競技ID = " + dgv.Columns[dgv.CurrentCell.ColumnIndex].Name));
			if (dgvLap.CurrentRow.Cells[discipline].Value == DBNull.Value) {
				MessageBox.Show("ラップタイムの最終記録が入力されていません。（ESCキーでキャンセル）", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			} else if (dgvLap.CurrentRow.Cells["レースID"].Value == null | dgvLap.CurrentRow.Cells["レーンID"].Value == null) {
				return;
			} else {
				// 同一条件のレース・レーンが存在するかどうかを判定
				// Every other row is compared on race ID and lane ID together, so the same race
				// and lane can appear only once in the lap list.
				foreach (DataGridViewRow row in dgvLap.Rows) {
					// 現在の行
					if (row == dgvLap.CurrentRow) {
						continue;
					} else if (dgvLap.CurrentRow.Cells["レースID"].Value.Equals(row.Cells["レースID"].Value) & dgvLap.CurrentRow.Cells["レーンID"].Value.Equals(row.Cells["レーンID"].Value)) {
						// レースIDとレーンIDが一致
						MessageBox.Show("このレースは既に一覧に存在します。（ESCキーでキャンセル）", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
						e.Cancel = true;
						return;
					}
				}
			}
		}
	}
}
