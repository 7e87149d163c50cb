/*
 * After the base cheat activation, grants JumpBoots and every weapon in the weapon database that
 * the player owns none of, one of each, skipping "MagneticGunPos".
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockWeaponsCheat : CheatButton
{
    public override void ActivateCheat()
    {
        base.ActivateCheat();

        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") == 0)
        {
            PseudoSingleton<Helpers>.instance.AddPlayerItem("JumpBoots", 1, false, false);
            // canJump is turned on only when the boots are newly given, for player objects 0 and
            // 1, so playerObjects needs both entries.
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].canJump = true;
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].canJump = true;
        }

        foreach (WeaponObject currentObject in PseudoSingleton<Lists>.instance.weaponDatabase.weaponList)
        {
            if (currentObject.itemName != "MagneticGunPos" &&
                PseudoSingleton<Helpers>.instance.PlayerHaveItem(currentObject.itemName) == 0)
            {
                PseudoSingleton<Helpers>.instance.AddPlayerItem(currentObject.itemName, 1, false, false);
            }
        }
    }
}
