/*
 * Runs the first phase of the mecha boss fight. When the object is enabled it plays an intro: the
 * camera pans to the boss, an optional cutscene and dialogue play, and the boss floats down into a
 * room whose walls close behind it. After that it loops forever, dashing to a room point far from
 * the nearest player and then firing volleys of projectiles. Lower life means more volleys per
 * loop and faster dashes. When it dies it flickers and explodes, then disables itself and
 * activates the phase two object.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class MechaBossPhase1 : EnemyController {
    public Transform fireWarning;
    public GameObject bossPhase2;
    public Transform mechaBarrier;

    public GameObject openWalls;
    public GameObject closedWalls;

    [FMODUnity.EventRef]
    public string bossMusic;

    [FMODUnity.EventRef]
    public string floatSound;
    FMOD.Studio.EventInstance floatSoundInstance;

    [FMODUnity.EventRef]
    public string forceFieldSound;
    FMOD.Studio.EventInstance forceFieldSoundInstance;

    [FMODUnity.EventRef]
    public string forceFieldActivateSound;

    [FMODUnity.EventRef]
    public string ballsChargeSound;

    [FMODUnity.EventRef]
    public string ballsSound;
    FMOD.Studio.EventInstance ballsSoundInstance;

    public Transform[] roomPoints;

    public Transform roomBottomLimit;

    public GameObject factoryBossCutscene;
    

    public MiniFinalBossController miniFinalBossController;

    public ObjectPool projectilePool;

    /// <summary>
    /// Holds at most the three most recently chosen dash points, so GetFarthestPointFrom does not
    /// pick them again right away. It is created lazily if null.
    /// </summary>
    public List<Transform> results;

    public GameObject overlay;
    public GameObject bossTransition;
    
    public GameObject phase1Parent;

    public override void OnEnable() {
        base.OnEnable();

        // The rotation axis is zeroed and disabled because this phase aims volleys from its
        // position without rotating the sprite.
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        // AttackCycle starts with the intro, so every enable replays the whole entrance sequence.
        StartCoroutine("AttackCycle");
    }

    public override void OnDisable() {
        // These instances are only assigned during the intro, float-down and related code, so
        // stopping them lets looping sounds fade out when the phase ends.
        forceFieldSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        floatSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ballsSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        base.OnDisable();
    }

    /// <summary>
    /// Emits two ground-level smoke puffs, one to each side, every 0.1 s. It loops until DashTo
    /// stops it by name, which only works because it is started with the string overload.
    /// </summary>
    IEnumerator SmokeSpawn() {
        while(true) {
            yield return gameTime.WaitForSeconds(0.1f);
            var smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
            smoke.GetComponent<SortingObject>().height = 0;
            smoke.GetComponent<SortingObject>().SetSpritesAtHeight();
            smoke.PlaySmoke(AxisDirections.LEFT);
            var smoke2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics, false, false).GetComponent<DynamicSmokeObject>();
            smoke2.GetComponent<SortingObject>().height = 0;
            smoke2.GetComponent<SortingObject>().SetSpritesAtHeight();
            smoke2.PlaySmoke(AxisDirections.RIGHT);
        }
    }

    /// <summary>
    /// Moves any player or the mecha that is below the room's bottom edge up to that edge, keeping
    /// x and forcing z to 0. This stops them being left outside once the closed walls appear.
    /// </summary>
    public void MovePlayersInsideRoom() {
        foreach(PlayerInfo p in PlayersManager.instance.playerObjects) {
            if(p.transform.position.y < roomBottomLimit.transform.position.y) {
                p.transform.position = new Vector3(p.transform.position.x, roomBottomLimit.transform.position.y, 0);
            }
        }

        if(MechaController.instance != null && MechaController.instance.transform.position.y < roomBottomLimit.transform.position.y) {
            MechaController.instance.transform.position = new Vector3(MechaController.instance.transform.position.x, roomBottomLimit.transform.position.y, 0);
        }
    }

    /// <summary>
    /// Starts the boss hovering at height 20 with its barrier scaled to zero. Both are restored
    /// later in this method.
    /// </summary>
    IEnumerator MechaBossPhase1Intro() {
        LevelController.instance.duringBoss = true;
        myPhysics.height = 20;
        myPhysics.SetSpritesAtHeight();
        mechaBarrier.transform.localScale = Vector3.zero;

        yield return null;

        if(FmodMusicController.instance != null) {
            FmodMusicController.instance.StopMusic();
        }

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);

        // Restores the default time scale before the camera tween, which also uses SetUpdate(true)
        // so it runs independently of time scale.
        Time.timeScale = gameTime.instance.defaultTimeScale;
        CameraSystem.instance.scriptedMovement = true;
        var lastCamPos = CameraSystem.instance.myTransform.position;
        // The target is 15 units toward the camera and 5 up from the boss, clamped to the camera
        // bounds. The previous position is saved so the camera can return to it at the end.
        var pos = CameraSystem.instance.ClampPosition(transform.position + Vector3.forward * -15 + Vector3.up * 5);
        CameraSystem.instance.myTransform.DOMove(pos, 1).SetEase(Ease.InOutSine).SetUpdate(true);

        yield return gameTime.WaitForSeconds(1.5f);

        // The full mini-boss cutscene branch only runs once, and only after the
        // "FinishedFirstPart" flag is set. Otherwise the boss just descends and the music starts.
        if(!miniFinalBossController.alreadySeen() && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart")) {
            yield return miniFinalBossController.MiniBossCutscene();
            if(!miniFinalBossController.skippedCutscene) {
                yield return gameTime.WaitForSeconds(.5f);

                //open dialogue
                yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
                
                yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("FactoryLore", "BossMessage", gameObject, PortraitType.LeftPortrait));

                //close dialogue
                yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
            } 

            // The float-down happens in both branches, so the walls always close before the fight.
            yield return StartCoroutine(WaitForBossToFloatDown());

            FmodMusicController.instance.PlayMusic(FactoryBossRoomController.instance.bossMusicPhase1);

            //play intro cutscene
            if(!miniFinalBossController.skippedCutscene) {
                yield return CutsceneController.instance.PlayCutscene(factoryBossCutscene, false, true);
            }    

            myAnimator.PlayAnimationLoop("A");

            yield return gameTime.WaitForSeconds(1f);
        }
        else {
            yield return StartCoroutine(WaitForBossToFloatDown());
            FmodMusicController.instance.PlayMusic(FactoryBossRoomController.instance.bossMusicPhase1);
        }

        // The barrier pops in with an overshoot ease while the force field sounds start. The force
        // field instance is stored so OnDisable can stop it.
        mechaBarrier.transform.DOScale(1, .4f).SetEase(Ease.OutBack);
        myAnimator.PlayAnimationLoop("A");
        AudioController.Play(forceFieldActivateSound);
        forceFieldSoundInstance = AudioController.Play(forceFieldSound, .5f);
        yield return gameTime.WaitForSeconds(0.6f);

        CameraSystem.instance.myTransform.DOMove(lastCamPos, 0.4f).SetEase(Ease.InOutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(0.5f);

        CutsceneController.instance.ExitCutsceneMode();
        CameraSystem.instance.scriptedMovement = false;
    }

    /// <summary>
    /// Plays the float sound, swaps the open walls for the closed ones, pulls players inside and
    /// shows the shadow. It then lowers the height by 5 units per second, so from 20 the descent to
    /// 0.1 takes about 4 s.
    /// </summary>
    IEnumerator WaitForBossToFloatDown() {
        floatSoundInstance = AudioController.Play(floatSound);
        openWalls.gameObject.SetActive(false);
        closedWalls.gameObject.SetActive(true);
        MovePlayersInsideRoom();
        GetComponent<TopdownPhysics>().shadowSprite.gameObject.SetActive(true);
        while(myPhysics.height > 0.1f) {
            myPhysics.height -= 5 * Time.deltaTime;
            myPhysics.SetSpritesAtHeight();
            yield return null;
        }
    }

    /// <summary>
    /// Hits only count as attacks once attacking is set, one second after the intro finishes.
    /// </summary>
    public override IEnumerator AttackCycle() {
        yield return StartCoroutine(MechaBossPhase1Intro());

        yield return gameTime.WaitForSeconds(1);
        attacking = true;

        while(true) {
            // Each loop dashes away from the nearest player before firing.
            yield return StartCoroutine(DashTo(GetFarthestPointFrom(GetNearestPlayer().transform.position, transform.position)));

            // Life below 50% fires three volleys, below 80% two, otherwise one. A volley takes
            // about 2.16 s (0.6 + 8 × 0.07 + 10 × 0.1), so the 2.5 s gaps let each untracked
            // volley finish before the next one starts. The last volley is awaited.
            if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f) {
                StartCoroutine("FireBalls");
                yield return gameTime.WaitForSeconds(2.5f);
                StartCoroutine("FireBalls");
                yield return gameTime.WaitForSeconds(2.5f);
                yield return FireBalls();
            }
            else if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.8f) {
                yield return gameTime.WaitForSeconds(0.5f);
                StartCoroutine("FireBalls");
                yield return gameTime.WaitForSeconds(2.5f);
                yield return FireBalls();
            }
            else {
                yield return gameTime.WaitForSeconds(0.5f);
                yield return FireBalls();
            }
        }
    }

    /// <summary>
    /// The aim point is captured once at the start, so the shots go where the player stood when the
    /// warning appeared, not where they move during the charge.
    /// </summary>
    public IEnumerator FireBalls () {
        GetNearestPlayer();
        var dir = (GetNearestPlayer().transform.position - spriteRotationAxis.transform.position).normalized;
        var playerPos = GetNearestPlayer().transform.position;
        // The warning marker sits 2 units from the sprite axis toward the player and is rotated to
        // face them. The projectiles also spawn from this marker.
        fireWarning.transform.position = spriteRotationAxis.transform.position + dir * 2;
        fireWarning.gameObject.SetActive(true);
        fireWarning.transform.eulerAngles = new Vector3(0, 0, (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg));

        AudioController.Play(ballsChargeSound);

        yield return gameTime.WaitForSeconds(0.6f);

        // Four black and white flashes, 0.14 s each, signal that the shot is about to fire.
        for(int i = 0; i < 4; i++) {
            myAnimator.mySpriteRenderer.color = Color.black;
            yield return gameTime.WaitForSeconds(0.07f);
            myAnimator.mySpriteRenderer.color = Color.white;
            yield return gameTime.WaitForSeconds(0.07f);
        }

        AudioController.Play(ballsSound);

        // Ten projectiles are fired 0.1 s apart at speed 25. Each aims at the captured point plus
        // a random offset of up to 1.5 units on x and y, which spreads the volley.
        for(int i = 0; i < 10; i++) {
            var randomOffset = new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f), 0);
            dir = (playerPos + randomOffset - spriteRotationAxis.transform.position).normalized;
            var cp = projectilePool.activateObject();
            cp.GetComponent<Move>().movement = dir * 25;
            cp.transform.position = fireWarning.transform.position;
            cp.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Dash speed is 9, rising to 15 below 70% life and to 22 below 40%. The later check overrides
    /// the earlier one.
    /// </summary>
    public IEnumerator DashTo (Vector3 target) {
        float moveSpeed = 9;
        if(myHitBox != null && myHitBox.myAtributes != null) {
            if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.7f) {
                moveSpeed = 15;
            }
            if(myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.4f) {
                moveSpeed = 22;
            }
        }
        // Duration scales with distance. For example, 18 units at speed 9 gives a 2 s tween, and
        // the coroutine waits exactly that long before stopping the smoke.
        var duration = Vector3.Distance(transform.position, target) / moveSpeed;
        StartCoroutine("SmokeSpawn");
        transform.DOMove(target, duration).SetEase(Ease.InOutSine);
        yield return gameTime.WaitForSeconds(duration);
        StopCoroutine("SmokeSpawn");

        FacePoint(nearestPlayer.transform.position);
        yield return gameTime.WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Picks the room point farthest from target. It skips points in results and points within 6
    /// units of exclude, which is the boss's own position.
    /// </summary>
    public Vector3 GetFarthestPointFrom(Vector3 target, Vector3 exclude) {
        var maxDistance = 0f;
        // If no point qualifies, the boss's own transform is returned and recorded, so the dash
        // has zero length.
        Transform selectedSide = transform;
        foreach(Transform t in roomPoints) {
            if(Vector3.Distance(t.transform.position, target) > maxDistance) {
                if(results == null || !results.Contains(t)) {
                    if(Vector3.Distance(t.transform.position, exclude) > 6) {
                        maxDistance = Vector3.Distance(t.transform.position, target);
                        selectedSide = t;
                    }
                }
            }
        }

        if(results == null) {
            results = new List<Transform>();
        }
        results.Add(selectedSide);
        // Trims the history to three entries by dropping the oldest, so a point becomes eligible
        // again after three other picks.
        if(results.Count > 3) {
            results.RemoveAt(0);
        }
        return selectedSide.position;
    }

    public override void GotHit(Atributes hitObject) {
        GotHitSound(hitObject);
    }

    /// <summary>
    /// Empty override, so hits never knock this boss back.
    /// </summary>
    public override void GotHitBounceBack (Atributes hitObject) {

    }

    /// <summary>
    /// Kills the movement tween and zeroes physics delta so the body stays put while it explodes.
    /// </summary>
    public override IEnumerator DeathAnimation(Atributes hitObject) {
        if(deltaTween != null) {
            deltaTween.Kill(false);
        }
        myPhysics.delta = Vector3.zero;

        // NextPhase deactivates this object after 0.2 s. That also stops the endless flicker loop
        // below, since a disabled object's coroutines stop.
        StartCoroutine("NextPhase");
        while(true) {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);

            // Every 0.1 s an explosion spawns at a random point inside the hit box collider.
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one).transform.position = PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>());
        }
    }

    IEnumerator NextPhase() {
        yield return gameTime.WaitForSeconds(0.2f);
        gameObject.SetActive(false);
        bossPhase2.SetActive(true);
    }
}
