/*
 * Checks the lap grid that follows the selected cell of the individual view (view 1). The
 * constructor seeds a 1000m event (ID 1) with a stored time of 84.0, a 500m event (ID 2) and two
 * races, then selects column "1" to load that record's laps. Leaving a lap row is what saves it.
 */
using System;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class LapTests : IDisposable
{
	private Helper h = new Helper();
	private DataGridView dgv, lap;

	public LapTests()
	{
		MainModule.ExecuteSQL("INSERT INTO 大会DB (大会, 日付) VALUES ('春季大会', ?)", new DateTime(2026, 4, 5));
		MainModule.ExecuteSQL("INSERT INTO 選手DB (氏名, 性別ID) VALUES ('山田太郎', 1)");
		MainModule.ExecuteSQL("INSERT INTO 競技DB (競技, 距離) VALUES ('1000m', 1000), ('500m', 500)");
		MainModule.ExecuteSQL("INSERT INTO 記録DB (大会ID, 選手ID, 競技ID, 記録) VALUES (1, 1, 1, 84.0)");
		MainModule.ExecuteSQL("INSERT INTO レースマスタ (レース) VALUES ('予選'), ('決勝')");
		h.Start();
		h.SelectView(1);
		dgv = h.Find<DataGridView>("dgvIndivisual");
		lap = h.Find<DataGridView>("dgvIndivisualLap");
		dgv.CurrentCell = dgv.Rows[0].Cells["1"];
	}

	public void Dispose() { h.Dispose(); }

	private double Record()
	{
		return Math.Round(Convert.ToDouble(MainModule.GetValuefromSQL("SELECT 記録 FROM 記録DB")), 2);
	}

	[Fact]
	public void LapsAreSavedAndAFasterFinalLapBecomesTheTime()
	{
		Assert.Equal("1", lap.Tag);
		// For the 1000m event the split columns at indexes 6 to 8 are 400, 800 and 1000, the last
		// being the whole distance.
		Assert.Equal(new[] { "400", "800", "1000" }, new[] { lap.Columns[6].Name, lap.Columns[7].Name, lap.Columns[8].Name });
		h.Type(lap, 0, "レース", "予選");
		h.Type(lap, 0, "400", "28.10");
		h.Type(lap, 0, "800", "57.40");
		h.Type(lap, 0, "1000", "83.10");
		lap.CurrentCell = lap.Rows[1].Cells["レース"];
		// Three splits were saved for record 1, and the 83.10 finish, faster than the stored 84.0,
		// became the time in both the table and the grid.
		Assert.Equal(3L, MainModule.GetValuefromSQL("SELECT COUNT(*) FROM ラップタイムDB WHERE 記録ID = 1"));
		Assert.Equal(83.1, Record());
		Assert.Equal(83.1, Math.Round(Convert.ToDouble(dgv.Rows[0].Cells["1"].Value), 2));
		h.Type(lap, 1, "レース", "決勝");
		h.Type(lap, 1, "1000", "85.00");
		lap.CurrentCell = lap.Rows[0].Cells["レース"];
		// The final's 85.00 is slower than 83.1, so the time stays.
		Assert.Equal(83.1, Record());
		h.Type(lap, 0, "800", "");
		h.Type(lap, 0, "レーン", "アウト");
		lap.CurrentCell = lap.Rows[1].Cells["レース"];
		// With 800 cleared, row 0 keeps two splits, 400 and 1000, both now on lane ID 2, the ID
		// アウト maps to.
		Assert.Equal(2L, MainModule.GetValuefromSQL("SELECT COUNT(*) FROM ラップタイムDB WHERE レーンID = 2"));
	}

	[Fact]
	public void AFinalLapFillsAnEmptyTime()
	{
		dgv.CurrentCell = dgv.Rows[0].Cells["2"];
		h.Type(lap, 0, "レース", "予選");
		h.Type(lap, 0, "500", "41.50");
		lap.CurrentCell = lap.Rows[1].Cells["レース"];
		// Event 2 had no time, so the 500 split, its full distance, fills it.
		Assert.Equal(41.5, Convert.ToDouble(dgv.Rows[0].Cells["2"].Value));
	}

	[Fact]
	public void LapRowsBreakingTheRulesAreRefused()
	{
		lap.CurrentCell = lap.Rows[0].Cells["400"];
		// Editing a split before a race is chosen is refused with the エラー box.
		Assert.Equal("エラー", h.CloseMessageBox(() => lap.BeginEdit(true)));
		h.Type(lap, 0, "レース", "予選");
		Assert.Equal("入力エラー", h.CloseMessageBox(() => h.Type(lap, 0, "400", "abc")));
		lap.CancelEdit();
		Assert.Equal("入力エラー", h.CloseMessageBox(() => h.Type(lap, 0, "400", "0.5")));
		lap.CancelEdit();
		Assert.Equal("エラー", h.CloseMessageBox(() => {
			// Leaving a row whose full-distance split is empty is refused.
			h.Type(lap, 0, "1000", "");
			lap.CurrentCell = lap.Rows[1].Cells["レース"];
		}));
		h.Type(lap, 0, "1000", "83.10");
		lap.CurrentCell = lap.Rows[1].Cells["レース"];
		h.Type(lap, 1, "レース", "予選");
		// A second row with row 0's race is refused when it is left.
		Assert.Equal("エラー", h.CloseMessageBox(() => lap.CurrentCell = lap.Rows[0].Cells["レース"]));
	}
}
