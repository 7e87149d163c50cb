/*
 * Handles the two choices of a demo selection popup: exploration just closes it, while combat
 * starts a scripted load. LoadCombatDemo blocks input, creates default data in slot 0, loads the
 * Museum map, plays the transition, polls every 0.25 s until the map has nodes, then loads the
 * CombatDemoEntrance node with life refilled and restores input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChooseDemoPopup : MonoBehaviour
{
    public void ExplorationDemo()
    {
        PopupManager.instance.ClosePopup();
    }

    public void CombatDemo()
    {
        StartCoroutine("LoadCombatDemo");
    }

    private IEnumerator LoadCombatDemo()
    {
        PopupManager.instance.ayceeFace.gameObject.SetActive(false);
        TEventSystem.instance.ignoreInputs = true;

        GlobalGameData.instance.CreateDefaultDataSlot(0);

        DungeonMapLoader.instance.areaName = "Museum";
        DungeonMapLoader.instance.LoadMap();

        yield return StartCoroutine(GlobalSceneManager.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));

        while (DungeonMapLoader.instance.dungeonMap == null || DungeonMapLoader.instance.dungeonMap.Count == 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.25f);
        }

        PlayersManager.refillPlayerLife = true;

        DungeonMapLoader.instance.LoadNodeScene("CombatDemoEntrance");

        PopupManager.instance.ResetPopupList();
        TEventSystem.instance.ignoreInputs = false;
        PlayerInfo.cutscene = false;
    }
}
