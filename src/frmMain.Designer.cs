using System.Drawing;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	partial class frmMain
	{
		private MenuStrip msMain;
		private ToolStripMenuItem miView;
		private ToolStripMenuItem tsmiPrint;
		private ToolStripComboBox tscbSelectView;
		private StatusStrip ssStatus;
		private ToolStripStatusLabel tsStatusLabel;
		private ToolStripProgressBar tsProgressBar;
		private Panel[] pnlViews;
		private SplitContainer scBesttimeView1, scIndivisualView1, scRaceView1;
		private DataGridViewEX dgvBesttime, dgvIndivisual, dgvIndivisualLap, dgvRace, dgvRaceLap, dgvGraphName, dgvEvent, dgvDatabase;
		private ComboBox cbBesttimeSex, cbRaceSex, cbEventSex, cbEventEvent;
		private ListBox lbIndivisualName, lbRaceName, lbDatabaseTable;
		private MaskedTextBox mtxtGraphScope1, mtxtGraphScope2, mtxtGraphRecord1, mtxtGraphRecord2;
		private GroupBox gbDatabaseFilter;

		private static T Named<T>(T c, string strName) where T : Control
		{
			c.Name = strName;
			return c;
		}

		private static DataGridViewEX NewGrid(string strName, bool isReadOnly)
		{
			DataGridViewEX dgv = Named(new DataGridViewEX(), strName);
			dgv.ReadOnly = isReadOnly;
			dgv.AllowUserToAddRows = !isReadOnly;
			dgv.AllowUserToDeleteRows = false;
			dgv.Tag = "";
			return dgv;
		}

		private static ComboBox NewComboBox(string strName, params object[] items)
		{
			ComboBox cb = Named(new ComboBox(), strName);
			cb.DropDownStyle = ComboBoxStyle.DropDownList;
			cb.Items.AddRange(items);
			if (items.Length > 0) {
				cb.SelectedIndex = 0;
			}
			return cb;
		}

		private static SplitContainer NewSplit(string strName, Control top, Control bottom)
		{
			SplitContainer sc = Named(new SplitContainer(), strName);
			sc.Orientation = Orientation.Horizontal;
			top.Dock = DockStyle.Fill;
			sc.Panel1.Controls.Add(top);
			if (bottom != null) {
				bottom.Dock = DockStyle.Fill;
				sc.Panel2.Controls.Add(bottom);
			}
			return sc;
		}

		// 1 画面分のパネル：fill は残り全体、left は左端、top の各コントロールは上端に並ぶ
		private static Panel NewView(Control fill, Control left, params Control[] top)
		{
			Panel pnl = new Panel { Dock = DockStyle.Fill };
			fill.Dock = DockStyle.Fill;
			pnl.Controls.Add(fill);
			if (top.Length > 0) {
				FlowLayoutPanel flp = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
				flp.Controls.AddRange(top);
				pnl.Controls.Add(flp);
			}
			if (left != null) {
				left.Dock = DockStyle.Left;
				left.Width = 200;
				pnl.Controls.Add(left);
			}
			return pnl;
		}

		private void InitializeComponent()
		{
			string[] sexes = { "すべて", "男", "女" };
			dgvBesttime = NewGrid("dgvBesttime", true);
			dgvIndivisual = NewGrid("dgvIndivisual", false);
			dgvIndivisualLap = NewGrid("dgvIndivisualLap", false);
			dgvRace = NewGrid("dgvRace", false);
			dgvRaceLap = NewGrid("dgvRaceLap", false);
			dgvGraphName = NewGrid("dgvGraphName", true);
			dgvGraphName.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dgvEvent = NewGrid("dgvEvent", true);
			dgvDatabase = NewGrid("dgvDatabase", false);
			cbBesttimeSex = NewComboBox("cbBesttimeSex", sexes);
			cbRaceSex = NewComboBox("cbRaceSex", sexes);
			cbEventSex = NewComboBox("cbEventSex", sexes);
			cbEventEvent = NewComboBox("cbEventEvent");
			lbIndivisualName = Named(new ListBox(), "lbIndivisualName");
			lbRaceName = Named(new ListBox(), "lbRaceName");
			lbDatabaseTable = Named(new ListBox(), "lbDatabaseTable");
			lbDatabaseTable.Items.AddRange(new object[] { "選手", "大会", "競技", "グループ", "会場", "距離", "レース" });
			mtxtGraphScope1 = Named(new MaskedTextBox("0000/00/00"), "mtxtGraphScope1");
			mtxtGraphScope2 = Named(new MaskedTextBox("0000/00/00"), "mtxtGraphScope2");
			mtxtGraphRecord1 = Named(new MaskedTextBox(), "mtxtGraphRecord1");
			mtxtGraphRecord2 = Named(new MaskedTextBox(), "mtxtGraphRecord2");
			scBesttimeView1 = NewSplit("scBesttimeView1", dgvBesttime, null);
			scIndivisualView1 = NewSplit("scIndivisualView1", dgvIndivisual, dgvIndivisualLap);
			scRaceView1 = NewSplit("scRaceView1", dgvRace, dgvRaceLap);

			gbDatabaseFilter = Named(new GroupBox { Text = "絞り込み（氏名・ﾌﾘｶﾞﾅ・グループ）", Size = new Size(560, 50) }, "gbDatabaseFilter");
			gbDatabaseFilter.Controls.Add(new RichTextBox { Tag = "氏名", Multiline = false, Bounds = new Rectangle(8, 20, 160, 22) });
			gbDatabaseFilter.Controls.Add(new RichTextBox { Tag = "ﾌﾘｶﾞﾅ", Multiline = false, Bounds = new Rectangle(176, 20, 160, 22) });
			gbDatabaseFilter.Controls.Add(NewComboBox("cbFilter"));
			gbDatabaseFilter.Controls["cbFilter"].Bounds = new Rectangle(344, 20, 160, 22);

			pnlViews = new Panel[] {
				NewView(scBesttimeView1, null, new Label { Text = "性別", AutoSize = true }, cbBesttimeSex),
				NewView(scIndivisualView1, lbIndivisualName),
				NewView(scRaceView1, lbRaceName, new Label { Text = "性別", AutoSize = true }, cbRaceSex),
				NewView(dgvGraphName, null, new Label { Text = "期間", AutoSize = true }, mtxtGraphScope1, mtxtGraphScope2, new Label { Text = "記録（秒）", AutoSize = true }, mtxtGraphRecord1, mtxtGraphRecord2),
				NewView(dgvEvent, null, new Label { Text = "種目", AutoSize = true }, cbEventEvent, new Label { Text = "性別", AutoSize = true }, cbEventSex),
				NewView(dgvDatabase, lbDatabaseTable, gbDatabaseFilter),
			};

			tscbSelectView = new ToolStripComboBox { Name = "tscbSelectView", DropDownStyle = ComboBoxStyle.DropDownList };
			tscbSelectView.Items.AddRange(new object[] { "ベストタイム", "個人", "レース", "グラフ", "種目", "データベース" });
			miView = new ToolStripMenuItem("表示(&V)") { Name = "miView" };
			tsmiPrint = new ToolStripMenuItem("印刷(&P)") { Name = "tsmiPrint" };
			msMain = new MenuStrip();
			msMain.Items.AddRange(new ToolStripItem[] { tscbSelectView, miView, tsmiPrint });
			tsStatusLabel = new ToolStripStatusLabel { Name = "tsStatusLabel" };
			tsProgressBar = new ToolStripProgressBar { Name = "tsProgressBar", Visible = false };
			ssStatus = Named(new StatusStrip(), "ssStatus");
			ssStatus.Items.AddRange(new ToolStripItem[] { tsStatusLabel, tsProgressBar });

			Controls.AddRange(pnlViews);
			Controls.AddRange(new Control[] { ssStatus, msMain });
			MainMenuStrip = msMain;
			ClientSize = new Size(1000, 680);
			Text = "ベストタイム管理";
			Name = "frmMain";

			// イベント
			Load += frmMain_Load;
			tscbSelectView.SelectedIndexChanged += tscbSelectView_SelectedIndexChanged;
			tsmiPrint.Click += tsmiPrint_Click;
			cbBesttimeSex.SelectedIndexChanged += SetdgvBesttime;
			lbIndivisualName.SelectedIndexChanged += SetdgvIndivisual;
			lbRaceName.SelectedIndexChanged += SetdgvRace;
			cbRaceSex.SelectedIndexChanged += SetdgvRace;
			cbEventEvent.SelectedIndexChanged += SetdgvEvent;
			cbEventSex.SelectedIndexChanged += SetdgvEvent;
			lbDatabaseTable.SelectedIndexChanged += SetdgvDatabase;
			dgvDatabase.CellValidating += dgvDatabase_CellValidating;
			dgvDatabase.RowValidated += dgvDatabase_RowValidated;
			gbDatabaseFilter.Controls[0].TextChanged += DatabaseFilter_Changed;
			gbDatabaseFilter.Controls[1].TextChanged += DatabaseFilter_Changed;
			((ComboBox)gbDatabaseFilter.Controls["cbFilter"]).SelectedIndexChanged += DatabaseFilter_Changed;
			foreach (SplitContainer sc in new SplitContainer[] { scBesttimeView1, scIndivisualView1, scRaceView1 }) {
				sc.SplitterMoved += SplitContainer_SplitterMovedOnce;
			}
			foreach (DataGridViewEX dgv in new DataGridViewEX[] { dgvIndivisual, dgvRace }) {
				dgv.CellBeginEdit += dgv_CellBeginEdit;
				dgv.EditingControlShowing += dgv_EditingControlShowing;
				dgv.RowValidating += dgv_RowValidating;
				dgv.RowValidated += dgv_RowValidated;
				dgv.CellValueChanged += dgv_CellValueChanged;
				dgv.CurrentCellChanged += dgv_CurrentCellChanged;
			}
			foreach (DataGridViewEX dgv in new DataGridViewEX[] { dgvIndivisualLap, dgvRaceLap }) {
				dgv.DefaultValuesNeeded += dgvLap_DefaultValuesNeeded;
				dgv.CellBeginEdit += dgvLap_CellBeginEdit;
				dgv.CellParsing += dgvLap_CellParsing;
				dgv.CellValidating += dgvLap_CellValidating;
				dgv.RowValidating += dgvLap_RowValidating;
				dgv.RowValidated += dgvLap_RowValidated;
			}
			foreach (DataGridViewEX dgv in new DataGridViewEX[] { dgvIndivisual, dgvRace, dgvIndivisualLap, dgvRaceLap }) {
				dgv.CellEndEdit += DataGridViewEX_CellEndEdit;
				dgv.ColumnWidthChanged += dgv_ColumnWidthChanged;
			}
		}
	}
}
