/*
 * Cheat button that adds 99 MeteorDust to the player's items after the base activation.
 */
using UnityEngine;

public class AddDustCheat : CheatButton
{
	public override void ActivateCheat()
	{
		base.ActivateCheat();
		PseudoSingleton<Helpers>.instance.AddPlayerItem("MeteorDust", 99);
	}
}
