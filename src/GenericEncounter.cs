using System;
using System.Collections;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for GenericEncounter.
	/// </summary>
	public abstract class GenericEncounter
	{		
		/// <summary>
		/// Participants keyed by name through MyMobsNameComparer; the encounter's own first mob is
		/// kept out of this table.
		/// </summary>
		private Hashtable m_mapAtaquers     = new Hashtable(173, .7F, new MyMobsNameComparer());	// all the participants inside this encounter
		private Hashtable m_hsCastedSpells  = new Hashtable(31, .7F);  // contains all the informations about spells cast 

		/// <summary>
		/// Names are compared ignoring case everywhere in this class.
		/// </summary>
		private string    m_sName;              // encounter name is actually the name of the first mob being attacked
		private DateTime  m_dtFirstHit;
		private DateTime  m_dtLastHit;
		private ulong     m_nTotalDMGReceived;  // total damage received by the first mob
		private ulong     m_nTotalDMGGiven;     // total damage given by the first mob
		private GenericCastedSpell m_gcsLastCastedSpell;

		protected GenericEncounter()
		{
		}
		#region Properties
		// all the participants in the encounter
		public Hashtable Ataquers
		{
			get { return m_mapAtaquers; }
		}

		public Hashtable CastedSpells
		{
			get { return m_hsCastedSpells; }
			set { m_hsCastedSpells = value; }
		}

		public ulong TotalDamageGiven
		{
			get { return m_nTotalDMGGiven; }
			set { m_nTotalDMGGiven = value; }
		}

		public ulong TotalDamageReceived
		{
			get { return m_nTotalDMGReceived; }
			set { m_nTotalDMGReceived = value; }
		}

		public uint TotalDPSReceived
		{
			get
			{
				TimeSpan tsTotalSeconds = this.LastHit - this.FirstHit;
				// if the encounter is too small, no need to count it...
				if (tsTotalSeconds.TotalSeconds < 1) 
				{
					return 0;
				}
				return (uint) (this.TotalDamageReceived / tsTotalSeconds.TotalSeconds);
			}
		}
	
		public uint TotalDPSGiven
		{
			get
			{
				TimeSpan tsTotalSeconds = this.LastHit - this.FirstHit;
				// if the encounter is too small, no need to count it...
				if (tsTotalSeconds.TotalSeconds < 1) 
				{
					return 0;
				}
				return (uint) (this.TotalDamageGiven / tsTotalSeconds.TotalSeconds);
			}
		}

		public DateTime FirstHit
		{
			get { return m_dtFirstHit; }
			set { m_dtFirstHit = value; }
		}

		public DateTime LastHit
		{
			get { return m_dtLastHit; }
			set { m_dtLastHit = value; }
		}

		public virtual string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}
		#endregion Properties

		/// <summary>
		/// returns the different between the two hits in seconds. parameter must match the last
		/// hit of the encounter
		/// Main reason why this function exists it to hide knowledge about GenericEncounter to
		/// subclasses for some functions
		/// </summary>
		/// <param name="gf"></param>
		/// <returns></returns>
		public TimeSpan GetTimeDifference(GenericFighter gf)
		{
			return gf.LastHitTime - m_dtLastHit;
		}

		/// <summary>
		/// Ataquers can be mobs or players so they will have different types, but that type should implement
		/// the abstract class GenericFighter
		/// </summary>
		/// <param name="gfDmgGiver">The attacker object</param>
		/// <param name="sDmgReceiver">The one hit by attacker</param>
		public void AddHitInfo(GenericFighter gfDmgGiver, String sDmgReceiver)
		{
			bool bDmgGiverIsFirstDude=false;

			if (String.Compare(gfDmgGiver.Name, this.Name, true) == 0)
			{
				bDmgGiverIsFirstDude = true;

				if (m_mapAtaquers.Contains(sDmgReceiver))
				{
					((GenericFighter) m_mapAtaquers[sDmgReceiver]).AddBeingHitStats(gfDmgGiver);
				}
				else
				{
					this.AddAtaquerAtaqued(sDmgReceiver, gfDmgGiver);
				}
			}
			else
			{
				if (m_mapAtaquers.Contains(gfDmgGiver.Name))
				{
					((GenericFighter) m_mapAtaquers[gfDmgGiver.Name]).AddAtaquerStats(gfDmgGiver);
				}
				else
				{
					m_mapAtaquers.Add(gfDmgGiver.Name, gfDmgGiver);
				}
			}
	
			// Encounter first hit time
			if ((m_dtFirstHit.Year < 1999) || (gfDmgGiver.FirstHitTime < m_dtFirstHit))
			{
				m_dtFirstHit = gfDmgGiver.FirstHitTime;
			}
			// Encounter last hit time
			if (gfDmgGiver.LastHitTime > m_dtLastHit)
			{
				m_dtLastHit = gfDmgGiver.LastHitTime;
			}

			// gfDmgGiver.DamageGiven is the fighter's whole running total, so each call adds that
			// whole amount to the totals.
			if (bDmgGiverIsFirstDude == false)
			{
				this.m_nTotalDMGReceived += gfDmgGiver.DamageGiven;
			}
			else
			{
				this.m_nTotalDMGGiven += gfDmgGiver.DamageGiven;
			}
			this.MergeGeneralInfo(gfDmgGiver);
		}

		/// <summary>
		/// This function gets an existing ge and merge it to this existing ge. It
		/// can be used when merging encounters
		/// </summary>
		/// <param name="ge">The encounter to merge to the current one</param>
		public void MergeEncounter(GenericEncounter ge)
		{
			GenericFighter gfDmgGiver;

			// merge the encounters into a new one
			foreach(DictionaryEntry de in ge.Ataquers)
			{
				// de represent the fight recorded from the point of view of 
				// yow (the "first dude")
				// yow can be the attacker or the attacked
				gfDmgGiver = (GenericFighter) de.Value;
				this.AddHitInfo(gfDmgGiver, ge.Name);
			}
		}

		/// <summary>
		/// Spells of the first mob are kept on the encounter itself; others go to their
		/// participant. A participant is created only if bAddCasterIfNotFound is set.
		/// </summary>
		public void UpdateSpellCasted(string sCasterName, string sCastedSpell, DateTime dtCastDate, bool bAddCasterIfNotFound)
		{
			if (String.Compare(sCasterName, this.Name, true) == 0)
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
			else
			{
				this.UpdateLastSpellInAtaquers(sCasterName, sCastedSpell, dtCastDate, bAddCasterIfNotFound, 0 /* UPDATE_CASTED */ );
			}
		}

		public void LastSpellInterrupted(string sLastCaster, DateTime dtCastDate)
		{
			if (String.Compare(sLastCaster, this.Name, true) == 0)
			{
				if (m_gcsLastCastedSpell != null)
				{
					// 13 second window, the same as GenericFighter.
					if ((dtCastDate - m_gcsLastCastedSpell.m_dtLastCastedDate).TotalSeconds < 13)
					{
						m_gcsLastCastedSpell.m_nInterrupted++;
					}
				}
			}
			else
			{
				UpdateLastSpellInAtaquers(sLastCaster, null, dtCastDate, false, 1 /* UPDATE_INTERRUPTED */ );
			}
		}

		public void LastSpellFizzled(string sLastCaster, DateTime dtCastDate)
		{
			if (String.Compare(sLastCaster, this.Name, true) == 0)
			{
				if (m_gcsLastCastedSpell != null)
				{
					if ((dtCastDate - m_gcsLastCastedSpell.m_dtLastCastedDate).TotalSeconds < 13)
					{
						m_gcsLastCastedSpell.m_nFizzled++;			
					}
				}
			}
			else
			{
				UpdateLastSpellInAtaquers(sLastCaster, null, dtCastDate, false, 2 /* UPDATE_FIZZLED */ );
			}
		}

		/// <summary>
		/// iUpdateType is 0 for a cast, 1 for an interrupt and 2 for a fizzle. Any other value does
		/// nothing. Unknown casters are added only for casts.
		/// </summary>
		private void UpdateLastSpellInAtaquers(string sCasterName, string sCastedSpell, DateTime dtCastDate, bool bAddCasterIfNotFound, int iUpdateType)
		{
			GenericFighter gfIterator;
			if (Ataquers.Contains(sCasterName))
			{
				gfIterator = (GenericFighter) Ataquers[sCasterName];
				switch (iUpdateType)
				{
					case 0: /* UPDATE_CASTED */
						gfIterator.UpdateLastSpellCasted(sCastedSpell, dtCastDate);
						break;
					case 1: /* UPDATE_INTERRUPTED */
						gfIterator.LastSpellInterrupted(dtCastDate);
						break;
					case 2: /* UPDATE_FIZZLED */
						gfIterator.LastSpellFizzled(dtCastDate);
						break;
				}
			}
			else
			{
				/* in this case we only care about new Ataquers that are cast a spell */
				if ((bAddCasterIfNotFound == true) && (iUpdateType == 0))  /* and UPDATE_CASTED =  0 */
				{
					gfIterator = CreateNewFighter(sCasterName);
					Ataquers.Add(sCasterName, gfIterator);
					gfIterator.UpdateLastSpellCasted(sCastedSpell, dtCastDate);
				}
			}
		}

		#region Methods
		public abstract void MergeGeneralInfo(GenericFighter gfDmgGiver);
		public abstract void AddAtaquerAtaqued(String sDmgReceiver, GenericFighter gfDmgGiver);
		public abstract GenericFighter CreateNewFighter(string sFighterName);
		#endregion Methods
	}
}
