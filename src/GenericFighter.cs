using System;
using System.Collections;
using System.Windows.Forms;

namespace FrogDMG
{
	/// <summary>
	/// This class represents any character that is getting attacked or that is attacking in general
	/// without caring if the character is a player or a mob.
	/// </summary>
	public abstract class GenericFighter
	{
		/// <summary>
		/// Key in the owning encounter's attacker table, whose MyMobsNameComparer ignores case;
		/// spell lookups below use the default, case-sensitive key comparison.
		/// </summary>
		private string m_sName;
		private DateTime m_dtFirstHitTime;
		private DateTime m_dtLastHitTime;
		private ulong m_nDmgGiven;    // total damage given
		private ulong m_nDmgReceived; // total damage received
		private GenericCastedSpell m_gcsLastCastedSpell;
		
		/// <summary>
		/// Keyed by spell name with the default comparer, so names differing only in case get
		/// separate entries.
		/// </summary>
		private Hashtable m_hsCastedSpells = new Hashtable(31, .7F);  // contains all the informations about spells cast 

		protected GenericFighter()
		{
		}

		/// <summary>
		/// Use this to add fighter informations about him being hit. Each
		/// implementation can do that in its own way.
		/// </summary>
		/// <param name="gfDmgGiver">The generic informations about the hit</param>
		public abstract void AddBeingHitStats(GenericFighter gfDmgGiver);

		/// <summary>
		/// Use this to add fighter informations about the fact that the fighter hit
		/// somebody else. Each implementation can do that in its own way.
		/// </summary>
		/// <param name="gfDmgGiver">The generic informations about the hit</param>
		public abstract void AddAtaquerStats(GenericFighter gfDmgGiver);
		#region Properties
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public System.DateTime FirstHitTime
		{
			get { return m_dtFirstHitTime; }
			set { m_dtFirstHitTime = value; }
		}

		public System.DateTime LastHitTime
		{
			get { return m_dtLastHitTime; }
			set { m_dtLastHitTime = value; }
		}

		public ulong DamageGiven
		{
			get { return m_nDmgGiven; }
			set { m_nDmgGiven = value; }
		}

		public ulong DamageReceived
		{
			get { return m_nDmgReceived; }
			set { m_nDmgReceived = value; }
		}
		
		public Hashtable CastedSpells
		{
			get { return m_hsCastedSpells; }
			set { m_hsCastedSpells = value; }
		}

		/// <summary>
		/// Rounds down to whole damage per second. Example: 1000 damage over 8 seconds gives 125.
		/// Spans under one second, including unset or reversed times, give 0 rather than dividing
		/// by a tiny number.
		/// </summary>
		public uint TotalDPSReceived
		{
			get
			{
				TimeSpan tsTotalSeconds = this.LastHitTime - this.FirstHitTime;
				// if the encounter is too small, no need to count it...
				if (tsTotalSeconds.TotalSeconds < 1) 
				{
					return 0;
				}
				return (uint) (this.DamageReceived / tsTotalSeconds.TotalSeconds);
			}
		}
	
		public uint TotalDPSGiven
		{
			get
			{
				TimeSpan tsTotalSeconds = this.LastHitTime - this.FirstHitTime;
				// if the encounter is too small, no need to count it...
				if (tsTotalSeconds.TotalSeconds < 1) 
				{
					return 0;
				}
				return (uint) (this.DamageGiven / tsTotalSeconds.TotalSeconds);
			}
		}	
		#endregion 

		/// <summary>
		/// Records a cast and remembers it as the last spell, so a later interrupt or fizzle is
		/// charged to this spell.
		/// </summary>
		public void UpdateLastSpellCasted(string sCastedSpell, DateTime dtCastDate)
		{
			if (this.CastedSpells.Contains(sCastedSpell))
			{
				m_gcsLastCastedSpell = (GenericCastedSpell) this.CastedSpells[sCastedSpell];
				m_gcsLastCastedSpell.m_dtLastCastedDate = dtCastDate;
				m_gcsLastCastedSpell.m_nCasted++;
				return;
			}
			m_gcsLastCastedSpell = new GenericCastedSpell();
			m_gcsLastCastedSpell.m_sSpellName = sCastedSpell;
			m_gcsLastCastedSpell.m_dtLastCastedDate = dtCastDate;
			m_gcsLastCastedSpell.m_nCasted++;
			this.CastedSpells.Add(sCastedSpell, m_gcsLastCastedSpell);
		}
	
		/// <summary>
		/// Counts only if the interrupt comes less than 13 seconds after the last cast; an older
		/// cast, or none, is left untouched.
		/// </summary>
		public void LastSpellInterrupted(DateTime dtCastDate)
		{
			if (m_gcsLastCastedSpell != null)
			{
				if ((dtCastDate - m_gcsLastCastedSpell.m_dtLastCastedDate).TotalSeconds < 13)
				{
					m_gcsLastCastedSpell.m_nInterrupted++;
				}
			}
		}
	
		/// <summary>
		/// Same 13 second window as an interrupt; outside it, or with no cast yet, nothing is
		/// counted.
		/// </summary>
		public void LastSpellFizzled(DateTime dtCastDate)
		{
			if (m_gcsLastCastedSpell != null)
			{
				if ((dtCastDate - m_gcsLastCastedSpell.m_dtLastCastedDate).TotalSeconds < 13)
				{
					m_gcsLastCastedSpell.m_nFizzled++;			
				}
			}
		}
	}
}
