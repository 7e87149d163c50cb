/*
 * Cheat button that, after the base handling, gives the player the dog cheat.
 */
using UnityEngine;

public class SpawnDogCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();

        PseudoSingleton<Helpers>.instance.GivePlayerDogCheat();
    }
}
