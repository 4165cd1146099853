/*
 * Event data that wraps one GenericEncounter, passed by LogParser to NewClosedEncounterEvent
 * handlers; TheEncounter can be replaced after construction.
 */
using System;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for EncounterEventArgs.
	/// </summary>
	public class EncounterEventArgs : EventArgs
	{
		private GenericEncounter m_ge;
		
		public EncounterEventArgs(GenericEncounter ge)
		{
			this.TheEncounter = ge;
		}

		public GenericEncounter TheEncounter
		{
			get { return m_ge; }
			set { m_ge = value; }
		}
	}
}
