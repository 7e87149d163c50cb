/*
 * Picking up the axe plays a one-time flashback. Interaction disables the trigger and starts a
 * coroutine that enters cutscene mode, stops music and ambiance, and shows a white overlay. It
 * then records the "RaquelAxeQuest" flag, plays the flashback and two Alma dialogue lines, fades
 * the overlay, and grants the axe item. Once the flag exists, OnEnable hides this object so the
 * sequence cannot start again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class RaquelAxe : MonoBehaviour
{
    public GameObject axeFlahsback;

    public SpriteRenderer whiteOverlay;

    public GameObject interactionTrigger;

    public void OnEnable()
    {
        // The flag is added before the flashback plays, so once that point is reached the axe
        // stays hidden on later enables.
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("RaquelAxeQuest"))
        {
            gameObject.SetActive(false);
        }
    }

    public void Interaction(PlayerInfo targetPlayer)
    {
        targetPlayer.myCharacter.nearNPC = false;

        // Because the coroutine is started by its name string, renaming the method would break
        // this call.
        StartCoroutine("MapTerminalCoroutine");

        interactionTrigger.gameObject.SetActive(false);
    }

    IEnumerator MapTerminalCoroutine()
    {
        CutsceneController.instance.EnterCutsceneMode();

        PlayersManager.instance.StopAllPlayers(false);

        // Resets the time scale so scaled-time effects such as the DOTween fade run at normal
        // speed.
        Time.timeScale = 1;

        FmodMusicController.instance.StopMusic();
        FmodMusicController.instance.StopAmbiance();

        yield return gameTime.WaitForSeconds(0.5f);

        whiteOverlay.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(2);

        Helpers.instance.GetPlayerData().dataStrings.Add("RaquelAxeQuest");

        yield return CutsceneController.instance.PlayCutscene(axeFlahsback);

        // Fades the overlay's alpha to 0 over 1 second, and the following 1-second wait lets the
        // fade finish before the dialogue opens.
        whiteOverlay.DOColor(new Color(1, 1, 1, 0), 1);

        yield return gameTime.WaitForSeconds(1);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("AxeFlashback", "Alma9", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "CryEyesSide"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("AxeFlashback", "Alma10", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "AngrySad"));

        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);

        PopupManager.instance.MessagePopup(gameObject, Helpers.instance.GetNewItemText("RaquelAxe"));

        // A second axe is not added if the player already holds one.
        if (Helpers.instance.PlayerHaveItem("RaquelAxe") == 0)
        {
            Helpers.instance.AddPlayerItem("RaquelAxe", 1);
        }

        // Waits until every popup, including the new-item message, has closed before music and
        // control come back.
        while (PopupManager.instance.currentPopups.Count > 0)
            yield return null;

        FmodMusicController.instance.PlayRoomMusic();

        // Deactivating the object stops its coroutines only at a later yield, and none follows, so
        // the two lines below still run.
        gameObject.SetActive(false);

        CameraSystem.instance.scriptedMovement = false;

        CutsceneController.instance.ExitCutsceneMode();
    }
}
