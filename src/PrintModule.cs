using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	// 印刷：表示中の画面の一覧（グラフ画面ではグラフ）
	static class PrintModule
	{
		// 印刷する一覧：Tag は題名（画面名、表示内容）
		public static DataGridViewEX dgvPrint;
		// グラフ画面：チェックされた距離をグラフにする
		public static ToolStripMenuItem miPrint;
	}
}
