/*
 * Runs the per-scene level flow. On enable and start it sets the cutscene and input state, spawns
 * companions, the Iris bot and a saved parafuso ball, and on main-story saves may play one
 * scene-enter cutscene chosen from save flags and remaining hours. On player death, ResetPlayers
 * clears per-life state, saves, fades in and loads a scene chosen by game type. The static
 * restartingPlayer flag carries across that load, so the new scene's Start runs
 * FinishRestartingPlayers, which places and revives players and may show one death tutorial.
 * Static lists and flags outlive scene loads, and GoBackInTime rewinds the clock and many NPC
 * timers and flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Font = TMPro.TMP_FontAsset;
#pragma warning disable 0649
/// <summary>
/// Other code, and this class itself, reaches the live controller through
/// PseudoSingleton&lt;LevelController&gt;.instance rather than through a direct reference.
/// </summary>
public class LevelController : PseudoSingleton<LevelController>
{
    #region Variables

    public List<EnemyController> roomEnemyList = new List<EnemyController>();
    /// <summary>
    /// While this list has entries, EnemiesNearby reports true and SceneEnterCutscenes gives up.
    /// FilterEnemyList drops destroyed entries from it.
    /// </summary>
    public List<EnemyController> enemiesActivatingMusic = new List<EnemyController>();
    public List<SortingObject> autoAimTargets = new List<SortingObject>();
    public CameraSystem cameraSystem;
    public Transform enemySpawners;
    public AxisDirections windDirection = AxisDirections.MIDDLE;
    public static bool playerInteractedWithScene;
    public bool playerInvencible;
    /// <summary>
    /// Set in levels that replay a boss as its second phase; the boss then skips its first-phase
    /// ending.
    /// </summary>
    public bool secondPhase;
    public GameObject afterBossCutscene;
    public bool inGameCutsceneScene;
    public bool dontPassTime;
    public ObjectPool parafusoPool;
    public ObjectPool healthCollectablePool;
    public ObjectPool trailPool;
    public GameObject shibaCompanion;
    public GameObject stBernardCompanion;
    public GameObject dobermanCompanion;
    public GameObject poodleCompanion;
    public GameObject catCompanion;

    public ObjectPool playerSpriteTrail;
        
    /// <summary>
    /// OnEnable replaces this with a new two-entry array, both false, each time the object is
    /// enabled.
    /// </summary>
    public bool[] reverseControls;

    /// <summary>
    /// Multicast hook other scripts can attach to. FinishRestartingPlayers invokes it only in main
    /// story and only when at least one handler is attached, because invoking a null delegate would
    /// throw.
    /// </summary>
    public delegate void ResetEnemiesDelegate();
    public ResetEnemiesDelegate ResetEnemies;

    /// <summary>
    /// Scene instance that SpawnParafuso moves, fills with the saved value and activates when the
    /// saved parafuso data names this scene.
    /// </summary>
    public ParafusoBallCollectable parafusoBall;
    /// <summary>
    /// FragileItemsAnimation expects this object to have a SpriteRenderer on the first child of its
    /// first child, and places and mirrors it beside a player.
    /// </summary>
    public GameObject fragileItemEffect;

    public float windStrength;
    /// <summary>
    /// While set, EnemiesNearby returns true before any other check.
    /// </summary>
    public bool duringBoss;
    
    public List<GameObject> UILights;
    public List<PushableObject> iceBlocks;

    /// <summary>
    /// FMOD event that replaces the room music after the first dialogue block of the Iris backstory
    /// cutscene.
    /// </summary>
    [EventRef] public string irisBackstoryMusic;
    
    //Lists
    public static List<AcidTubeInfo> acidTubesInfo = new List<AcidTubeInfo>();
    /// <summary>
    /// Static, so entries survive scene loads. ResetPlayersCoroutine empties it unless a lab
    /// emergency is running. Entries are matched by scene name plus enemy GameObject name.
    /// </summary>
    public static List<DeceasedEnemyInfo> deceasedEnemiesInfo = new List<DeceasedEnemyInfo>();
    public static List<DropInfo> dropInfo = new List<DropInfo>();

    /// <summary>
    /// Set by ResetPlayersCoroutine before its scene load; static, so the next scene's Start sees
    /// it and runs FinishRestartingPlayers. While set it also keeps PlayerInfo.cutscene set in
    /// OnEnable and DelayedStart, shifts a spawned dog 2 units, and blocks scene-enter cutscenes.
    /// FinishRestartingPlayers clears it at the end.
    /// </summary>
    public static bool restartingPlayer;

    /// <summary>
    /// FinishRestartingPlayers shows a death tutorial only while this is below 4. As a static
    /// counter it keeps its value across scene loads, so at most four death tutorials play for its
    /// lifetime.
    /// </summary>
    public static int numberOfDeathTutorials;

    /// <summary>
    /// One of the conditions for a death tutorial. DeathTutorials clears it when it starts and
    /// FinishRestartingPlayers clears it at its end.
    /// </summary>
    public static bool playerIsDead;

    /// <summary>
    /// Static playthrough flags read by the death tutorials: extended chips blocks ChipTutorial,
    /// crafted cogs blocks NewCogsTutorial.
    /// </summary>
    public static bool extendedChipsInThisPlaythrough;

    public static  bool craftedCogsInThisPlaythrough;

    public static bool activatedCogsInThisPlaythrough;

    /// <summary>
    /// Per-cycle tutorial flags. DeathTutorials and RestockTutorial reset the parry, extend-chips,
    /// change-weapons and cogs flags, but seenElisaTutorial is only ever set here, so that tutorial
    /// plays once while the static holds.
    /// </summary>
    public static bool seenExtendChipsTutorial;

    public static int currentDeathCount;

    public static bool seenParryTutorial;

    public static bool seenChangeWeaponsTutorial;

    public static bool seenElisaTutorial;

    public static bool seenCogsTutorial;

    /// <summary>
    /// Only the first entry is used, as the camera target in CraftCogsTutorial; a null or empty
    /// list skips the camera pan.
    /// </summary>
    public List<Transform> craftingTables;

    /// <summary>
    /// Map pins handed to the map popup by MapCutscene; ElisaTutorial sets it just before calling
    /// MapCutscene.
    /// </summary>
    public string[] pinString;

    public GameObject irisPortrait;
    
    /// <summary>
    /// Skip-button presses counted by SkipCutsceneInput; the first press shows the skip prompt and
    /// the third ends the cutscene.
    /// </summary>
    private int numberOfPresses;

    /// <summary>
    /// Candidates chosen by SceneEnterCutscenes. Priority comes from the order of the checks there,
    /// not from these values: each matching check overwrites the one before it.
    /// </summary>
    private enum SceneEnterCutsceneType{
        None = 0,
        DogLeft,
        IrisBackstory,
        IrisAlmostOutOfTime,
        IrisOutOfTime,
        Morgana1,
        Morgana2,
        AlmaAlmostOutOfTime1,
        AlmaAlmostOutOfTime2,
        AlmaDeath
    }

    /// <summary>
    /// Set to false when SkipCutsceneInput starts and to true once EndCutscene runs.
    /// </summary>
    public bool skippedCutscene;

    /// <summary>
    /// Prefab instantiated on the global canvas for the Morgana tips; the cutscene waits until that
    /// instance is destroyed.
    /// </summary>
    public GameObject finalBoss2Dialogue;

    /// <summary>
    /// Played in turn by the Iris backstory cutscene, with pausable sounds paused during each.
    /// </summary>
    public GameObject fairyFlashback1;
    public GameObject fairyFlashback2;
    
    /// <summary>
    /// Prefab plus the static live instance. Being static lets DelayedStart in the next scene push
    /// the old popup out of view before spawning a new one, and OnDisable destroys it.
    /// </summary>
    public GameObject locationPopupPrefab;
    public static GameObject currentLocationPopupPrefab;

    /// <summary>
    /// Copied in OnEnable from ScreenTransition.playerTransitioningScreens; scene-enter cutscenes
    /// only play when it is true.
    /// </summary>
    public bool playerTransitionedScreensViaScreenTransition;

    /// <summary>
    /// Shown by EnableIrisBot and hidden again by the Iris out-of-time cutscene when Iris leaves
    /// the save.
    /// </summary>
    public GameObject irisBot;

    /// <summary>
    /// Companions spawned by SpawnDogs. Each spawn destroys the listed dogs and replaces the list.
    /// </summary>
    public List<GameObject> currentDogs;
    #endregion

    #region Methods

    /// <summary>
    /// Checked in order, first true case wins: a boss fight, a running gym minigame, then any
    /// music-activating enemy. The GymMinigame instance is null-checked before its duringMinigame
    /// flag is read.
    /// </summary>
    public bool EnemiesNearby()
    {
        if (duringBoss)
            return true;

        if (PseudoSingleton<GymMinigame>.instance != null)
        {
            if (PseudoSingleton<GymMinigame>.instance.duringMinigame)
                return true;
        }

        if (enemiesActivatingMusic.Count > 0)
            return true;
        
        return false;
    }

    #region Player Handling

    /// <summary>
    /// Started by name so the restart can be found with StopCoroutine("ResetPlayersCoroutine"). The
    /// coroutine always ends in a scene load.
    /// </summary>
    /// <summary>
    /// Shows the level's after-boss cutscene, when the level has one.
    /// </summary>
    public void ActivateAfterBossCutscene()
    {
        if (afterBossCutscene != null)
        {
            afterBossCutscene.SetActive(true);
        }
    }

    public void ResetPlayers()
    {
        StartCoroutine("ResetPlayersCoroutine");
    }

    /// <summary>
    /// Clears per-life state, saves, fades the screen in, then loads a scene chosen by game type
    /// and permadeath. The work after the load continues in FinishRestartingPlayers, reached
    /// through the static restartingPlayer flag.
    /// </summary>
    IEnumerator ResetPlayersCoroutine()
    {
        // During a lab emergency the list of dead enemies is kept; otherwise every recorded enemy
        // death is dropped.
        if (!LabEmergencyController.isInEmergency)
            deceasedEnemiesInfo = new List<DeceasedEnemyInfo>();

        acidTubesInfo = new List<AcidTubeInfo>();

        // Drops a fragile item before the save below, so the saved data no longer holds it.
        RemoveFragileItems();

        // Cleared only after the check above has used it, so the emergency state ends with this
        // restart.
        LabEmergencyController.isInEmergency = false;

        // Only main-story runs save at this point.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
            PseudoSingleton<GlobalGameData>.instance.SaveData();

        // Pausable sounds resume only while at least one living player exists.
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() != null)
            AudioController.UnpausePausableSounds();

        // Both flags are static, so they are still set when the next scene starts.
        // PlayerInfo.cutscene locks player input for the whole restart.
        restartingPlayer = true;
        PlayerInfo.cutscene = true;

        // Timing: 0.1 s, clear the boss name, 0.4 s, full transition in, 0.5 s, so about a second
        // plus the transition passes before any load.
        yield return gameTime.IndependentWaitSeconds(0.1f);

        EnemyLifeBarPool.instance.ClearBossName();

        yield return gameTime.IndependentWaitSeconds(0.4f);
        
        // The transition-in coroutine is run to completion before time is restored and the scene
        // is loaded.
        yield return StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));

        yield return gameTime.IndependentWaitSeconds(0.5f);

        // Restores the default time scale before loading, so the new scene does not inherit a
        // slowed or stopped clock.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            //If its a normal game load the latest visited scene.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData == null ||
                string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.areaName))
            {
                // No terminal record with an area name: the restart goes to the last checkpoint's
                // scene. MapManager.playerRoom is set before the load, and the next scene's Start
                // waits on it.
                PseudoSingleton<MapManager>.instance.playerRoom =
                    PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint.sceneName);

                // Memory is cleaned and pools reset before LoadScene; every branch below repeats
                // this pair.
                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                    
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();

                SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
            }
            else
            {
                // A terminal with an area name wins over the checkpoint. FinishRestartingPlayers
                // repeats the same test to place players on that terminal.
                PseudoSingleton<MapManager>.instance.playerRoom =
                    PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName);

                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                    
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();

                SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
            }
        }
        // Dungeon runs: permadeath wipes the run file and returns to the intro room; otherwise the
        // active scene is reloaded.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().permaDeath)
            {
                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                    
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();
                
                PseudoSingleton<Helpers>.instance.ResetPermadeathFile();
                
                SceneManager.LoadScene("DungeonRaidIntroRoom");
            }
            else
            {
                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                    
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();

                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }
        }
        // Boss rush: permadeath resets the run file and returns to its intro room; otherwise
        // FinalBoss2Room reloads itself and any other room returns to the hub.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().permaDeath)
            {
                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                PseudoSingleton<Helpers>.instance.ResetPermadeathFile();
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();

                SceneManager.LoadScene("BossRushIntroRoom");
            }
            else
            {
                PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
                if (ObjectPoolManager.instance != null)
                    ObjectPoolManager.instance.ResetPools();
                
                if (SceneManager.GetActiveScene().name == "FinalBoss2Room")
                    SceneManager.LoadScene("FinalBoss2Room");
                else
                    SceneManager.LoadScene("BossRushHub");
            }
        }
    }

    /// <summary>
    /// Runs from Start in the scene loaded by ResetPlayersCoroutine. It places and revives players,
    /// restarts music and companions, fades out in main story, waits for the spawn cutscene to end
    /// and may play one death tutorial before clearing restartingPlayer.
    /// </summary>
    IEnumerator FinishRestartingPlayers()
    {
        PlayerInfo.cutscene = true;
        
        // Four waits of 0.05 s each, 0.2 s in total, with the cutscene flag set again after each,
        // so anything that clears it during scene start is overridden until players are placed.
        yield return gameTime.IndependentWaitSeconds(0.05f);
        PlayerInfo.cutscene = true;

        yield return gameTime.IndependentWaitSeconds(0.05f );
        PlayerInfo.cutscene = true;
        
        yield return gameTime.IndependentWaitSeconds(0.05f );
        PlayerInfo.cutscene = true;
        
        yield return gameTime.IndependentWaitSeconds(0.05f );
        PlayerInfo.cutscene = true;
        // With this save flag present, only the camera is moved to the checkpoint and control
        // returned. Players are not moved or revived, no tutorial plays, and playerIsDead stays as
        // it was.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DuringBlacksmithAndHeadquartersCutscene"))
        {
            Vector3 lastCheckPoint = PseudoSingleton<GlobalGameData>.instance.currentData
                .playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint.position;
            
            StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
            
            // The camera sits 15 units back on z from its target: a checkpoint at (10, 4, 0) puts
            // it at (10, 4, -15).
            PseudoSingleton<CameraSystem>.instance.myTransform.position = lastCheckPoint - Vector3.forward * 15f;
            
            restartingPlayer = false;
            PlayerInfo.cutscene = false;
            yield break;
        }
        
        
        RemoveFragileItems();

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // Same terminal test that ResetPlayersCoroutine used to pick the scene, so players
            // land at the place that scene was chosen for.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData != null && !string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.areaName))
            {
                // Terminal.currentTerminal must already be set by the loaded scene; it places and
                // heals every player, and the camera then centres on it.
                Terminal.currentTerminal.PositionPlayersOnTerminal();
                Terminal.currentTerminal.RechargePlayersLife();
                PseudoSingleton<CameraSystem>.instance.myTransform.position =
                    Terminal.currentTerminal.transform.position - Vector3.forward * 15f;
            }
            else
            {
                // Players line up 2 units apart on x from the checkpoint: with two players, player
                // 0 stands on it and player 1 stands 2 units to its right. The ground check runs
                // after each move so the height matches the new spot.
                Vector3 lastCheckPoint = PseudoSingleton<GlobalGameData>.instance.currentData
                    .playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastCheckpoint.position;
                for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++)
                {
                    PseudoSingleton<PlayersManager>.instance.players[i].transform.position =
                        lastCheckPoint + Vector3.right * i * 2f;
                    PseudoSingleton<PlayersManager>.instance.players[i].myCharacter.myPhysics.CheckCurrentGround(true,true,false,false);
                    PseudoSingleton<PlayersManager>.instance.players[i].RechargeLife();
                }

                PseudoSingleton<CameraSystem>.instance.myTransform.position = lastCheckPoint - Vector3.forward * 15f;
            }
        }
        else
        {
            // Dungeon and boss-rush restarts do not move players here; they only refill life.
            for (int i = 0; i < PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers; i++)
            {
                PseudoSingleton<PlayersManager>.instance.players[i].RechargeLife();
            }
        }
        
        // Re-runs the post-start setup, the Iris bot and the parafuso ball, for the revived
        // players.
        DelayedStartFunction();

        PseudoSingleton<PlayersManager>.instance.UpdateActivePlayers(false);

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        // Main story only: enemies reset through whatever handlers are attached to ResetEnemies; a
        // null delegate means none are, and the call is skipped.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory && PseudoSingleton<LevelController>.instance.ResetEnemies != null)
            PseudoSingleton<LevelController>.instance.ResetEnemies();

        // Each player plays its spawn animation; PlayerInfo.cutscene is set again on every pass so
        // input stays locked while the animations run.
        foreach (PlayerInfo activePlayer in PseudoSingleton<PlayersManager>.instance.players)
        {
            PlayerInfo.cutscene = true;
            activePlayer.myCharacter.StartCoroutine(activePlayer.myCharacter.SpawningAnimation(true));
        }

        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

        // WaitForSeconds follows Time.timeScale, which was restored to the default before the
        // load.
        yield return new WaitForSeconds(0.25f);

        // Dogs are spawned again from the save, then placed 2.5 units right of the first living
        // player.
        SpawnDogs();
        RepositionDogs();

        // Only main story fades out here; for the other modes DelayedStart runs the fade-out.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            yield return StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));
        }
        
        
        gameTime.paused = false;

        // Polls every 0.1 s of game time until PlayerInfo.cutscene is cleared by other code; until
        // then this coroutine stays here and restartingPlayer stays set.
        while (PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(0.1f);
        }

        // A death tutorial needs: main story, any difficulty but Hard, fewer than four shown, a
        // terminal record, the FinishedFirstPart flag, playerIsDead set, and Iris in the loaded
        // slot.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard
         && numberOfDeathTutorials < 4 && PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData != null
         && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") && playerIsDead
         && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("Iris"))
        {
            // Counted before it plays, so a tutorial cut short still counts toward the limit of
            // four.
            numberOfDeathTutorials++;
            yield return DeathTutorials();
        }
        // Cleared only after any tutorial has finished, so code reading restartingPlayer sees the
        // restart as ongoing until then.
        restartingPlayer = false;

        if (playerIsDead)
            playerIsDead = false;
    }

    /// <summary>
    /// Requires a living player. Each dog copies the first living player's physics state and is
    /// then moved 2.5 units right along x.
    /// </summary>
    public void RepositionDogs()
    {
        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>());
                dog.transform.position += Vector3.right * 2.5f;
            }
        }
    }

    /// <summary>
    /// Plays the first tutorial whose conditions hold, in this order: new cogs, activate cogs,
    /// extend chips, Elisa, parry, change weapons, restock; only one plays per call. If none
    /// applies, the per-cycle seen flags are cleared so the sequence can start again on a later
    /// death.
    /// </summary>
    IEnumerator DeathTutorials()
    {
        playerIsDead = false;

        currentDeathCount++;
        
        // New cogs: no cogs crafted this playthrough, no player-one buffs, JumpBoots owned, not
        // seen this cycle, and never given cogs in this save.
        if (!craftedCogsInThisPlaythrough && PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count == 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0 && !seenCogsTutorial && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReceivedCogsFromIris"))
        {
            yield return NewCogsTutorial();
            yield break;
        }
        // Activate cogs: buffs owned but none active, JumpBoots owned, and the last stage flag
        // written by ActivateCogsTutorial absent, so this plays at most three times per save.
        if (!PlayerHaveActiveCogs() && PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Count > 0 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenActivateCogsTutorialALotALot"))
        {
            yield return ActivateCogsTutorial();
            yield break;
        }
        // Extend chips: Easy difficulty only, JumpBoots owned, fewer than 7 chip slots, chips not
        // extended this playthrough and not seen this cycle.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0 && !extendedChipsInThisPlaythrough && PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots < 7 && !seenExtendChipsTutorial && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy)
        {
            yield return ChipTutorial();
            yield break;
        }
        // Elisa: already met, no disposable syringe, exactly one Syringe, and her remaining NPC
        // time above 30.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa") && PseudoSingleton<Helpers>.instance.PlayerHaveItem("DisposableSyringe") == 0 && !seenElisaTutorial && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") == 1 && PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ElisaNPC") > 30)
        {
            yield return ElisaTutorial();
            yield break;
        }
        // Parry has no further condition, so once the earlier checks fail it plays on the next
        // death that reaches this point.
        if (!seenParryTutorial)
        {
            yield return ParryTutorial();
            yield break;
        }
        // Change weapons needs more than two current weapons.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons.Count > 2 && !seenChangeWeaponsTutorial)
        {
            yield return ChangeWeaponsTutorial();
            yield break;
        }
        // Restock plays outside GardenVillage while at least one listed NPC has time above 30;
        // RestockTutorial also clears the seen flags itself.
        if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "GardenVillage" && AtLeastOneNPCAlive())
        {
            yield return RestockTutorial();
            yield break;
        }

        // Nothing applied: reset the cycle. seenElisaTutorial is not reset here.
        seenParryTutorial = false;
        seenExtendChipsTutorial = false;
        seenChangeWeaponsTutorial = false;
        seenCogsTutorial = false;
    }

    /// <summary>
    /// The random opener followed by the Elisa line, then a map cutscene pinned on ElisaLab.
    /// Random.Range with int bounds excludes the upper bound, so the opener key is Rough1, Rough2
    /// or Rough3; every tutorial that uses this opener follows the same rule.
    /// </summary>
    IEnumerator ElisaTutorial()
    {
        // The seen flag is set first, so it holds even if the cutscene does not finish.
        seenElisaTutorial = true;
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        // Time is set back to the default scale before the dialogue and again at the end.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Elisa",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // MapCutscene reads pinString, so it has to be set before the call.
        pinString = new[] {"ElisaLab"};
        
        yield return MapCutscene(); 

        // Cleanup shared by the tutorials: release the camera, leave cutscene mode, restore time.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
    }

    /// <summary>
    /// Same shape as ElisaTutorial without the map step: the random opener, then the Parry line.
    /// </summary>
    IEnumerator ParryTutorial()
    {
        seenParryTutorial = true;
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Parry",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
    }
    
    /// <summary>
    /// Same shape as ParryTutorial, with the ChangeWeapons line.
    /// </summary>
    IEnumerator ChangeWeaponsTutorial()
    {
        seenChangeWeaponsTutorial = true;
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChangeWeapons",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
    }
    
    /// <summary>
    /// Clears the four per-cycle seen flags before it plays, so the next death starts the tutorial
    /// sequence again. It ends with a time scale of 1 rather than the default scale.
    /// </summary>
    IEnumerator RestockTutorial()
    {
        seenParryTutorial = false;
        seenExtendChipsTutorial = false;
        seenChangeWeaponsTutorial = false;
        seenCogsTutorial = false;
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Restock",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Opens the map popup, puts the newest popup into cutscene mode with pinString, then waits 0.2
    /// s and polls every 0.1 s until every popup has closed, not only the map.
    /// </summary>
    public IEnumerator MapCutscene()
    {
                PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup,gameObject);

                // The last entry of currentPopups is taken as the map popup just added by
                // AddPopup.
                PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count-1].GetComponent<MapPopupController>().EnterCutsceneMode(pinString);
                
                                yield return gameTime.IndependentWaitSeconds(0.2f);

                                while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                                {
                                                yield return gameTime.IndependentWaitSeconds(0.1f);
                                }
    }

    /// <summary>
    /// True if any of the five listed NPCs has remaining time above 30; the first hit returns.
    /// </summary>
    public bool AtLeastOneNPCAlive()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("BlacksmithNPC") > 30) return true;
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") > 30) return true;
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("WeaponShopNPC") > 30) return true;
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("GrandmaNPC") > 30) return true;
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ChipShopNPC") > 30) return true;

        return false;
    }

    /// <summary>
    /// Gives one AttackCog with a popup, then plays Alma's line and CraftCogsTutorial. The save
    /// flag is added first, so DeathTutorials never picks this tutorial again for this save, even
    /// if the cutscene is cut short.
    /// </summary>
    IEnumerator NewCogsTutorial()
    {
        seenCogsTutorial = true;

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ReceivedCogsFromIris");
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = 1f;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "CogTutorial",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        // Grant, jingle and popup, then wait one frame at a time until every popup has closed.
        PseudoSingleton<Helpers>.instance.AddPlayerItem("AttackCog",1);
                                        string popUpText = PseudoSingleton<Helpers>.instance.GetNewItemText("AttackCog", true);
                                        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
                                        PseudoSingleton<PopupManager>.instance.MessagePopup(transform.gameObject, popUpText);

                                        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
                                        {
                                                yield return null;
                                        }
                 
        // Cutscene mode, stopped players and time are set again before the second dialogue.
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = 1f;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "CogTutorialAlma",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

        // CraftCogsTutorial leaves scriptedMovement true; the line after it releases the camera.
        yield return CraftCogsTutorial();
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = 1f;
    }

    /// <summary>
    /// The blueprint hint plays only when no cog is active, some blueprint is owned and Olga has
    /// time above 30. Then the camera pans to the first crafting table and the CraftCogs line
    /// plays.
    /// </summary>
    IEnumerator CraftCogsTutorial()
    {
        if (!PlayerHaveActiveCogs() && PlayerHaveCogBlueprint() && OlgaAlive())
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "OlgaBlueprints",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "OlgaBlueprints2",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        // The camera stays scripted when this method returns; callers clear it.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        if (craftingTables != null && craftingTables.Count > 0)
        {
            // The target is clamped to the camera bounds and moved 15 units back on z; the tween
            // takes 1 s with InOutCubic, and the 1 s wait below lets the pan end before the
            // dialogue opens.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(craftingTables[0].position) + Vector3.forward * -15f, 1f).SetEase(Ease.InOutCubic);
            yield return gameTime.WaitForSeconds(1f);
        }
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "CraftCogs",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
    }
        
    /// <summary>
    /// Each run adds the next of three stage flags: first Once, then ALot, then ALotALot. Once
    /// ALotALot is present, DeathTutorials stops choosing this tutorial.
    /// </summary>
    IEnumerator ActivateCogsTutorial()
    {
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenActivateCogsTutorialOnce"))
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SeenActivateCogsTutorialOnce");
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenActivateCogsTutorialALot"))
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SeenActivateCogsTutorialALot");
        else
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SeenActivateCogsTutorialALotALot");
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = 1f;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ActivateCogs",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ActivateCogsAlma",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ActivateCogs2",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        yield return CraftCogsTutorial();
        
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = 1f;
    }
    
    /// <summary>
    /// The random opener, a chip line and Alma's reply. The first time in a save it also gives a
    /// SyringeChip and plays two more lines.
    /// </summary>
    IEnumerator ChipTutorial()
    {
        seenExtendChipsTutorial = true;
        
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
        Time.timeScale = 1f;
         
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "Rough" + Random.Range(1, 4),this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChipTutorial1",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChipTutorialAlma",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
                
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RecievedChipFromIrisAfterDeath"))
        {
            // The flag is added before the grant, so the chip is given only once per save.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RecievedChipFromIrisAfterDeath");
        
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChipTutorial2",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            PseudoSingleton<Helpers>.instance.AddPlayerItem("SyringeChip",1);
            string popUpText = PseudoSingleton<Helpers>.instance.GetNewItemText("SyringeChip", true);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
            PseudoSingleton<PopupManager>.instance.MessagePopup(transform.gameObject, popUpText);

            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }
                        
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;
         
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChipTutorial3",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("DeathTutorial", "ChipTutorialAlma2",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Looks only at player one's buffs; true on the first active buff.
    /// </summary>
    public bool PlayerHaveActiveCogs()
    {
        foreach (PlayerBuffs buff in PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs)
        {
            if (buff.active)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Uses the same threshold of 30 as AtLeastOneNPCAlive.
    /// </summary>
    public bool OlgaAlive()
    {
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") > 30)
            return true;
        return false;
    }
    
    /// <summary>
    /// A cog counts when its item name plus "Blueprint" is owned: an itemName of AttackCog would be
    /// looked up as AttackCogBlueprint. True on the first owned blueprint.
    /// </summary>
    public bool PlayerHaveCogBlueprint()
    {
        foreach (CogObject cog in PseudoSingleton<Lists>.instance.cogsDatabase.cogList)
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem(cog.itemName + "Blueprint") > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Clears the fragile mark on the first item with this name only; no match leaves the data
    /// unchanged.
    /// </summary>
    public void MakeItemNonFragile(string itemName)
    {
        foreach (PlayerItemData playerItemData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItemData.itemName == itemName)
            {
                playerItemData.fragile = false;
                return;
            }
        }
    }
    public bool PlayerHaveFragileItem()
    {
        foreach (PlayerItemData playerItemData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItemData.fragile)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Consumes up to 99 of the first fragile item found and stops. Breaking right after the call
    /// also keeps the foreach from stepping on if ConsumeItem changed the list.
    /// </summary>
    public void RemoveFragileItems()
    {
        foreach (PlayerItemData playerItemData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItemData.fragile)
            {
                PseudoSingleton<Helpers>.instance.ConsumeItem(playerItemData.itemName,99);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the fragile-item effect beside the player with that item's menu icon. When several
    /// items are fragile, the last one in the list wins because the loop does not stop; with none,
    /// nothing is shown.
    /// </summary>
    public void FragileItemsAnimation(PlayerInfo targetPlayer)
    {
        Sprite fragileSprite = null;
        
        foreach (PlayerItemData playerItemData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems)
        {
            if (playerItemData.fragile)
            {
                fragileSprite = PseudoSingleton<Helpers>.instance.GetItemObject(playerItemData.itemName).itemMenuIcon;
            }
        }

        if (fragileSprite != null)
        {
            // flipX puts the effect 5 units left at normal scale, otherwise 5 units right and
            // mirrored on x; both then drop 0.25 on y. With flipX false, a player at (0, 0, 0)
            // gives (5, -0.25, 0).
            if (targetPlayer.myCharacter.myAnimations.myAnimator.mySpriteRenderer.flipX)
            {
                fragileItemEffect.transform.position = targetPlayer.transform.position - Vector3.right * 5f;
                fragileItemEffect.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                fragileItemEffect.transform.position = targetPlayer.transform.position + Vector3.right * 5f;
                fragileItemEffect.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            fragileItemEffect.transform.position -= Vector3.up * 0.25f;

            // The icon goes on the SpriteRenderer of the first child of the first child.
            fragileItemEffect.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = fragileSprite;
            
            fragileItemEffect.gameObject.SetActive(true);
        }
    }

    #endregion

    /// <summary>
    /// Runs after OnEnable. Cutscene-only scenes enter in-game cutscene mode and stop here, without
    /// the HUD, restart handling or music. Otherwise it finishes a pending restart, sets up mobile
    /// controls, starts DelayedStart, then waits for the room description before starting music.
    /// </summary>
    IEnumerator Start()
    {
        BasicCharacterController.playingDeathCutscene = false;

        if (!inGameCutsceneScene)
        {
            PseudoSingleton<GlobalGameManager>.instance.inGameHUD.gameObject.SetActive(true);
        }
        else
        {
            PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
            yield break;
        }
            
        // restartingPlayer is still set from ResetPlayersCoroutine in the previous scene.
        if (restartingPlayer)
        {
            StartCoroutine("FinishRestartingPlayers");
        }

        if (PseudoSingleton<GlobalGameManager>.instance.mobile)
        {
            PseudoSingleton<MobileControllersManager>.instance.ActivateMobileControllers();
            PseudoSingleton<MobileControllersManager>.instance.ShowMobileControllers();
        }

        StartCoroutine("DelayedStart");

        // Polls every 0.2 s of game time until MapManager holds a room with an area name.
        while (PseudoSingleton<MapManager>.instance.playerRoom == null ||
               string.IsNullOrEmpty(PseudoSingleton<MapManager>.instance.playerRoom.areaName))
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }
        
        // With HeadquartersCutscene in the save, every scene start sets timeOfDayPasses, which
        // several checks in SceneEnterCutscenes require.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HeadquartersCutscene"))
            PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses = true;

        // During the escape cutscene, room music and the enemy music check are skipped.
        if (!RaquelBody.escapeCutscene)
        {
            PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
            
            PseudoSingleton<FmodMusicController>.instance.CheckForEnemies();
        }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be visited. Removes entries
    /// equal to null, which for Unity objects also covers destroyed ones.
    /// </summary>
    public void FilterEnemyList()
    {
        for (int i = enemiesActivatingMusic.Count-1; i > -1; i--)
        {
            if (enemiesActivatingMusic[i] == null)
            {
                enemiesActivatingMusic.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Waits one frame so the scene's other Start methods run first. Then it spawns dogs, handles
    /// non-story saves and their fade-out, re-runs the post-start setup, waits out any cutscene and
    /// spawns the location popup; main story then moves on to SceneEnterCutscenes.
    /// </summary>
    IEnumerator DelayedStart()
    {
        yield return null;

        Terminal.interactingWithTerminal = false;

        // The previous scene's popup is pushed 1000 units up, out of view; OnDisable destroys it,
        // and a new one is instantiated below.
        if (currentLocationPopupPrefab != null)
            currentLocationPopupPrefab.transform.position += Vector3.up * 1000;
        
        PseudoSingleton<LevelController>.instance.SpawnDogs();
        
        yield return new WaitForSeconds(0.2f);

        // Dungeon and boss-rush saves: record the room as visited once, note it as the current
        // dungeon scene, save unless a DungeonController exists, then fade out.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("VisitedRoom" + SceneManager.GetActiveScene().name))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("VisitedRoom" + SceneManager.GetActiveScene().name);
            }

            PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonScene = SceneManager.GetActiveScene().name;

            if (DungeonController.instance == null)
            {
                PseudoSingleton<GlobalGameData>.instance.SaveData();
            }

            yield return gameTime.WaitForSeconds(0.3f);

            StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE));

            yield return gameTime.WaitForSeconds(0.25f);

            // During a restart the flag is left set, and FinishRestartingPlayers keeps waiting on
            // it.
            if (!restartingPlayer)
                PlayerInfo.cutscene = false;
        }

        DelayedStartFunction();

        PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();

        // The location popup and scene-enter cutscenes wait until no cutscene holds input.
        // WaitForSeconds follows the time scale, so a scale of 0 holds this loop.
        while (PlayerInfo.cutscene)
        {
            yield return new WaitForSeconds(0.1f);
        }

        //Spawn Location Popup
        currentLocationPopupPrefab = Instantiate(locationPopupPrefab,PseudoSingleton<PopupManager>.instance.transform.parent);

        // Scene-enter cutscenes are a main-story feature only.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
            StartCoroutine("SceneEnterCutscenes");
    }

    /// <summary>
    /// Waits 1.5 s, gives up if a cutscene or a music-activating enemy is active, then picks at
    /// most one cutscene. Each matching check overwrites nextCutscene, so the last match wins:
    /// AlmaDeath, then IrisOutOfTime, the Alma warnings, the Morgana tips, IrisAlmostOutOfTime,
    /// IrisBackstory and DogLeft.
    /// </summary>
    IEnumerator SceneEnterCutscenes()
    {
        yield return new WaitForSeconds(1.5f);

        if (PlayerInfo.cutscene || enemiesActivatingMusic.Count > 0)
        {
            yield break;
        }

        SceneEnterCutsceneType nextCutscene = SceneEnterCutsceneType.None;

        // No cutscene while restarting, after a crystal teleport, in IndustriesCrashSite, during
        // the escape cutscene, or when the room was not entered through a screen transition.
        if (!restartingPlayer && !CrystalTeleportExit.usingCrystalTeleport && PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "IndustriesCrashSite" && playerTransitionedScreensViaScreenTransition && !RaquelBody.escapeCutscene)
        {
            // A current dog with love at -3 or lower leaves.
            if (PseudoSingleton<Helpers>.instance.GetCurrentDog() != null && currentDogs != null && currentDogs.Count > 0 && PseudoSingleton<Helpers>.instance.GetCurrentDog().love <= -3)
                nextCutscene = SceneEnterCutsceneType.DogLeft;

            // Backstory once per save: Iris is with the player, one of the three listed items is
            // owned, and the room is outdoors and not GardenVillage.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisToldBackstory") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") &&
                (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") > 0 ||
                 PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceGranade") > 0 ||
                 PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot") > 0) &&
                !PseudoSingleton<MapManager>.instance.playerRoom.interior  && 
                PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "GardenVillage")
            {
                nextCutscene = SceneEnterCutsceneType.IrisBackstory;
            }

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
            {
                // The Iris warning plays once per save when her NPC hours drop below 15.
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisAlmostOutOfTimeCutscene") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours < 15)
                {
                    nextCutscene = SceneEnterCutsceneType.IrisAlmostOutOfTime;
                }
                
                // Example: with 20 player hours left and neither tip flag, Morgana1 matches (below
                // 100) and Morgana2 (below 24) then overwrites it; Morgana1 can come on a later
                // scene entry, since its flag is still absent.
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MorganaTip1") && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 100 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GrimReaperDefeated"))
                {
                    nextCutscene = SceneEnterCutsceneType.Morgana1;
                }
    
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MorganaTip2") && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 24 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GrimReaperDefeated"))
                {
                    nextCutscene = SceneEnterCutsceneType.Morgana2;
                }
            }
            
            // The Alma warnings need MeteorDust and passing time. With 10 hours left and neither
            // flag, stage 2 (below 15) overwrites stage 1 (below 50).
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorDust") > 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
            {
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaAlmostOutOfTime1") && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 50)
                {
                    nextCutscene = SceneEnterCutsceneType.AlmaAlmostOutOfTime1;
                }
        
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlmaAlmostOutOfTime2") && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 15)
                {
                    nextCutscene = SceneEnterCutsceneType.AlmaAlmostOutOfTime2;
                }
            }
            
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
            {
                // Iris's departure needs the Iris flag and fewer than 2 NPC hours left, once per
                // save.
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisOutOfTimeCutscene")  && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours < 2)
                {
                    nextCutscene = SceneEnterCutsceneType.IrisOutOfTime;
                }
                // Zero or fewer player hours picks AlmaDeath without any save flag check, so it
                // wins on every scene entry that reaches this point.
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours <= 0)
                {
                    nextCutscene = SceneEnterCutsceneType.AlmaDeath;
                }
            }
        }

        // Alma's line, Iris's line when Iris is present, then a popup; afterwards the hours are
        // read again. At or below zero, the save ends with a fade, a final line, the AlmaUNSIGHTED
        // flag, a save and a return to the title screen.
        if (nextCutscene == SceneEnterCutsceneType.AlmaDeath)
        {
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaOutOfTime", "Alma",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaOutOfTime", "Iris",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }

            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,TranslationSystem.FindTerm("Terms", "AlmaOutOfTime1"), true);

            yield return null;
                        
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

            if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours <= 0)
            {
                yield return PseudoSingleton<CutsceneController>.instance.FadeOut();

                yield return gameTime.WaitForSeconds(1);
                
                AudioController.PausePausableSounds();

                PseudoSingleton<FmodMusicController>.instance.StopAmbiance();
                
                yield return gameTime.WaitForSeconds(1);

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
                // The ending line is shown without a portrait.
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaOutOfTime", "Ending",this.gameObject, PortraitType.LeftPortrait, null, "Confused"));
        
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                yield return gameTime.WaitForSeconds(1); 
                
                BetaTitleScreen.logoShown = false;
                
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlmaUNSIGHTED");
                
                // Saved before leaving, so AlmaUNSIGHTED is part of the stored save.
                PseudoSingleton<GlobalGameData>.instance.SaveData();
                PseudoSingleton<GlobalSceneManager>.instance.LoadScene("TitleScreen");
                
                yield break;
            }
            else
            { 
                // Hours above zero on the second read: room music returns and control is released.
                PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

                PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
                PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
                Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            }
        }
        
        // Each stage flag is added before the dialogue, so each warning is chosen once per save
        // even if interrupted.
        if (nextCutscene == SceneEnterCutsceneType.AlmaAlmostOutOfTime1 || nextCutscene == SceneEnterCutsceneType.AlmaAlmostOutOfTime2)
        {
            if (nextCutscene == SceneEnterCutsceneType.AlmaAlmostOutOfTime1)
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlmaAlmostOutOfTime1");

            if (nextCutscene == SceneEnterCutsceneType.AlmaAlmostOutOfTime2)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlmaAlmostOutOfTime2");
            }

            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaTimeAlmostUp", "Alma",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaTimeAlmostUp", "Iris",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AlmaTimeAlmostUp", "Alma2",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            // The time tutorial popup must close before the music and control come back.
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,TranslationSystem.FindTerm("Terms", "AlmaTimeTutorial"), true);
            yield return null;
            
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

                          
            PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
                               
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
            Time.timeScale = 1f;
        }
        
        // Adds the tip flag, runs the FinalBoss2Dialogue prefab in its Morgana part, waits until
        // that instance is gone, then shows the map pinned on CathedralTower.
        if (nextCutscene == SceneEnterCutsceneType.Morgana1 || nextCutscene == SceneEnterCutsceneType.Morgana2)
        {
            if (nextCutscene == SceneEnterCutsceneType.Morgana1)
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MorganaTip1");

            if (nextCutscene == SceneEnterCutsceneType.Morgana2)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MorganaTip2");
            }

            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();

            GameObject dialogueInstance = Instantiate(finalBoss2Dialogue,PseudoSingleton<GlobalGameManager>.instance.globalCanvas.transform);
            dialogueInstance.GetComponent<FinalBoss2Dialogue>().dialoguePart = AnimaDialogueParts.Morgana;
            // A destroyed Unity object compares equal to null, so this loop ends on the frame
            // after the dialogue instance is destroyed.
            while (dialogueInstance != null)
            {yield return null;}
            
            yield return gameTime.WaitForSeconds(0.5f);
            
            yield return MapCutsceneMorgana();
            
            PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
                               
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
            Time.timeScale = 1f;
        }
        
        // Flag first, then the dialogue; behind a transition Iris is removed from the save and the
        // bot hidden, and her NPC hours are set to 0 afterwards.
        if (nextCutscene == SceneEnterCutsceneType.IrisOutOfTime)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisOutOfTimeCutscene");
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisDeath", "Iris",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisDeath", "Alma",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisDeath", "Iris2",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisDeath", "Alma3",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "CryEyesSide"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            

            yield return gameTime.WaitForSeconds(0.5f);

            // The removals happen while the screen is covered by the transition.
            yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE);
            
            // List.Remove drops one match per call, so these four calls remove up to four copies
            // of the Iris flag.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("Iris");
            irisBot.gameObject.SetActive(false);

            yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.MIDDLE);

            PseudoSingleton<Helpers>.instance.GetNPCData("IrisNPC").remainingHours = 0;
                      
            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
                        
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
            Time.timeScale = 1f;
        }

        #region Iris And Alma Talk Cutscenes

        // Iris's near-death line and a time tutorial popup, once per save because the flag is
        // added first.
        if (nextCutscene == SceneEnterCutsceneType.IrisAlmostOutOfTime)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisAlmostOutOfTimeCutscene");
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisNearDeath", "Iris",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,TranslationSystem.FindTerm("Terms", "IrisTimeTutorial"), true);
            yield return null;
            
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

                          
            PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
            
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
            Time.timeScale = 1f;
        }

        // Skippable: SkipCutsceneInput runs during each dialogue block and is stopped before each
        // flashback, so presses during a flashback are not counted. Pausable sounds stay paused
        // while each flashback plays.
        if (nextCutscene == SceneEnterCutsceneType.IrisBackstory)
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisToldBackstory");
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        
            Time.timeScale = 1f;
            
            StartCoroutine("SkipCutsceneInput");

            yield return gameTime.WaitForSeconds(0.5f);

            PseudoSingleton<FmodMusicController>.instance.StopMusic();
            
                        
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Alma",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris2",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Alma2",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris3",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Alma3",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris4",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Neutral"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // The backstory music replaces the room music from here on; EndIrisCutscene puts the
            // room music back.
            PseudoSingleton<FmodMusicController>.instance.PlayMusic(irisBackstoryMusic);
            
            StopCoroutine("SkipCutsceneInput");

            AudioController.PausePausableSounds();
            yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(fairyFlashback1);
            AudioController.UnpausePausableSounds();
            
            StartCoroutine("SkipCutsceneInput");
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Alma4",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris6",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            StopCoroutine("SkipCutsceneInput");
            AudioController.PausePausableSounds();
            yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(fairyFlashback2);
            AudioController.UnpausePausableSounds();
            StartCoroutine("SkipCutsceneInput");

            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris10",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Alma5",this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris11",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "HappySad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris12",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisQuestIntro", "Iris13",this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad"));
                
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            StopCoroutine("SkipCutsceneInput");
            
            // Normal end; EndCutscene runs the same cleanup when the cutscene is skipped.
            EndIrisCutscene();
        }
        
        // The first current dog runs off, its name is kept in DogRescue.previousDog, the save
        // marks it as having left, the dogs are removed and SpawnDogs runs again from the updated
        // data.
        if (nextCutscene == SceneEnterCutsceneType.DogLeft)
        {
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
            
            Time.timeScale = 1f;

            yield return gameTime.WaitForSeconds(0.5f);
            
            // Only the first dog is sent away; DogLeft is only chosen when currentDogs is
            // non-empty.
            currentDogs[0].GetComponent<CompanionController>().runAwayFromPlayer = true;
            
            yield return gameTime.WaitForSeconds(2f);

            DogRescue.previousDog = PseudoSingleton<Helpers>.instance.GetCurrentDog().dogName;

            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject,TranslationSystem.FindTerm("DogMenu", "DogLeft"), true);

            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

            PseudoSingleton<Helpers>.instance.GetCurrentDog().leftPlayer = true;
            PseudoSingleton<Helpers>.instance.RemoveAllDogs();

            PseudoSingleton<LevelController>.instance.SpawnDogs();
            
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        }
        #endregion
    }

    /// <summary>
    /// Sets skippedCutscene to false, ignores input for 0.3 s, then checks once per frame until
    /// stopped. The first counted press shows the skip prompt and the third calls EndCutscene.
    /// </summary>
    IEnumerator SkipCutsceneInput()
    {
        skippedCutscene = false;
        
        yield return gameTime.WaitForSeconds(0.3f);
        
        while (true)
        {
            yield return null;
            
            if (PressedButton())
            {
                numberOfPresses++;
                
                if (numberOfPresses >= 1)
                {
                    PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                }
                
                if (numberOfPresses >= 3)
                {
                    EndCutscene();
                }
            }
        }
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine started on this component, SceneEnterCutscenes and
    /// SkipCutsceneInput included, so the steps after the current dialogue never run. This method
    /// restores sound, hides the prompt, closes the dialogue box and calls EndIrisCutscene in their
    /// place.
    /// </summary>
    public void EndCutscene()
    {
        StopAllCoroutines();
        
        AudioController.UnpausePausableSounds();
        
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        
        skippedCutscene = true;
        
        EndIrisCutscene();
    }
    
    /// <summary>
    /// Escape, or the skip button of the input profile for TButtonNavigation.myPlayer.
    /// Input.GetKeyDown is true only on the frame the key goes down, so holding the key counts
    /// once.
    /// </summary>
    public bool PressedButton()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData
                .GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// The same release steps as the other cutscenes, with the time scale set to 1 rather than the
    /// default scale.
    /// </summary>
    public void EndIrisCutscene()
    {
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
                               
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Removing the AlmaAlmostOutOfTime2 flag lets SceneEnterCutscenes pick that warning again on a
    /// later scene entry while hours stay below 15.
    /// </summary>
    public void ExplorerConfirm()
    {
        //Set the game as an easy game
        PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
        
        //Set the game as time assisted
        PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = true;
        
        //Remove the string that makes it show an alert
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("AlmaAlmostOutOfTime2");
    }

    /// <summary>
    /// Same as MapCutscene with a fixed CathedralTower pin instead of pinString.
    /// </summary>
    public IEnumerator MapCutsceneMorgana()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup,gameObject);

        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count-1].GetComponent<MapPopupController>().EnterCutsceneMode(new []{"CathedralTower"});
                
        yield return gameTime.IndependentWaitSeconds(0.2f);

        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }
    
    /// <summary>
    /// Runs before Start. Locks input for restarts and for every non-story mode, which DelayedStart
    /// or FinishRestartingPlayers later wait on. It also resets the reverse-control pair, confines
    /// the cursor and records whether the scene was entered through a screen transition.
    /// </summary>
    public void OnEnable()
    {
        if (restartingPlayer || PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            PlayerInfo.cutscene = true;
        }
        
        reverseControls = new bool[2];
        reverseControls[0] = false;
        reverseControls[1] = false;
        
        Cursor.lockState = CursorLockMode.Confined;

        if (ScreenTransition.playerTransitioningScreens)
        {
            playerTransitionedScreensViaScreenTransition = true;
        }
        else
        {
            playerTransitionedScreensViaScreenTransition = false;
        }
    }

    /// <summary>
    /// Needs a living player. Shows the Iris bot 2 units left of the first living player when the
    /// slot has Iris and the blacksmith cutscene flag is absent, and schedules the parafuso ball
    /// when the player's stats carry one.
    /// </summary>
    void DelayedStartFunction()
    {
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() == null)
        {
            return;
        }
        
        // Reads the loaded slot directly rather than through GetPlayerData.
        if (PseudoSingleton<GlobalGameData>.instance.currentData
                .playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DuringBlacksmithAndHeadquartersCutscene"))
        {
            EnableIrisBot(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.transform.position - Vector3.right * 2f);
        }

        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().currentPlayerStats.parafusoBallData != null)
        {
            StartCoroutine("DelayedParafuso");
        }
    }

    /// <summary>
    /// Waits 0.25 s of game time and checks the data again before spawning, in case it was cleared
    /// during the wait.
    /// </summary>
    IEnumerator DelayedParafuso()
    {
        yield return gameTime.WaitForSeconds(0.25f);
        
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().currentPlayerStats.parafusoBallData != null)
        {
            SpawnParafuso(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().currentPlayerStats.parafusoBallData);
        }
    }

    /// <summary>
    /// Only when the saved room name matches the active scene: the position and value are restored,
    /// the ball is activated, grounded, sorted by height and made collidable.
    /// </summary>
    void SpawnParafuso(ParafusoBallData parafusoData)
    {
        if (parafusoData.roomName == SceneManager.GetActiveScene().name)
        {
            parafusoBall.transform.position = parafusoData.position;
            parafusoBall.value = parafusoData.value;
            parafusoBall.gameObject.SetActive(true);
            parafusoBall.GetComponent<SortingObject>().CheckCurrentGround(true,true,false,false);
            parafusoBall.GetComponent<SortingObject>().SetSpritesAtHeight();
            parafusoBall.GetComponent<BoxCollider2D>().enabled = true;
        }
    }
    
    /// <summary>
    /// Skipped in FlashbackRoom. The bot takes the player's elevated ground and a height 1.5 above
    /// the player's before its ground check: a player at height 2 puts the bot at 3.5.
    /// </summary>
    public void EnableIrisBot(Vector3 position)
    {
        if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "FlashbackRoom")
        {
            irisBot.gameObject.SetActive(true);
            irisBot.transform.position = position;
            irisBot.GetComponent<IrisBotController>().myPhysics.currentElevatedGround =
                PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.currentElevatedGround;
            irisBot.GetComponent<IrisBotController>().myPhysics.height =
                PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.height + 1.5f;
            irisBot.GetComponent<IrisBotController>().myPhysics.CheckCurrentGround(false, false, false, false);
        }
    }

    #region Enemy Death

    /// <summary>
    /// Linear search keyed by the current room's scene name and the enemy GameObject name; returns
    /// the first match or null.
    /// </summary>
    public DeceasedEnemyInfo GetDeceasedEnemyInfo(EnemyController targetEnemy)
    {
        foreach (DeceasedEnemyInfo deceasedEnemy in deceasedEnemiesInfo)
        {
            if (deceasedEnemy.sceneName == PseudoSingleton<MapManager>.instance.playerRoom.sceneName &&
                deceasedEnemy.enemyName == targetEnemy.gameObject.name)
            {
                return deceasedEnemy;
            }
        }

        return null;
    }

    /// <summary>
    /// Updates every matching entry. Physics dependencies are fetched first when the transform is
    /// not yet set, so the position read below has a transform.
    /// </summary>
    public void UpdateDeathPosition(EnemyController targetEnemy)
    {
        foreach (DeceasedEnemyInfo deceasedEnemy in deceasedEnemiesInfo)
        {
            if (deceasedEnemy.sceneName == PseudoSingleton<MapManager>.instance.playerRoom.sceneName &&
                deceasedEnemy.enemyName == targetEnemy.gameObject.name)
            {
                if (targetEnemy.myPhysics.myTransform == null)
                {
                    targetEnemy.myPhysics.SetDependencies();
                }
                
                deceasedEnemy.position = targetEnemy.myPhysics.myTransform.position;
                deceasedEnemy.height = targetEnemy.myPhysics.globalHeight;
                deceasedEnemy.fellInHole = targetEnemy.fellInHole;
            }
        }
    }

    /// <summary>
    /// Appends a new entry on every call without looking for an existing one. Scene and area names
    /// stay unset when MapManager has no room.
    /// </summary>
    public void AddDeceasedEnemyToList(EnemyController targetEnemy)
    {
        DeceasedEnemyInfo info = new DeceasedEnemyInfo();

        if (PseudoSingleton<MapManager>.instance.playerRoom != null)
        {
            info.sceneName = PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
            info.areaName = PseudoSingleton<MapManager>.instance.playerRoom.areaName;
        }
        
        info.enemyName = targetEnemy.gameObject.name;
        // Requires targetEnemy.myPhysics.myTransform to be set already.
        info.position = targetEnemy.myPhysics.myTransform.position;
        info.height = targetEnemy.myPhysics.globalHeight;
        info.fellInHole = targetEnemy.fellInHole;
        
        deceasedEnemiesInfo.Add(info);
    }

    #endregion

    #endregion

    /// <summary>
    /// Runs when this object is disabled, including when its scene unloads: destroys the location
    /// popup, hides every life bar, slides the boss name away and resets pools when a pool manager
    /// exists.
    /// </summary>
    public void OnDisable()
    {
        if (currentLocationPopupPrefab != null)
            Destroy(currentLocationPopupPrefab);
        
        EnemyLifeBarPool.instance.DeactivateAllLifeBars();
        EnemyLifeBarPool.instance.ClearBossName();
        if (ObjectPoolManager.instance != null)
            ObjectPoolManager.instance.ResetPools();
    }

    /// <summary>
    /// Returns null in FlashbackRoom, in the tower explosion cutscene scene, or with no living
    /// player. Otherwise it destroys the current dogs, then spawns the first taken dog in the save
    /// list and returns it, so at most one dog spawns per call.
    /// </summary>
    public GameObject SpawnDogs()
    {
        //Don't spawn dogs during flashback
        if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FlashbackRoom")
            return null;
        
        //Don't spawn during CraterTowerExplosion
        if (SceneManager.GetActiveScene().name == "CraterTowerExplosionCutscene")
            return null;
        
        //Don't spawn if there is no alive player
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() == null)
            return null;

        // Every listed dog is destroyed and the list is replaced rather than cleared.
        if (currentDogs != null)
        {
            foreach (GameObject dogObject in currentDogs)
            {Destroy(dogObject.gameObject);}

            currentDogs = new List<GameObject>();
        }

        foreach (PlayerDogData playerDogData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
        {
            if (playerDogData.taken)
            {
                GameObject dog = null;
                
                // dogID 0 to 4 pick the shiba, St Bernard, doberman, poodle and cat prefabs; each
                // spawns under the first living player's parent.
                if (playerDogData.dogID == 0)
                {
                    dog = Instantiate(shibaCompanion, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent);
                }
                
                if (playerDogData.dogID == 1)
                {
                    dog = Instantiate(stBernardCompanion, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent);
                }
                
                if (playerDogData.dogID == 2)
                {
                    dog = Instantiate(dobermanCompanion, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent);
                }

                if (playerDogData.dogID == 3)
                {
                    dog = Instantiate(poodleCompanion, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent);
                }

                if (playerDogData.dogID == 4)
                {
                    dog = Instantiate(catCompanion, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent);
                }

                if (dog != null)
                {
                    // Copying the player's physics state places the dog with the player;
                    // originalPosition is recorded before the offsets below.
                    dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>());
                }

                currentDogs.Add(dog);

                dog.GetComponent<CompanionController>().originalPosition = dog.transform.position;

                // After a crystal teleport the dog moves 1 unit right; during a restart it moves
                // 2.
                if (CrystalTeleportExit.usingCrystalTeleport)
                {
                    dog.transform.position += Vector3.right * 1f;
                }
                else if (restartingPlayer)
                    dog.transform.position += Vector3.right * 2f;

                return dog;
            }
        }

        return null;
    }

    /// <summary>
    /// Rewinds the run: player hours are raised to at least 325 and the clock set to day 1, hour 9,
    /// then listed NPCs get their hours reset to their totals and their per-run flags removed. Iris
    /// is restored only when RescuedIris is in the save, and the grim reaper and KilledNPC flags
    /// are cleared last.
    /// </summary>
    public void GoBackInTime()
    {
        // A floor, not a reset: 100 hours becomes 325, while 400 stays 400.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours < 325)
            PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.remainingPlayerHours = 325;
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameHours = 9;
        PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.inGameDays = 1;
        
        // Each NPC block removes its name plus "unsighted" and sets remainingHours to the NPC
        // object's totalHours; some blocks also clear welcome, dust or quest flags or reset a
        // location.
        string targetNPC = "BlacksmithNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("BlacksmithTryingToSaveOlga");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("BlacksmithEscaped");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).location = "GardenVillage";

        targetNPC = "Blacksmith2NPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        
        //GeneralShop
        targetNPC = "GeneralShopNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("NPCWelcome" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("gaveDustTo" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        
        //WeaponShop
        targetNPC = "WeaponShopNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("NPCWelcome" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("gaveDustTo" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;   
        
        //Olga
        targetNPC = "OlgaNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("OlgaLeftNote");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("gaveDustTo" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;      
        
        //Vana
        targetNPC = "VanaNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Elisa
        targetNPC = "ElisaNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Clara
        targetNPC = "ClaraNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearcherExplainedDust");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearcherQuestComplete");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        // Clara's location goes back to the starting location of her NPC object.
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).location = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).startingLocation;
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris"))
        {
            //Add Iris if already rescued
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("Iris");
                if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RevivedIris"))
                {
                    PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("RevivedIris");
                }
            }
            
            //Avoid the cutscene
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("IrisOutOfTimeCutscene");
            // With this flag gone and her hours back at totalHours, IrisOutOfTime is not chosen
            // again until her hours fall below 2.
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("IrisOutOfTimeCutscene");
            
            //Reset time
            targetNPC = "IrisNPC";
            PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        }

        //Grandma
        targetNPC = "GrandmaNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("gaveDustTo" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //CogShop
        targetNPC = "CogShopNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;  
        
        //ChipShop
        targetNPC = "ChipNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ChipNPCComputerTutorial");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("NPCWelcome" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("gaveDustTo" + targetNPC);
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;  

        //Harpie
        targetNPC = "HarpieNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("AlreadyCopiedAChip");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("HarpieNPCExplanation");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Drill
        targetNPC = "DrillNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Fish
        targetNPC = "FishNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        
        //Avatar
        targetNPC = "AvatarNPC";
        
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("TalkedWithAvatarNPC");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FinishedParryTraining");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Tobias
        targetNPC = "TobiasNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        // Tobias also loses the killedByGrimReaper mark.
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).killedByGrimReaper = false;

        //Armadillo
        targetNPC = "ArmadilloNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        targetNPC = "GabiNPC";
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Ghoul
        targetNPC = "GhoulWeaponNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;

        //Joana
        targetNPC = "JoanaNPC";

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(targetNPC + "unsighted");
        PseudoSingleton<Helpers>.instance.GetNPCData(targetNPC).remainingHours = PseudoSingleton<Helpers>.instance.GetNPCObject(targetNPC).totalHours;
        
        // With GrimReaperDefeated gone, the Morgana tips whose own flags are still absent can be
        // chosen again once the hours qualify.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GrimReaperDefeated");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FoughtGrimReaperOnce");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("KilledNPC");
    }
}
