/*
 * Runs the popup shown after a dungeon. After a short delay it gives focus to the keep-exploring
 * button. ReturnToVillage works only once the first part of the story is finished: it unpauses the
 * game, points the save slot's last terminal at GardenVillage and calls TeleportToLastTerminal on
 * the first alive player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;

public class AfterDungeonPopup : MonoBehaviour
{
    public GameObject keepExploringButton;

    IEnumerator Start()
    {
        yield return gameTime.IndependentWaitSeconds(0.75f);
        // An existing active selection is kept, so focus moves to the button only when nothing is
        // selected or the selected object is inactive in the hierarchy.
        if (PseudoSingleton<TEventSystem>.instance.selectedObject == null ||
             !PseudoSingleton<TEventSystem>.instance.selectedObject.gameObject.activeInHierarchy)
        {
            PseudoSingleton<TEventSystem>.instance.SelectObject(keepExploringButton);
        }
    }

    public void ReturnToVillage()
    {
        // Without the FinishedFirstPart flag, the request is refused with the menu-negative sound
        // and no state is changed.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
            return;
        }
        gameTime.paused = false;
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        LastTerminalData terminalData = new LastTerminalData();
        terminalData.areaName = PseudoSingleton<Helpers>.instance.GetArea("GardenVillage");
        terminalData.sceneName = "GardenVillage";
        // The new GardenVillage record replaces the loaded slot's last terminal before the
        // teleport call below runs.
        PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = terminalData;
        PseudoSingleton<PopupManager>.instance.ResetPopupList();
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.TeleportToLastTerminal();
    }
}
