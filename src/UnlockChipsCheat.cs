/*
 * After the base cheat activation, gives the player one of each chip in the chip database,
 * skipping any chip already owned in any count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockChipsCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();

        foreach (ChipObject currentObject in PseudoSingleton<Lists>.instance.chipDatabase.chipList)
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(currentObject.itemName) == 0)
            {
                PseudoSingleton<Helpers>.instance.AddPlayerItem(currentObject.itemName, 1, false, false);
            }
        }
    }
}
