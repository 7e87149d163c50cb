/*
 * Runs a donation exchange at a church door. Interacting starts a dialogue cutscene. The running
 * total given is kept in player data, and once it reaches 1000 the door animates open and a saved
 * flag keeps it open on later loads. A Give method sets notGoodbye, so MapTerminalCoroutine leaves
 * the cutscene running and the thank-you or not-enough-money coroutine finishes it. Whichever
 * coroutine ends the sequence exits cutscene mode and moves the interaction trigger back down the
 * 355 units Interaction moved it up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SecretChurchDoor : MonoBehaviour
{
    public Transform secretDoorSprite;
    public Transform secretDoorHandle;
    public InteractionTrigger interactionTrigger;
    public GameObject secretDoorCollider;
    public GameObject screenTransitionCollider;
    public GameObject morganaPortrait;

    /// <summary>
    /// Cleared when the door dialogue starts and set by every Give method. If it is true once the
    /// dialogue closes, MapTerminalCoroutine skips its own cleanup and leaves it to
    /// ThankYouDialogue or NotEnoughMoney.
    /// </summary>
    bool notGoodbye;

    /// <summary>
    /// FMOD event paths: rumbleSound plays while the door slides and is stopped before
    /// rumbleSoundFinish plays.
    /// </summary>
    [FMODUnity.EventRef]
    public string rumbleSound;
    [FMODUnity.EventRef]
    public string rumbleSoundFinish;

    /// <summary>
    /// Restores the door from saved data. With the opened flag, it hides the blocking collider,
    /// handle, sprite and trigger and enables the screen transition, the same end state DoorOpening
    /// leaves. Without the flag, it sets the closed state.
    /// </summary>
    public void Start()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SecretChurchDoorOpened"))
        {
            secretDoorCollider.gameObject.SetActive(false);
            screenTransitionCollider.gameObject.SetActive(true);
            secretDoorHandle.gameObject.SetActive(false);
            secretDoorSprite.gameObject.SetActive(false);
            interactionTrigger.gameObject.SetActive(false);
        }
        else
        {
            secretDoorCollider.gameObject.SetActive(true);
            screenTransitionCollider.gameObject.SetActive(false);
            secretDoorHandle.gameObject.SetActive(true);
            secretDoorSprite.gameObject.SetActive(true);
            interactionTrigger.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Entry point from the interaction trigger. The trigger is lifted 355 units while the sequence
    /// runs, and the coroutine that ends the sequence moves it back down by the same amount.
    /// </summary>
    public void Interaction(PlayerInfo targetPlayer)
    {
        targetPlayer.myCharacter.nearNPC = false;
        StartCoroutine("MapTerminalCoroutine");
        interactionTrigger.transform.position += Vector3.up * 355;
    }

    /// <summary>
    /// Stops all players and enters cutscene mode with scripted camera movement, forces
    /// Time.timeScale to 1, then plays the door dialogue.
    /// </summary>
    IEnumerator MapTerminalCoroutine()
    {
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        yield return gameTime.WaitForSeconds(0.25f);
        // Reset here so a value left from an earlier visit cannot suppress this visit's cleanup;
        // only a Give call made before the check below sets it.
        notGoodbye = false;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // The portrait is assigned after the box opens and before each ShowDialogue call, here and
        // in the other dialogue coroutines.
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = morganaPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "Door", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.125f);
        // If a Give method ran during the dialogue, the coroutine it started handles exiting
        // cutscene mode and restoring the trigger, so this one does nothing more.
        if (!notGoodbye)
        {
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
            yield return gameTime.WaitForSeconds(0.10f);
            interactionTrigger.transform.position -= Vector3.up * 355;
        }

    }

    /// <summary>
    /// Polls every 0.25 s until no dialogue is running, then thanks the player. The threshold uses
    /// the running total: for example, giving 500 twice reaches 500 + 500 = 1000 on the second gift
    /// and opens the door, while a single 100 gift leaves the total at 100 and skips it.
    /// </summary>
    IEnumerator ThankYouDialogue()
    {
        while (PseudoSingleton<DialogueSystem>.instance.alreadyInDialogue)
            yield return gameTime.WaitForSeconds(0.25f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = morganaPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "DoorThankYou", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        if(PseudoSingleton<Helpers>.instance.GetPlayerData().amountGivenToGrimReaper >= 1000)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = morganaPortrait;
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "DoorEnter", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // The opening animation runs to completion before the cutscene ends below.
            yield return DoorOpening();
        }

        // Runs whether or not the door opened, ending the cutscene that the Give call left
        // running.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield return gameTime.WaitForSeconds(0.10f);
        interactionTrigger.transform.position -= Vector3.up * 355;
        PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
    }

    /// <summary>
    /// Flashes and shrinks the handle over 0.5 s, then slides the door sprite to local Y 21.5 over
    /// 2 s with the rumble and a camera shake. After 3 s it switches to the same state Start
    /// restores for an opened door.
    /// </summary>
    IEnumerator DoorOpening()
    {
        // Added before any animation, so the flag is already in player data even if the coroutine
        // stops partway.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SecretChurchDoorOpened");
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound, 0.6f, 0.8f);
        secretDoorHandle.GetComponent<SpriteRenderer>().sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
        secretDoorHandle.transform.DOScale(0, 0.5f).SetEase(Ease.InBack);

        yield return gameTime.WaitForSeconds(0.5f);
        
        secretDoorHandle.gameObject.SetActive(false);
        AudioController.Play(rumbleSound, 1.5f, 1f);
        secretDoorSprite.transform.DOLocalMoveY(21.5f, 2f).SetEase(Ease.Linear);
        PseudoSingleton<CameraSystem>.instance.startShake(5, 150, false);

        // Waits 3 s, longer than the 2 s slide, before swapping to the open state.
        yield return gameTime.WaitForSeconds(3);

        AudioController.Stop(rumbleSound);
        AudioController.Play(rumbleSoundFinish, 0.4f, 0.4f);
        secretDoorCollider.gameObject.SetActive(false);
        screenTransitionCollider.gameObject.SetActive(true);
        secretDoorHandle.gameObject.SetActive(false);
        secretDoorSprite.gameObject.SetActive(false);
        interactionTrigger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same wait-then-speak pattern as ThankYouDialogue, but it only ends the cutscene; no money
    /// changes hands here.
    /// </summary>
    IEnumerator NotEnoughMoney()
    {
        while (PseudoSingleton<DialogueSystem>.instance.alreadyInDialogue)
            yield return gameTime.WaitForSeconds(0.25f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = morganaPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GrimReaperNPC", "NotEnoughMoney", gameObject, PortraitType.LeftPortrait, null, "Idle", true));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield return gameTime.WaitForSeconds(0.10f);
        interactionTrigger.transform.position -= Vector3.up * 355;
    }

    /// <summary>
    /// The three Give methods differ only in the amount (100, 500, 1000) and in Give1000's log
    /// lines. If PlayerHaveMoney succeeds, each deducts the amount from money, adds it to
    /// amountGivenToGrimReaper and starts ThankYouDialogue; otherwise it starts NotEnoughMoney.
    /// </summary>
    public void Give100()
    {
        notGoodbye = true;
        if (PseudoSingleton<Helpers>.instance.PlayerHaveMoney(100))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost);
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney -= 100;
            PseudoSingleton<Helpers>.instance.GetPlayerData().amountGivenToGrimReaper += 100;
            StartCoroutine("ThankYouDialogue");
            PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
        }
        else
            StartCoroutine("NotEnoughMoney");
    }

    public void Give500()
    {
        notGoodbye = true;
        if (PseudoSingleton<Helpers>.instance.PlayerHaveMoney(500))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost);
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney -= 500;
            PseudoSingleton<Helpers>.instance.GetPlayerData().amountGivenToGrimReaper += 500;
            StartCoroutine("ThankYouDialogue");
            PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
        }
        else
            StartCoroutine("NotEnoughMoney");
    }

    public void Give1000()
    {
        Debug.Log("clicked 1000");
        notGoodbye = true;
        if (PseudoSingleton<Helpers>.instance.PlayerHaveMoney(1000))
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost);
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney -= 1000;
            PseudoSingleton<Helpers>.instance.GetPlayerData().amountGivenToGrimReaper += 1000;
            StartCoroutine("ThankYouDialogue");
            PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
        }
        else
        {
            Debug.Log("Not enough");
            StartCoroutine("NotEnoughMoney");
        }
            
    }
}
