using System;

namespace FrogDMG
{
	/// <summary>
	/// Summary description for PetIdentifiedArgs.
	/// </summary>
	public class PetIdentifiedArgs : EventArgs
	{
		public string m_sPetName;
		public string m_sPlayerName;
		/// <summary>
		/// Links a pet name to its owner; both fields are set by the caller.
		/// </summary>
		public PetIdentifiedArgs()
		{
		}
	}
}
