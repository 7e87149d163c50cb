/*
 * Runs a jailed-dog rescue: on scene start it picks which dog sprite to show, hides itself if that
 * dog is already rescued, and otherwise keeps the dog turned toward the nearest player. An
 * interaction starts RescueCutscene, which plays the cage and bark sounds and picks dialogue from
 * the player's story flags. It then waits for the name and replace-dog popups to close and writes
 * the results into the shared dog data. Finally it restores normal play, spawns the party dog if
 * it changed, and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DogRescue : MonoBehaviour
{   
    /// <summary>
    /// Must be 0–4: only those values assign myAnimator in Start, and any other value leaves it
    /// null when it is first used.
    /// </summary>
    public int dogID; //0 == Shiba, 1 == St Bernard, 2 == Doberman, 
    [HideInInspector] public SpriteAnimator myAnimator;
    public SpriteAnimator dog0;
    public SpriteAnimator dog1;
    public SpriteAnimator dog2;
    public SpriteAnimator dog3;
    public SpriteAnimator dog4;
    public GameObject loveBalloon;
    public GameObject enterNamePopup;
    public InteractionTrigger myInteractionTrigger;
    public SpriteAnimator jailAnimator;
    public GameObject jailGround;

    /// <summary>
    /// Static, so the name last entered outlives this object and can be read from elsewhere;
    /// RescueCutscene sets it after naming.
    /// </summary>
    public static string newDog;
    /// <summary>
    /// Static; holds the name of the party dog that was current when the replace popup opened.
    /// </summary>
    public static string previousDog;
    public GameObject replaceDogPopup;

    public bool jailOpen;

    public IEnumerator Start()
    {
        if(dogID == 0)
        {
            myAnimator = dog0;
        }
        if(dogID == 1)
        {
            myAnimator = dog1;
        }
        if(dogID == 2)
        {
            myAnimator = dog2;
        }
        if(dogID == 3)
        {
            myAnimator = dog3;
        }
        if(dogID == 4)
        {
            myAnimator = dog4;
        }

        myAnimator.gameObject.SetActive(true);

        // if dog happens to be rescued already (levels loaded twice), disactivate
        if(Helpers.instance.GetDogData(dogID).rescued == true)
        {
            // Detaching the jail ground first keeps it active in the scene when this object is
            // switched off.
            jailGround.transform.parent = null;
            // Deactivating the object also stops this coroutine, so the facing loop below never
            // runs for a dog that is already rescued.
            gameObject.SetActive(false);
        }

        yield return null;
        myAnimator.PlayAnimationLoop("Idle");

        // Polls every 0.4 s of game time for as long as the object is active. The unflipped sprite
        // is used when the nearest player is to the right; an equal x counts as left and flips it.
        while(true)
        {
            if(Helpers.instance.GetNearestPlayer(transform.position).transform.position.x > transform.position.x)
            {
                myAnimator.mySpriteRenderer.flipX = false;
            }
            else
            {
                myAnimator.mySpriteRenderer.flipX = true;
            }
            yield return gameTime.WaitForSeconds(0.4f);
        }
    }

    /// <summary>
    /// The interacting player is ignored; every interaction leads to the same rescue.
    /// </summary>
    public void Interaction(PlayerInfo targetPlayer)
    {
        Rescue();
    }

    public void Rescue()
    {
        StartCoroutine(RescueCutscene());
    }

    public IEnumerator RescueCutscene()
    {
        // Only recorded here; nothing in this coroutine reads it.
        jailOpen = true;
        CutsceneController.instance.EnterCutsceneMode();

        PlayersManager.instance.StopAllPlayers(false);
        // Forces normal time scale for the cutscene; it is set back to 1 again at the end.
        Time.timeScale = 1f;

        AudioController.Play(GlobalGameManager.instance.gameSounds.dogCage, 1.5f, 1f);
        jailAnimator.PlayAnimationOnce("Jail");

        yield return gameTime.WaitForSeconds(2.5f);

        loveBalloon.gameObject.SetActive(true);

        // Any ID other than 1–4 keeps the shiba bark. ID 4 barks once, while every other ID barks
        // twice 0.4 s apart and also starts the dog music with its "dogs" parameter set to 1.
        string dogAudio = GlobalGameManager.instance.gameSounds.shibaBark;
        if (dogID == 1) { dogAudio = GlobalGameManager.instance.gameSounds.stBernardBark; }
        if (dogID == 2) { dogAudio = GlobalGameManager.instance.gameSounds.dobermanBark; }
        if (dogID == 3) { dogAudio = GlobalGameManager.instance.gameSounds.poodleBark; }
        if (dogID == 4) { dogAudio = GlobalGameManager.instance.gameSounds.catBark; }
        AudioController.Play(dogAudio, 1.5f, 1f);
        yield return gameTime.WaitForSeconds(0.4f);
        if (dogID != 4)   AudioController.Play(dogAudio, 1.5f, 1f);


        if (dogID != 4)
         {
            FmodMusicController.instance.PlayMusic(Lists.instance.dogMusic);
            FmodMusicController.instance.currentMusicEvent.setParameterValue("dogs", 1f);
         }

        yield return gameTime.WaitForSeconds(0.5f);

        // ID 4 uses the "CatRescue" lines: five lines when the player has the "Iris" flag, two
        // otherwise.
        if(dogID == 4)
        {
            if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == true)
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "Iris", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Surprised", true, false));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "Alma", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "Iris2", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "DoubtFlip", true, false));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "Alma2", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Confused", true, false));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "AlmaAlone2", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Curious", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
            else
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "AlmaAlone", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Surprised", true, false));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("CatRescue", "AlmaAlone2", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Curious", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
        }
        else
        {
            // For the other dogs, first line set: with "Iris" and no "TobiasDeadCutscene" it
            // depends on whether TobiasNPC was met; in every other case "NoIris" is shown.
            // Example: "Iris" plus "TobiasDeadCutscene" shows "NoIris", then "TobiasDead", then
            // "Iris3".
            if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == true && Helpers.instance.GetPlayerData().dataStrings.Contains("TobiasDeadCutscene") == false)
            {
                if(Helpers.instance.GetNPCData("TobiasNPC").met == false)
                {
                    yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "Iris", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "Alma", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "Iris2", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "Alma2", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
                }
                else
                {
                    yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescueTobias", "Iris", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescueTobias", "Alma", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                    yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
                }
            }
            else
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "NoIris", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }

            if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == true && Helpers.instance.GetPlayerData().dataStrings.Contains("TobiasDeadCutscene") == true)
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("TobiasDead", "Alma", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Sad", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }

            if(Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == true)
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "Iris3", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Idle", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
            else
            {
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "NoIrisName", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            }
        }

        //Enter Dog name
        PopupManager.instance.AddPopup(enterNamePopup, gameObject);
        // The code takes the newest entry at the end of currentPopups as the popup just added and
        // gives it the dog's Idle sprites as a portrait.
        PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].GetComponent<EnterNamePopup>().ApplyPortrait(myAnimator.GetComponent<SpriteAnimations>().GetAnimation("Idle").sprites);

        // Waits until no popups at all are open, not just the name popup.
        while (PopupManager.instance.currentPopups.Count > 0)
        {
            yield return null;
        }

        // Read from EnterNamePopup's static field once the popup has closed.
        newDog = EnterNamePopup.currentName;
        Helpers.instance.GetDogData(dogID).dogName = EnterNamePopup.currentName;
        Helpers.instance.GetDogData(dogID).love = 1;
        Helpers.instance.GetDogData(dogID).hunger = 10;
        Helpers.instance.GetDogData(dogID).sleep = 1300;

        // Set after naming; Start checks this flag to hide the dog when the level loads again.
        Helpers.instance.GetDogData(dogID).rescued = true;


        //Get Puppy you want message
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "AfterNameAlma", gameObject, PortraitType.LeftPortrait, Lists.instance.almaPortrait, "Idle", true, false));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        if (Helpers.instance.GetPlayerData().dataStrings.Contains("Iris") == true && Helpers.instance.GetPlayerData().dataStrings.Contains("TobiasDeadCutscene") == false)
        {
            yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("DogRescue", "AfterNameIris", gameObject, PortraitType.RightPortrait, Lists.instance.irisPortrait, "Idle", true, false));
            yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        }

        //Change Party Dog
        bool changedDog = true;

        if(Helpers.instance.GetCurrentDog() == null)
        {
            // With no current dog, this dog becomes the party dog without any prompt.
            Helpers.instance.GetDogData(dogID).taken = true;
        }
        else
        {
            // Saved before the popup, because the popup may change the current dog.
            int previousDogID = Helpers.instance.GetCurrentDog().dogID;
            previousDog = Helpers.instance.GetCurrentDog().dogName;
            PopupManager.instance.AddPopup(replaceDogPopup, gameObject);
            PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].GetComponent<ReplaceDogPopup>().newDog = dogID;
            PopupManager.instance.currentPopups[PopupManager.instance.currentPopups.Count - 1].GetComponent<ReplaceDogPopup>().currentDog = Helpers.instance.GetCurrentDog().dogID;

            while (PopupManager.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

            // An unchanged current dog ID after the popup means the player kept the old dog.
            if(previousDogID == Helpers.instance.GetCurrentDog().dogID)
            {
                changedDog = false;
            }
            else
            {
                changedDog = true;
            }


            if(changedDog)
            {
                PopupManager.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("DogMenu", "TakeBackAtPetHouse", false), true);
            }
            else
            {
                PopupManager.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("DogMenu", "WillBeWaiting", false), true);
            }

            // Waits for the message popup to be dismissed before play resumes.
            while (PopupManager.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
        }



        //Go Back To Normal
        AchievementUnlockedPopup.instance.AddAchievement("RescuePupper");
        // The tutorial is shown only when this dog joined the party.
        if(changedDog)  TutorialController.instance.ShowTutorial("DogMenu", "InteractTutorial", 12f);
        AudioController.Play(GlobalGameManager.instance.gameSounds.itemCollectedJingle, 1f, 1f);
        AudioController.Play(dogAudio, 1.5f, 1f);
        CameraSystem.instance.scriptedMovement = false;
        CutsceneController.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        myInteractionTrigger.RestoreTrigger();

        if(changedDog)
        {
            // This local newDog hides the static string field of the same name inside this block.
            // The spawned companion is placed at the jail's position.
            var newDog = LevelController.instance.SpawnDogs();
            newDog.transform.position = transform.position;
            newDog.GetComponent<CompanionController>().deactivateTutorials = true;
        }
        // Replaces the dog music with the room's music; this happens for ID 4 too, which started
        // no dog music.
        FmodMusicController.instance.PlayRoomMusic();

        jailGround.transform.parent = null;
        // Last step: deactivation also ends the Start facing loop and this coroutine.
        gameObject.SetActive(false);
    }
}
