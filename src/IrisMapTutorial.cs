/*
 * Shows a one-time map hint from the fairy bot once the player gets a Key. Start skips it when the
 * Iris flag is missing, on Hard, when a Key is already held on load, after FinishedFirstPart or
 * once MapTutorial is set. Otherwise it polls every 0.6 seconds until a Key is held and no
 * cutscene runs.
 */
using System.Collections;
using UnityEngine;

public class IrisMapTutorial : MonoBehaviour
{
    public GameObject fairyBotPortrait;

    private IEnumerator Start()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield break;
        }
        // A key already held when the scene starts skips the hint. Only a key gained while the
        // scene runs triggers it.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Key") > 0)
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MapTutorial"))
        {
            yield break;
        }
        do
        {
            yield return gameTime.WaitForSeconds(0.6f);
        }
        while (PseudoSingleton<Helpers>.instance.PlayerHaveItem("Key") < 1 || PlayerInfo.cutscene);
        // Started by name, so the string must match IrisTutorial.
        StartCoroutine("IrisTutorial");
    }

    public IEnumerator IrisTutorial()
    {
        // Any tutorial on screen is hidden first. MapTutorial is stored before any wait, so the
        // checks in Start stop the hint from playing a second time.
        PseudoSingleton<TutorialController>.instance.HideTutorial();
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MapTutorial");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        yield return gameTime.WaitForSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MapTutorial", base.gameObject, PortraitType.RightPortrait, fairyBotPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
    }
}
