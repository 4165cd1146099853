using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FrogDMG
{
	/// <summary>
	/// The main window: it loads the settings, runs a LogParser on the log that the user opens and
	/// shows the current fights, the closed encounters with their spells, and the /who list.
	/// </summary>
	public partial class MainForm : Form
	{
		#region members
		// Back colours of the classes, given in the order the classes are first seen.
		private static readonly Color[] s_arrClassColors = { Color.LightBlue, Color.LightGreen, Color.LightPink, Color.LightYellow, Color.Lavender, Color.PeachPuff, Color.LightCyan, Color.Wheat };

		private AppConfig m_acConfig;
		private LogParser m_lpParser;
		private ArrayList m_alClosedEncounters = new ArrayList();	// the encounter of each entry of lbEncounters after "Current fights"
		private Hashtable m_htPetOwners = new Hashtable(new MyMobsNameComparer());	// pet name -> owner name
		private Hashtable m_htClassColors = new Hashtable();	// class -> back colour
		#endregion members

		public MainForm()
		{
			InitializeComponent();
			m_acConfig = AppConfig.Deserialize(ConfigFile) ?? new AppConfig();
			tmrRefresh.Interval = m_acConfig.RefreshCurrentFightsEvery * 1000;
			lbEncounters.Items.Add("Current fights");
			lbEncounters.SelectedIndex = 0;
		}

		/// <summary>
		/// The settings file, AppConfig.xml beside the program.
		/// </summary>
		private static string ConfigFile
		{
			get { return Path.Combine(Application.StartupPath, "AppConfig.xml"); }
		}

		#region File menu
		private void openLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog ofdLog = new OpenFileDialog())
			{
				ofdLog.Filter = "Game logs (eqlog_*.txt)|eqlog_*.txt|All files (*.*)|*.*";
				if (ofdLog.ShowDialog(this) == DialogResult.OK)
				{
					OpenLog(ofdLog.FileName);
				}
			}
		}

		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Stops the parser that runs, empties the lists and starts a new parser on sLogFile; the
		/// character is the Name of eqlog_Name_server.txt.
		/// </summary>
		public void OpenLog(string sLogFile)
		{
			if (m_lpParser != null)
			{
				m_lpParser.StopParse();
			}
			m_alClosedEncounters.Clear();
			m_htPetOwners.Clear();
			m_htClassColors.Clear();
			lbEncounters.SelectedIndex = 0;
			while (lbEncounters.Items.Count > 1)
			{
				lbEncounters.Items.RemoveAt(1);
			}
			lvPlayers.Items.Clear();

			Match mCharacter = Regex.Match(Path.GetFileName(sLogFile), "^eqlog_([^_]+)_");
			m_lpParser = new LogParser(LogParser.ParserType.EQ, m_acConfig);
			m_lpParser.LogFile = sLogFile;
			m_lpParser.CharacterName = mCharacter.Success ? mCharacter.Groups[1].Value : "";
			m_lpParser.ParseFromDate = DateTime.Now.AddDays(-m_acConfig.DaysToKeepEncounters);
			m_lpParser.NewClosedEncounterEvent += (s, e) => OnParserEvent(s, delegate { AddClosedEncounter(e.TheEncounter); });
			m_lpParser.PlayerListBeginEvent += (s, e) => OnParserEvent(s, delegate { lvPlayers.Items.Clear(); lvPlayers.BeginUpdate(); });
			m_lpParser.NewCharInPlayerListEvent += (s, e) => OnParserEvent(s, delegate { AddPlayer(e); });
			m_lpParser.PlayerListEndEvent += (s, e) => OnParserEvent(s, lvPlayers.EndUpdate);
			m_lpParser.NewPetIdentifiedEvent += (s, e) => OnParserEvent(s, delegate { m_htPetOwners[e.m_sPetName] = e.m_sPlayerName; });
			if (!m_lpParser.StartParse())
			{
				MessageBox.Show(this, "No such file: " + sLogFile, Text);
			}
			tmrRefresh.Start();
			ShowSelected();
		}
		#endregion File menu

		#region parser events
		/// <summary>
		/// The parser's events come on the log reader's thread: miAction runs on the window's thread,
		/// unless another log was opened in between.
		/// </summary>
		private void OnParserEvent(object oParser, MethodInvoker miAction)
		{
			BeginInvoke((MethodInvoker)delegate
			{
				if (oParser == m_lpParser)
				{
					miAction();
				}
			});
		}

		/// <summary>
		/// Lists an encounter that lasted at least MinFightsDuration seconds, and selects it with
		/// AutoSwitchToHistorical.
		/// </summary>
		private void AddClosedEncounter(GenericEncounter ge)
		{
			int iSeconds = (int)(ge.LastHit - ge.FirstHit).TotalSeconds;
			if (iSeconds < m_acConfig.MinFightsDuration)
			{
				return;
			}
			m_alClosedEncounters.Add(ge);
			lbEncounters.Items.Add(ge.FirstHit.ToString("HH:mm:ss") + " " + ge.Name + " (" + iSeconds + " s)");
			if (m_acConfig.AutoSwitchToHistorical)
			{
				lbEncounters.SelectedIndex = lbEncounters.Items.Count - 1;
			}
		}

		private void AddPlayer(CharInPlayerListArgs cpla)
		{
			ListViewItem lviPlayer = lvPlayers.Items.Add(cpla.m_sName, cpla.m_sName, -1);
			lviPlayer.SubItems.AddRange(new string[] { cpla.m_iLevel.ToString(), cpla.m_sClass, cpla.m_sGuild, cpla.m_sZone });
			if (cpla.m_sClass != "" && !m_htClassColors.Contains(cpla.m_sClass))
			{
				m_htClassColors.Add(cpla.m_sClass, s_arrClassColors[m_htClassColors.Count % s_arrClassColors.Length]);
			}
		}
		#endregion parser events

		#region display
		private void tmrRefresh_Tick(object sender, EventArgs e)
		{
			ulong nTotalSize = m_lpParser.TotalLogFileSize;
			tsslPercentRead.Text = "Read: " + (nTotalSize == 0 ? 0 : m_lpParser.ActualLogFilePosition * 100 / nTotalSize) + "%";
			tsslEncounters.Text = "Encounters: " + m_lpParser.TotalParsedEncounters;
			tsslLastParsedDate.Text = "Last line: " + m_lpParser.LastParsedDate;
			if (lbEncounters.SelectedIndex <= 0)
			{
				ShowSelected();
			}
		}

		private void lbEncounters_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowSelected();
		}

		/// <summary>
		/// Shows the participants of the current fights, or those and the spells of the selected
		/// closed encounter.
		/// </summary>
		private void ShowSelected()
		{
			Hashtable htParticipants = new Hashtable(new MyDisplayableEncounterEqualityComparer());
			int iFightSeconds;

			lvSpells.Items.Clear();
			if (lbEncounters.SelectedIndex <= 0)
			{
				string sNames = null;
				uint nFightTime = 0, nTotalDamage = 0;
				if (m_lpParser != null)
				{
					m_lpParser.GetCurrentEncounterParticipants(out sNames, ref nFightTime, ref nTotalDamage, htParticipants);
				}
				iFightSeconds = (int)nFightTime;
				lblEncounter.Text = (sNames == null) ? "No current fight" : String.Format("{0}: {1} s, {2} damage ({3} DPS)", sNames, nFightTime, nTotalDamage, nTotalDamage / Math.Max(1, nFightTime));
			}
			else
			{
				GenericEncounter ge = (GenericEncounter)m_alClosedEncounters[lbEncounters.SelectedIndex - 1];
				GenericLineParser.AddEncounterParticipants(ge, htParticipants);
				iFightSeconds = (int)(ge.LastHit - ge.FirstHit).TotalSeconds;
				lblEncounter.Text = String.Format("{0}: {1} s\nReceived {2} damage ({3} DPS), given {4} damage ({5} DPS)", ge.Name, iFightSeconds, ge.TotalDamageReceived, ge.TotalDPSReceived, ge.TotalDamageGiven, ge.TotalDPSGiven);
				AddSpells(ge.Name, ge.CastedSpells);
				foreach (GenericFighter gf in ge.Ataquers.Values)
				{
					AddSpells(gf.Name, gf.CastedSpells);
				}
			}
			ShowParticipants(htParticipants, iFightSeconds);
		}

		private void AddSpells(string sCaster, Hashtable htCastedSpells)
		{
			foreach (GenericCastedSpell gcs in htCastedSpells.Values)
			{
				lvSpells.Items.Add(new ListViewItem(new string[] { sCaster, gcs.m_sSpellName, gcs.m_nCasted.ToString(), gcs.m_nInterrupted.ToString(), gcs.m_nFizzled.ToString() }));
			}
		}

		/// <summary>
		/// Fills lvParticipants by damage with those that gave at least MinDamageInRaid, their DPS
		/// over their own fight time (UseScaledDPS) or over iFightSeconds.
		/// </summary>
		private void ShowParticipants(Hashtable htParticipants, int iFightSeconds)
		{
			ArrayList alParticipants = new ArrayList(htParticipants);
			alParticipants.Sort(new MyDisplayableEncounterComparer());

			lvParticipants.BeginUpdate();
			lvParticipants.Items.Clear();
			foreach (DictionaryEntry de in alParticipants)
			{
				string sName = (string)de.Key;
				DisplayableParticipantDPS dpsParti = (DisplayableParticipantDPS)de.Value;
				if (dpsParti.m_DMG < m_acConfig.MinDamageInRaid)
				{
					continue;
				}
				int iSeconds = m_acConfig.UseScaledDPS ? dpsParti.GetParticipantFightDuration() : Math.Max(1, iFightSeconds);
				ListViewItem lviParti = lvParticipants.Items.Add(m_htPetOwners.Contains(sName) ? sName + " (" + m_htPetOwners[sName] + ")" : sName);
				lviParti.SubItems.Add(dpsParti.m_DMG.ToString());
				lviParti.SubItems.Add((dpsParti.m_DMG / iSeconds).ToString());

				if (m_acConfig.PaintMeInOtherColor && String.Compare(sName, m_lpParser.CharacterName, true) == 0)
				{
					lviParti.ForeColor = Color.Red;
				}
				ListViewItem lviPlayer = lvPlayers.Items[sName];
				if (m_acConfig.PaintEachClassDifferent && lviPlayer != null && m_htClassColors.Contains(lviPlayer.SubItems[2].Text))
				{
					lviParti.BackColor = (Color)m_htClassColors[lviPlayer.SubItems[2].Text];
				}
			}
			lvParticipants.EndUpdate();
		}
		#endregion display

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_lpParser != null)
			{
				m_lpParser.StopParse();
			}
			AppConfig.Serialize(ConfigFile, m_acConfig);
		}
	}
}
