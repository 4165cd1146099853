using System;
using System.Windows.Forms;

namespace FrogDMG
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// These calls must come before any form is created, or they have no effect on it.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Run returns only after MainForm closes, and the process ends once Main returns.
			Application.Run(new MainForm());
		}
	}
}
