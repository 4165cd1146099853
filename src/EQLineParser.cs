using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FrogDMG
{
	/// <summary>
	/// Reads the lines of the EQ log (eqlog_Name_server.txt). Each call of SpecificParseLine keeps
	/// the line's kind and fields for the GetLast* call that GenericLineParser.ParseLine makes next.
	/// </summary>
	class EQLineParser : GenericLineParser
	{
		#region line forms
		// "[Sun Dec 13 15:01:56 2026] text": the stamp, then the text of the line.
		private static readonly Regex s_rxStamp = new Regex(@"^\[([^\]]+)\] (.*)$");
		private const string STAMP_FORMAT = "ddd MMM d HH:mm:ss yyyy";

		private const string MELEE_VERBS = "hits?|slash(?:es)?|pierces?|crush(?:es)?|kicks?|bash(?:es)?|bites?|claws?|punch(?:es)?|backstabs?|strikes?|mauls?|gores?|stings?|smash(?:es)?|slams?|shoots?|rends?|slices?|frenz(?:y|ies) on";

		/// <summary>
		/// Tried in this order on the text after the stamp; the first that matches gives the kind.
		/// A hit without a "giver" group was given by its receiver.
		/// </summary>
		private static readonly KeyValuePair<LineParsedType, Regex>[] s_arrLineForms =
		{
			Form(LineParsedType.PLAYER_LIST_BEGIN, @"^Players (?:on|in) EverQuest:"),
			Form(LineParsedType.PLAYER_LIST_END, @"^There (?:is|are) (?:\d+|no) players? "),
			Form(LineParsedType.PLAYER_LIST_NEWENTRY, @"^(?:AFK )?\[(?:(?<level>\d+) (?:[^\](]+\()?(?<class>[^\])]+)\)?|ANONYMOUS)\] (?<name>\S+)(?: \([^)]*\))?(?: +<(?<guild>[^>]*)>)?(?: +ZONE: (?<zone>\S+))?"),
			Form(LineParsedType.X_HITS_Y, @"^(?<receiver>.+?) was hit by non-melee for (?<damage>\d+) points? of damage\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<giver>.+?) hit (?<receiver>.+?) for (?<damage>\d+) points? of [\w-]+ damage(?: by .+?)?\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<giver>.+?) (?:" + MELEE_VERBS + @") (?<receiver>.+?) for (?<damage>\d+) points? of damage\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<receiver>.+?) has taken (?<damage>\d+) damage from (?<giver>your) .+?\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<receiver>You) have taken (?<damage>\d+) damage from .+ by (?<giver>.+?)\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<receiver>.+?) has taken (?<damage>\d+) damage from .+ by (?<giver>.+?)\."),
			Form(LineParsedType.X_HITS_Y, @"^(?<receiver>.+?) has taken (?<damage>\d+) damage from .+?\."),
			Form(LineParsedType.X_CASTS_SPELL, @"^(?<name>.+?) begins? casting (?<spell>.+?)\."),
			Form(LineParsedType.X_CASTS_INTERRUPTED, @"^(?:(?<name>Your)|(?<name>.+?)'s) (?:spell|casting) (?:is|has been) interrupted[.!]"),
			Form(LineParsedType.X_CASTS_FIZZLED, @"^(?:(?<name>Your)|(?<name>.+?)'s) spell fizzles!"),
			Form(LineParsedType.PET_OF_X, @"^(?<pet>.+?) says,? 'My leader is (?<owner>.+?)\.'"),
			Form(LineParsedType.X_LOOTS_Z, @"^--(?<name>.+?) ha(?:s|ve) looted (?<item>.+?)(?: from .+)?\.--"),
		};

		private static KeyValuePair<LineParsedType, Regex> Form(LineParsedType lptType, string sPattern)
		{
			return new KeyValuePair<LineParsedType, Regex>(lptType, new Regex(sPattern, RegexOptions.Compiled));
		}
		#endregion line forms

		private LineParsedType m_lptLastType = LineParsedType.IGNORE;
		private Match m_mLastMatch;

		public EQLineParser(LogParser lpMyParent) : base(lpMyParent)
		{
		}

		/// <summary>
		/// Strips the line end, moves m_dtLastParsedDate to the stamp of a stamped line and returns
		/// the line's kind; a line without a stamp is IGNORE and changes no date.
		/// </summary>
		public override LineParsedType SpecificParseLine(string sTheLine)
		{
			DateTime dtStamp;
			m_lptLastType = LineParsedType.IGNORE;
			m_mLastMatch = null;

			Match mStamp = s_rxStamp.Match(sTheLine.TrimEnd('\r', '\n'));
			if (!mStamp.Success || !DateTime.TryParseExact(mStamp.Groups[1].Value, STAMP_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtStamp))
			{
				return LineParsedType.IGNORE;
			}
			m_dtLastParsedDate = dtStamp;

			foreach (KeyValuePair<LineParsedType, Regex> kvpForm in s_arrLineForms)
			{
				Match mLine = kvpForm.Value.Match(mStamp.Groups[2].Value);
				if (mLine.Success)
				{
					m_mLastMatch = mLine;
					m_lptLastType = kvpForm.Key;
					break;
				}
			}
			return m_lptLastType;
		}

		/// <summary>
		/// The value of a named field of the last line, "" where the line has no such field.
		/// </summary>
		private string Field(string sGroupName)
		{
			return m_mLastMatch.Groups[sGroupName].Value;
		}

		public override void GetLastFighters(out GenericFighter gfDmgGiver, out string sDmgReceiver)
		{
			gfDmgGiver = null;
			sDmgReceiver = null;
			if (m_lptLastType != LineParsedType.X_HITS_Y)
			{
				return;
			}
			sDmgReceiver = Field("receiver");

			EQFighter eqGiver = new EQFighter();
			eqGiver.Name = m_mLastMatch.Groups["giver"].Success ? Field("giver") : sDmgReceiver;
			eqGiver.FirstHitTime = m_dtLastParsedDate;
			eqGiver.LastHitTime = m_dtLastParsedDate;
			eqGiver.DamageGiven = UInt64.Parse(Field("damage"));
			gfDmgGiver = eqGiver;
		}

		public override bool GetLastPlayerFromListing(out string sPlayerName, out string sPlayerClass, out string sPlayerGuild, out int iPlayerLevel, out string sPlayerZone)
		{
			bool bIsEntry = (m_lptLastType == LineParsedType.PLAYER_LIST_NEWENTRY);
			sPlayerName = bIsEntry ? Field("name") : null;
			sPlayerClass = bIsEntry ? Field("class") : null;
			sPlayerGuild = bIsEntry ? Field("guild") : null;
			sPlayerZone = bIsEntry ? Field("zone") : null;
			iPlayerLevel = (bIsEntry && Field("level") != "") ? Int32.Parse(Field("level")) : 0;
			return bIsEntry;
		}

		public override bool GetLastLoot(out string sPlayerName, out string sItemName)
		{
			return GetLastPair(LineParsedType.X_LOOTS_Z, "name", "item", out sPlayerName, out sItemName);
		}

		public override bool GetLastSpellCasted(out string sPlayerName, out string sSpellCasted)
		{
			return GetLastPair(LineParsedType.X_CASTS_SPELL, "name", "spell", out sPlayerName, out sSpellCasted);
		}

		public override bool GetLastCaster(out string sPlayerName)
		{
			bool bIsCaster = (m_lptLastType == LineParsedType.X_CASTS_INTERRUPTED || m_lptLastType == LineParsedType.X_CASTS_FIZZLED);
			sPlayerName = bIsCaster ? Field("name") : null;
			return bIsCaster;
		}

		public override bool GetLastPet(out string sPetName, out string sPlayerName)
		{
			return GetLastPair(LineParsedType.PET_OF_X, "pet", "owner", out sPetName, out sPlayerName);
		}

		/// <summary>
		/// Two fields of the last line, where it was of the kind lptType.
		/// </summary>
		private bool GetLastPair(LineParsedType lptType, string sFirstGroup, string sSecondGroup, out string sFirst, out string sSecond)
		{
			bool bIsType = (m_lptLastType == lptType);
			sFirst = bIsType ? Field(sFirstGroup) : null;
			sSecond = bIsType ? Field(sSecondGroup) : null;
			return bIsType;
		}

		/// <summary>
		/// A new EQEncounter named sMobName, holding gfDmgGiver's hit on sMobName (and so its first
		/// and last hit) where gfDmgGiver is given.
		/// </summary>
		public override GenericEncounter CreateNewEncounter(GenericFighter gfDmgGiver, string sMobName)
		{
			EQEncounter eqEncounter = new EQEncounter();
			eqEncounter.Name = sMobName;
			if (gfDmgGiver != null)
			{
				eqEncounter.AddHitInfo(gfDmgGiver, sMobName);
			}
			return eqEncounter;
		}
	}
}
