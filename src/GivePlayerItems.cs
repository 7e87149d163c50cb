/*
 * Gives the player a list of items one at a time, each with a message popup, while keeping players
 * frozen in cutscene mode. GiveItems starts the coroutine, which saves after each item and waits
 * for every popup to close. It then leaves cutscene mode and raises onFinish unless
 * skippedCutscene is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GivePlayerItems : MonoBehaviour
{
    public string[] itemNames;

    public UnityEvent onFinish;

    public bool skippedCutscene = false;
    string chestText;

    public void GiveItems()
    {
        StartCoroutine("GiveItemsCoroutine");
    }

    IEnumerator GiveItemsCoroutine()
    {
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        for (int i = 0; i < itemNames.Length; i++)
        {
            // A true result gets the new-item text. Otherwise the message says the item was
            // received and is already owned.
            if (PseudoSingleton<Helpers>.instance.AddPlayerItem(itemNames[i], 1, false, false) == true)
            {
                chestText = PseudoSingleton<Helpers>.instance.GetNewItemText(itemNames[i], true);
            }
            else
            {
                chestText = TranslationSystem.FindTerm("Terms", "YouGot") + " " + PseudoSingleton<Helpers>.instance.GetCorrectItemName(itemNames[i]);
                chestText += "\n";
                chestText += TranslationSystem.FindTerm("Terms", "AlreadyHave");
            }
            Debug.Log("Added popup");
            PseudoSingleton<GlobalGameData>.instance.SaveData();
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1, 1f);
            // The popup is tied to this object's parent, so the component needs one.
            PseudoSingleton<PopupManager>.instance.MessagePopup(transform.parent.gameObject, chestText);
            PlayerInfo.cutscene = true;
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
            // Runs at least one frame and re-asserts cutscene mode every frame, so players stay
            // stopped until all popups close.
            do
            {
                yield return null;
                PlayerInfo.cutscene = true;
                PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
            } while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);
            Debug.Log("After popup");
            PlayerInfo.cutscene = true;
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        }
        Debug.Log("ending");
        // With an empty itemNames the loop is skipped and onFinish fires at once, unless
        // skippedCutscene is set.
        PlayerInfo.cutscene = false;
        if (!skippedCutscene)
        {
            onFinish.Invoke();
        }
    }
}
