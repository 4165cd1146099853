using System;
using System.Globalization;
using System.IO;
using System.Text;
using Xunit;

// The log reader and the main window both pump Windows Forms messages: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FrogDMG.Tests
{
	/// <summary>
	/// Writes game logs for the tests.
	/// </summary>
	static class TestLog
	{
		public static string Stamp(DateTime dt)
		{
			return "[" + dt.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "] ";
		}

		/// <summary>
		/// Writes eqlog_Frog_*.txt in the temporary folder, one "seconds|text" entry a line stamped
		/// that many seconds after dtStart, then a line longer than the buffer that the log reader
		/// leaves unread; returns its path.
		/// </summary>
		public static string Write(DateTime dtStart, params string[] arrEntries)
		{
			StringBuilder sbLog = new StringBuilder();
			int iSeconds = 0;
			foreach (string sEntry in arrEntries)
			{
				string[] arrParts = sEntry.Split(new char[] { '|' }, 2);
				iSeconds = Int32.Parse(arrParts[0]);
				sbLog.Append(Stamp(dtStart.AddSeconds(iSeconds)) + arrParts[1] + "\r\n");
			}
			sbLog.Append(Stamp(dtStart.AddSeconds(iSeconds)) + "You say, '" + new string('z', 150) + "'\r\n");

			string sPath = Path.Combine(Path.GetTempPath(), "eqlog_Frog_" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(sPath, sbLog.ToString());
			return sPath;
		}
	}
}
