/*
 * Offers either loading the current save or starting New Game Plus. Start activates one of two
 * popup styles depending on the "AlmaUNSIGHTED" flag. LoadGame hands off to a sibling
 * SaveSlotPopup, and NewGamePlus opens the difficulty popup.
 */
using System.Linq;
using UnityEngine;

public class TryNewGamePlusPopup : MonoBehaviour
{
    public GameObject difficultyPopup;
    public GameObject defaultPopupStyle;
    public GameObject unsightedPopupStyle;

    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaUNSIGHTED"))
            unsightedPopupStyle.gameObject.SetActive(true);
        else
            defaultPopupStyle.gameObject.SetActive(true);
    }

    public void LoadGame()
    {
        // Only the first sibling carrying a SaveSlotPopup is used. If none exists, nothing happens
        // and this popup stays open.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            if (transform.parent.GetChild(i).GetComponent<SaveSlotPopup>() != null)
            {
                transform.parent.GetChild(i).GetComponent<SaveSlotPopup>().gameObject.SetActive(true);
                // Starts LoadGameCoroutine on the save slot button whose index is
                // GlobalGameData.loadedSlot, so that index must be within saveSlotButtons.
                transform.parent.GetChild(i).GetComponent<SaveSlotPopup>().saveSlotButtons[PseudoSingleton<GlobalGameData>.instance.loadedSlot].StartCoroutine("LoadGameCoroutine");
                gameObject.SetActive(false);
                break;
            }
        }
    }

    public void NewGamePlus()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(difficultyPopup, gameObject);
    }
}
