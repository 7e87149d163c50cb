/*
 * Sets up the flashback room from the player's "MeteorShard" count, then plays the matching
 * flashback when the room is left. A count of 1 to 4 turns on layout2 to layout5 with more scenery
 * at each step (smoke, then particles, then the moon, then the earth); any other count shows
 * layout1. Start runs on load: it freezes the players, shows them lying dead, plays a slow get-up
 * animation and hands control back. Exit runs ExitCutscene, which pans the camera, fades to white,
 * hides every layout, plays the flashback for the same count, grants one shard per boss and loads
 * nextSceneName.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FlashbackRoomController : MonoBehaviour {
    /// <summary>
    /// Read by ExitCutscene to build the once-per-boss key in the player's dataStrings, so it needs
    /// a value before Exit is called.
    /// </summary>
    public static string myBossName;
    /// <summary>
    /// Room that ExitCutscene loads through MapManager once the flashback ends.
    /// </summary>
    public static string nextSceneName;
    public GameObject whiteFade;
    public GameObject[] meteorSmoke;
    public GameObject[] meteorParticles;
    public GameObject earth;
    public GameObject moon;
    public GameObject flashback1;
    public GameObject flashback2;
    public GameObject flashback3;
    public GameObject flashback4;
    public GameObject flashback5;
    public GameObject layout1;
    public GameObject layout2;
    public GameObject layout3;
    public GameObject layout4;
    public GameObject layout5;
    
    /// <summary>
    /// The count is read before this room's shard is granted, so layout N+1 goes with a count of N.
    /// For example, a player holding 2 shards sees layout3 with smoke and particles. Nothing here
    /// turns layouts off, so it expects them all to start inactive.
    /// </summary>
    public void SetBackground() {
        if (Helpers.instance.PlayerHaveItem("MeteorShard") == 1) {
            Helpers.instance.EnableOrDisableObjects(meteorSmoke, true);
            layout2.gameObject.SetActive(true);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 2) {
            Helpers.instance.EnableOrDisableObjects(meteorSmoke, true);
            Helpers.instance.EnableOrDisableObjects(meteorParticles, true);
            layout3.gameObject.SetActive(true);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 3) {
            moon.gameObject.SetActive(true);
            Helpers.instance.EnableOrDisableObjects(meteorSmoke, true);
            Helpers.instance.EnableOrDisableObjects(meteorParticles, true);
            layout4.gameObject.SetActive(true);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 4) {
            earth.gameObject.SetActive(true);
            moon.gameObject.SetActive(true);
            Helpers.instance.EnableOrDisableObjects(meteorSmoke, true);
            Helpers.instance.EnableOrDisableObjects(meteorParticles, true);
            layout5.gameObject.SetActive(true);
        }
        else {
            layout1.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Picks the flashback with the same rule as SetBackground: a count of N plays flashbackN+1,
    /// and any count outside 1 to 4 plays flashback1. Yielding the PlayCutscene result holds
    /// ExitCutscene until the cutscene finishes.
    /// </summary>
    private IEnumerator FlashbackCoroutine() {
        FmodMusicController.instance.StopMusic(true);
        FmodMusicController.instance.StopAmbiance(true);
        if (Helpers.instance.PlayerHaveItem("MeteorShard") == 1) {
            yield return CutsceneController.instance.PlayCutscene(flashback2, false, false, false, false, true, false);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 2) {
            yield return CutsceneController.instance.PlayCutscene(flashback3, false, false, false, false, true, false);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 3) {
            yield return CutsceneController.instance.PlayCutscene(flashback4, false, false, false, false, true, false);
        }
        else if (Helpers.instance.PlayerHaveItem("MeteorShard") == 4) {
            yield return CutsceneController.instance.PlayCutscene(flashback5, false, false, false, false, true, false);
        }
        else {
            yield return CutsceneController.instance.PlayCutscene(flashback1, false, false, false, false, true, false);
        }
    }    

    private IEnumerator Start() {
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers();
        int i = 0;
        // Unity's WaitForSeconds below runs on scaled time, so a timeScale of zero left by an
        // earlier pause would stop this sequence.
        Time.timeScale = 1f;
        for (i = 0; i < PlayersManager.instance.players.Count; i++) {
            PlayersManager.instance.players[i].myCharacter.SetDeadPlayerSprite();
            PlayersManager.instance.players[i].myCharacter.axis = Vector3.zero;
            PlayersManager.instance.players[i].myCharacter.myPhysics.delta = Vector3.zero;
            // Clears each player's input axis and physics delta so nobody drifts while lying down.
            PlayersManager.instance.players[i].StartCoroutine("DelayedOnEnable");
        }
        // Reads players[0], so at least one player must be registered when the room starts.
        Vector3 myStartingPosition = PlayersManager.instance.players[0].myCharacter.myTransform.position;
        SetBackground();
        yield return gameTime.WaitForSeconds(0.5f);
        for (i = 0; i < PlayersManager.instance.players.Count; i++) {
            // Sets the dead sprite again after the DelayedOnEnable coroutines started above have
            // had half a second to run.
            PlayersManager.instance.players[i].myCharacter.SetDeadPlayerSprite();
        }
        yield return new WaitForSeconds(1.5f);
        for (i = 0; i < PlayersManager.instance.players.Count; i++) {
            PlayersManager.instance.players[i].myCharacter.myAnimations.PlayAnimation("GettingUpSlow", 1, 0, 1f, false, true);
        }
        // The wait lets the get-up animation play out before the cutscene flags are cleared and
        // control returns.
        yield return new WaitForSeconds(2.7f);
        LevelController.playerInteractedWithScene = true;
        CutsceneController.instance.ExitCutsceneMode();
        PlayerInfo.cutscene = false;
    }

    public void Exit() {
        StartCoroutine("ExitCutscene");
    }

    private IEnumerator ExitCutscene() {
        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers();
        Time.timeScale = 1f;
        // The camera must be in scripted movement before the tween, which moves it up 2 units and
        // back 15 over 2 seconds with sine easing.
        yield return gameTime.WaitForSeconds(0.5f);
        CameraSystem mm_cs = CameraSystem.instance;
        Vector3 initialCamPos = mm_cs.transform.position;
        Tweener currCamTween;
        mm_cs.scriptedMovement = true;
        currCamTween = mm_cs.myTransform.DOMove(mm_cs.myTransform.position + Vector3.up * 2f + Vector3.forward * -15f, 2).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(1.25f);
        // Detaches the fade from its parent before it is shown, so later changes to that parent's
        // hierarchy cannot hide or move it.
        whiteFade.transform.parent = null;
        whiteFade.gameObject.SetActive(true);
        if (FlashbackShardAudio.instance != null)
        {
            FlashbackShardAudio.instance.StopLoopSound();
        }
        yield return gameTime.WaitForSeconds(3f);
        // All five layouts are hidden, whichever one SetBackground turned on, so the flashback
        // plays with no room scenery.
        layout1.gameObject.SetActive(false);
        layout2.gameObject.SetActive(false);
        layout3.gameObject.SetActive(false);
        layout4.gameObject.SetActive(false);
        layout5.gameObject.SetActive(false);
        yield return StartCoroutine(FlashbackCoroutine());
        // The key, built from myBossName plus "CrystalCollected", makes the refill, the shard and
        // the save happen only on the first exit for that boss. The key is added before the save,
        // so it is stored together with the new shard.
        if (!Helpers.instance.GetPlayerData().dataStrings.Contains(myBossName + "CrystalCollected")) {
            PlayersManager.instance.RefillAllPlayerLife();
            Helpers.instance.GetPlayerData().dataStrings.Add(myBossName + "CrystalCollected");
            Helpers.instance.AddPlayerItem("MeteorShard", 1, false, false);
            GlobalGameData.instance.SaveData();
            CrystalTeleportExit.collectedANewCrystal = true;
        }
        // Set on every exit, not only the first one.
        CrystalTeleportExit.usingCrystalTeleport = true;
        MapManager.instance.LoadRoom(nextSceneName, false);
        yield break;
    }
}
