/*
 * After base activation, tells the map popup to reveal every room.
 */
using UnityEngine;

public class RevealMapCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();
        MapPopupController.revealEveryRoom = true;
    }
}
