using FrogDMG.MyExtensions;

namespace FrogDMG
{
	public class EQEncounter : GenericEncounter
	{
		/// <summary>
		/// This override is empty, so nothing is merged for this encounter type.
		/// </summary>
		public override void MergeGeneralInfo(GenericFighter gfDmgGiver)
		{

		}
		/// <summary>
		/// The fighter named sDmgReceiver is keyed by that name, so adding a name that is already
		/// in Ataquers throws if Ataquers is a dictionary.
		/// </summary>
		public override void AddAtaquerAtaqued(string sDmgReceiver, GenericFighter gfDmgGiver)
		{
			EQFighter eqrecv = new EQFighter();
			eqrecv.Name = sDmgReceiver;

			// Take some damage yourself
			eqrecv.AddBeingHitStats(gfDmgGiver);

			Ataquers.Add(sDmgReceiver, eqrecv);
		}

		//
		// Create a new fighter. Fighters in different implementations (EQ1 or EQ2) have a
		// diverse set of fields, so here they can be created
		public override FrogDMG.GenericFighter CreateNewFighter(string sFighterName)
		{
			EQFighter eqrecv = new EQFighter();
			eqrecv.Name = sFighterName;
			return eqrecv;
		}



	}
}
