/*
 * Shows the icon and cost of the first two weapons held by player index 0 in two HUD slots,
 * refreshed only when UpdateHUD is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngameWeaponsHUD : PseudoSingleton<IngameWeaponsHUD> 
{
    public GameObject tutorial;

    [HideInInspector]
    public int myPlayerNum;

	public Image weapon1Image;
	public ApplyOutlineText weapon1Cost;
	public Image weapon2Image;
	public ApplyOutlineText weapon2Cost;


	public void UpdateHUD()
	{
		// Reads player 0 regardless of myPlayerNum.
		WeaponObject weapon = PseudoSingleton<PlayersManager> .instance.players[0].GetWeaponAtIndex (0);

		// A missing icon hides the image; otherwise SetNativeSize resizes it to the sprite's pixel
		// size.
		if (weapon.itemMenuIcon == null) {
			weapon1Image.enabled = false;
		} else {
			weapon1Image.enabled = true;
			weapon1Image.sprite = weapon.itemMenuIcon;
			weapon1Image.SetNativeSize ();
		}

		// A zero cost blanks the label instead of showing 0.
		if (weapon.cost == 0) {
			weapon1Cost.ApplyText ("");
		} else {
			weapon1Cost.ApplyText (weapon.cost.ToString ());
		}

		// Slot two follows the same rules.
		weapon = PseudoSingleton<PlayersManager> .instance.players[0].GetWeaponAtIndex (1);

		if (weapon.itemMenuIcon == null) {
			weapon2Image.enabled = false;
		} else {
			weapon2Image.enabled = true;
			weapon2Image.sprite = weapon.itemMenuIcon;
			weapon2Image.SetNativeSize ();
		}

		if (weapon.cost == 0) {
			weapon2Cost.ApplyText ("");
		} else {
			weapon2Cost.ApplyText (weapon.cost.ToString ());
		}
	}

    public void TutorialOff()
    {
    }
}
