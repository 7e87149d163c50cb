/*
 * Drives a blacksmith character through a looping routine, keeps him hidden when saved story flags
 * or remaining-time checks say so, and walks him out of the scene when he is near death unless he
 * is rescued on the way. OnEnable decides whether he may appear at all and then starts
 * NPCBehaviour. NPCBehaviour chains IdleCoroutine, LookAtTv and Work in one of two random orders
 * until timesUp or nearDeath is set. Those routines share duringInteraction with Interaction and
 * UnpauseGame: Interaction sets it and starts a dialogue, the routines hold still while it is
 * true, and UnpauseGame clears it only once no popup is left open.
 */
using UnityEngine;
using System.Collections;

public class BlacksmithNPC : NPCCharacter
{

    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so a null value means no enabled blacksmith.
    /// </summary>
    public static GameObject instance;
    public SpriteAnimator blacksmithTv;

    /// <summary>
    /// Spots the routines walk to: workingPosition for Work, tvPosition for LookAtTv, idlePosition
    /// for IdleCoroutine.
    /// </summary>
    public Transform workingPosition;
    public Transform tvPosition;
    public Transform idlePosition;
    /// <summary>
    /// Exit route, walked in order 1 to 5 while nearDeath is set; walkOutPath1 is also where he
    /// returns after a rescue, and reaching walkOutPath5 deactivates him.
    /// </summary>
    public Transform walkOutPath1;
    public Transform walkOutPath2;
    public Transform walkOutPath3;
    public Transform walkOutPath4;
    public Transform walkOutPath5;

    public OlgaRobotInteractionCutscene interactionCutscene;

    /// <summary>
    /// nearDeath sends NPCBehaviour into the walk-out loop and cuts the routines short; this class
    /// never sets it true and only clears it after a rescue.
    /// </summary>
    public bool nearDeath;
    /// <summary>
    /// Ends NPCBehaviour entirely once true; it is never written in this class.
    /// </summary>
    public bool timesUp;

    [FMODUnity.EventRef]
    public string anvilSwingSound;

    [FMODUnity.EventRef]
    public string anvilHitSound;

    /// <summary>
    /// True only while Work is inside its swing loop; Interaction reads it to decide which way he
    /// faces.
    /// </summary>
    public bool working;

    public GameObject olgaNPC;

    public GameObject upgradePopupPrefab;

    public void PlayAnvilSound()
    {
        // The hit and swing sounds are skipped whenever a cutscene is running.
        if (!CutsceneController.instance.cutscene)
        {
            AudioController.Play(anvilHitSound, 0.8f);
        }
    }

    public void PlaySwingSound()
    {
        if (!CutsceneController.instance.cutscene)
        {

            AudioController.Play(anvilSwingSound, 0.8f);
        }
    }

