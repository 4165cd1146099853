/*
 * Tests EQLineParser on its own and inside a LogParser. One fact writes a short log to disk,
 * starts a LogParser on it and checks the events, the one closed encounter, and each fighter's
 * damage, hit times and spell counts. A theory feeds one stamped line of each form to
 * SpecificParseLine and joins whatever the GetLast* calls return. The other facts feed entries
 * through ParseLine and read the current fights back with GetCurrentEncounterParticipants. Entries
 * are "seconds|text", and the asserts read the seconds as counted from the start time given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace FrogDMG.Tests
{
	public class LineParserTests
	{
		/// <summary>
		/// T0 is the time written in T, and every Feed entry is timed from it.
		/// </summary>
		private static readonly DateTime T0 = new DateTime(2026, 3, 1, 20, 0, 0);
		/// <summary>
		/// With ddd in the format, the weekday has to agree with the date; 1 March 2026 is a
		/// Sunday.
		/// </summary>
		private const string T = "[Sun Mar 1 20:00:00 2026] ";

		[Fact]
		public void LogParserReadsAFightWithItsSpellsThePlayerListAndAPet()
		{
			// Every entry lies within 40 s of this start, and the test relies on all of them
			// falling after ParseFromDate.
			DateTime dtStart = DateTime.Today.AddHours(-2);
			// The stamped line at 40, 28 s after the last hit at 12, is what the test counts on to
			// close the fight.
			string sLog = TestLog.Write(dtStart,
				"0|Bobab says, 'My leader is Bob.'",
				"1|A gnoll hits YOU for 50 points of damage.",
				"2|You begin casting Fire Bolt.",
				"3|You hit a gnoll for 300 points of fire damage by Fire Bolt.",
				"4|Bob slashes a gnoll for 120 points of damage.",
				"5|Ann begins casting Ice Comet.",
				"6|Ann's spell is interrupted.",
				"7|Bob begins casting Complete Heal.",
				"8|Bob's spell fizzles!",
				"9|Ann hit a gnoll for 200 points of non-melee damage.",
				"10|A gnoll has taken 40 damage from your Poison Bolt.",
				"12|A gnoll hits Bob for 30 points of damage.",
				"14|Players on EverQuest:",
				"14|[65 Wizard] Frog (Gnome) <Green Frogs> ZONE: gfaydark",
				"14|[ANONYMOUS] Zed  <Green Frogs>",
				"14|There are 2 players in Greater Faydark.",
				"40|You say, 'quiet'");
			AppConfig acConfig = new AppConfig();
			LogParser lpParser = new LogParser(LogParser.ParserType.EQ, acConfig);
			lpParser.LogFile = sLog;
			lpParser.CharacterName = "Frog";
			lpParser.ParseFromDate = DateTime.Now.AddDays(-acConfig.DaysToKeepEncounters);
			List<string> lsEvents = new List<string>();
			GenericEncounter geClosed = null;
			// StartParse returns before the log has been read, so the test waits on this signal
			// for the closed encounter.
			ManualResetEvent mreClosed = new ManualResetEvent(false);
			lpParser.PlayerListBeginEvent += (s, e) => lsEvents.Add("begin");
			lpParser.NewCharInPlayerListEvent += (s, e) => lsEvents.Add(e.m_sName + "/" + e.m_iLevel + "/" + e.m_sClass + "/" + e.m_sGuild + "/" + e.m_sZone);
			lpParser.PlayerListEndEvent += (s, e) => lsEvents.Add("end");
			lpParser.NewPetIdentifiedEvent += (s, e) => lsEvents.Add(e.m_sPetName + " of " + e.m_sPlayerName);
			lpParser.NewClosedEncounterEvent += (s, e) => { geClosed = e.TheEncounter; mreClosed.Set(); };

			Assert.True(lpParser.StartParse());
			// bClosed is asserted only after the parser is stopped and the file deleted, so a
			// timeout still cleans up.
			bool bClosed = mreClosed.WaitOne(TimeSpan.FromSeconds(30));
			// The reader now sleeps between polls: starting again keeps it reading.
			Thread.Sleep(1000);
			Assert.True(lpParser.StartParse());
			lpParser.StopParse();
			System.IO.File.Delete(sLog);

			Assert.True(bClosed);
			// The pet line at 0 comes before the /who list. The anonymous entry has no level,
			// class or zone, so it reads 0 and two empty fields.
			Assert.Equal(new[] { "Bobab of Bob", "begin", "Frog/65/Wizard/Green Frogs/gfaydark", "Zed/0//Green Frogs/", "end" }, lsEvents);
			Assert.Equal("A gnoll", geClosed.Name);
			Assert.Equal(dtStart.AddSeconds(1), geClosed.FirstHit);
			Assert.Equal(dtStart.AddSeconds(12), geClosed.LastHit);
			// Received sums what Frog (300 + 40), Bob (120) and Ann (200) gave: 660. Given is the
			// gnoll's hits on Frog (50) and Bob (30): 80.
			Assert.Equal(660UL, geClosed.TotalDamageReceived);
			Assert.Equal(80UL, geClosed.TotalDamageGiven);
			// The three fighters are Frog, Bob and Ann. Frog is the CharacterName, and "You",
			// "YOU" and "your" all count for him: he gave 300 + 40, received 50 at 1 and last hit
			// at 10.
			Assert.Equal(3, geClosed.Ataquers.Count);
			// Ann was added by her cast before her first hit.
			AssertFighter(geClosed, "Frog", 340, 50, dtStart, 1, 10, "Fire Bolt", 1, 0, 0);
			// Bob's fizzle at 8 counts against Complete Heal, his cast at 7. The gnoll's hit on
			// him at 12 sets his last hit time and his 30 received.
			AssertFighter(geClosed, "Bob", 120, 30, dtStart, 4, 12, "Complete Heal", 1, 0, 1);
			// Her hit times are 9 and 9, not 5, because the cast set no hit time and her first hit
			// took over the unset FirstHitTime. The interruption at 6 counts against Ice Comet.
			AssertFighter(geClosed, "Ann", 200, 0, dtStart, 9, 9, "Ice Comet", 1, 1, 0);
			Assert.Equal(1U, lpParser.TotalParsedEncounters);
		}

		/// <summary>
		/// Finds the fighter and its spell by name, then checks given and received damage, first
		/// and last hit as seconds after dtStart, and the cast, interrupted and fizzled counts.
		/// </summary>
		private static void AssertFighter(GenericEncounter ge, string sName, ulong nGiven, ulong nReceived, DateTime dtStart, int iFirstHit, int iLastHit, string sSpell, uint nCasted, uint nInterrupted, uint nFizzled)
		{
			GenericFighter gf = (GenericFighter)ge.Ataquers[sName];
			GenericCastedSpell gcs = (GenericCastedSpell)gf.CastedSpells[sSpell];
			Assert.Equal(new ulong[] { nGiven, nReceived }, new[] { gf.DamageGiven, gf.DamageReceived });
			Assert.Equal(new[] { dtStart.AddSeconds(iFirstHit), dtStart.AddSeconds(iLastHit) }, new[] { gf.FirstHitTime, gf.LastHitTime });
			Assert.Equal(new[] { nCasted, nInterrupted, nFizzled }, new[] { gcs.m_nCasted, gcs.m_nInterrupted, gcs.m_nFizzled });
		}

		/// <summary>
		/// Each row gives a line, the kind SpecificParseLine should return, and the fields the
		/// GetLast* calls give joined by "/"; kinds without fields give an empty string.
		/// </summary>
		[Theory]
		[InlineData(T + "You slash a gnoll for 15 points of damage.\r\n", "X_HITS_Y", "You/a gnoll/15")]
		[InlineData(T + "A gnoll hits YOU for 8 points of damage.", "X_HITS_Y", "A gnoll/YOU/8")]
		[InlineData(T + "Bob crushes a gnoll for 1 point of damage. (Critical)", "X_HITS_Y", "Bob/a gnoll/1")]
		[InlineData(T + "Lord Bob frenzies on an orc pawn for 12 points of damage.", "X_HITS_Y", "Lord Bob/an orc pawn/12")]
		[InlineData(T + "Ann hit a gnoll for 60 points of non-melee damage.", "X_HITS_Y", "Ann/a gnoll/60")]
		[InlineData(T + "You hit a gnoll for 120 points of fire damage by Fire Bolt.", "X_HITS_Y", "You/a gnoll/120")]
		[InlineData(T + "A gnoll was hit by non-melee for 7 points of damage.", "X_HITS_Y", "A gnoll/A gnoll/7")]
		[InlineData(T + "A gnoll has taken 30 damage from your Poison Bolt.", "X_HITS_Y", "your/A gnoll/30")]
		[InlineData(T + "A gnoll has taken 25 damage from Poison Bolt by Ann.", "X_HITS_Y", "Ann/A gnoll/25")]
		[InlineData(T + "You have taken 12 damage from Drowning by a gnoll shaman.", "X_HITS_Y", "a gnoll shaman/You/12")]
		[InlineData(T + "A gnoll has taken 9 damage from Bleeding.", "X_HITS_Y", "A gnoll/A gnoll/9")]
		[InlineData(T + "You begin casting Fire Bolt.", "X_CASTS_SPELL", "You/Fire Bolt")]
		[InlineData(T + "Bob begins casting Complete Heal.", "X_CASTS_SPELL", "Bob/Complete Heal")]
		[InlineData(T + "Your spell is interrupted.", "X_CASTS_INTERRUPTED", "Your")]
		[InlineData(T + "Your casting has been interrupted!", "X_CASTS_INTERRUPTED", "Your")]
		[InlineData(T + "Bob's spell is interrupted.", "X_CASTS_INTERRUPTED", "Bob")]
		[InlineData(T + "Bob's casting is interrupted!", "X_CASTS_INTERRUPTED", "Bob")]
		[InlineData(T + "Your spell fizzles!", "X_CASTS_FIZZLED", "Your")]
		[InlineData(T + "Bob's spell fizzles!", "X_CASTS_FIZZLED", "Bob")]
		[InlineData(T + "Players on EverQuest:", "PLAYER_LIST_BEGIN", "")]
		[InlineData(T + "Players in EverQuest:", "PLAYER_LIST_BEGIN", "")]
		[InlineData(T + "---------------------------", "IGNORE", "")]
		[InlineData(T + "[65 Wizard] Frog (Gnome) <Green Frogs> ZONE: gfaydark", "PLAYER_LIST_NEWENTRY", "Frog/65/Wizard/Green Frogs/gfaydark")]
		[InlineData(T + "[60 Grave Lord (Necromancer)] Bob (Dark Elf)", "PLAYER_LIST_NEWENTRY", "Bob/60/Necromancer//")]
		[InlineData(T + "AFK [50 Cleric] Ann (Human) <Green Frogs> LFG", "PLAYER_LIST_NEWENTRY", "Ann/50/Cleric/Green Frogs/")]
		[InlineData(T + "[ANONYMOUS] Zed  <Green Frogs>", "PLAYER_LIST_NEWENTRY", "Zed/0//Green Frogs/")]
		[InlineData(T + "There are 4 players in Greater Faydark.", "PLAYER_LIST_END", "")]
		[InlineData(T + "There is 1 player in EverQuest.", "PLAYER_LIST_END", "")]
		[InlineData(T + "There are no players in EverQuest that match those who filters.", "PLAYER_LIST_END", "")]
		[InlineData(T + "Bobab says, 'My leader is Bob.'", "PET_OF_X", "Bobab/Bob")]
		[InlineData(T + "Bobab says 'My leader is Bob.'", "PET_OF_X", "Bobab/Bob")]
		[InlineData(T + "--You have looted a Rusty Sword.--", "X_LOOTS_Z", "You/a Rusty Sword")]
		[InlineData(T + "--Bob has looted a Gnoll Fang from a gnoll's corpse.--", "X_LOOTS_Z", "Bob/a Gnoll Fang")]
		[InlineData(T + "You say, 'hello'", "IGNORE", "")]
		[InlineData("You slash a gnoll for 15 points of damage.", "IGNORE", "")]
		public void EachLineFormGivesItsKindAndFields(string sLine, string sKind, string sFields)
		{
			// Only the line parser runs here; its parent LogParser is never started.
			EQLineParser eqParser = NewParser(new AppConfig());
			GenericLineParser.LineParsedType lptKind = eqParser.SpecificParseLine(sLine);

			List<string> lsFields = new List<string>();
			// For any kind but a hit, the giver is null. A hit with no giver, such as "was hit by
			// non-melee" or "Bleeding", names the receiver as giver, and "your" passes through as
			// it stands.
			if (lptKind == GenericLineParser.LineParsedType.X_HITS_Y)
			{
				eqParser.GetLastFighters(out GenericFighter gfGiver, out string sReceiver);
				// Both hit times are the line's stamp, T0.
				Assert.Equal(new[] { T0, T0 }, new[] { gfGiver.FirstHitTime, gfGiver.LastHitTime });
				lsFields.Add(gfGiver.Name + "/" + sReceiver + "/" + gfGiver.DamageGiven);
			}
			// Each GetLast* returns false for any kind but its own, so at most one of them adds
			// fields.
			if (eqParser.GetLastSpellCasted(out string sCaster, out string sSpell))
				lsFields.Add(sCaster + "/" + sSpell);
			if (eqParser.GetLastCaster(out sCaster))
				lsFields.Add(sCaster);
			// "[60 Grave Lord (Necromancer)]" gives the class in brackets. The anonymous entry has
			// no level group, so iLevel is 0.
			if (eqParser.GetLastPlayerFromListing(out string sName, out string sClass, out string sGuild, out int iLevel, out string sZone))
				lsFields.Add(sName + "/" + iLevel + "/" + sClass + "/" + sGuild + "/" + sZone);
			if (eqParser.GetLastPet(out string sPet, out string sOwner))
				lsFields.Add(sPet + "/" + sOwner);
			// A "from ..." tail is dropped from the item, as in "a Gnoll Fang".
			if (eqParser.GetLastLoot(out string sLooter, out string sItem))
				lsFields.Add(sLooter + "/" + sItem);

			Assert.Equal(sKind, lptKind.ToString());
			Assert.Equal(sFields, String.Join(" ", lsFields));
			// A stamped line moves LastParsedDate to T0, even an ignored one. The unstamped line
			// leaves it at the default DateTime.
			Assert.Equal(sLine.StartsWith("[") ? T0 : new DateTime(), eqParser.LastParsedDate);
		}

		#region rules of GenericLineParser, through ParseLine
		/// <summary>
		/// xUnit builds a new LineParserTests for each test, so each test starts with an empty
		/// list.
		/// </summary>
		private List<GenericEncounter> m_lgeClosed = new List<GenericEncounter>();

		/// <summary>
		/// A line parser of the character Frog, its closed encounters collected in m_lgeClosed.
		/// </summary>
		private EQLineParser NewParser(AppConfig acConfig)
		{
			// With CharacterName set to Frog, the asserts below read the hits of "You" as Frog's.
			LogParser lpParent = new LogParser(LogParser.ParserType.EQ, acConfig);
			lpParent.CharacterName = "Frog";
			// Closed encounters come out only through this event.
			lpParent.NewClosedEncounterEvent += (s, e) => m_lgeClosed.Add(e.TheEncounter);
			return new EQLineParser(lpParent);
		}

		private static void Feed(EQLineParser eqParser, params string[] arrEntries)
		{
			foreach (string sEntry in arrEntries)
			{
				// Each entry goes through ParseLine, which applies the encounter rules of
				// GenericLineParser.
				eqParser.ParseLine(TestLog.Line(T0, sEntry));
			}
		}

		/// <summary>
		/// The current fights' names, time and damage, and each participant's damage.
		/// </summary>
		private static string Current(EQLineParser eqParser)
		{
			Hashtable htParticipants = new Hashtable(new MyDisplayableEncounterEqualityComparer());
			uint nTime = 0, nDamage = 0;
			eqParser.GetCurrentEncounterParticipants(out string sNames, ref nTime, ref nDamage, htParticipants);
			// With no current fight, the names stay null and the result is "none".
			if (sNames == null)
			{
				return "none";
			}
			List<string> lsParticipants = new List<string>();
			foreach (DictionaryEntry de in htParticipants)
			{
				lsParticipants.Add(de.Key + " " + ((DisplayableParticipantDPS)de.Value).m_DMG);
			}
			// Hashtable order is not fixed, so the participants are sorted to give a stable
			// string.
			lsParticipants.Sort();
			// The result reads like "a gnoll: 20 s, 120; Ann 70, Bob 50".
			return sNames + ": " + nTime + " s, " + nDamage + "; " + String.Join(", ", lsParticipants);
		}

		[Fact]
		public void CurrentParticipantsSumOngoingFights()
		{
			EQLineParser eqParser = NewParser(new AppConfig());
			// Frog gives 100 + 20 + 5 = 125 and Bob 50, for a total of 175. The orc's 9 on Frog is
			// not counted, and the time runs from 0 to 7 s over both fights.
			Feed(eqParser,
				"0|You slash a gnoll for 100 points of damage.",
				"2|Bob hits a gnoll for 50 points of damage.",
				"4|You hit a gnoll for 20 points of fire damage by Fire Bolt.",
				"6|An orc pawn hits YOU for 9 points of damage.",
				"7|You kick an orc pawn for 5 points of damage.");

			string sCurrent = Current(eqParser);
			// The two fight names can come in either order. "An orc pawn" keeps the capital of its
			// first line, where it hit Frog.
			Assert.True(sCurrent == "a gnoll, An orc pawn: 7 s, 175; Bob 50, Frog 125" || sCurrent == "An orc pawn, a gnoll: 7 s, 175; Bob 50, Frog 125", sCurrent);
			// No gap is long enough to close either fight.
			Assert.Empty(m_lgeClosed);
		}

		[Fact]
		public void PrefightOfOtherPlayersBecomesAFightWithEnoughAttackers()
		{
			AppConfig acConfig = new AppConfig();
			// Other players' fight must reach two attackers before it is shown.
			acConfig.AutoConsiderEncounterMinFighters = 2;
			EQLineParser eqParser = NewParser(acConfig);

			Feed(eqParser, "0|Bob hits a gnoll for 50 points of damage.");
			// With Bob alone on it, the gnoll is still a prefight and is not shown.
			Assert.Equal("none", Current(eqParser));
			Feed(eqParser, "20|Ann hits a gnoll for 70 points of damage.");
			// Ann's hit 20 s later makes two attackers: 50 + 70 = 120, over 0 to 20 s.
			Assert.Equal("a gnoll: 20 s, 120; Ann 70, Bob 50", Current(eqParser));
		}

		[Fact]
		public void PrefightIsDroppedNotClosedAfterTwiceCloseEncountersAfter()
		{
			AppConfig acConfig = new AppConfig();
			acConfig.AutoConsiderEncounterMinFighters = 2;
			EQLineParser eqParser = NewParser(acConfig);

			// The stamped line at 31, past twice CloseEncountersAfter as the test's name puts it,
			// drops Bob's prefight. Ann's hit at 32 then starts a new prefight with one attacker.
			Feed(eqParser,
				"0|Bob hits a gnoll for 50 points of damage.",
				"31|You say, 'quiet'",
				"32|Ann hits a gnoll for 70 points of damage.");

			Assert.Equal("none", Current(eqParser));
			// A dropped prefight is never reported as closed.
			Assert.Empty(m_lgeClosed);
		}

		[Fact]
		public void HitAfterCloseEncountersAfterClosesTheFightAndStartsANewOne()
		{
			EQLineParser eqParser = NewParser(new AppConfig());
			// Frog's hits at 0 and 10 make 140. Bob's hit at 26, 16 s after the last one, closes
			// that fight and opens a new one at 30 damage and 0 s.
			Feed(eqParser,
				"0|You slash a gnoll for 100 points of damage.",
				"10|You slash a gnoll for 40 points of damage.",
				"26|Bob hits a gnoll for 30 points of damage.");

			GenericEncounter geClosed = Assert.Single(m_lgeClosed);
			Assert.Equal(140UL, geClosed.TotalDamageReceived);
			Assert.Equal("a gnoll: 0 s, 30; Bob 30", Current(eqParser));
		}

		[Fact]
		public void EncounterSpansItsFightersHits()
		{
			// AddHitInfo widens the encounter's span to take in each fighter's first and last
			// hits.
			EQEncounter eqEnc = new EQEncounter();
			eqEnc.Name = "a gnoll";
			eqEnc.AddHitInfo(Fighter("Bob", 0, 10), "a gnoll");
			Assert.Equal(new[] { T0, T0.AddSeconds(10) }, new[] { eqEnc.FirstHit, eqEnc.LastHit });

			// Ann's span of -5 to 20 s moves both ends out.
			eqEnc.AddHitInfo(Fighter("Ann", -5, 20), "a gnoll");
			Assert.Equal(new[] { T0.AddSeconds(-5), T0.AddSeconds(20) }, new[] { eqEnc.FirstHit, eqEnc.LastHit });
		}

		/// <summary>
		/// Builds a fighter with no damage, only a name and hit times in seconds from T0.
		/// </summary>
		private static EQFighter Fighter(string sName, int iFirstHit, int iLastHit)
		{
			EQFighter eqFighter = new EQFighter();
			eqFighter.Name = sName;
			eqFighter.FirstHitTime = T0.AddSeconds(iFirstHit);
			eqFighter.LastHitTime = T0.AddSeconds(iLastHit);
			return eqFighter;
		}

		[Fact]
		public void LinesAtOrBeforeParseFromDateChangeNoFight()
		{
			EQLineParser eqParser = NewParser(new AppConfig());
			// The lines at 0 and 1 are skipped, so a stamp equal to ParseFromDate counts as before
			// it.
			eqParser.ParseFromDate = T0.AddSeconds(1);
			Feed(eqParser,
				"0|You slash a gnoll for 100 points of damage.",
				"1|You slash a gnoll for 40 points of damage.");
			Assert.Equal("none", Current(eqParser));

			// The line at 2 is the first one after ParseFromDate, so the fight starts there with 0
			// s and 15 damage.
			Feed(eqParser, "2|You slash a gnoll for 15 points of damage.");
			Assert.Equal("a gnoll: 0 s, 15; Frog 15", Current(eqParser));
		}
		#endregion
	}
}
