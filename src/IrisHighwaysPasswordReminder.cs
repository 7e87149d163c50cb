/*
 * Plays a one-time reminder from Iris on this level. Start checks saved flags in the player's
 * dataStrings and the difficulty, then polls every half second until the first alive player is
 * grounded, no enemies are in the music-activating list and no cutscene runs. IrisTutorial then
 * shows one dialogue line and runs MapCutscene, which opens the map popup and waits for it to
 * close before player control returns.
 */
using System.Collections;
using UnityEngine;

public class IrisHighwaysPasswordReminder : MonoBehaviour
{
    public GameObject mapPopup;

    /// <summary>
    /// Each check ends the coroutine without showing anything. The reminder needs the Iris and
    /// ReadPrometeuLog flags and a difficulty other than Hard, and none of AfterEagleBossCutscene,
    /// MeteorShardHighways, OpenedNorthGate or IrisHighwaysPasswordReminder may be set.
    /// </summary>
    private IEnumerator Start()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorShardHighways"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("OpenedNorthGate"))
        {
            yield break;
        }
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadPrometeuLog"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisHighwaysPasswordReminder"))
        {
            yield break;
        }
        do
        {
            yield return gameTime.WaitForSeconds(0.5);
        }
        while (!PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count != 0 || PlayerInfo.cutscene);
        // Started by name, so renaming IrisTutorial means this call no longer starts it.
        StartCoroutine("IrisTutorial");
    }

    public IEnumerator IrisTutorial()
    {
        // The flag is stored before any wait, so the reminder counts as seen even if the scene
        // ends mid-cutscene.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisHighwaysPasswordReminder");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisHighways", "IrisPasswordReminder", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        // Blocks until the popup list is empty, so cutscene mode is left only after the map is
        // dismissed.
        yield return MapCutscene();
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
    }

    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(mapPopup, base.gameObject);
        // The popup just added is taken to be the last entry of currentPopups and is switched to
        // its cutscene mode with the single NorthGatePin pin.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[1] { "NorthGatePin" });
        yield return gameTime.IndependentWaitSeconds(0.2f);
        // Waits until no popups at all remain open, not only the one added above.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
        Debug.Log("Fechou!");
    }
}