    public override void OnEnable()
    {
        // If a check below deactivates the object, Unity calls OnDisable at once and this
        // reference is cleared again.
        instance = gameObject;
        base.OnEnable();

        movementString = "Idle";

        // With five or more meteor shards, no meteor weapon crafted and at most one hour left, he
        // has escaped: the flag is recorded once, his location is cleared and he is hidden.
        // Example: 5 shards, no CraftedMeteorWeapon and remaining time 1 gives an escape;
        // remaining time 2 does not.
        if (Helpers.instance.PlayerHaveItem("MeteorShard") >= 5 && !Helpers.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon") && Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") <= 1)
        {
            if (!Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped"))
            {
                Helpers.instance.GetPlayerData().dataStrings.Add("BlacksmithEscaped");
                Helpers.instance.GetNPCData("BlacksmithNPC").location = "";
            }
            gameObject.SetActive(false);
        }

        // An earlier escape keeps him hidden on every later enable.
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped"))
        {
            gameObject.SetActive(false);
        }

        // Once Olga has more than 24 hours left, the rescue attempt is over: he is placed back in
        // GardenVillage and the flag is removed, which also keeps the check below from hiding him
        // for it.
        if (Helpers.instance.GetRemainingNPCTime("OlgaNPC") > 24 && Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithTryingToSaveOlga"))
        {
            Helpers.instance.GetNPCData("BlacksmithNPC").location = "GardenVillage";
            Helpers.instance.GetPlayerData().dataStrings.Remove("BlacksmithTryingToSaveOlga");
        }

        // Hidden while his own time is under 2, Olga's is under 3, he is away trying to save her,
        // or he has escaped. Example: his time 1 hides him here even when the shard check above
        // did not apply.
        if (Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") < 2 || Helpers.instance.GetRemainingNPCTime("OlgaNPC") < 3 || Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithTryingToSaveOlga") || Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped"))
        {
            gameObject.SetActive(false);
        }

        StartCoroutine(NPCBehaviour());
    }

    /// <summary>
    /// Walks to idlePosition, faces left and idles for a random 2 to 4 seconds; if a conversation
    /// is running by then, it polls every 0.3 seconds until the conversation ends or nearDeath is
    /// set.
    /// </summary>
    IEnumerator IdleCoroutine()
    {
        float duration = Random.Range(2f, 4f);

        // BasicAnimations is restarted by name for the walk and stopped by name on arrival, so
        // only one copy runs and it is not left running once he stands still.
        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(idlePosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookLeft();
        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(duration);

        if (duringInteraction)
        {
            while (duringInteraction && !nearDeath)
            {
                yield return gameTime.WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Walks to tvPosition, faces right, switches the TV on and watches for 2 to 4 seconds, then
    /// switches it off and waits one second.
    /// </summary>
    IEnumerator LookAtTv()
    {
        float duration = Random.Range(2f, 4f);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(tvPosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookRight();
        myAnimator.PlayAnimationLoop("Idle");

        blacksmithTv.PlayAnimationOnce("TurnOn");
        yield return gameTime.WaitForSeconds(duration);

        if (duringInteraction)
        {
            while (duringInteraction && !nearDeath)
            {
                yield return gameTime.WaitForSeconds(0.3f);
            }

            // A conversation may have turned him toward the player, so he faces the TV again and
            // idles for a second before it is switched off.
            LookRight();
            myAnimator.PlayAnimationLoop("Idle");
            yield return gameTime.WaitForSeconds(1);
        }
        blacksmithTv.PlayAnimationOnce("TurnOff");
        yield return gameTime.WaitForSeconds(1);
    }

    /// <summary>
    /// Walks to workingPosition and swings between 6 and 10 times, because Random.Range with int
    /// bounds excludes 11.
    /// </summary>
    IEnumerator Work()
    {
        int times = Random.Range(6, 11);

        StopCoroutine("BasicAnimations");
        StartCoroutine("BasicAnimations");
        yield return MoveTo(workingPosition.transform.position);
        StopCoroutine("BasicAnimations");

        LookRight();
        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(1);
        working = true;
        for (int i = 0; i < times && !nearDeath; i++)
        {
            LookRight();
            myAnimator.StopAllAnimations();
            // Each pass waits for the whole Working animation before deciding what to do next.
            yield return myAnimator.PlayAnimation("Working");
            // One pass in three, when nobody is talking to him, he pauses half a second in idle
            // between swings.
            if (Random.Range(0, 3) == 0 && !duringInteraction)
            {
                myAnimator.PlayAnimationLoop("Idle");
                yield return gameTime.WaitForSeconds(0.5f);
            }
            // During a conversation he turns to the player and waits in idle, polling once a
            // second; unlike the other routines, this wait does not end on nearDeath.
            if (duringInteraction)
            {
                FacePlayer();
                myAnimator.PlayAnimationLoop("Idle");
                while (duringInteraction)
                {
                    yield return gameTime.WaitForSeconds(1);
                }
            }
            if (timesUp || nearDeath)
            {
                break;
            }
        }
        // Cleared on every exit from the loop, breaks included.
        working = false;
        myAnimator.PlayAnimationLoop("Idle");
        yield return gameTime.WaitForSeconds(1);
    }

    /// <summary>
    /// Runs until timesUp: the normal routine repeats while nearDeath is false, and the walk-out
    /// loop runs while it is true.
    /// </summary>
    IEnumerator NPCBehaviour()
    {
        while (!timesUp)
        {
            if (!nearDeath)
            {
                yield return null;

                while (!timesUp && !nearDeath)
                {
                    // Picks 0 or 1 with equal odds, since int Random.Range excludes the upper
                    // bound: 0 runs idle, TV, work, TV; 1 runs work, TV, idle.
                    int a = Random.Range(0, 2);

                    if (a == 0)
                    {
                        yield return IdleCoroutine();

                        // The checks after each step leave the sequence as soon as timesUp or
                        // nearDeath changes, before the next step starts.
                        if (timesUp || nearDeath)
                        {
                            break;
                        }

                        yield return LookAtTv();

                        if (timesUp || nearDeath)
                        {
                            break;
                        }

                        yield return Work();

                        if (timesUp || nearDeath)
                        {
                            break;
                        }

                        yield return LookAtTv();

                        if (timesUp)
                        {
                            break;
                        }
                    }
                    else if (a == 1)
                    {
                        yield return Work();

                        if (timesUp || nearDeath)
                        {
                            break;
                        }

                        yield return LookAtTv();

                        if (timesUp || nearDeath)
                        {
                            break;
                        }

                        yield return IdleCoroutine();

                        if (timesUp || nearDeath)
                        {
                            break;
                        }
                    }
                }
            }

            // Walk-out: he heads through walkOutPath1 to walkOutPath4 and checks for a rescue
            // after reaching each point.
            while (!timesUp && nearDeath)
            {
                StopCoroutine("BasicAnimations");
                StartCoroutine("BasicAnimations");
                yield return MoveTo(walkOutPath1.transform.position);
                // A rescue means nearDeath was cleared from outside, or he has at least 24 hours
                // left while the escaped flag is set. He then ends Olga's superSad state, moves
                // his location back to GardenVillage, drops the escaped flag, walks back to
                // walkOutPath1, re-arms the interaction cutscene and clears nearDeath. The
                // continue re-tests the loop condition, now false, so NPCBehaviour returns to the
                // normal routine.
                if (!nearDeath || (Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") >= 24 && Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped")))
                {
                    OlgaNPC.superSad = false;
                    Helpers.instance.GetNPCData("BlacksmithNPC").location = "GardenVillage";
                    Helpers.instance.GetPlayerData().dataStrings.Remove("BlacksmithEscaped");
                    yield return MoveTo(walkOutPath1.transform.position);
                    interactionCutscene.canPlayCutscene = true;
                    nearDeath = false;
                    continue;
                }
                yield return MoveTo(walkOutPath2.transform.position);
                // Same rescue check after the second point; he still walks back to walkOutPath1.
                if (!nearDeath || (Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") >= 24 && Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped")))
                {
                    OlgaNPC.superSad = false;
                    Helpers.instance.GetNPCData("BlacksmithNPC").location = "GardenVillage";
                    Helpers.instance.GetPlayerData().dataStrings.Remove("BlacksmithEscaped");
                    yield return MoveTo(walkOutPath1.transform.position);
                    interactionCutscene.canPlayCutscene = true;
                    nearDeath = false;
                    continue;
                }
                yield return MoveTo(walkOutPath3.transform.position);
                if (!nearDeath || (Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") >= 24 && Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped")))
                {
                    OlgaNPC.superSad = false;
                    Helpers.instance.GetNPCData("BlacksmithNPC").location = "GardenVillage";
                    Helpers.instance.GetPlayerData().dataStrings.Remove("BlacksmithEscaped");
                    yield return MoveTo(walkOutPath1.transform.position);
                    interactionCutscene.canPlayCutscene = true;
                    nearDeath = false;
                    continue;
                }
                yield return MoveTo(walkOutPath4.transform.position);
                if (!nearDeath || (Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") >= 24 && Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithEscaped")))
                {
                    OlgaNPC.superSad = false;
                    Helpers.instance.GetNPCData("BlacksmithNPC").location = "GardenVillage";
                    Helpers.instance.GetPlayerData().dataStrings.Remove("BlacksmithEscaped");
                    yield return MoveTo(walkOutPath1.transform.position);
                    interactionCutscene.canPlayCutscene = true;
                    nearDeath = false;
                    continue;
                }
                // No rescue by the last point: the interaction trigger is switched off before the
                // final walk, and deactivating the object at walkOutPath5 stops this coroutine and
                // clears instance through OnDisable.
                interactionTrigger.gameObject.SetActive(false);
                yield return MoveTo(walkOutPath5.transform.position);
                gameObject.SetActive(false);
            }
        }

    }

    public void Interaction()
    {
        // When idle he faces the player; while working he keeps facing right unless the nearest
        // player is to his left.
        if (!working)
        {
            FacePlayer();
        }

        if (working)
        {
            lookingRight = true;

            if (PlayersManager.instance.nearestPlayer(transform.position).transform.position.x < transform.position.x)
            {
                lookingRight = false;
            }
        }

        Helpers.instance.GetNPCData(npcName).met = true;
        // Setting this pauses the routines until UnpauseGame clears it.
        duringInteraction = true;
        // Meeting dialogue until the first-meeting flag is saved, then the friends dialogue once
        // affinity is above 1, otherwise the Dialogue coroutine started by name with "Shop".
        if (!Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithNPCFirstDialogue"))
        {
            StartCoroutine("FirstDialogue");
        }
        else if (Helpers.instance.GetNPCData(npcName).affinity > 1)
        {
            StartCoroutine("DialogueFriends");
        }
        else
        {
            StartCoroutine("Dialogue", "Shop");
        }

    }

    public IEnumerator DialogueFriends()
    {
        // The portrait goes on the side opposite to where he faces: LeftPortrait when
        // lookingRight, RightPortrait otherwise.
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PlayersManager.instance.StopAllPlayers();

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "Friends", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
    }

    public IEnumerator FirstDialogue()
    {

        PortraitType currentPortraitDirection = PortraitType.RightPortrait;

        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
        }

        PlayersManager.instance.StopAllPlayers();

        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "Meeting", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue(npcName, "choices", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
        // The first-meeting flag is added only after both dialogue parts finish, and only once.
        if (!Helpers.instance.GetPlayerData().dataStrings.Contains("BlacksmithNPCFirstDialogue"))
        {
            Helpers.instance.GetPlayerData().dataStrings.Add("BlacksmithNPCFirstDialogue");
        }
    }

    public override IEnumerator MeteorDustGivenCoroutine()
    {
        PortraitType currentPortraitDirection = PortraitType.RightPortrait;
        // Alma's portrait is placed on the side opposite to the blacksmith's.
        PortraitType almaPortraitDirection = PortraitType.LeftPortrait;

        if (lookingRight)
        {
            currentPortraitDirection = PortraitType.LeftPortrait;
            almaPortraitDirection = PortraitType.RightPortrait;
        }
        // If Olga is present, has less time left than him and has under 24 hours, he declines the
        // dust with a dialogue about her, and no dust, time or affinity changes. Example: Olga 10
        // and him 30 gives the refusal; Olga 30 and him 40 does not.
        if (olgaNPC != null && olgaNPC.gameObject.activeInHierarchy && Helpers.instance.GetRemainingNPCTime("OlgaNPC") < Helpers.instance.GetRemainingNPCTime("BlacksmithNPC") && Helpers.instance.GetRemainingNPCTime("OlgaNPC") < 24)
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "MeteorDustOlga", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }
        else
        {
            AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle);

            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "MeteorDust", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

            AchievementUnlockedPopup.instance.AddAchievement("GiveDust");

            // Accepting the dust consumes it, adds 25 hours to his time and one affinity point.
            // Example: affinity 3 becomes 4, which unlocks the special item below.
            Helpers.instance.ConsumeItem("MeteorDust");
            Helpers.instance.GetNPCData(npcName).remainingHours += 25;
            Helpers.instance.GetNPCData(npcName).affinity += 1;
        }

        // Runs after either branch; the MaxHearts flag is saved before the dialogue, so the
        // ScavengerChip is given only once.
        if (Helpers.instance.GetNPCData(npcName).affinity >= 4 && !Helpers.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
        {
            Helpers.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(this.transform.position));

            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "SpecialItem", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "SpecialItemAlma", gameObject, almaPortraitDirection, Lists.instance.almaPortrait, "Idle", true, false));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BlacksmithNPC", "SpecialItem2", gameObject, currentPortraitDirection, portraitPrefab, "Idle", true, flipPortrait));

            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());


