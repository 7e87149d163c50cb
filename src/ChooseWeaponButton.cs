/*
 * Sets a button's translated weapon name and icon from a weapon name, and keeps that name in
 * myName.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseWeaponButton : MonoBehaviour
{
    public UITranslateText weaponName;
    public Image weaponIcon;
    public string myName;

    [HideInInspector]
    public WeaponPopup myWeaponPopup;

    public void ApplyWeapon(string wName)
    {
        // The term is looked up in the "WeaponNames" group, and the icon is that weapon's menu
        // icon.
        weaponName.myElement = TranslationSystem.FindTerm("WeaponNames", wName, false);
        weaponIcon.sprite = Helpers.instance.GetWeaponObject(wName).itemMenuIcon;
        myName = wName;
    }
}
