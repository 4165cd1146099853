/*
 * Tracks per-participant damage and fight time, with comparers for the Hashtables that hold them.
 * One comparer sorts entries by descending damage, and another treats keys as equal whatever their
 * case. DisplayableParticipantDPS merges time ranges from several fights so that overlapping
 * seconds count once. GetParticipantFightDuration adds the range still held to the total.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;


namespace FrogDMG
{
    /*
     * Used to sort via Hashtable.Value
     * */
    class MyDisplayableEncounterComparer : IComparer
    {
        /// <summary>
        /// Returning v2 minus v1 sorts larger damage first: values 300 and 500 give 200, so the 500
        /// entry comes ahead.
        /// </summary>
        public int Compare(object x, object y)
        {
            DisplayableParticipantDPS v1 = null;
            DisplayableParticipantDPS v2 = null;
            try
            {
                v1 = (DisplayableParticipantDPS)((DictionaryEntry)x).Value;
                v2 = (DisplayableParticipantDPS)((DictionaryEntry)y).Value;
            }
            catch (Exception)//but this should never happen
            {
            }
            return v2.m_DMG - v1.m_DMG;
        }
    }

    class MyDisplayableEncounterEqualityComparer : IEqualityComparer
    {
        public bool Equals(object x, object y)
        {
            if (x.ToString().ToLower() == y.ToString().ToLower())
            {
                return true;
            }
            return false;

        }

        public int GetHashCode(object obj)
        {
            // Hashes the same lowercased text that Equals compares, so keys that differ only in
            // case land in the same bucket.
            return obj.ToString().ToLower().GetHashCode();
        }
    }


    /*
     * The comparer of every name-keyed Hashtable of fights and fighters: names are equal whatever
     * their case.
     * */
    class MyMobsNameComparer : MyDisplayableEncounterEqualityComparer
    {
    }

    class DisplayableParticipantDPS
    {
        public int m_DMG;
        /// <summary>
        /// Seconds of ranges already closed off; the range still open lives in the two DateTime
        /// fields below.
        /// </summary>
        private int m_iParticipantFightDuration;
        /// <summary>
        /// MaxValue and MinValue mark that no range is held yet.
        /// </summary>
        private DateTime m_dtAuxInitialDateTime = DateTime.MaxValue;
        private DateTime m_dtAuxFinalDateTime = DateTime.MinValue;
        //this comes into play when including multiple brawls.
        public void AddTime(DateTime dtIni, DateTime dtFin)
        {
            // An end before the start is read as crossing midnight: 23:59:50 to 00:00:10 becomes
            // 20 seconds.
            if (dtFin < dtIni)
                dtFin = dtFin.AddDays(1);

            if (m_dtAuxInitialDateTime == DateTime.MaxValue || m_dtAuxFinalDateTime == DateTime.MinValue)
            {
                m_dtAuxInitialDateTime = dtIni;
                m_dtAuxFinalDateTime = dtFin;
            }
            else
            {
                // The new range starts before the held one; if it also ends before it, the held
                // range's seconds are banked first.
                if (m_dtAuxInitialDateTime > dtIni)
                {
                    if (dtFin > m_dtAuxFinalDateTime) m_dtAuxFinalDateTime = dtFin;//extends A
                    else if (dtFin < m_dtAuxInitialDateTime)//B won't overlap A
                    {
                        m_iParticipantFightDuration += (int)(m_dtAuxFinalDateTime - m_dtAuxInitialDateTime).TotalSeconds;
                        m_dtAuxFinalDateTime = dtFin;
                    }
                    m_dtAuxInitialDateTime = dtIni;//overlaps A to the "left"
                }
                else
                {
                    // With the range 10:00 to 10:05 held, adding 10:03 to 10:08 extends it to
                    // 10:08; adding 10:20 to 10:21 then banks 480 seconds and holds the new range.
                    if (dtIni > m_dtAuxFinalDateTime)//B won't overlap A
                    {
                        m_iParticipantFightDuration += (int)(m_dtAuxFinalDateTime - m_dtAuxInitialDateTime).TotalSeconds;
                        m_dtAuxInitialDateTime = dtIni; m_dtAuxFinalDateTime = dtFin;
                    }
                    else
                    {
                        if (dtFin > m_dtAuxFinalDateTime) m_dtAuxFinalDateTime = dtFin;//overlaps A to the "right" and extends it to the "right"
                    }
                }
            }
        }
        public int GetParticipantFightDuration()
        {
            // Setting the start equal to the end keeps a repeat call from adding the held range
            // twice.
            if (m_dtAuxInitialDateTime != m_dtAuxFinalDateTime)
            {
                m_iParticipantFightDuration += (int)(m_dtAuxFinalDateTime - m_dtAuxInitialDateTime).TotalSeconds;
                m_dtAuxInitialDateTime = m_dtAuxFinalDateTime;
            }
            // Zero, or more than 86000 seconds, becomes 1, so the result is never zero.
            if (m_iParticipantFightDuration == 0 || m_iParticipantFightDuration > 86000)
            {
                m_iParticipantFightDuration = 1;//damage only happened on one second - might happen if CD/CC = 1
            }
            return m_iParticipantFightDuration;
        }
    }
}
