/*
 * Persistent game-wide manager that adds input and platform components, survives scene loads and
 * takes manual control of Unity's garbage collector. Start switches GarbageCollector to Disabled.
 * Update adds up unscaled time, and once more than maxTimeBetweenGarbageCollections seconds pass
 * and CanGarbageCollect allows it, ForceGarbageCollect briefly re-enables the collector, runs
 * System.GC.Collect and disables it again. That collection, and CleanMemory, reset the shared
 * timer. The class also runs a global pause coroutine that drives ControllerReconnectManager each
 * frame, resets the game to the splash scene and drops a co-op session to one player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.Scripting;

public class GlobalGameManager : PseudoSingleton<GlobalGameManager> {

    public SoundEffectDatabase gameSounds;
    public SnapshotDatabase snapshots;
    public Canvas globalCanvas;
    public GameObject inGameHUD;
    public GameObject tempCamera;
    public Text debugLabel;
    public bool mobile;
    public Transform myTransform;
    public bool manualGarbageCollector;
    public int unloadResourcesCalls = 0;
    [SerializeField]
    private float maxTimeBetweenGarbageCollections = 60f;
    private float _timeSinceLastGarbageCollection;

    public void Awake()
    {
        this.gameObject.AddComponent<XInputController>();
        this.gameObject.AddComponent<PCControllerReconnectManager>();
        myTransform = transform;
        // When another instance already exists this object is destroyed; Unity defers Destroy to
        // the end of the frame, so the lines below still run for it.
        if(GlobalGameManager.instance != null)
        {
            Destroy(gameObject);
        }
        base.Awake();
        DontDestroyOnLoad(this);
        gameObject.AddComponent<GogGalaxyManager>();
    }

    IEnumerator DebugControllers()
    {
        debugLabel.gameObject.SetActive(true);
        while (true)
        {
            debugLabel.text = "";
            for (int i = 0; i < Input.GetJoystickNames().Length; i++)
            {
                debugLabel.text += "\n" + Input.GetJoystickNames()[i];
            }
            yield return gameTime.WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Does nothing once the game is exiting. Every call collects, and every tenth call also
    /// unloads unused assets: calls 1 to 9 only collect, and call 10 unloads and sets the counter
    /// back to 0.
    /// </summary>
    public void CleanMemory()
    {
        if (QuitGameButton.exitGame)
            return;
        if (manualGarbageCollector)
            GarbageCollector.GCMode = GarbageCollector.Mode.Enabled;

        unloadResourcesCalls++;

        if (unloadResourcesCalls == 10)
        {
            Resources.UnloadUnusedAssets();
            unloadResourcesCalls = 0;
        }

        System.GC.Collect();
       
        _timeSinceLastGarbageCollection = 0f;

        if (manualGarbageCollector)
            GarbageCollector.GCMode = GarbageCollector.Mode.Disabled;

        Debug.Log("Memory cleaned!!!!!!!!!!!!!!!!!");
    }
    void Start()
    {
        // The flag is forced to true whatever the Inspector held, so the check below passes and
        // the collector mode is set to Disabled.
        manualGarbageCollector = true;
        if (manualGarbageCollector)
            UnityEngine.Scripting.GarbageCollector.GCMode = UnityEngine.Scripting.GarbageCollector.Mode.Disabled;
    }

    void Update()
    {
        // Unscaled time keeps the timer running while Time.timeScale is 0.
        _timeSinceLastGarbageCollection += Time.unscaledDeltaTime;
        if (manualGarbageCollector)
        {
            if (_timeSinceLastGarbageCollection > maxTimeBetweenGarbageCollections && CanGarbageCollect())
            {
                ForceGarbageCollect(0);
            }
        }
    }

    /// <summary>
    /// Runs its checks in order, and two of them collect on their own and return false because the
    /// timer was just reset. Past 400 s a collection is forced even during the bike scene; below
    /// that the bike scene blocks collection. Past 200 s a collection is forced even while riding a
    /// spinner or during a boss. Example: at 250 s in the bike scene nothing happens, while at 250
    /// s elsewhere a forced collection runs.
    /// </summary>
    public bool CanGarbageCollect()
    {
        if (_timeSinceLastGarbageCollection > 400)
        {
            ForceGarbageCollect(0);
            return false;
        }
        if (CreditsRollController.duringBikeScene)
        {
            return false;
        }
        if (_timeSinceLastGarbageCollection > 200)
        {
            ForceGarbageCollect(0);
            return false;
        }
        if (PlayersManager.instance != null && PlayersManager.instance.GetFirstAlivePlayer() != null && PlayersManager.instance.GetFirstAlivePlayer().myCharacter != null && PlayersManager.instance.GetFirstAlivePlayer().myCharacter.ridingSpinner)
        {
            return false;
        }
        // Otherwise collection is allowed only when there is no LevelController, or when no boss
        // fight is on and the music-activating enemy list is null or empty.
        if (LevelController.instance == null || (!LevelController.instance.duringBoss && (LevelController.instance.enemiesActivatingMusic == null || LevelController.instance.enemiesActivatingMusic.Count == 0)))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// With the default interval of 0 the check always passes, since the timer only grows from 0; a
    /// larger value skips the call if the last collection was more recent.
    /// </summary>
    public void ForceGarbageCollect(float minimumInterval = 0)
    {
        if (QuitGameButton.exitGame)
            return;
        if (_timeSinceLastGarbageCollection >= minimumInterval)
        {
            Debug.Log("Garbage collected");
            _timeSinceLastGarbageCollection = 0f;
            if (manualGarbageCollector)
                UnityEngine.Scripting.GarbageCollector.GCMode = UnityEngine.Scripting.GarbageCollector.Mode.Enabled;
            System.GC.Collect();
            if (manualGarbageCollector)
                GarbageCollector.GCMode = GarbageCollector.Mode.Disabled;
        }
    }

    public void OnApplicationQuit()
    {
        UnityEngine.Scripting.GarbageCollector.GCMode = UnityEngine.Scripting.GarbageCollector.Mode.Enabled;
        GC.Collect();
    }

    /// <summary>
    /// Pools are reset only if a pool manager exists; this persistent object is then destroyed
    /// before the splash scene loads.
    /// </summary>
    public void ResetGame()
    {

        if(ObjectPoolManager.instance != null)
        ObjectPoolManager.instance.ResetPools();
        Destroy(gameObject);
        SceneManager.LoadScene("SplashScreenScene");
    }

    public bool globalPaused;
    /// <summary>
    /// Starts the pause only when the game is not already paused and no controller-disconnected
    /// screen is showing. The coroutine is started by name so GlobalUnpauseGame can stop it by
    /// name.
    /// </summary>
    public void GlobalPauseGame()
    {
        if(!ControllerReconnectManager.instance.duringControllerDisconnectedScreen && !globalPaused)
        StartCoroutine(nameof(GlobalPauseCoroutine));
    }

    public void GlobalUnpauseGame()
    {
        globalPaused = false;
        StopCoroutine(nameof(GlobalPauseCoroutine));
        ControllerReconnectManager.instance.ReturnToPreviousGameplayBooleans();
        ControllerReconnectManager.instance.CloseControllerDisconnectedScreen();
    }

    /// <summary>
    /// Sets the gameplay booleans to true once, then each frame checks them for changes and sets
    /// them to false again until globalPaused is cleared.
    /// </summary>
    IEnumerator GlobalPauseCoroutine()
    {
        globalPaused = true;
        ControllerReconnectManager.instance.SetGameplayBooleans(true);

        while (globalPaused)
        {
            ControllerReconnectManager.instance.CheckIfBooleansChanged();
    
            ControllerReconnectManager.instance.SetGameplayBooleans(false);
            yield return 0;
        }
    }

    /// <summary>
    /// The interface is refreshed only when the session had two players; with one player the method
    /// just sets the count and TButtonNavigation.myPlayer.
    /// </summary>
    public void ForceSinglePlayer()
    {
        bool wasInCoop = false;

        if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
            wasInCoop = true;
        TButtonNavigation.myPlayer = 0;
        GlobalInputManager.instance.inputData.numberOfPlayers = 1;

        if(wasInCoop)
        {
            if (PlayerEquipmentAndLevelScreen.instance != null)
            {
                // Disabling and then enabling the component makes Unity run its OnDisable and
                // OnEnable again.
                PlayerEquipmentAndLevelScreen.instance.enabled = false;
                PlayerEquipmentAndLevelScreen.instance.enabled = true;
            }
            if (PlayersManager.instance != null)
            {
                PlayersManager.instance.UpdateActivePlayers(true);
                PlayersManager.instance.UpdateEveryPlayerInterface();
            }
            
            if (MultiplayerButton.instance != null)
            {
                MultiplayerButton.instance.UpdateTextLabel();
            }
        }
    }
}
