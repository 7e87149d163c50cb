/*
 * A popup for choosing between two meteor weapons. After a 0.75 s wait it selects the blade button
 * if nothing active is selected. Each craft button opens a confirmation popup that names its
 * matching Finish method as a string, so renaming those methods breaks the link. Each Finish
 * method adds the weapon, sets its level and closes the popup.
 */
using UnityEngine;
using System.Collections;

public class CraftMeteorWeaponPopup : MonoBehaviour
{
    public GameObject bladeButton;

    private IEnumerator Start()
    {
        yield return gameTime.IndependentWaitSeconds(0.75f);

        if (TEventSystem.instance.selectedObject == null || !TEventSystem.instance.selectedObject.gameObject.activeInHierarchy)
        {
            TEventSystem.instance.SelectObject(bladeButton);
        }
    }
    public void CraftSword()
    {
        PopupManager.instance.ConfirmationPopup(gameObject, "FinishCraftingSword", TranslationSystem.FindTerm("Terms", "MeteorBladeConfirm"));
    }

    public void CraftAxe()
    {
        PopupManager.instance.ConfirmationPopup(gameObject, "FinishCraftingAxe", TranslationSystem.FindTerm("Terms", "MeteorAxeConfirm"));
    }


    public void FinishCraftingSword()
    {

        Helpers.instance.AddPlayerItem("MeteorBlade", 1);
        // The weapon's level equals the DarkEssence count the player holds, so three essences give
        // currentLevel 3.
        Helpers.instance.GetEquipmentData("MeteorBlade").currentLevel = Helpers.instance.PlayerHaveItem("DarkEssence");
        PopupManager.instance.ClosePopup();
    }

    public void FinishCraftingAxe()
    {
        Helpers.instance.AddPlayerItem("MeteorAxe", 1);
        Helpers.instance.GetEquipmentData("MeteorAxe").currentLevel = Helpers.instance.PlayerHaveItem("DarkEssence");
        PopupManager.instance.ClosePopup();
    }
}
