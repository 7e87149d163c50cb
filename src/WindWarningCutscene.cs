/*
 * Shows a one-time wind warning from the IrisTutorials dialogue in each room. Cutscene plays it
 * only when player data holds "Iris" and no "WindWarning" entry for the current room's scene name.
 * CutsceneCoroutine writes that entry first, then runs the dialogue inside cutscene mode.
 */
using UnityEngine;
using System.Collections;
public class WindWarningCutscene : MonoBehaviour
{
    public GameObject portraitPrefab;
    public void Cutscene()
    {
        if (CutsceneShouldPlay())
        {
            StartCoroutine("CutsceneCoroutine");
        }
    }
    public IEnumerator CutsceneCoroutine()
    {
        // Written before the dialogue, so the warning counts as shown once it starts.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetCutsceneDataName());
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "WindWarning", gameObject, PortraitType.LeftPortrait, portraitPrefab, "Idle", true, false));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield break;
    }

    /// <summary>
    /// The key includes the player's current room, so each room keeps its own flag.
    /// </summary>
    public string GetCutsceneDataName()
    {
        return "WindWarning" + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
    }

    public bool CutsceneShouldPlay()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetCutsceneDataName()))
        {
            return false;
        }
        return true;

    }
}
