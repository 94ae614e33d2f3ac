using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BESTTIME_MASTER_for_RINK;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own database and settings file, and the window as the program starts it.
public class Helper : IDisposable
{
	public frmMain Form;
	public string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

	public Helper()
	{
		Directory.CreateDirectory(Folder);
		MainModule.Provider = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + Path.Combine(Folder, "test.accdb");
		Settings.FileName = Path.Combine(Folder, "Settings.bin");
		Settings.Instance = new Settings();
	}

	public void Start()
	{
		Form = new frmMain();
		Form.Show();
		Application.DoEvents();
	}

	public T Find<T>(string name) where T : class
	{
		return Form.Controls.Find(name, true)[0] as T;
	}

	public void SelectView(int index)
	{
		((ToolStripComboBox)Form.MainMenuStrip.Items["tscbSelectView"]).SelectedIndex = index;
		Application.DoEvents();
	}

	// Types text into a cell as a user would and ends the edit; returns whether the edit ended.
	public bool Type(DataGridView dgv, int row, string column, string text)
	{
		dgv.CurrentCell = dgv.Rows[row].Cells[column];
		dgv.BeginEdit(true);
		if (dgv.EditingControl is ComboBox) {
			((ComboBox)dgv.EditingControl).SelectedIndex = ((ComboBox)dgv.EditingControl).FindStringExact(text);
		} else {
			dgv.EditingControl.Text = text;
		}
		bool ended = dgv.EndEdit();
		Application.DoEvents();
		return ended;
	}

	// Closes the message boxes the action shows and returns the first one's title.
	public string CloseMessageBox(Action action)
	{
		string title = null;
		Timer timer = new Timer { Interval = 200 };
		timer.Tick += (s, e) => {
			Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible);
			if (box != null) {
				title = title ?? box.Text;
				box.Close();
			}
		};
		timer.Start();
		action();
		timer.Stop();
		return title;
	}

	public void Dispose()
	{
		if (Form != null) {
			Form.Dispose();
		}
	}
}
