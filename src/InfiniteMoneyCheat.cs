/*
 * Cheat button that sets the player's money to 999999 and refreshes the HUD bar so the new amount
 * shows at once.
 */
using UnityEngine;

public class InfiniteMoneyCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();

        Helpers.instance.GetPlayerData().currentStats.playerMoney = 999999;
        BoltHUDController.instance.UpdateBar();
    }
}
