/*
 * Refreshes the HUD counter with the player's current money, clearing originalText before
 * reapplying the text and updating its grid.
 */
using UnityEngine;

public class BoltHUDController : PseudoSingleton<BoltHUDController>
{

    public FText boltConterLabel;

    public void UpdateBar()
    {
        boltConterLabel.originalText = "";
        boltConterLabel.text = PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney.ToString();
        boltConterLabel.ApplyText(true, true, "", true);
        boltConterLabel.UpdateGrid();
    }
}
