/*
 * On start, activates ifRangedWeapon when the player has a gun other than a grenade, or at least
 * one IronStar, IceStar or FireStar. Otherwise it activates ifNoRangedWeapon. The chosen object
 * must be assigned.
 */
using UnityEngine;

public class ActivateIfRangedWeapon : MonoBehaviour
{
	public GameObject ifRangedWeapon;

	public GameObject ifNoRangedWeapon;

	private void Start()
	{
		if (PseudoSingleton<Helpers>.instance.PlayerHaveGunThatIsNotGrenade() || PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronStar") > 0 || PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceStar") > 0 || PseudoSingleton<Helpers>.instance.PlayerHaveItem("FireStar") > 0)
		{
			ifRangedWeapon.gameObject.SetActive(value: true);
		}
		else
		{
			ifNoRangedWeapon.gameObject.SetActive(value: true);
		}
	}
}
