/*
 * Shows a one-time fairy bot hint about the mecha. Start polls every two seconds until all gate
 * conditions hold. Then, on any difficulty but Hard and only if MechaTeleportTutorial is not yet
 * set, it stores that flag, moves the camera to this object, shows one dialogue line and hands
 * control back.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class IrisMechaTeleportTutorial : MonoBehaviour
{
    public GameObject fairyBotPortrait;

    private IEnumerator Start()
    {
        // Keeps waiting until the Iris flag is set, mechaRoom is not FactoryMechaRoom,
        // MechaActivated is set, MechaDestroyed is absent, the first alive player is grounded, the
        // camera's x is above -15 and no cutscene runs. For example, a camera at x = -20 keeps the
        // loop going.
        do
        {
            yield return gameTime.WaitForSeconds(2.0);
        }
        while (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") || !(PseudoSingleton<Helpers>.instance.GetPlayerData().mechaRoom != "FactoryMechaRoom") || !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaActivated") || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaDestroyed") || !PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.grounded || !(PseudoSingleton<CameraSystem>.instance.transform.position.x > -15f) || PlayerInfo.cutscene);
        // Difficulty and the seen flag are checked only after the wait, so polling also runs on
        // Hard and ends here.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            yield break;
        }
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaTeleportTutorial"))
        {
            yield break;
        }
        // The flag is stored before any wait, so an interrupted hint still counts as seen.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MechaTeleportTutorial");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1f;
        yield return gameTime.WaitForSeconds(0.5);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        _ = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The camera target is this object's position moved 15 units back on z. The one-second
        // wait below matches the one-second tween.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(base.transform.position + Vector3.forward * -15f, 1f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.0);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "MechaTutorial", base.gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Idle", animationLoop: true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
    }
}
