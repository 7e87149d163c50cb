/*
 * A shop NPC whose routine follows its remaining NPC time from `Helpers`. At 24 or more it fishes
 * at `fishingPos`. Below 24 it moves to `nearDeathPosition` and waits to be cured, but only if it
 * has been met. At zero or below, or when near death without being met, it walks `walkingPath` to
 * `deathPosition` and deactivates. `Interaction` picks one dialogue coroutine for each talk.
 * Meteor dust adds hours and affinity, and gives a one-time GoldenRod reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;
using System.Linq;

public class FishNPC : StoreNPC
{
    [EventRef] public string jumpSound;
    public int fishingDirection = 1, nearDeathDirection = 1;
    public Transform[] walkingPath;
    public Transform fishingPos;
    public Transform nearDeathPosition, deathPosition;
    bool isFishing;
    public bool interactedOnce;
    public FishSpot targetFishSpot;

    public GameObject exclamationSign;

    /// <summary>
    /// Values below 24 count as near death; exactly 24 does not.
    /// </summary>
    public bool nearDeath()
    {
        if(Helpers.instance.GetRemainingNPCTime( npcName) < 24)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This also disables the interaction trigger whenever it returns true, so each polling loop
    /// that checks it has that side effect.
    /// </summary>
    public bool timesUp()
    {
        if (Helpers.instance.GetRemainingNPCTime(npcName) <= 0)
        {
            interactionTrigger.gameObject.SetActive(false);
            return true;
        }
        return false;
    }
    public override void OnEnable()
    {
        base.OnEnable();
        //If the NPC has left forever, directly disable it
        if(timesUp() || (nearDeath() && !Helpers.instance.GetNPCData(npcName).met))
        {
            // Besides running out of time, an NPC that is already near death and has not been met
            // is hidden straight away.
            gameObject.SetActive(false);
            return;
        }

        if(nearDeath())
        {
            // It starts on its near-death spot, so the routine's walk there is short.
            transform.position = nearDeathPosition.transform.position;
        }

        StartCoroutine(NPCBehaviour());
    }

    public bool SleepHours()
    {
        return false;
    }

    /// <summary>
    /// The outer loop switches between the fishing and near-death phases. It keeps going while time
    /// remains and the NPC is either healthy or met, so a met NPC whose time rises back to 24 or
    /// more returns to fishing.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        do
        {
            while (!nearDeath() && !timesUp()) //Fishing
            {
                yield return null;
                // `BasicAnimations` is stopped before it is restarted, so only one copy runs
                // during the walk.
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(fishingPos.transform.position);

                // This is reset after each walk so the fishing pose and facing are applied on the
                // first poll.
                isFishing = false;
                while (!nearDeath() && !timesUp())
                {
                    //If the PLayer isn't interacting with the NPC and he's not fishing yet yet, it's time to fish
                    if (!duringInteraction && !isFishing)
                    {
                        isFishing = true;
                        StopCoroutine("BasicAnimations");
                        myAnimator.PlayAnimationLoop("Fishing");
                        if (fishingDirection == -1) LookLeft();
                        else LookRight();
                    }

                    //If the player is interacting with the NPC, he's not fishing anymore
                    if (duringInteraction)
                    {
                        // Clearing the flag here makes the next poll after the dialogue play
                        // `Fishing` and set the facing again.
                        isFishing = false;
                    }
                
                    // State is polled every half second, so changes to the time or to
                    // `duringInteraction` are picked up within 0.5s.
                    yield return gameTime.WaitForSeconds(0.5f);
                }
            }

            // An unmet NPC skips this block, and the `while` condition below is then false, so it
            // goes straight to the exit walk.
            if (nearDeath() && !timesUp() && Helpers.instance.GetNPCData(npcName).met)
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(nearDeathPosition.transform.position);
                StopCoroutine("BasicAnimations");


                if (nearDeathDirection == -1) LookLeft();
                else LookRight();

                myAnimator.PlayAnimationLoop("NearDeath");

                //Wait until NPC gets cured to continue the routine
                while (nearDeath() && !timesUp())
                {
                    // Checks once a second until the time rises to 24 or more, or runs out.
                    yield return gameTime.WaitForSeconds(1);
                }
            }
        }
        while(!timesUp() && (!nearDeath() || Helpers.instance.GetNPCData(npcName).met));

        //Goes to the door
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        // The trigger is turned off so no dialogue can start during the exit walk.
        interactionTrigger.gameObject.SetActive(false);
        for (int i = 0; i < walkingPath.Length; i++)
        {
            yield return MoveTo(walkingPath[i].transform.position);
        }

        yield return MoveTo(deathPosition.transform.position);
        // After reaching `deathPosition`, the NPC stays deactivated, and `OnEnable` will hide it
        // again because its time is up.
        gameObject.SetActive(false);
    }

    public override void Interaction(PlayerInfo currentChar)
    {
        // Stores which player is interacting, for dialogue button navigation.
        TButtonNavigation.myPlayer = currentChar.playerNum;
        // A near-death NPC keeps its `NearDeath` pose instead of turning to the player.
        if(!nearDeath())
        {
            FacePlayer();
            myAnimator.PlayAnimationLoop("Idle");
        }

        duringInteraction = true;
        // The camera stays under scripted control until `UnpauseGame` runs with no popups open.
        CameraSystem.instance.scriptedMovement = true;

        if(nearDeath() && !Helpers.instance.GetNPCData(npcName).met)
        {
            StartCoroutine("AskedAbout");
        }
        else
        {

            // Every interaction other than an unmet near-death one marks the NPC as met. This lets
            // `NPCBehaviour` keep it waiting to be cured instead of walking off.
            Helpers.instance.GetNPCData(npcName).met = true;
            if (nearDeath())
            {
                StartCoroutine("NearDeathDialogue");
            }

            else if (Helpers.instance.PlayerHaveItem("FishingRod") == 0)
            {
                // The tutorial runs whenever `PlayerHaveItem` returns 0 for FishingRod; the
                // tutorial itself grants the rod.
                StartCoroutine("FishingTutorial");
            }
            else
            {
                StartCoroutine("ShopInteraction");
            }
        }
    }

    public IEnumerator ShopInteraction()
    {
        dontFlipShopPortrait = false;
        duringInteraction = true;
        // On the near-death spot, within 0.3 units, the NPC keeps its set `nearDeathDirection`
        // instead of turning to the player.
        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }

        // The portrait goes on the side opposite to where the NPC looks: facing right gives the
        // left portrait, otherwise the right.
        PortraitType currentPortraitDirection = PortraitType.LeftPortrait;

        if (!lookingRight)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        PlayersManager.instance.StopAllPlayers(false);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));

        // The "Hi" greeting plays only until `interactedOnce` is set just below.
        if (!interactedOnce)
        {
          yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Hi", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        }
        interactedOnce = true;

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    public IEnumerator NearDeathDialogue()
    {
        duringInteraction = true;
        if (Vector3.Distance(nearDeathPosition.position, transform.position) > 0.3f)
        {
            FacePlayer();
        }

        PortraitType currentPortraitDirection = PortraitType.LeftPortrait;

        if (!lookingRight)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        PlayersManager.instance.StopAllPlayers(false);

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "NearDeath", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    public IEnumerator AskedAbout()
    {
        // Unlike the other dialogues, this one neither stops the players nor faces them, and it
        // closes the box and unpauses by itself.
        PortraitType currentPortraitDirection = PortraitType.LeftPortrait;

        if (!lookingRight)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "AskAbout", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));


        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        UnpauseGame();
    }

    public IEnumerator AskAboutFIshing()
    {
        // Plays only the Welcome6 line from the tutorial, then closes the box and unpauses.
        PortraitType currentPortraitDirection = PortraitType.LeftPortrait;

        if (!lookingRight)
        {
            currentPortraitDirection = PortraitType.RightPortrait;
        }

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome6", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));


        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        UnpauseGame();
    }

    public override IEnumerator MeteorDustGivenCoroutine()
{
        // The default here is the right portrait, flipped when looking right, which gives the same
        // result as the other dialogues.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle, 1f, 1f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        AchievementUnlockedPopup.instance.AddAchievement("GiveDust");

        // The dust is consumed only after the thank-you dialogue has closed.
        Helpers.instance.ConsumeItem("MeteorDust");

        // Adds 25 to `remainingHours` and raises affinity by one for each gift.
        Helpers.instance.GetNPCData(npcName).remainingHours += 25;
        Helpers.instance.GetNPCData(npcName).affinity++;

        // The MaxHearts entry is written before the reward dialogue. At affinity 4 or more, only
        // the first gift gives GoldenRod; later gifts skip this block.
        if (Helpers.instance.GetNPCData(npcName).affinity >= 4 && !Helpers.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
        {
            Helpers.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            yield return GiveItem("GoldenRod");
        }

        UnpauseGame();
}

    public override void UnpauseGame()
    {

        // While any popup is open, for example one from `GiveItem`, `duringInteraction` and the
        // camera lock stay set.
        if (PopupManager.instance.currentPopups.Count == 0)
        {
            base.UnpauseGame();
            duringInteraction = false;
            CameraSystem.instance.scriptedMovement = false;
        }

    }

    public IEnumerator FishingTutorial()
    {
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        // Before the dialogue, the time scale is set to 1 along with cutscene mode and stopping
        // the players.
        Time.timeScale = 1;

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        PortraitType currentPortraitDirection2 = PortraitType.LeftPortrait;

        if(lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            currentPortraitDirection2 = PortraitType.RightPortrait;
        }
        exclamationSign.gameObject.SetActive(true);
        AudioController.Play(jumpSound, 1f, 1f);
        // The jump rises 2.5 units in 0.2s and, looping twice as a yoyo, comes back down by 0.4s.
        // The 0.6s wait covers it.
        myRenderer.transform.DOLocalMoveY(2.5f, 0.2f).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo);
        yield return gameTime.WaitForSeconds(0.6f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        // The NPC's lines alternate with Alma's, whose portrait is on the opposite side.
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "WelcomeAlma", gameObject, currentPortraitDirection2, Lists.instance.almaPortrait, "Surprised"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "WelcomeAlma2", gameObject, currentPortraitDirection2, Lists.instance.almaPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome3", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "WelcomeAlma3", gameObject, currentPortraitDirection2, Lists.instance.almaPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome4", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "WelcomeAlma4", gameObject, currentPortraitDirection2, Lists.instance.almaPortrait, "Curious"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome5", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "WelcomeAlma5", gameObject, currentPortraitDirection2, Lists.instance.almaPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        // Navigation goes back to player 0 before the item popup.
        TButtonNavigation.myPlayer = 0;

        Helpers.instance.AddPlayerItem("FishingRod", 1);
        string message = Helpers.instance.GetNewItemText("FishingRod");
        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle, 1f, 1f);
        PopupManager.instance.MessagePopup(gameObject.transform.gameObject, message);

        // The coroutine waits for the item popup to close, then reapplies cutscene mode, stopped
        // players and the time scale before the next dialogue.
        while (PopupManager.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);
        Time.timeScale = 1;
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome6", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        targetFishSpot.tutorialArrow.gameObject.SetActive(true);
        CameraSystem.instance.scriptedMovement = true;
        // The camera pans to the clamped fish-spot position, pulled 15 units along -z. The 0.75s
        // wait below matches the pan length.
        CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.ClampPosition(targetFishSpot.transform.position) + Vector3.forward * -15, 0.75f).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(0.75f);
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "Welcome7", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        Time.timeScale = 1;
        UnpauseGame();
        // From here the tutorial stays up until a player starts fishing or the NPC leaves the
        // view.
        TutorialController.instance.ShowTutorial("Terms", "FishingTutorial2", 12);

        while (true)
        {
            yield return gameTime.WaitForSeconds(0.4f);

            // Players 0 and 1 are checked directly, so `playerObjects` must hold at least two
            // entries.
            if (PlayersManager.instance.playerObjects[0].myCharacter != null && PlayersManager.instance.playerObjects[0].myCharacter.fishing)
            {
                TutorialController.instance.HideTutorial(true);
                break;
            }

            if (PlayersManager.instance.playerObjects[1].myCharacter != null && PlayersManager.instance.playerObjects[1].myCharacter.fishing)
            {
                TutorialController.instance.HideTutorial(true);
                break;
            }


            // Leaving the camera view also hides the tutorial, even if no one has fished.
            if (!CameraSystem.instance.PositionInsideCamera(this.transform.position))
            {
                TutorialController.instance.HideTutorial(true);
                break;

            }
        }
    }
}
