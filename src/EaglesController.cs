/*
 * Runs a boss fight on five eagle platforms. Start waits for the first hit on the weakpoint and
 * plays an intro camera scene, then starts an endless missile loop and cycles forever through
 * enemy waves, a shock attack and a laser sweep. CheckPoleActivation runs alongside for the whole
 * fight, lowering the pole of the eagle the players share. Phases coordinate through
 * PlayerInfo.cutscene, the camera's scriptedMovement flag and whether either missile target is
 * active: camera scenes wait until no target is active, and missile aiming pauses during a
 * cutscene. Death stops every coroutine and plays the ending, then loads the next room or scene.
 */
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class EaglesController : MonoBehaviour {
    [EventRef]
    public string bossMusic;

    /// <summary>
    /// Played through the CutsceneController near the end of DeathCoroutine, which waits for it to
    /// finish.
    /// </summary>
    public GameObject fallCutscene;
    /// <summary>
    /// Home positions of the four corner eagles. LaserAttack moves the eagles to offsets from these
    /// points and then returns them here.
    /// </summary>
    public Transform topRightPosition;
    public Transform topLeftPosition;
    public Transform bottomRightPosition;
    public Transform bottomLeftPosition;
    /// <summary>
    /// Untouched until life first differs from totalLife, which ends the intro wait. Once life
    /// drops below 60% of totalLife, missiles fire faster and shocks on non-Hard difficulty can
    /// reveal harpies.
    /// </summary>
    public Atributes weakpointAtributes;
    /// <summary>
    /// Also the fallback answer of FindEagleAt and GetPlayerEagle when no eagle matches.
    /// </summary>
    public Eagle mainEagle;
    public Eagle topRightEagle;
    public Eagle topLeftEagle;
    public Eagle bottomRightEagle;
    public Eagle bottomLeftEagle;
    /// <summary>
    /// MissileCoroutine toggles these four objects. An active target counts as a missile in flight,
    /// and camera scenes wait until neither target is active.
    /// </summary>
    public GameObject missileFire1;
    public GameObject missileFire2;
    public GameObject missileTarget1;
    public GameObject missileTarget2;
    public EagleWeakpoint weakpoint;
    /// <summary>
    /// Each EnemySpawn call removes one set and activates its children, each of which must carry an
    /// EnemyController. Hard takes index 1 and stops while one set remains, so the first entry is
    /// never used on Hard. Other difficulties take index 0 until the list is empty.
    /// </summary>
    public List<Transform> enemySetList;
    public GameObject enemySpawnParticlesPrefab;
    /// <summary>
    /// Filled by FillEagleList. CheckPoleActivation and Death iterate it, so it must be filled
    /// before either runs.
    /// </summary>
    private Eagle[] eagleList;

    [EventRef]
    public string rocketLaunchSound;
    [EventRef]
    public string rocketWarnSound;
    [EventRef]
    public string rocketFallSound;
    [EventRef]
    public string rocketExplosion;
    [EventRef]
    public string heartOpenSound;
    [EventRef]
    public string heartCloseSound;
    [EventRef] public string ballsSound;
    /// <summary>
    /// Created in Start, started for the laser sweep, and stopped and released in Death and
    /// OnDisable.
    /// </summary>
    private FMOD.Studio.EventInstance ballsEvent;

    /// <summary>
    /// Keeps the endless fight loop from starting more than one MissileCoroutine.
    /// </summary>
    private bool startedMissileCoroutine = false;
    private Vector3 missilePos1;
    private Vector3 missilePos2;
    /// <summary>
    /// Set after every ShockAttack. While it is false, shocks on non-Hard difficulty skip the harpy
    /// reveal and the time extension.
    /// </summary>
    private bool firstSchokPassed = false;
    /// <summary>
    /// Revealed one per qualifying shock and indexed by enemyNumber.
    /// </summary>
    public EnemyController[] secondaryHarpies;
    /// <summary>
    /// Advances after every ShockAttack, including shocks that skipped the reveal.
    /// </summary>
    private int enemyNumber = 0;
    /// <summary>
    /// After the first laser attack, every later sweep uses the shorter leg time.
    /// </summary>
    private bool firstLaserAttackPassed = false;
    public GameObject explosionParticles;
    public GameObject whiteScreen;
    public GameObject[] objectsToDeactivateOnDeath;

    /// <summary>
    /// Slots are filled in the fixed order main, top right, top left, bottom right, bottom left.
    /// Start calls this before starting the pole coroutine that reads the array.
    /// </summary>
    public void FillEagleList() {
        eagleList = new Eagle[5];
        eagleList[0] = mainEagle;
        eagleList[1] = topRightEagle;
        eagleList[2] = topLeftEagle;
        eagleList[3] = bottomRightEagle;
        eagleList[4] = bottomLeftEagle;
    }

    // Start is called before the first frame update
    IEnumerator Start() {
        // The instance must exist before LaserAttack starts it or Death and OnDisable stop and
        // release it.
        ballsEvent = RuntimeManager.CreateInstance(ballsSound);

        FillEagleList();
        // Started by name and runs in parallel until Death calls StopAllCoroutines.
        StartCoroutine("CheckPoleActivation");
        // Stops the level music. Boss music starts only at the end of the intro in WaitForHit.
        if( PseudoSingleton<FmodMusicController>.instance != null )
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic( true );
        }
        weakpoint.gameObject.SetActive(true);
        yield return gameTime.IndependentWaitSeconds(0.1);
        weakpoint.gameObject.SetActive(true);
        // Nothing below runs until the weakpoint has taken damage and the intro scene has played.
        yield return WaitForHit();
        // One cycle is spawn, a 10 second shock, spawn, then laser. Once enemySetList is used up,
        // each spawn step only waits 0.5 s.
        while (true) {
            if (startedMissileCoroutine == false) {
                startedMissileCoroutine = true;
                StartCoroutine("MissileCoroutine");
            }

            yield return EnemySpawn();
            yield return ShockAttack(10);
            yield return EnemySpawn();
            yield return LaserAttack();
        }
    }

    /// <summary>
    /// Polls every 0.05 s, re-enabling the weakpoint each time, until any damage makes life differ
    /// from totalLife. It then waits for missile targets to clear before running the scripted
    /// scream scene.
    /// </summary>
    IEnumerator WaitForHit() {
        do {
            weakpoint.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.05);
        } while (weakpointAtributes.totalLife == weakpointAtributes.life);

        do {
            yield return gameTime.WaitForSeconds(0.1);
        } while (missileTarget1.activeInHierarchy || missileTarget2.activeInHierarchy);

        // Freezes the players and hands the camera to scripted tweens until the flags are reset at
        // the end.
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        PseudoSingleton<LevelController>.instance.duringBoss = true;
        yield return gameTime.WaitForSeconds(0.5);
        mainEagle.BeginScream(true);
        PseudoSingleton<LevelController>.instance.duringBoss = true;
        yield return gameTime.WaitForSeconds(0.5);
        Vector3 prevCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // Keeps the head's x and y and moves 15 units toward the viewer on z. For example, a head
        // at (3, 8, 0) gives (3, 8, -15).
        var targetPosition = mainEagle.headAnimator.transform.position + Vector3.forward * -15;
        // SetUpdate(true) makes the tween ignore Time.timeScale.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetPosition, 0.5f)
            .SetUpdate(true)
            .SetEase(Ease.OutSine);
        // This wait includes the 0.5 s move in, so the camera holds on the head for about 2 s.
        yield return gameTime.WaitForSeconds(2.5);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(prevCamPos, 0.5f)
            .SetUpdate(true)
            .SetEase(Ease.OutSine);
        yield return gameTime.WaitForSeconds(0.5);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PlayerInfo.cutscene = false;
        mainEagle.EndScream();
    
        if( PseudoSingleton<FmodMusicController>.instance != null )
        {
            PseudoSingleton<FmodMusicController>.instance.PlayMusic( bossMusic );
        }
    }

    /// <summary>
    /// Each round restarts both launch objects 0.5 s apart, then aims the two targets 1 s apart at
    /// the players, then rests. Hard, or life below 60%, rests 3.5 s and otherwise 7 s. For
    /// example, with totalLife 100 and life 59, 59 &lt; 60 gives the 3.5 s rest.
    /// </summary>
    IEnumerator MissileCoroutine() {
        while (true) {
            // All four objects are disabled first, so each round activates them again from an
            // inactive state.
            missileTarget1.gameObject.SetActive(false);
            missileTarget2.gameObject.SetActive(false);
            missileFire1.gameObject.SetActive(false);
            missileFire2.gameObject.SetActive(false);
            missileFire1.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.5);
            missileFire2.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(1);
            // Targets are never placed during a cutscene. The check repeats every second until the
            // cutscene flag clears.
            while (PlayerInfo.cutscene) {
                yield return gameTime.WaitForSeconds(1);
            }

            UpdateMissilePos();
            var sspos = FindEagleAt(missilePos1);
            // The target is parented to the transform above the eagle's pole, so it moves with the
            // platform under the player.
            missileTarget1.transform.parent = sspos;
            missileTarget1.transform.position = missilePos1;
            missileTarget1.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(1);
            while (PlayerInfo.cutscene) {
                yield return gameTime.WaitForSeconds(1);
            }

            UpdateMissilePos();
            // Assigning transform.parent keeps the world position, so setting the position before
            // parenting ends at the same spot as for target 1.
            missileTarget2.transform.position = missilePos2;
            sspos = FindEagleAt(missilePos2);
            missileTarget2.transform.parent = sspos;
            missileTarget2.gameObject.SetActive(true);
            // Hard skips the life check and always uses the short rest.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) {
                yield return gameTime.WaitForSeconds(3.5);
            }
            else if (weakpointAtributes.life < weakpointAtributes.totalLife * 0.6f)
            {
                yield return gameTime.WaitForSeconds(3.5);
            }
            else
            {
                yield return gameTime.WaitForSeconds(7);
            }
        }
    }

    /// <summary>
    /// Missile 1 aims at player 0 and missile 2 at player 1. If a player is inactive or dead, that
    /// missile aims at the other player, so with one living player both missiles aim at the same
    /// player.
    /// </summary>
    public void UpdateMissilePos() {
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy &&
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.dead == false) {
            missilePos1 = PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.transform.position;
        }
        else {
            missilePos1 = PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.transform.position;
        }
        if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy &&
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.dead == false) {
            missilePos2 = PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.transform.position;
        }
        else {
            missilePos2 = PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.transform.position;
        }
    }

    /// <summary>
    /// Layer mask 256 limits the query to layer 8. The first collider owned by any eagle decides,
    /// and within each collider the main eagle is checked first. A point over no eagle falls back
    /// to the main eagle's pole parent.
    /// </summary>
    public Transform FindEagleAt(Vector3 pos) {
        var targets = Physics2D.OverlapPointAll(pos, 256);
        foreach (var col in targets) {
            if (mainEagle.HaveThisCollider(col)) {
                return mainEagle.myPole.transform.parent;
            }
            if (topRightEagle.HaveThisCollider(col)) {
                return topRightEagle.myPole.transform.parent;
            }
            if (topLeftEagle.HaveThisCollider(col)) {
                return topLeftEagle.myPole.transform.parent;
            }
            if (bottomRightEagle.HaveThisCollider(col)) {
                return bottomRightEagle.myPole.transform.parent;
            }
            if (bottomLeftEagle.HaveThisCollider(col)) {
                return bottomLeftEagle.myPole.transform.parent;
            }
        }

        return mainEagle.myPole.transform.parent;
    }

    /// <summary>
    /// Takes the next enemy set and closes the weakpoint. After missiles clear, it runs an unscaled
    /// camera scene that reveals the enemies one by one. It reopens the weakpoint 1 s after every
    /// enemy is dead or inactive. For example, [A, B, C] yields A, B, C on Normal, but only B and C
    /// on Hard.
    /// </summary>
    IEnumerator EnemySpawn() {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) {
            if (enemySetList.Count == 1) {
                yield return gameTime.WaitForSeconds(0.5);
                yield break;
            }
        }
        Transform enemySet;
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) {
            enemySet = enemySetList[1];
            enemySetList.RemoveAt(1);
        }
        else {
            if (enemySetList.Count == 0) {
                yield return gameTime.WaitForSeconds(0.5);
                yield break;
            }
            enemySet = enemySetList[0];
            enemySetList.RemoveAt(0);
        }
        weakpoint.CloseWeakpoint();
        AudioController.Play(heartCloseSound);
        enemySet.gameObject.SetActive(true);
        var enemiesSpawned = new List<EnemyController>();
        var setPosition = Vector3.zero;
        // Averages the children's positions to aim the camera. For example, children at (0, 0) and
        // (4, 2) give (2, 1).
        for (int i = 0; i < enemySet.childCount; i++) {
            enemiesSpawned.Add(enemySet.GetChild(i).GetComponent<EnemyController>());
            setPosition += enemySet.GetChild(i).transform.position;
        }
        setPosition /= enemySet.childCount;

        // Waits for any missile in flight to land before taking the camera.
        do {
            yield return gameTime.WaitForSeconds(0.1);
        } while (missileTarget1.activeInHierarchy || missileTarget2.activeInHierarchy);

        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        var prevCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        var newPos = setPosition + Vector3.forward * -15;
        // Returned by the camera system's ClampPosition rather than used raw, so the shot may not
        // be centred on the set.
        newPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(newPos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPos, 0.5f)
            .SetUpdate(true)
            .SetEase(Ease.OutSine);
        yield return gameTime.IndependentWaitSeconds(.5f);

        // Reveals each enemy with a sound and particles, 0.4 s apart in unscaled time, while the
        // camera holds.
        foreach (var enemy in enemiesSpawned) {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound);
            Instantiate(enemySpawnParticlesPrefab, enemy.transform.parent).transform.position =
                enemy.transform.position;
            enemy.playSpawnAnimation = true;
            enemy.mySpawner.transform.localScale = new Vector3(99, 99, 1);
            enemy.gameObject.SetActive(true);
            yield return gameTime.IndependentWaitSeconds(0.4f);
        }

        yield return gameTime.IndependentWaitSeconds(.5f);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(prevCamPos, 0.5f)
            .SetUpdate(true)
            .SetEase(Ease.OutSine);
        yield return gameTime.IndependentWaitSeconds(.5f);
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        yield return gameTime.IndependentWaitSeconds(.5f);

        // Polls every 0.3 s. The loop ends once no spawned enemy is both alive and active, and
        // only then does the weakpoint reopen.
        bool anyAlive;
        do {
            anyAlive = false;
            foreach (var enemy in enemiesSpawned) {
                if (!enemy.dead && enemy.gameObject.activeInHierarchy) {
                    anyAlive = true;
                    break;
                }
            }
            yield return gameTime.WaitForSeconds(0.3);
        } while (anyAlive);
        yield return gameTime.WaitForSeconds(1);
        weakpoint.OpenWeakpoint();
        AudioController.Play(heartOpenSound);
    }

    /// <summary>
    /// May first reveal the next harpy in a camera scene. It then zaps, every 3.5 s, the eagle
    /// under each living player until the duration passes.
    /// </summary>
    IEnumerator ShockAttack(float shockDuration) {
        PseudoSingleton<PlayersManager>.instance.playerObjects[0].GetDependencies();
        PseudoSingleton<PlayersManager>.instance.playerObjects[1].GetDependencies();
        // The reveal runs unless one of these holds: this is the first shock on non-Hard, no
        // harpies remain, or life is still at least 60% on non-Hard. For example, with Normal, a
        // previous shock, totalLife 100 and life 50, harpy enemyNumber is revealed. On Hard, the
        // only requirement is that harpies remain.
        if (!(firstSchokPassed == false && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard ||
            enemyNumber >= secondaryHarpies.Length ||
            (weakpointAtributes.life >= weakpointAtributes.totalLife * 0.6f &&
            PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard))) {
            yield return gameTime.IndependentWaitSeconds(.5f);

            do {
                yield return gameTime.WaitForSeconds(0.1);
            } while (missileTarget1.activeInHierarchy || missileTarget2.activeInHierarchy);

            PlayerInfo.cutscene = true;
            PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            var prevCamPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            var secHarpPos = secondaryHarpies[enemyNumber].transform.position;
            var newPos = secHarpPos + Vector3.forward * -15;
            newPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(newPos);
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(newPos, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.OutSine);
            yield return gameTime.IndependentWaitSeconds(.5f);
            secondaryHarpies[enemyNumber].playSpawnAnimation = true;
            secondaryHarpies[enemyNumber].GetComponent<Harpie>().slowerHarpie = true;
            secondaryHarpies[enemyNumber].mySpawner.transform.localScale = new Vector3(99, 99, 1);
            secondaryHarpies[enemyNumber].gameObject.SetActive(true);
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound);
            Instantiate(enemySpawnParticlesPrefab, secondaryHarpies[enemyNumber].transform.parent).transform.position =
                secondaryHarpies[enemyNumber].transform.position;
            yield return gameTime.IndependentWaitSeconds(.5f);
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(prevCamPos, 0.5f)
                .SetUpdate(true)
                .SetEase(Ease.OutSine);
            yield return gameTime.IndependentWaitSeconds(.5f);
            PlayerInfo.cutscene = false;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
            yield return gameTime.IndependentWaitSeconds(5f);

        }

        // Time.time follows game time. The end moment is shockTimer + shockDuration +
        // schokPunishment, and it is re-evaluated on each pass.
        var shockTimer = Time.time;
        float schokPunishment = 0;
        while (Time.time < shockTimer + shockDuration + schokPunishment) {
            if (firstSchokPassed && enemyNumber < secondaryHarpies.Length) {
                // While the current harpy is alive and active, each pass within 3.5 s of the end
                // adds 4 s. For example, with a start of 100 and a duration of 10, the pass at 107
                // sees 110.5 ≥ 110 and moves the end to 114.
                if (Time.time + 3.5f >= shockTimer + shockDuration + schokPunishment) {
                    if (!secondaryHarpies[enemyNumber].dead && secondaryHarpies[enemyNumber].gameObject.activeInHierarchy) {
                        schokPunishment += 4;
                    }
                }

                // After 50 s, the large subtraction puts the end in the past, so the loop stops
                // after this pass however long the harpy lives.
                if (Time.time > shockTimer + 50) {
                    schokPunishment -= 9999;
                }
            }

            Eagle eagle = null;
            Eagle eagle2 = null;
            // A dead or inactive player contributes no eagle. GetPlayerEagle never returns null,
            // so a qualifying player always yields one.
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.dead == false &&
                PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy) {
                eagle = GetPlayerEagle(PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform);
            }

            if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.dead == false &&
                PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy) {
                eagle2 = GetPlayerEagle(PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform);
            }

            if (eagle != null) {
                // Skipped while sparks are already running on that eagle. When both players share
                // an eagle, the second call sees duringSparks only if SparksCaller has set it.
                if (!eagle.duringSparks) {
                    eagle.SparksCaller();
                }
            }

            if (eagle2 != null) {
                if (!eagle2.duringSparks) {
                    eagle2.SparksCaller();
                }
            }

            yield return gameTime.WaitForSeconds(3.5);
        }

        // Runs whether or not a harpy appeared, so the next shock targets the next index.
        firstSchokPassed = true;
        enemyNumber++;
        yield return gameTime.WaitForSeconds(2);
    }

    /// <summary>
    /// Warns three eagles, slides them 10 units offscreen and turns off their ground colliders. The
    /// top right eagle then sweeps a laser up and down four times and all four return home. Each
    /// leg takes 1.5 s on the first non-Hard attack and 1.1 s afterwards or on Hard, so the sweep
    /// lasts 6 s or 4.4 s.
    /// </summary>
    public IEnumerator LaserAttack() {
        topLeftEagle.sparksWarning.gameObject.SetActive(true);
        bottomRightEagle.sparksWarning.gameObject.SetActive(true);
        bottomLeftEagle.sparksWarning.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1.8f);
        float time = 1.5f;
        topLeftEagle.DisableHookshot();
        bottomRightEagle.DisableHookshot();
        bottomLeftEagle.DisableHookshot();

        // Top left moves up and the bottom eagles move down, each 10 units from home over 1.5 s.
        topLeftEagle.MoveTo(topLeftPosition.position + Vector3.up * 10, time);
        bottomRightEagle.MoveTo(bottomRightPosition.position + Vector3.down * 10, time);
        bottomLeftEagle.MoveTo(bottomLeftPosition.position + Vector3.down * 10, time);
        // Ground colliders go off halfway through the slide rather than at its start.
        yield return gameTime.WaitForSeconds(time * 0.5f);

        topLeftEagle.DeactivateGroundColliders();
        bottomRightEagle.DeactivateGroundColliders();
        bottomLeftEagle.DeactivateGroundColliders();

        var backOffset = 5f;
        // The laser eagle stays 5 units right and 1 unit up from its home during the attack.
        topRightEagle.MoveTo(topRightPosition.position + Vector3.right * backOffset + Vector3.up * 1, 0.3f);
        topRightEagle.DisableHookshot();
        AudioController.Play(topRightEagle.chargeSound);
        topRightEagle.EnableCameraAnchor();
        topRightEagle.sparksWarning.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(1.5);
        topRightEagle.BeginScream(false);
        yield return gameTime.WaitForSeconds(0.1);
        topRightEagle.ActivateLaser();
       
        // The loop sound starts only once the laser is on, and it fades out when the laser is
        // deactivated.
        ballsEvent.start();
        yield return gameTime.WaitForSeconds(0.75);

        float laserMovementDuration = 1.5f;
        if (firstLaserAttackPassed || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard) {
            laserMovementDuration = 1.1f;
        }

        firstLaserAttackPassed = true;
        // Each leg's x and y come from the offset bottom right or top right home point,
        // alternating down, up, down, up.
        topRightEagle.MoveTo(bottomRightPosition.position + Vector3.right * backOffset + Vector3.up * 1,
            laserMovementDuration);
        yield return gameTime.WaitForSeconds(laserMovementDuration);
        topRightEagle.MoveTo(topRightPosition.position + Vector3.right * backOffset + Vector3.up * 1,
            laserMovementDuration);
        yield return gameTime.WaitForSeconds(laserMovementDuration);
        topRightEagle.MoveTo(bottomRightPosition.position + Vector3.right * backOffset + Vector3.up * 1,
            laserMovementDuration);
        yield return gameTime.WaitForSeconds(laserMovementDuration);
        topRightEagle.MoveTo(topRightPosition.position + Vector3.right * backOffset + Vector3.up * 1,
            laserMovementDuration);
        yield return gameTime.WaitForSeconds(laserMovementDuration);
        yield return gameTime.WaitForSeconds(0.75);
        topRightEagle.DeactivateLaser();
        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        topRightEagle.EndScream();
        // The laser eagle's hookshot comes back 0.5 s before the return, while the other three
        // wait until the camera anchor is released.
        topRightEagle.EnableHookshot();
        yield return gameTime.WaitForSeconds(0.5);
        topRightEagle.MoveTo(topRightPosition.position, 1f);
        topLeftEagle.MoveTo(topLeftPosition.position, 1f);
        bottomRightEagle.MoveTo(bottomRightPosition.position, 1f);
        bottomLeftEagle.MoveTo(bottomLeftPosition.position, 1f);

        // Ground colliders come back as the return tweens start, not when they finish.
        topRightEagle.ActivateGroundColliders();
        topLeftEagle.ActivateGroundColliders();
        bottomRightEagle.ActivateGroundColliders();
        bottomLeftEagle.ActivateGroundColliders();

        yield return gameTime.WaitForSeconds(1.0);
        topRightEagle.DisableCameraAnchor();
        topLeftEagle.EnableHookshot();
        bottomRightEagle.EnableHookshot();
        bottomLeftEagle.EnableHookshot();
    }

    /// <summary>
    /// Looks for a BoxCollider2D on the player's parent and returns the eagle that owns it. A
    /// player without a parent, a parent without that collider, or a collider no eagle owns gives
    /// the main eagle.
    /// </summary>
    public Eagle GetPlayerEagle(Transform currentPlayer) {
        if (currentPlayer.transform.parent != null) {
            var boxCollider2D = currentPlayer.transform.parent.GetComponent<BoxCollider2D>();
            if (boxCollider2D != null) {
                if (mainEagle.HaveThisCollider(boxCollider2D)) {
                    return mainEagle;
                }

                if (topRightEagle.HaveThisCollider(boxCollider2D)) {
                    return topRightEagle;
                }

                if (topLeftEagle.HaveThisCollider(boxCollider2D)) {
                    return topLeftEagle;
                }

                if (bottomRightEagle.HaveThisCollider(boxCollider2D)) {
                    return bottomRightEagle;
                }

                if (bottomLeftEagle.HaveThisCollider(boxCollider2D)) {
                    return bottomLeftEagle;
                }
            }
        }

        return mainEagle;
    }

    /// <summary>
    /// Every 0.3 s, each living, active player not in hookshot movement maps to an eagle. If only
    /// one player qualifies, both slots take that eagle. After each pass it waits while either
    /// player is firing a hookshot.
    /// </summary>
    public IEnumerator CheckPoleActivation() {
        yield return gameTime.WaitForSeconds(0.3f);
        while (true) {
            Eagle eagle = null;
            Eagle eagle2 = null;
            if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.dead == false &&
                PseudoSingleton<PlayersManager>.instance.playerObjects[0].gameObject.activeInHierarchy) {
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter
                    .hookshotMovement == false) {
                    eagle = GetPlayerEagle(PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform);
                }
            }

            if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.dead == false &&
                PseudoSingleton<PlayersManager>.instance.playerObjects[1].gameObject.activeInHierarchy) {
                if (PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter
                    .hookshotMovement == false) {
                    eagle2 = GetPlayerEagle(PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform);
                }
            }

            if (eagle == null && eagle2 != null) {
                eagle = eagle2;
            }

            if (eagle2 == null && eagle != null) {
                eagle2 = eagle;
            }

            // A shared eagle gets its pole lowered and every other pole raised. For example, with
            // player 1 on top left and player 2 dead, only top left's pole goes down.
            if (eagle == eagle2 && eagle != null) {
                if (!eagle.myPole.poleIsDown) {
                    eagle.myPole.PoleDown(true);
                }
                    
                foreach (var t in eagleList) {
                    if (t != eagle) {
                        if (t.myPole.poleIsDown) {
                            t.myPole.PoleUp(true);
                        }
                    }
                }
            }
            else {
                // Reached when the players are on different eagles or neither qualifies. In that
                // case every lowered pole is raised.
                foreach (var t in eagleList) {
                    if (t.myPole.poleIsDown) {
                        t.myPole.PoleUp(true);
                    }
                }
            }

            yield return gameTime.WaitForSeconds(0.3f);
            while (PseudoSingleton<PlayersManager>.instance.playerObjects[0].myCharacter.hookshotFiring ||
                   PseudoSingleton<PlayersManager>.instance.playerObjects[1].myCharacter.hookshotFiring) {
                yield return gameTime.WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Makes the players invincible and silences the loop, the music and each eagle's electricity.
    /// It then stops every coroutine on this behaviour, including the fight cycle, missiles and
    /// poles.
    /// </summary>
    public void Death() {
        PseudoSingleton<LevelController>.instance.playerInvencible = true;
        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ballsEvent.release();
        if( PseudoSingleton<FmodMusicController>.instance != null )
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic( true );
        }

        foreach (var t in eagleList) {
            t.electricityEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }

        // Must come before StartCoroutine, or the death sequence would be stopped with the rest.
        StopAllCoroutines();
        StartCoroutine("DeathCoroutine");
    }

    public void OnDisable() {
        ballsEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ballsEvent.release();
    }

    /// <summary>
    /// Plays explosions and a white flash, clears the remaining music enemies and runs the fall
    /// cutscene with its crash sound. It records Boss Rush progress, then after a transition loads
    /// the crash site room in the main story or, for any other game type, resets memory and pools
    /// and loads the Boss Rush scene.
    /// </summary>
    IEnumerator DeathCoroutine() {
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("EagleBoss");
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        // Restores normal time scale, since the waits below run in game time.
        Time.timeScale = 1;
        mainEagle.Death();
        explosionParticles.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(2);
        topRightEagle.DeactivateLaser();
        whiteScreen.gameObject.SetActive(true);
        yield return gameTime.WaitForSeconds(7);
        // Iterates a snapshot, so the loop is unaffected if disabling an enemy changes the level
        // controller's collection.
        var auxList = new List<EnemyController>();
        foreach (var enemyController in PseudoSingleton<LevelController>.instance.enemiesActivatingMusic) {
            auxList.Add(enemyController);
        }

        foreach (var enemyController in auxList) {
            enemyController.gameObject.SetActive(false);
        }

        Helpers.ObjectManager(objectsToDeactivateOnDeath, false);
        // Turns the white screen black 0.1 s from now, running alongside the cutscene.
        StartCoroutine("ChangeWhiteScreen");
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance( true );
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene( fallCutscene );

        AudioController.Stop( PseudoSingleton<GlobalGameManager>.instance.gameSounds.eagleFall );
        AudioController.Play( PseudoSingleton<GlobalGameManager>.instance.gameSounds.eagleCrash );

        // Only Boss Rush runs record the defeat string and advance bossRushProgress.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush) {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("EagleBossDefeated");
            PseudoSingleton<Helpers>.instance.GetPlayerData().bossRushProgress++;
        }

        yield return gameTime.WaitForSeconds(4.5f);
        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn());
        yield return gameTime.WaitForSeconds(1);
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory) {
            PseudoSingleton<MapManager>.instance.LoadRoom("IndustriesCrashSite");
        }
        else {
            PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
            if (ObjectPoolManager.instance != null) {
                ObjectPoolManager.instance.ResetPools();
            }

            SceneManager.LoadScene("IndustriesCrashSiteBossRush");
        }
    }

    IEnumerator ChangeWhiteScreen() {
        yield return gameTime.WaitForSeconds(0.1);
        whiteScreen.GetComponent<SpriteRenderer>().color = Color.black;
    }

    /*::::::::::::::::::::::::::::::::::
    :::::::::::::::SOUND::::::::::::::::
    ::::::::::::::::::::::::::::::::::*/
    public void MissileFired()
    {
        Debug.Log( "Missile fired!" );
        AudioController.Play( rocketLaunchSound );
    }

    /// <summary>
    /// Plays the warning now and schedules the fall sound 1.5 s later through WaitForMissileSound.
    /// </summary>
    public void MissileAim()
    {
        Debug.Log( "Missile aim!" );
        AudioController.Play( rocketWarnSound );
        StartCoroutine( WaitForMissileSound() );
    }

    IEnumerator WaitForMissileSound()
    {
        yield return gameTime.WaitForSeconds( 1.5f );
        AudioController.Play( rocketFallSound );
    }

    public void MissileExplosion()
    {
        Debug.Log( "Missile explosion boooom!" );
        AudioController.Play( rocketExplosion );
    }
}
