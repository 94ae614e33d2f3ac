/*
 * Checks the best-time view (0), graph view (3), event view (4) and the View menu against seeded
 * records. Column reads one grid column, skipping the new-row placeholder.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class ViewTests : IDisposable
{
	private Helper h = new Helper();

	public ViewTests()
	{
		MainModule.ExecuteSQL("INSERT INTO 大会DB (大会, 日付) VALUES ('春季大会', ?), ('秋季大会', ?)", new DateTime(2026, 4, 5), new DateTime(2026, 10, 5));
		MainModule.ExecuteSQL("INSERT INTO 選手DB (氏名, ﾌﾘｶﾞﾅ, 性別ID) VALUES ('山田', 'ﾔﾏﾀﾞ', 1), ('鈴木', 'ｽｽﾞｷ', 2)");
		MainModule.ExecuteSQL("INSERT INTO 競技DB (競技, 距離) VALUES ('500m', 500), ('1000m', 1000)");
		// Skater 1's 500m times are 42.5 and 41.2 and skater 2's are 40.9 and 43.0, so the bests
		// are 41.2 and 40.9; only skater 1 has a 1000m time, 85.0.
		MainModule.ExecuteSQL("INSERT INTO 記録DB (大会ID, 選手ID, 競技ID, 記録) VALUES (1, 1, 1, 42.5), (2, 1, 1, 41.2), (1, 1, 2, 85.0), (1, 2, 1, 40.9), (2, 2, 1, 43.0)");
		h.Start();
	}

	public void Dispose() { h.Dispose(); }

	private object[] Column(string grid, string column)
	{
		DataGridView dgv = h.Find<DataGridView>(grid);
		return dgv.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[column].Value).ToArray();
	}

	[Fact]
	public void BestTimeShowsEachSkatersFastestTimePerEventAndFiltersBySex()
	{
		Assert.Equal(new object[] { "山田", "鈴木" }, Column("dgvBesttime", "氏名"));
		Assert.Equal(new object[] { 41.2, 40.9 }, Column("dgvBesttime", "1"));
		// The missing 1000m time comes back as DBNull, and times compare as doubles.
		Assert.Equal(new object[] { 85.0, DBNull.Value }, Column("dgvBesttime", "2"));
		h.Find<ComboBox>("cbBesttimeSex").SelectedItem = "女";
		Assert.Equal(new object[] { "鈴木" }, Column("dgvBesttime", "氏名"));
	}

	[Fact]
	public void EventListsTheFastestFirstAndFollowsEventAndSex()
	{
		h.SelectView(4);
		// The first event, 500m, lists each skater's best fastest first: 40.9 ahead of 41.2.
		Assert.Equal(new object[] { "鈴木", "山田" }, Column("dgvEvent", "氏名"));
		Assert.Equal(new object[] { 40.9, 41.2 }, Column("dgvEvent", "記録"));
		h.Find<ComboBox>("cbEventSex").SelectedItem = "男";
		Assert.Equal(new object[] { "山田" }, Column("dgvEvent", "氏名"));
		h.Find<ComboBox>("cbEventEvent").SelectedIndex = 1;
		Assert.Equal(new object[] { 85.0 }, Column("dgvEvent", "記録"));
	}

	[Fact]
	public void GraphKeepsTheSelectedSkaters()
	{
		h.SelectView(3);
		DataGridView dgv = h.Find<DataGridView>("dgvGraphName");
		Assert.Equal(new object[] { "鈴木", "山田" }, Column("dgvGraphName", "氏名"));
		dgv.ClearSelection();
		dgv.Rows[1].Selected = true;
		h.SelectView(0);
		// Leaving the graph view and coming back keeps the row selection.
		h.SelectView(3);
		Assert.Equal(new object[] { "山田" }, dgv.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Cells["氏名"].Value).ToArray());
	}

	[Fact]
	public void ViewMenuHidesAndShowsEventColumns()
	{
		ToolStripMenuItem miView = (ToolStripMenuItem)h.Form.MainMenuStrip.Items["miView"];
		// The menu holds one item per event, an item with empty text and すべて表示, which shows every
		// column again.
		Assert.Equal(new[] { "500m", "1000m", "", "すべて表示" }, miView.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
		DataGridView dgv = h.Find<DataGridView>("dgvBesttime");
		miView.DropDownItems[1].PerformClick();
		Assert.False(dgv.Columns["2"].Visible);
		miView.DropDownItems[3].PerformClick();
		Assert.True(dgv.Columns["2"].Visible);
	}
}
