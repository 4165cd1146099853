/*
 * Checks the main window end to end: it opens a generated log and pumps messages until the fight
 * and player lists fill, then captures their contents, removes the window, the log and any new
 * settings file, and asserts.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FrogDMG.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void OpenedLogShowsItsClosedFightAndThePlayerList()
		{
			// Starting ten minutes back keeps every stamp, the last at 40 s, in the past.
			DateTime dtStart = DateTime.Now.AddMinutes(-10);
			string sLog = TestLog.Write(dtStart,
				"0|You slash a gnoll for 1000 points of damage.",
				"4|Bob slashes a gnoll for 2500 points of damage.",
				"10|You slash a gnoll for 600 points of damage.",
				"12|Players on EverQuest:",
				"12|[65 Wizard] Frog (Gnome) <Green Frogs> ZONE: gfaydark",
				"12|[60 Grave Lord (Necromancer)] Bob (Dark Elf)",
				"12|There are 2 players in Greater Faydark.",
				"40|You say, 'quiet'");
			// Closing the window saves the settings beside the program, here the test host.
			string sConfig = System.IO.Path.Combine(Application.StartupPath, "AppConfig.xml");
			bool bHadConfig = System.IO.File.Exists(sConfig);
			MainForm mfMain = new MainForm();
			ListBox lbEncounters = (ListBox)mfMain.Controls.Find("lbEncounters", true)[0];
			ListView lvParticipants = (ListView)mfMain.Controls.Find("lvParticipants", true)[0];
			ListView lvPlayers = (ListView)mfMain.Controls.Find("lvPlayers", true)[0];
			mfMain.Show();

			mfMain.OpenLog(sLog);
			Stopwatch swWait = Stopwatch.StartNew();
			// Messages are pumped until two encounters and two players appear; after 30 s the loop
			// gives up and the assertions below fail instead of hanging.
			while ((lbEncounters.Items.Count < 2 || lvPlayers.Items.Count < 2) && swWait.Elapsed < TimeSpan.FromSeconds(30))
			{
				Application.DoEvents();
			}
			string[] arrParticipants = lvParticipants.Items.Cast<ListViewItem>().Select(lvi => String.Join("/", lvi.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(lvsi => lvsi.Text))).ToArray();
			// SubItems[2] holds the class, so Bob's "Grave Lord (Necromancer)" is expected as
			// Necromancer.
			string[] arrPlayers = lvPlayers.Items.Cast<ListViewItem>().Select(lvi => lvi.Text + "/" + lvi.SubItems[2].Text).ToArray();
			mfMain.Close();
			System.IO.File.Delete(sLog);
			// An existing settings file is kept; only one created by this run is deleted.
			if (!bHadConfig)
			{
				System.IO.File.Delete(sConfig);
			}

			// The fight spans the hits at 0 s and 10 s, hence "(10 s)".
			Assert.Equal(new object[] { "Current fights", dtStart.ToString("HH:mm:ss") + " a gnoll (10 s)" }, lbEncounters.Items.Cast<object>());
			Assert.Equal(1, lbEncounters.SelectedIndex);
			// Bob's 2500 in one second, Frog's 1600 over 0-10 s.
			Assert.Equal(new[] { "Bob/2500/2500", "Frog/1600/160" }, arrParticipants);
			Assert.Equal(new[] { "Frog/Wizard", "Bob/Necromancer" }, arrPlayers);
		}
	}
}