            yield return GiveItem("ScavengerChip");
        }
        // Play resumes here only when no popup is still open, as the override below requires.
        UnpauseGame();
    }

    /// <summary>
    /// Replaces the current popup and dialogue box with the upgrade popup, then waits until every
    /// popup has closed before resuming play.
    /// </summary>
    public IEnumerator OpenUpgradeWindow()
    {
        PopupManager.instance.ClosePopup();
        // The box close is started but not awaited; the frame yield below separates closing from
        // adding the upgrade popup.
        StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        yield return null;
        PopupManager.instance.AddPopup(upgradePopupPrefab, gameObject);
        // The popup just added is the last entry of currentPopups and is set up with
        // GenerateShopWindow and this NPC's name.
        PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].GetComponent<UpgradeEquipmentPopup>().GenerateShopWindow(npcName, true);

        while (PopupManager.instance.currentPopups.Count > 0)
        {

            yield return null;
        }

        UnpauseGame();
    }

    public override void UnpauseGame()
    {
        // While a popup is still open the interaction stays active, so the routines keep waiting.
        if (PopupManager.instance.currentPopups.Count == 0)
        {
            duringInteraction = false;
            base.UnpauseGame();
        }
    }

    public void OnDisable()
    {
        // Clears the static reference whenever the blacksmith is disabled or hidden.
        instance = null;
    }
}
