/*
 * Counts print preview pages for the best-time grid and the graph. The constructor gives 80
 * skaters one 500m time each, from 40.1 (i = 1) to 48.0 (i = 80) in steps of 0.1. Pages clicks the
 * 印刷 item, closing any box it shows, then prints PrintModule's document through a
 * PreviewPrintController and counts the rendered pages.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;
using Xunit;

public class PrintTests : IDisposable
{
	private Helper h = new Helper();

	public PrintTests()
	{
		MainModule.ExecuteSQL("INSERT INTO 大会DB (大会, 日付) VALUES ('春季大会', ?)", new DateTime(2026, 4, 5));
		MainModule.ExecuteSQL("INSERT INTO 競技DB (競技, 距離) VALUES ('500m', 500), ('1000m', 1000)");
		for (int i = 1; i <= 80; i++) {
			MainModule.ExecuteSQL("INSERT INTO 選手DB (氏名, 性別ID) VALUES (?, 1)", "選手" + i);
			MainModule.ExecuteSQL("INSERT INTO 記録DB (大会ID, 選手ID, 競技ID, 記録) VALUES (1, ?, 1, 40 + ?)", i, i / 10.0);
		}
		h.Start();
	}

	public void Dispose() { h.Dispose(); }

	// The preview the 印刷 menu shows, and the pages it holds.
	private int Pages()
	{
		h.CloseMessageBox(() => h.Form.MainMenuStrip.Items["tsmiPrint"].PerformClick());
		PrintDocument pd = PrintModule.GetPrintDocument();
		PreviewPrintController controller = new PreviewPrintController();
		pd.PrintController = controller;
		pd.Print();
		return controller.GetPreviewPageInfo().Length;
	}

	[Fact]
	public void AGridLongerThanAPageGoesOnToASecondPage()
	{
		Assert.Equal(2, Pages());
		// Eighty rows overflow one page; dgvPrint's Tag holds the title and an empty second
		// string.
		Assert.Equal(new[] { "ベストタイム", "" }, (string[])PrintModule.dgvPrint.Tag);
	}

	[Fact]
	public void TheGraphHasAPagePerTickedDistance()
	{
		h.SelectView(3);
		h.Find<DataGridView>("dgvGraphName").SelectAll();
		// With every skater selected, each of the two ticked events makes a page; unticking the
		// second leaves one.
		Assert.Equal(2, Pages());
		((ToolStripMenuItem)h.Form.MainMenuStrip.Items["miView"]).DropDownItems[1].PerformClick();
		Assert.Equal(1, Pages());
	}
}
