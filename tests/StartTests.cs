/*
 * Starts the form on a database file that doesn't exist yet, checks it gets created, then checks
 * that each view index shows only its own grid inside the form's first control.
 */
using System.IO;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class StartTests
{
	[Fact]
	public void OpensOnAFreshDatabaseAndShowsEachView()
	{
		using (Helper h = new Helper()) {
			h.Start();
			Assert.True(File.Exists(Path.Combine(h.Folder, "test.accdb")));
			string[] grids = { "dgvBesttime", "dgvIndivisual", "dgvRace", "dgvGraphName", "dgvEvent", "dgvDatabase" };
			for (int i = 0; i < grids.Length; i++) {
				h.SelectView(i);
				Control front = h.Form.Controls[0];
				foreach (string grid in grids) {
					Assert.Equal(grid == grids[i], front.Contains(h.Find<Control>(grid)));
				}
			}
		}
	}
}
