/*
 * Checks that times typed into the individual view (1) and the race view (2) reach 記録DB. The
 * constructor seeds venue 1, tournament 1 there, two skaters of sex IDs 1 and 2, and events 500m
 * (ID 1) and 1000m (ID 2), whose grid columns are named "1" and "2". Leaving a row saves it.
 */
using System;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class RecordTests : IDisposable
{
	private Helper h = new Helper();

	public RecordTests()
	{
		MainModule.ExecuteSQL("INSERT INTO 会場マスタ (会場) VALUES ('リンクA')");
		MainModule.ExecuteSQL("INSERT INTO 大会DB (大会, 日付, 会場ID) VALUES ('春季大会', ?, 1)", new DateTime(2026, 4, 5));
		MainModule.ExecuteSQL("INSERT INTO 選手DB (氏名, ﾌﾘｶﾞﾅ, 性別ID) VALUES ('山田太郎', 'ﾔﾏﾀﾞ', 1), ('鈴木花子', 'ｽｽﾞｷ', 2)");
		MainModule.ExecuteSQL("INSERT INTO 競技DB (競技, 距離) VALUES ('500m', 500), ('1000m', 1000)");
		h.Start();
	}

	public void Dispose() { h.Dispose(); }

	private object Record(int skater, int discipline)
	{
		return MainModule.GetValuefromSQL("SELECT 記録 FROM 記録DB WHERE 大会ID = 1 AND 選手ID = ? AND 競技ID = ?", skater, discipline);
	}

	[Fact]
	public void IndividualRowLinksTheTournamentAndSavesTimes()
	{
		h.SelectView(1);
		// Given as a long to match the Int64 IDs the SQLite layer returns.
		h.Find<ListBox>("lbIndivisualName").SelectedValue = 1L;
		DataGridView dgv = h.Find<DataGridView>("dgvIndivisual");
		h.Type(dgv, 0, "大会", "春季大会");
		h.Type(dgv, 0, "日付", "2026/04/05");
		h.Type(dgv, 0, "会場", "リンクA");
		h.Type(dgv, 0, "1", "41.23");
		h.Type(dgv, 0, "2", "83.45");
		dgv.CurrentCell = dgv.Rows[1].Cells["大会"];
		Assert.Equal(41.23, Record(1, 1));
		Assert.Equal(83.45, Record(1, 2));
		h.Type(dgv, 0, "2", "");
		dgv.CurrentCell = dgv.Rows[1].Cells["大会"];
		// A cleared time leaves nothing to read, so the lookup gives an empty string.
		Assert.Equal("", Record(1, 2));
	}

	[Fact]
	public void IndividualTimeBeforeTheTournamentIsRefused()
	{
		h.SelectView(1);
		DataGridView dgv = h.Find<DataGridView>("dgvIndivisual");
		dgv.CurrentCell = dgv.Rows[0].Cells["1"];
		// A row without a tournament refuses a time with the エラー box and doesn't enter edit mode.
		Assert.Equal("エラー", h.CloseMessageBox(() => dgv.BeginEdit(true)));
		Assert.False(dgv.IsCurrentCellInEditMode);
	}

	[Fact]
	public void RaceRowFindsTheSkaterByNameAndSavesTimes()
	{
		MainModule.ExecuteSQL("INSERT INTO 記録DB (大会ID, 選手ID, 競技ID, 記録) VALUES (1, 1, 1, 41.23)");
		h.SelectView(2);
		DataGridView dgv = h.Find<DataGridView>("dgvRace");
		Assert.Equal("山田太郎", dgv.Rows[0].Cells["氏名"].Value);
		// Typing the second skater's name finds ID 2, under which the time is saved.
		h.Type(dgv, 1, "氏名", "鈴木花子");
		h.Type(dgv, 1, "1", "45.67");
		dgv.CurrentCell = dgv.Rows[0].Cells["氏名"];
		Assert.Equal(45.67, Record(2, 1));
		h.Find<ComboBox>("cbRaceSex").SelectedItem = "男";
		Assert.Equal(1, dgv.Rows.Count - 1);
	}
}
