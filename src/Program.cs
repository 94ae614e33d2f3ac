/*
 * Starts the application by running frmMain with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace BESTTIME_MASTER_for_RINK
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new frmMain());
		}
	}
}
