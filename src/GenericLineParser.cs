/*
 * Turns classified combat-log lines into fight encounters and forwards player-list and pet events
 * to the owning LogParser. A subclass classifies each line in SpecificParseLine and then returns
 * that line's details through the GetLast* methods, which ParseLine calls right after classifying.
 * Hits between others build "prefights" keyed by the receiver; a prefight becomes an actual fight
 * once the character is involved or enough attackers join. Actual fights idle longer than
 * CloseEncountersAfter move to the closed list and are reported to the parent. A mutex held by
 * ParseLine and GetCurrentEncounterParticipants keeps the live fight map consistent when the two
 * run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Windows.Forms;

namespace FrogDMG
{
    abstract class GenericLineParser
    {
        /// <summary>
        /// The switch in ParseLine handles most of these values; IGNORE and X_LOOTS_Z fall to its
        /// default branch and only trigger the idle-fight cleanup.
        /// </summary>
        public enum LineParsedType
        {
            IGNORE = 0,
            X_HITS_Y = 1,
            X_LOOTS_Z = 2,
            X_CASTS_SPELL = 3,
            X_CASTS_INTERRUPTED = 4,
            X_CASTS_FIZZLED = 5,
            PLAYER_LIST_BEGIN = 6,
            PLAYER_LIST_END = 7,
            PLAYER_LIST_NEWENTRY = 8,
            PET_OF_X = 9
        };
        
        /// <summary>
        /// Time of the last parsed line; it is reset to DateTime's default by InitParse and
        /// otherwise never assigned here.
        /// </summary>
        protected DateTime m_dtLastParsedDate = new DateTime();

        /// <summary>
        /// Fights counted as real encounters, keyed by fight name with MyMobsNameComparer deciding
        /// key equality; guarded by m_mtxActualFights.
        /// </summary>
        protected Hashtable m_mapActualFights = new Hashtable(53, .7f, new MyMobsNameComparer());
        /// <summary>
        /// Pending encounters between other combatants, keyed by the receiver of the first hit;
        /// they never reach the closed list unless promoted.
        /// </summary>
        protected Hashtable m_mapPreFights = new Hashtable(53, .7f, new MyMobsNameComparer());
        /// <summary>
        /// Held for the whole of each ParseLine call and each participant snapshot, so readers
        /// never see the actual-fight map mid-update.
        /// </summary>
        private  Mutex m_mtxActualFights = new Mutex();

        /// <summary>
        /// Closed fights in closing order; its Count is what HistoricalEncountersNumber reports.
        /// </summary>
        protected List<GenericEncounter> m_lgeClosedEncounters = new List<GenericEncounter>();
        
        /// <summary>
        /// Lines whose parsed time is at or before this value are classified but otherwise ignored.
        /// </summary>
        DateTime m_dtParseFromDate;

        protected LogParser m_logMyParent;

        public GenericLineParser(LogParser lpMyParent)
        {
            m_logMyParent = lpMyParent;
        }

        public string CharacterName
        {
            get
            {
                if (m_logMyParent != null)
                {
                    return m_logMyParent.CharacterName;
                }
                return "";
            }
        }
        public DateTime LastParsedDate
        {
            get
            {
                return m_dtLastParsedDate;
            }
        }
        public DateTime ParseFromDate
        {
            get
            {
                return m_dtParseFromDate;
            }
            set
            {
                m_dtParseFromDate = value;
            }
        }
        public UInt32 HistoricalEncountersNumber
        {
            get
            {
                return (UInt32)m_lgeClosedEncounters.Count;
            }
        }

        /// <summary>
        /// Resets all parse state before rereading a log; only the actual-fight map is cleared
        /// under the mutex.
        /// </summary>
        public void InitParse()
        {
            m_dtLastParsedDate = new DateTime();
            m_lgeClosedEncounters.Clear();
            m_mtxActualFights.WaitOne();
            m_mapActualFights.Clear();
            m_mtxActualFights.ReleaseMutex();
            m_mapPreFights.Clear();
        }

        /// <summary>
        /// Classifies a line and stores its details for the GetLast* calls that follow on the same
        /// line.
        /// </summary>
        public abstract LineParsedType SpecificParseLine(string sTheLine);
        /// <summary>
        /// Unlike the other readers this has no success flag; ParseLine uses both outputs directly
        /// for X_HITS_Y lines.
        /// </summary>
        public abstract void GetLastFighters(out GenericFighter gfDmgGiver, out string sDmgReceiver);
        /// <summary>
        /// A false return makes ParseLine skip forwarding, so the out values need not be meaningful
        /// then.
        /// </summary>
        public abstract bool GetLastPlayerFromListing(out string sPlayerName, out string sPlayerClass, out string sPlayerGuild, out int iPlayerLevel, out string sPlayerZone);
        public abstract bool GetLastLoot(out string sPlayerName, out string sItemName);
        public abstract bool GetLastSpellCasted(out string sPlayerName, out string sSpellCasted);
        public abstract bool GetLastCaster(out string sPlayerName);
        public abstract bool GetLastPet(out string sPetName, out string sPlayerName);
        /// <summary>
        /// GenerateActualEncounterFromPreFight calls this with a null fighter, so implementations
        /// must accept that.
        /// </summary>
        public abstract GenericEncounter CreateNewEncounter(GenericFighter gfDmgGiver, string sMobName);

        public void ParseLine(string sTheLine)
        {
            // Classification runs first so the subclass can move m_dtLastParsedDate before the
            // date filter below reads it.
            LineParsedType lptMyLineParsedType = SpecificParseLine(sTheLine);
            if (m_dtLastParsedDate <= ParseFromDate)
            {
                return;
            }
            
            try
            {
                // Taken inside the try so the finally releases it; any exception in the switch is
                // swallowed, the line is dropped and CleanOldFights is skipped for it.
                m_mtxActualFights.WaitOne();

                switch (lptMyLineParsedType)
                {
                    case LineParsedType.X_HITS_Y:
                        {
                            GenericEncounter geFound = null;
                            GenericFighter gfDmgGiver = null;
                            string sDmgReceiver = null;
                            string sFightName = "";

                            GetLastFighters(out gfDmgGiver, out sDmgReceiver);
                            // Same names compared case-insensitively are skipped before any map
                            // lookup.
                            if (gfDmgGiver.Name.ToLower() == sDmgReceiver.ToLower())
                            {
                                //fight with myself
                                //it happens often. Dots without source mostly
                                break;
                            }

                            // Only one side is normalised to CharacterName, since the receiver is
                            // checked first with an else.
                            if (IsMyName(sDmgReceiver))
                            {
                                sDmgReceiver = CharacterName;
                            }
                            else if (IsMyName(gfDmgGiver.Name))
                            {
                                gfDmgGiver.Name = CharacterName;
                            }

                            //try to find some existing encounter
                            if (m_mapActualFights.Contains(sDmgReceiver))
                            {
                                // The receiver's name is looked up before the giver's, so when
                                // both name live fights the hit joins the receiver's.
                                geFound = (GenericEncounter)m_mapActualFights[sDmgReceiver];
                                sFightName = sDmgReceiver;
                            }
                            else if (m_mapActualFights.Contains(gfDmgGiver.Name))
                            {
                                geFound = (GenericEncounter)m_mapActualFights[gfDmgGiver.Name];
                                sFightName = gfDmgGiver.Name;
                            }

                            if (geFound != null)
                            {
                                TimeSpan tsDiff = geFound.GetTimeDifference(gfDmgGiver);
                                // For example with CloseEncountersAfter 30, a hit 25 seconds after
                                // the fight's last activity joins it, while one 40 seconds after
                                // closes it.
                                if (tsDiff.TotalSeconds <= m_logMyParent.TheAppConfig.CloseEncountersAfter)
                                {
                                    //within the valid time window
                                    //use it
                                    geFound.AddHitInfo(gfDmgGiver, sDmgReceiver);
                                }
                                else
                                {
                                    //too long
                                    //close it
                                    m_mapActualFights.Remove(sFightName);
                                    // The old fight leaves the map before the new one is added
                                    // under the same name, since Hashtable.Add throws on an
                                    // existing key.
                                    AddClosedEncounter(geFound);
                                    //create a new one
                                    geFound = CreateNewEncounter(gfDmgGiver, sFightName);
                                    //add it
                                    m_mapActualFights.Add(sFightName, geFound);
                                }
                            }
                            else if (m_mapPreFights.Contains(sDmgReceiver))
                            {
                                geFound = (GenericEncounter)m_mapPreFights[sDmgReceiver];
                                // Prefights get twice the window, for example 60 seconds when
                                // CloseEncountersAfter is 30; an expired prefight is replaced
                                // without reaching the closed list.
                                if (geFound.GetTimeDifference(gfDmgGiver).TotalSeconds <= m_logMyParent.TheAppConfig.CloseEncountersAfter * 2)
                                {
                                    //use it
                                    geFound.AddHitInfo(gfDmgGiver, sDmgReceiver);
                                }
                                else
                                {
                                    //too long
                                    //close it
                                    m_mapPreFights.Remove(sDmgReceiver);
                                    //create a new one
                                    geFound = CreateNewEncounter(gfDmgGiver, sDmgReceiver);
                                    //add it
                                    m_mapPreFights.Add(sDmgReceiver, geFound);
                                }

                                //if one of the characters in the log was dealing damage... it is our encounter! :)
                                if (IsMyName(gfDmgGiver.Name))
                                {
                                    // Promotion merges this prefight, so the hit is not added
                                    // again; the break skips the attacker-count test.
                                    geFound = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                    break;
                                }

                                //if the prefight has enough people, and our chars are not attacking it, maybe they are part of it... or we are starting a new one
                                if (geFound.Ataquers.Count >= m_logMyParent.TheAppConfig.AutoConsiderEncounterMinFighters)
                                {
                                    // With AutoConsiderEncounterMinFighters at 3, the third
                                    // distinct attacker on the same receiver turns the prefight
                                    // into an actual fight.
                                    geFound = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                }
                            }
                            else
                            {
                                // No live fight or prefight exists for the receiver, and the
                                // receiver name was not found in the live fights either, so
                                // promotion's Add cannot collide.
                                if (IsMyName(sDmgReceiver))
                                {
                                    // A fight started by something hitting the character is named
                                    // after the attacker, not after the character.
                                    geFound = GenerateActualEncounterFromPreFight(gfDmgGiver.Name);
                                    geFound.AddHitInfo(gfDmgGiver, sDmgReceiver);
                                }
                                else if (IsMyName(gfDmgGiver.Name))
                                {
                                    geFound = GenerateActualEncounterFromPreFight(sDmgReceiver);
                                    geFound.AddHitInfo(gfDmgGiver, sDmgReceiver);
                                }
                                else
                                {
                                    //start a pre-encounter
                                    geFound = CreateNewEncounter(gfDmgGiver, sDmgReceiver);
                                    // Neither side is the character, so the hit only starts a
                                    // prefight keyed by the receiver.
                                    m_mapPreFights.Add(sDmgReceiver, geFound);
                                }
                            }
                        }
                        break;
                    case LineParsedType.X_CASTS_SPELL:
                        // Every open encounter, pending or actual, is told about the cast because
                        // the line does not say which fight it belongs to.
                        if(GetLastSpellCasted(out string sPlayerName, out string sSpellCasted))
                        {
                            if (IsMyName(sPlayerName))
                            {
                                sPlayerName = CharacterName;
                            }
                            foreach (DictionaryEntry de in m_mapPreFights)
                            {
                                GenericEncounter ge= (GenericEncounter)de.Value;
                                // The last argument is true for each actual fight, but for a
                                // prefight only once it has more than six attackers.
                                ge.UpdateSpellCasted(sPlayerName, sSpellCasted, m_dtLastParsedDate, ge.Ataquers.Count > 6);
                            }
                            foreach (DictionaryEntry de in m_mapActualFights)
                            {
                                GenericEncounter ge= (GenericEncounter)de.Value;
                                ge.UpdateSpellCasted(sPlayerName, sSpellCasted, m_dtLastParsedDate,true);
                            }
                        }
                        break;
                    case LineParsedType.X_CASTS_INTERRUPTED:
                        // The interrupt goes to every open encounter with the caster's name
                        // normalised to CharacterName when it is the character.
                        if (GetLastCaster(out string sCaster))
                        {
                            if (IsMyName(sCaster))
                            {
                                sCaster = CharacterName;
                            }
                            foreach (DictionaryEntry de in m_mapPreFights)
                            {
                                GenericEncounter ge = (GenericEncounter)de.Value;
                                ge.LastSpellInterrupted(sCaster, m_dtLastParsedDate);
                            }
                            foreach (DictionaryEntry de in m_mapActualFights)
                            {
                                GenericEncounter ge = (GenericEncounter)de.Value;
                                ge.LastSpellInterrupted(sCaster, m_dtLastParsedDate);
                            }
                        }
                        break;
                    case LineParsedType.X_CASTS_FIZZLED:
                        // Handled like an interruption, but each encounter records a fizzle
                        // instead.
                        if (GetLastCaster(out string sFizzlerCaster))
                        {
                            if (IsMyName(sFizzlerCaster))
                            {
                                sFizzlerCaster = CharacterName;
                            }
                            foreach (DictionaryEntry de in m_mapPreFights)
                            {
                                GenericEncounter ge = (GenericEncounter)de.Value;
                                ge.LastSpellFizzled(sFizzlerCaster,m_dtLastParsedDate);
                            }
                            foreach (DictionaryEntry de in m_mapActualFights)
                            {
                                GenericEncounter ge = (GenericEncounter)de.Value;
                                ge.LastSpellFizzled(sFizzlerCaster,m_dtLastParsedDate);
                            }
                        }
                        break;
                    case LineParsedType.PLAYER_LIST_BEGIN:
                        if (m_logMyParent != null)
                        {
                            m_logMyParent.PlayerListBegin();
                        }
                        break;
                    case LineParsedType.PLAYER_LIST_NEWENTRY:
                        if (m_logMyParent != null)
                        {
                            CharInPlayerListArgs cpla = new CharInPlayerListArgs();
                            // The out arguments fill the argument object's fields in place, so a
                            // true return leaves it ready to forward.
                            if(GetLastPlayerFromListing(out cpla.m_sName, out cpla.m_sClass, out cpla.m_sGuild, out cpla.m_iLevel, out cpla.m_sZone))                            
                            {                                
                                m_logMyParent.NewCharInPlayerList(cpla);
                            }
                        }
                        break;
                    case LineParsedType.PLAYER_LIST_END:
                        if (m_logMyParent != null)
                        {
                            m_logMyParent.PlayerListEnd();
                        }
                        break;
                    // Pet pairings are only forwarded; they do not change any encounter here.
                    case LineParsedType.PET_OF_X:
                        if (m_logMyParent != null)
                        {
                            PetIdentifiedArgs petArgs = new PetIdentifiedArgs();
                            if (GetLastPet(out petArgs.m_sPetName, out petArgs.m_sPlayerName))
                            {
                                m_logMyParent.NewPetIdentified(petArgs);
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Runs after every line that reaches the switch, so fights close by the log's own
                // clock even when the line is not a hit.
                CleanOldFights();
            }
            catch (Exception)
            {
            }
            finally
            {
                m_mtxActualFights.ReleaseMutex();
            }
        }

        /// <summary>
        /// Every closed fight passes through here, which both archives it and notifies the parent.
        /// </summary>
        protected void AddClosedEncounter(GenericEncounter ge)
        {
            m_lgeClosedEncounters.Add(ge);

            if (m_logMyParent != null)
            {
                m_logMyParent.NewClosedEncounter(ge);
            }
        }
        /// <summary>
        /// Called from ParseLine while the mutex is held; names are gathered first and removed
        /// after each loop because a Hashtable cannot be changed while it is being enumerated.
        /// </summary>
        private void CleanOldFights()
        {
            GenericEncounter geFound = null;
            TimeSpan tsDiff;
            List<string> toRemove = new List<string>();

            //on the existing fights as closing encounters move the string to closed list
            foreach (DictionaryEntry x in m_mapActualFights)
            {
                //do we need to close the fight due to inactivity?
                geFound = (GenericEncounter)x.Value;
                // Idle time is measured against the current line's time, not the wall clock, so
                // rereading an old log closes fights at the same points.
                tsDiff = LastParsedDate - geFound.LastHit;
                if (tsDiff.TotalSeconds > m_logMyParent.TheAppConfig.CloseEncountersAfter)
                {
                    //yes!
                    //copy to closed encounters
                    AddClosedEncounter(geFound);
                    //and remember to close
                    toRemove.Add(geFound.Name);
                }
            }

            //and close them in the actualfight
            foreach (string sToRemove in toRemove)
            {
                m_mapActualFights.Remove(sToRemove);
            }

            toRemove.Clear();

            //the prefights are closed with a little less nervousity
            //they are not added to the closed list
            foreach (DictionaryEntry x in m_mapPreFights)
            {
                //do we need to close the fight due to inactivity?
                geFound = (GenericEncounter)x.Value;
                tsDiff = LastParsedDate - geFound.LastHit;
                // With CloseEncountersAfter 30 and a last hit 45 seconds ago, an actual fight
                // closes but a prefight stays until 60 seconds pass.
                if (tsDiff.TotalSeconds > m_logMyParent.TheAppConfig.CloseEncountersAfter * 2)
                {
                    //yes!
                    //remember to close
                    toRemove.Add(geFound.Name);
                }
            }

            //and close them in the prefights
            foreach (string sToRemove in toRemove)
            {
                m_mapPreFights.Remove(sToRemove);
            }

            toRemove.Clear();
        }
        /// <summary>
        /// Promotes the prefight keyed by sDmgReceiver, if any, into an actual fight under that
        /// name; the caller must already hold the mutex and make sure the name is not a live fight.
        /// </summary>
        public GenericEncounter GenerateActualEncounterFromPreFight(string sDmgReceiver)
        {
            // The new encounter starts empty and takes the prefight's data through MergeEncounter
            // rather than being the prefight object itself.
            GenericEncounter actualEncounter = CreateNewEncounter(null, sDmgReceiver);
            GenericEncounter tmpEncounter;
            List<string> toRemove = new List<string>();

            if (m_mapPreFights.Contains(sDmgReceiver))
            {
                tmpEncounter = (GenericEncounter)m_mapPreFights[sDmgReceiver];
                actualEncounter.MergeEncounter(tmpEncounter);
                m_mapPreFights.Remove(sDmgReceiver);
            }

            // Setting LastHit to the current line's time keeps the next cleanup from closing the
            // fight at once.
            actualEncounter.LastHit = LastParsedDate;
            m_mapActualFights.Add(sDmgReceiver, actualEncounter);

            // Prefights where the new opponent was itself an attacker are folded in and dropped,
            // so its damage is not left in a separate pending encounter.
            foreach (DictionaryEntry x in m_mapPreFights)
            {
                //is the new opponent attacking in another prefight?
                tmpEncounter = (GenericEncounter)x.Value;
                if (tmpEncounter.Ataquers.Contains(sDmgReceiver))
                {
                    // Only that opponent's damage is added; for example if it dealt 120 in another
                    // prefight, TotalDamageGiven grows by 120 and the earlier FirstHit is kept.
                    actualEncounter.TotalDamageGiven += ((GenericFighter)tmpEncounter.Ataquers[sDmgReceiver]).DamageGiven;
                    if (actualEncounter.FirstHit > tmpEncounter.FirstHit)
                    {
                        actualEncounter.FirstHit = tmpEncounter.FirstHit;
                    }

                    toRemove.Add(tmpEncounter.Name);
                }
            }

            //and close them in the prefights
            foreach (string sToRemove in toRemove)
            {
                m_mapPreFights.Remove(sToRemove);
            }

            return actualEncounter;
        }
        /// <summary>
        /// Snapshots all actual fights for display: their names joined with ", " (null when there
        /// are none), their combined span and damage, and per-participant data added into the
        /// caller's table, which is not cleared first.
        /// </summary>
        public void GetCurrentEncounterParticipants(out string sEncounterNames, ref UInt32 nTotalFightTime, ref UInt32 nTotalHps, Hashtable htEncountersParticipants)
        {
            // The sentinels start reversed so the first fight always replaces both.
            DateTime dtFarthestPast = DateTime.MaxValue;
            DateTime dtFarthestFuture = DateTime.MinValue;
            GenericEncounter geEnc = null;

            sEncounterNames = null;
            // nTotalHps restarts at zero while nTotalFightTime keeps the caller's value unless the
            // loop completes.
            nTotalHps = 0;

            try
            {
                // Waiting in 100 ms slices with DoEvents keeps a UI-thread caller pumping messages
                // while ParseLine holds the mutex.
                while (!m_mtxActualFights.WaitOne(100))
                {
                    Application.DoEvents();
                }

                //foreach encounter currently happening
                foreach (DictionaryEntry de in m_mapActualFights)
                {
                    geEnc = (GenericEncounter)de.Value;

                    //store the name of it for laters usages
                    if (sEncounterNames == null)
                    {
                        sEncounterNames = geEnc.Name;
                    }
                    else
                    {
                        sEncounterNames += ", " + geEnc.Name;
                    }

                    //store the minimum time in order to calculate the total time of the group
                    if (dtFarthestPast > geEnc.FirstHit)
                    {
                        dtFarthestPast = geEnc.FirstHit;
                    }
                    //store the maximun time in order to calculate the total time of the group
                    if (dtFarthestFuture < geEnc.LastHit)
                    {
                        dtFarthestFuture = geEnc.LastHit;
                    }

                    //from all encounter's ataquers make a list of all group participants
                    nTotalHps += AddEncounterParticipants(geEnc, htEncountersParticipants);
                }

                // The span runs from the earliest first hit to the latest last hit across all
                // fights, for example 10:00:00 to 10:02:30 gives 150; with no fights it is 0.
                nTotalFightTime = (sEncounterNames == null) ? 0 : (UInt32)(dtFarthestFuture - dtFarthestPast).TotalSeconds;
            }
            catch (Exception)
            { }
            finally
            {
                m_mtxActualFights.ReleaseMutex();
            }
        }
        /// <summary>
        /// Adds each participant of geEnc to htEncountersParticipants (a DisplayableParticipantDPS
        /// by name: its damage and the span of its hits) and returns the damage they gave. The
        /// main window fills a closed encounter's participants with it too.
        /// </summary>
        public static UInt32 AddEncounterParticipants(GenericEncounter geEnc, Hashtable htEncountersParticipants)
        {
            GenericFighter gfFighter = null;
            UInt32 nTotalHps = 0;

            foreach (DictionaryEntry de1 in geEnc.Ataquers)
            {
                DisplayableParticipantDPS dpsMyParti = null;

                gfFighter = (GenericFighter)de1.Value;

                //if the fighter was not an in the list group, add it to the new
                if (htEncountersParticipants.Contains(gfFighter.Name))
                {
                    // A fighter already present from another fight keeps one entry, so its damage
                    // and hit spans accumulate across fights.
                    dpsMyParti = (DisplayableParticipantDPS)htEncountersParticipants[gfFighter.Name];
                }
                else
                {
                    dpsMyParti = new DisplayableParticipantDPS();
                    htEncountersParticipants.Add(gfFighter.Name, dpsMyParti);
                }

                //cumulate the data of the poor fighter
                //note that this shoult be a per time damage, not a static one
                //but overall is the best option, since nowadays there are a lot of ADD
                dpsMyParti.m_DMG += (int)gfFighter.DamageGiven;

                // Each fight passes its own first and last hit for this fighter, so a fighter in
                // two fights supplies two spans.
                dpsMyParti.AddTime(gfFighter.FirstHitTime, gfFighter.LastHitTime);

                //and the total damage counter
                nTotalHps += (UInt32)gfFighter.DamageGiven;
            }

            return nTotalHps;
        }
        /// <summary>
        /// Virtual so a subclass can recognise further self-references; a null name throws on
        /// ToLower.
        /// </summary>
        public virtual bool IsMyName(string sName)
        {
            sName = sName.ToLower();
            // Lowercasing both sides makes "You", "YOUR" and the character name in any case all
            // match.
            return (sName == "you" || sName == "your" || sName == CharacterName.ToLower());
        }
    }
}
