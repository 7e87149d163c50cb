/*
 * Drives a setup popup with two toggles, permadeath and automatic equipping, both stored on the
 * player data. Each click flips its flag and rebuilds that button's label, and Continue opens the
 * next popup.
 */
using UnityEngine;

public class DungeonRaidConfigPopup : MonoBehaviour
{
    public FText autoEquipButton;
    public FText permaDeathButton;

    public GameObject newGamePopup;

    /// <summary>
    /// Every start forces permadeath off and auto-equip on, whatever the saved values were, then
    /// draws both labels.
    /// </summary>
    public void Start()
    {
        Helpers.instance.GetPlayerData().permaDeath = false;
        Helpers.instance.GetPlayerData().equipItemsAutomatically = true;

        CheckAutoEquipButton();
        CheckPermadeathButton();
    }

    public void ClickedOnPermadeath()
    {
        Helpers.instance.GetPlayerData().permaDeath = !Helpers.instance.GetPlayerData().permaDeath;

        CheckPermadeathButton();
    }

    public void ClickedOnAutoequip()
    {
        Helpers.instance.GetPlayerData().equipItemsAutomatically = !Helpers.instance.GetPlayerData().equipItemsAutomatically;

        CheckAutoEquipButton();
    }

    /// <summary>
    /// Builds the label as the translated term plus a colour-tagged suffix, e.g.
    /// "[white]&lt;term&gt; - [green]On". originalText is cleared first, then ApplyText renders the
    /// result.
    /// </summary>
    public void CheckPermadeathButton()
    {
        
        permaDeathButton.originalText = "";
        permaDeathButton.text = "[white]" + TranslationSystem.FindTerm("Terms", "DungeonRaidPermadeathOption", false);

        if(Helpers.instance.GetPlayerData().permaDeath)
        {
            permaDeathButton.text += " - " + "[green]" + "On";
        }
        else
        {
            permaDeathButton.text += " - " + "[gray]" + "Off";
        }

        permaDeathButton.ApplyText(true, true);
    }

    public void CheckAutoEquipButton()
    {
        
        autoEquipButton.originalText = "";
        autoEquipButton.text = "[white]" + TranslationSystem.FindTerm("Terms", "DungeonRaidEquipOption", false);

        if (Helpers.instance.GetPlayerData().equipItemsAutomatically)
        {
            autoEquipButton.text += " - " + "[green]" + "On";
        }
        else
        {
            autoEquipButton.text += " - " + "[gray]" + "Off";
        }

        autoEquipButton.ApplyText(true, true);
    }

    /// <summary>
    /// Adds newGamePopup through the popup manager, passing this object along with it.
    /// </summary>
    public void Continue()
    {
        PopupManager.instance.AddPopup(newGamePopup,gameObject);
    }
}
