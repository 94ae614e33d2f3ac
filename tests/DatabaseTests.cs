/*
 * Drives the database view through Helper, typing into its grid as a user would and then reading
 * the tables through MainModule. The constructor opens view 5 and keeps its grid, and Table
 * switches the table that grid edits. Each test starts on an empty database, and the filter test's
 * inserts refer to IDs 1 and 2, counting on that fresh numbering.
 */
using System;
using System.Data;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class DatabaseTests : IDisposable
{
	/// <summary>
	/// Built in the field initializer, before the constructor body runs, so MainModule already
	/// points at this test's database when Start creates the form.
	/// </summary>
	private Helper h = new Helper();
	private DataGridView dgv;

	public DatabaseTests()
	{
		h.Start();
		h.SelectView(5);
		dgv = h.Find<DataGridView>("dgvDatabase");
	}

	public void Dispose() { h.Dispose(); }

	private void Table(string name)
	{
		h.Find<ListBox>("lbDatabaseTable").SelectedItem = name;
		Application.DoEvents();
	}

	private void AddSkater(int row, string name, string kana, string birth, string sex, string group)
	{
		h.Type(dgv, row, "氏名", name);
		h.Type(dgv, row, "ﾌﾘｶﾞﾅ", kana);
		h.Type(dgv, row, "生年月日", birth);
		h.Type(dgv, row, "性別", sex);
		h.Type(dgv, row, "グループ", group);
	}

	[Fact]
	public void SavesRowsAndRefusesDuplicates()
	{
		Table("グループ");
		h.Type(dgv, 0, "グループ", "A組");
		h.Type(dgv, 1, "グループ", "B組");
		// A repeated group name must raise the 入力エラー box and leave the cell in edit mode;
		// CancelEdit drops it before the table changes.
		Assert.Equal("入力エラー", h.CloseMessageBox(() => h.Type(dgv, 2, "グループ", "A組")));
		Assert.True(dgv.IsCurrentCellInEditMode);
		dgv.CancelEdit();
		Table("選手");
		AddSkater(0, "山田太郎", "ﾔﾏﾀﾞﾀﾛｳ", "2001/02/03", "男", "A組");
		AddSkater(1, "鈴木花子", "ｽｽﾞｷﾊﾅｺ", "2002/03/04", "女", "B組");
		h.Type(dgv, 2, "氏名", "山田太郎");
		h.Type(dgv, 2, "ﾌﾘｶﾞﾅ", "ﾔﾏﾀﾞﾀﾛｳ");
		h.Type(dgv, 2, "性別", "男");
		// An unparsable date ends no edit, and it is called without CloseMessageBox, so any box
		// shown here would block the test.
		Assert.False(h.Type(dgv, 2, "生年月日", "abc"));
		// Row 2 now repeats row 0's name, kana, sex and birth date, which is refused as a
		// duplicate.
		Assert.Equal("入力エラー", h.CloseMessageBox(() => h.Type(dgv, 2, "生年月日", "2001/02/03")));
		dgv.CancelEdit();
		DataTable dt = MainModule.GetTableFromSQL("SELECT 氏名, 生年月日, 性別, グループ FROM 選手情報 ORDER BY 選手ID");
		// Only the two accepted skaters reached the table, and the birth date reads back as a
		// DateTime.
		Assert.Equal(2, dt.Rows.Count);
		Assert.Equal(new object[] { "鈴木花子", new DateTime(2002, 3, 4), "女", "B組" }, dt.Rows[1].ItemArray);
		MainModule.ExecuteSQL("INSERT INTO 会場マスタ (会場) VALUES ('中央リンク')");
		Table("大会");
		h.Type(dgv, 0, "大会", "春季大会");
		h.Type(dgv, 0, "日付", "2026/04/05");
		h.Type(dgv, 0, "会場", "中央リンク");
		h.Type(dgv, 1, "大会", "春季大会");
		h.Type(dgv, 1, "会場", "中央リンク");
		Assert.False(h.Type(dgv, 1, "日付", "abc"));
		Assert.Equal("入力エラー", h.CloseMessageBox(() => h.Type(dgv, 1, "日付", "2026/04/05")));
	}

	[Fact]
	public void FilterLeavesMatchingSkaters()
	{
		MainModule.ExecuteSQL("INSERT INTO グループマスタ (グループ) VALUES ('A組'), ('B組')");
		MainModule.ExecuteSQL("INSERT INTO 選手DB (氏名, グループID) VALUES ('山田太郎', 1), ('山本一郎', 2), ('鈴木花子', 2)");
		Table("大会");
		Table("選手");
		GroupBox gb = h.Find<GroupBox>("gbDatabaseFilter");
		gb.Controls[0].Text = "山";
		Assert.Equal(2, dgv.Rows.Count - 1);
		((ComboBox)gb.Controls["cbFilter"]).SelectedIndex = 2;
		Assert.Equal("山本一郎", dgv.Rows[0].Cells["氏名"].Value);
		Assert.Equal(1, dgv.Rows.Count - 1);
		gb.Controls[0].Text = "";
		((ComboBox)gb.Controls["cbFilter"]).SelectedIndex = 0;
		Assert.Equal(3, dgv.Rows.Count - 1);
	}
}
