/*
 * Event data holding one character's name, level, class, guild and zone in public fields.
 */
using System;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for CharInPlayerListArgs.
	/// </summary>
	public class CharInPlayerListArgs : EventArgs
	{
		public string m_sName;
		public int    m_iLevel;
		public string m_sClass;
		public string m_sGuild;
		public string m_sZone;
		public CharInPlayerListArgs()
		{
		}
	}
}
