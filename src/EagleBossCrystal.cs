/*
 * Handles a collectible crystal that sends the players to a flashback scene and runs an aftermath
 * sequence when they return. Interaction fades to white, shows the collect dialogue, stores the
 * boss name and return scene in FlashbackRoomController's static fields, and loads the flashback
 * room. The static teleportedToFlashback flag survives the scene load, so the crystal's next Start
 * plays AfterCrystalCoroutine instead of its normal check. The aftermath records the collected
 * flags, fades the white back out, and plays optional dialogue and a map cutscene. It then
 * releases cutscene control and hides the crystal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class EagleBossCrystal : MonoBehaviour
{
    public GameObject whiteFade;
    public GameObject[] sprites;
    public GameObject irisPortrait;

    /// <summary>
    /// Static, so it persists across scene loads; set at the end of the collection and cleared by
    /// the next Start that consumes it.
    /// </summary>
    public static bool teleportedToFlashback;

    public string[] iconList;

    public void Start()
    {
        CrystalTeleportExit.usingCrystalTeleport = false;
        if (teleportedToFlashback)
        {
            // Children are hidden so only the aftermath shows. The camera is placed 15 units back
            // along z over the crystal, passed through ClampPosition. The two players stand on the
            // crystal and one unit to its right.
            Helpers.DisableAllChild(transform);
            teleportedToFlashback = false;
            StartCoroutine("AfterCrystalCoroutine");
            PseudoSingleton<CameraSystem>.instance.transform.position = PseudoSingleton<CameraSystem>.instance.ClampPosition(transform.position - Vector3.forward * 15);
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = transform.position;
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = transform.position + Vector3.right;
            return;
        }

        // Once collected, the crystal is deactivated on normal visits.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("EagleBossCrystalCollected"))
        {
            gameObject.SetActive(false);
        }
    }

    public void Interaction()
    {
        StartCoroutine("CollectionCoroutine");
    }

    IEnumerator CollectionCoroutine()
    {
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1f;

        yield return gameTime.WaitForSeconds(0.5f);

        // Detaching from its parent makes the fade's active state independent of the crystal's
        // hierarchy.
        whiteFade.transform.parent = null;
        whiteFade.gameObject.SetActive(true);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flashbackTransition);
        yield return gameTime.WaitForSeconds(2.5f);
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(sprites, false);
        PseudoSingleton<PlayersManager>.instance.RefillAllPlayerLife();
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CollectCrystal", (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") + 1).ToString(), gameObject, PortraitType.LeftPortrait, null, ""));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1f);
        FlashbackRoomController.myBossName = "EagleBoss";
        FlashbackRoomController.nextSceneName = "IndustriesCrashSite";
        teleportedToFlashback = true;
        PseudoSingleton<MapManager>.instance.LoadRoom("FlashbackRoom");
    }

    IEnumerator AfterCrystalCoroutine()
    {
        // TweenColor is turned off so the fade starts fully white; after one frame, DOColor fades
        // it to transparent over 2 seconds.
        whiteFade.GetComponent<TweenColor>().enabled = false;
        whiteFade.transform.parent = null;
        whiteFade.gameObject.SetActive(true);
        // These flags are written before any dialogue, so the crystal counts as collected and will
        // be deactivated on later visits.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MeteorShardHighways");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HighwayBossCrystalCollected");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("EagleBossCrystalCollected");
        yield return null;
        whiteFade.GetComponent<SpriteRenderer>().DOColor(new Color(1, 1, 1, 0), 2f);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flashbackTransition);
        yield return gameTime.WaitForSeconds(2.5f);
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterEagleCrystal", "1", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
            // The second Iris line plays only while IndustriesVillage has not been seen.
            if (!PseudoSingleton<Helpers>.instance.SeenRoom("IndustriesVillage"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisAfterEagleCrystal", "2", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
            }
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        // At five or more shards, the final-crystal dialogue and a map cutscene showing the
        // OlgaForge icon are added.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedFinalCrystal", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedFinalCrystalAlma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            iconList = new string[] { "OlgaForge" };
            yield return StartCoroutine(MapCutscene());
        }
        // Ends the sequence: camera and cutscene control are released, the time scale is reset and
        // the crystal deactivates itself.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the map popup and treats the newest popup as the one just added. After a 0.2 second
    /// delay it checks every 0.1 seconds and waits until all popups are closed.
    /// </summary>
    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(iconList);
        yield return gameTime.IndependentWaitSeconds(0.2f);
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }
}
