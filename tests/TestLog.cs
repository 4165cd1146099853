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
		/// <summary>
		/// A "seconds|text" entry as the game writes it: stamped that many seconds after dtStart.
		/// </summary>
		public static string Line(DateTime dtStart, string sEntry)
		{
			string[] arrParts = sEntry.Split(new char[] { '|' }, 2);
			DateTime dtStamp = dtStart.AddSeconds(Int32.Parse(arrParts[0]));
			return "[" + dtStamp.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture) + "] " + arrParts[1] + "\r\n";
		}

		/// <summary>
		/// Writes eqlog_Frog_*.txt in the temporary folder, one Line a "seconds|text" entry, then a
		/// line longer than the buffer that the log reader leaves unread; returns its path.
		/// </summary>
		public static string Write(DateTime dtStart, params string[] arrEntries)
		{
			StringBuilder sbLog = new StringBuilder();
			foreach (string sEntry in arrEntries)
			{
				sbLog.Append(Line(dtStart, sEntry));
			}
			string sLastSeconds = arrEntries[arrEntries.Length - 1].Split('|')[0];
			sbLog.Append(Line(dtStart, sLastSeconds + "|You say, '" + new string('z', 150) + "'"));

			string sPath = Path.Combine(Path.GetTempPath(), "eqlog_Frog_" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(sPath, sbLog.ToString());
			return sPath;
		}
	}
}
