/*
 * Runs the title screen and the new-game intro. Start is a coroutine: it shows the input popup if
 * needed, loads the local save for non-tutorial players, and silences HUD and audio. It then calls
 * ResetGameValues, shows a one-time contract popup and starts SendGamesightInfo when online, and
 * finally opens the title popup and removes the overlay. NewGameCutscene runs a separate coroutine
 * that creates save slot 0, loads the Downtown map and plays the doctor dialogue. It then fades to
 * black and loads the first node scene once the map data is ready.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenScene : PseudoSingleton<TitleScreenScene>
{
    public GameObject inputPopup;
    public GameObject titleScreenPopup;
    public GameObject overlay;
    public Camera thisCamera;
    public GameObject contractPopup;
    /// <summary>
    /// Static, so it survives scene reloads: the player count is forced to 1 only on the first
    /// title load of the session, and later returns to the title keep the current count.
    /// </summary>
    static public bool firstTimeStarting = false;

    //intro cutscene
    public GameObject doctorPortrait;
    public SpriteAnimator doctorAnimator;
    public TweenPosition cameraTween;

    private IEnumerator Start()
    {
        if(!firstTimeStarting)
        {
            PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers = 1;
            firstTimeStarting = true;
        }
        Debug.Log("Title screen 1");
        // Waits until the popup manager's whole list is empty, polling every 0.1 s, so any other
        // open popup also holds the title sequence here.
        if(!PressAnyKeyScreen.inputPopupAlreadyAppeared)
        {
            yield return gameTime.WaitForSeconds(0.1f);
            PseudoSingleton<PopupManager>.instance.AddPopup(inputPopup, gameObject);
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }
        }
        Debug.Log("Title screen 2");
        // Save loading is skipped both when there is no player data and when the game type is
        // Tutorial.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData() != null && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.Tutorial)
        {
            PseudoSingleton<GlobalGameData>.instance.LoadLocalSave();
        }
        Debug.Log("Title screen 3");
        PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(false);
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance();
        PseudoSingleton<FmodMusicController>.instance.StopMusic();
        // Resetting happens before the canvas is pointed at this camera and before any popup
        // opens, so popups start from clean static state.
        ResetGameValues();
        PseudoSingleton<GlobalGameManager>.instance.globalCanvas.worldCamera = thisCamera;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            PseudoSingleton<Helpers>.instance.debugText = "internet reached!!";
            // The contract popup is shown once; the flag is set only after every popup has closed,
            // checked each frame.
            if (!PseudoSingleton<GlobalGameData>.instance.currentData.seenGamesightInfo)
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(contractPopup, gameObject);
                while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                {
                    yield return null;
                }
                PseudoSingleton<GlobalGameData>.instance.currentData.seenGamesightInfo = true;
            }
            // Started by name, so renaming SendGamesightInfo breaks this call without a compile
            // error; it runs on every online title load, not only the first.
            StartCoroutine("SendGamesightInfo");
        }
        else
        {
            PseudoSingleton<Helpers>.instance.debugText = "internet not reached";
        }
        PseudoSingleton<PopupManager>.instance.AddPopup(titleScreenPopup, gameObject);
        // The overlay stays up for 0.5 s after the title popup is added, covering its appearance.
        yield return gameTime.WaitForSeconds(0.5f);
        overlay.gameObject.SetActive(false);
    }
    IEnumerator SendGamesightInfo()
    {
        // Defers the helper call by one frame after Start requests it.
        yield return null;
        PseudoSingleton<Helpers>.instance.SendGamesightInfo();
    }
    /// <summary>
    /// Restores static run state to fresh-game defaults; statics outlive scene loads, so any flag
    /// not reset here carries into the next playthrough.
    /// </summary>
    public void ResetGameValues()
    {
        // The static countdown is reset to 300 seconds, and any live timer object is destroyed so
        // it cannot keep counting.
        EscapeSequenceTimer.remainingSeconds = 300;
        if(PseudoSingleton<EscapeSequenceTimer>.instance != null)
        {
            Destroy(PseudoSingleton<EscapeSequenceTimer>.instance.gameObject);
        }
        ChipTerminal.seenChipTerminal = false;
        LevelController.numberOfDeathTutorials = 0;
        LabEmergencyController.isInEmergency = false;
        LevelController.playerInteractedWithScene = false;
        EscapeCutsceneIntro.seenTheIntro = false;
        RaquelBody.escapeCutscene = false;
        RaquelBody.seenTheEscapeCutsceneIntro = false;
        MapPopupController.lastCutsceneWasSkipped = false;
        BasicCharacterCollider.parriesWithoutHit = 0;
        TimeTravelInteraction.traveledBackInTime = false;
        GrimReaperNPC.triedOnce = false;
        GrimReaperNPC.justKilledAnNPC = false;
        LevelController.restartingPlayer = false;
        EnemyController.numberOfEnemiesInHole = 0;
        PetPopup.numberOfTimesPetted = 0;
        RaquelBody.raquelRoom = "";
        RaquelBody.raquelPosition = Vector3.zero;
        RaquelFinalBossTrigger.gotHitDuringFinalBoss = false;
        ChangeChipsCheat.changeChipsAnytime = false;
        OlgaNPC.superSad = false;
        EagleBossCrystal.teleportedToFlashback = false;
        RaquelFinalBossTrigger.seenThisCutsceneOnce = false;
        FinalBoss2Trigger.seenThisCutscene = false;
        SpaceCutscene1.seenThisCutscene = false;
        LevelController.playerIsDead = false;
        LevelController.seenExtendChipsTutorial = false;
        LevelController.activatedCogsInThisPlaythrough = false;
        LevelController.extendedChipsInThisPlaythrough = false;
        LevelController.craftedCogsInThisPlaythrough = false;
        LevelController.currentDeathCount = 0;
        LevelController.seenParryTutorial = false;
        LevelController.seenChangeWeaponsTutorial = false;
        LevelController.seenElisaTutorial = false;
        LevelController.seenCogsTutorial = false;
        RaquelBody.player1Carrying = false;
        RaquelBody.player2Carrying = false;
        FlashbackRoomController.myBossName = "";
        FlashbackRoomController.nextSceneName = "";
        ScreenTransition.teleportCheat = false;
        SceneChangeLadder.currentLadder = "";
        CraterTowerElevator.currentElevator = "";
        MapPopupController.revealEveryRoom = false;
        BetaHighwayBuildCutscene.playBetaHighwayBuildCutscene = false;
        InvincibilityCheat.invincibility = false;
        Terminal.interactingWithTerminal = false;
        // Any visible tutorial is hidden and the game unpaused, so the title never inherits a
        // paused state.
        PseudoSingleton<TutorialController>.instance.HideTutorial();
        gameTime.unpauseGame();
        PlayerInfo.cutscene = false;
        TerminalPopup.firstTime = false;
        PlayerInfo.alreadyEnabledMultiplayer = false;
        // KeyInterface may not exist at the title, hence the null check before refreshing its bar.
        if(PseudoSingleton<KeyInterface>.instance != null)
        {
            PseudoSingleton<KeyInterface>.instance.UpdateBar();
        }
        // New lists replace the old ones instead of clearing them, so code still holding an old
        // list keeps its contents.
        LevelController.deceasedEnemiesInfo = new System.Collections.Generic.List<DeceasedEnemyInfo>();
        LevelController.acidTubesInfo = new System.Collections.Generic.List<AcidTubeInfo>();
        LevelController.dropInfo = new System.Collections.Generic.List<DropInfo>();
        PseudoSingleton<NewQuestPopupManager>.instance.questPopupRow = new System.Collections.Generic.List<NewQuestPopupRowItem>();
        Elevator.lastElevatorID = 0;
        Elevator.goingDownElevator = false;
        Elevator.ridingElevator = false;
        DarkMonsterCraterCutscene.craterCutsceneDeath = false;
        PseudoSingleton<FmodMusicController>.instance.CombatCutscene = false;
        MechaController.mechaTransitioningScreens = false;
        AlmaNearDeathFlashback.duringNearDeathCutscene = false;
        ScreenTransition.player1Running = false;
        ScreenTransition.player2Running = false;
        ScreenTransition.player1StartedRunningWithDoubleTap = false;
        ScreenTransition.player2StartedRunningWithDoubleTap = false;
        ScreenTransition.player1Spinner = false;
        ScreenTransition.player2Spinner = false;
        ScreenTransition.player1Mecha = false;
        ScreenTransition.player2Mecha = false;
        PseudoSingleton<Helpers>.instance.ClearFragileItems();
    }
    /// <summary>
    /// Started by name, so StopCoroutine with the same string can cancel the intro.
    /// </summary>
    public void NewGameCutscene()
    {
        StartCoroutine("TitleScreenCutsceneCoroutine");
    }
    IEnumerator TitleScreenCutsceneCoroutine()
    {
        PseudoSingleton<PopupManager>.instance.popupLetterbox.gameObject.SetActive(true);
        // Slot 0 gets default data before the map load starts, and the map is loaded early; the
        // wait loop near the end polls until it is ready.
        PseudoSingleton<GlobalGameData>.instance.CreateDefaultDataSlot(0);
        PseudoSingleton<DungeonMapLoader>.instance.areaName = "Downtown";
        PseudoSingleton<DungeonMapLoader>.instance.LoadMap();
        doctorAnimator.PlayAnimationLoop("Idle");
        cameraTween.enabled = true;
        yield return gameTime.IndependentWaitSeconds(3);
        doctorAnimator.PlayAnimationOnce("LookAtWatch");
        yield return gameTime.IndependentWaitSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorIntro", "1", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Idle", true, true, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        doctorAnimator.PlayAnimationOnce("ReturnWatch");
        yield return gameTime.IndependentWaitSeconds(0.5);
        doctorAnimator.mySpriteRenderer.flipX = true;
        yield return gameTime.IndependentWaitSeconds(0.5);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DoctorIntro", "2", gameObject, PortraitType.LeftPortrait, doctorPortrait, "Idle", true, true, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.IndependentWaitSeconds(0.5);
        // Alpha is zeroed before activating, so the fade always starts transparent and reaches
        // opaque black in 0.5 s.
        overlay.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        overlay.gameObject.SetActive(true);
        overlay.GetComponent<SpriteRenderer>().DOColor(new Color(0, 0, 0, 1), 0.5f);
        yield return gameTime.IndependentWaitSeconds(0.75);
        // Unlike the surrounding waits, this uses Unity's scaled WaitForSeconds, so it depends on
        // Time.timeScale; the black screen holds about 8.25 s in total after the fade begins.
        yield return new WaitForSeconds(7.5f);
        PseudoSingleton<TutorialController>.instance.ShowTutorial("NotFarFromThere", 128, false);
        yield return gameTime.IndependentWaitSeconds(3);
        PseudoSingleton<TutorialController>.instance.HideTutorial(false);
        // Polls every 0.25 s until LoadMap has produced a non-empty dungeonMap, so the scene load
        // never runs against missing map data.
        while (PseudoSingleton<DungeonMapLoader>.instance.dungeonMap == null || PseudoSingleton<DungeonMapLoader>.instance.dungeonMap.Count == 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.25);
        }
        // Set before LoadNodeScene so the loaded scene sees the refill request.
        PlayersManager.refillPlayerLife = true;
        PseudoSingleton<DungeonMapLoader>.instance.LoadNodeScene("DowntownGardenEntranceInterior");
        PseudoSingleton<PopupManager>.instance.ResetPopupList();
        // Popups are reset and input is re-enabled only after the scene load has been requested.
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
    }
}
