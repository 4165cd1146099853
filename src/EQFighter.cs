namespace FrogDMG
{
	/// <summary>
	/// The EQ GenericFighter: a player or a mob of one encounter, with the damage it gave and
	/// received and the span of its hits.
	/// </summary>
	public class EQFighter : GenericFighter
	{
		/// <summary>
		/// This fighter hit somebody: gfDmgGiver.DamageGiven is added to DamageGiven.
		/// </summary>
		public override void AddAtaquerStats(GenericFighter gfDmgGiver)
		{
			DamageGiven += gfDmgGiver.DamageGiven;
			TakeInHitTimes(gfDmgGiver);
		}

		/// <summary>
		/// This fighter was hit by gfDmgGiver: its DamageGiven is added to DamageReceived.
		/// </summary>
		public override void AddBeingHitStats(GenericFighter gfDmgGiver)
		{
			DamageReceived += gfDmgGiver.DamageGiven;
			TakeInHitTimes(gfDmgGiver);
		}

		/// <summary>
		/// Widens FirstHitTime and LastHitTime to take in gf's; an unset FirstHitTime (a year before
		/// 1999, as GenericEncounter.AddHitInfo reads it) takes gf's.
		/// </summary>
		private void TakeInHitTimes(GenericFighter gf)
		{
			if ((FirstHitTime.Year < 1999) || (gf.FirstHitTime < FirstHitTime))
			{
				FirstHitTime = gf.FirstHitTime;
			}
			if (gf.LastHitTime > LastHitTime)
			{
				LastHitTime = gf.LastHitTime;
			}
		}
	}
}
