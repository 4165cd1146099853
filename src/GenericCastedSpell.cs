using System;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for GenericCastedSpell.
	/// </summary>
	public class GenericCastedSpell
	{
		/// <summary>
		/// Key in a CastedSpells table.
		/// </summary>
		public string		m_sSpellName;
		public DateTime	m_dtLastCastedDate;

		// statistics about the spell
		public uint			m_nCasted;
		public uint			m_nInterrupted;
		public uint			m_nFizzled;

		public GenericCastedSpell()
		{
		}
	}
}
