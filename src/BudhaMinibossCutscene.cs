/*
 * Runs a minion miniboss fight: a quarter second after loading, it either shows the room as
 * already cleared or activates every minion with health that depends on the game mode. The first
 * collision on layer 10 starts the Cutscene coroutine. It freezes and gathers the players, pans
 * the camera to the doors, plays the minion intros and closes the doors, then pans back and starts
 * boss music. It then loops forever through jumps, lasers, spin attacks and enemy waves. Each
 * choice in the loop comes from the combined health of all minions, read by LowLife, RestoreSpeed
 * and CheckSpawnEnemies. OpenFinalDoor records the defeat in save data and runs the exit sequence.
 */
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class BudhaMinibossCutscene : MonoBehaviour
{
    public Transform cameraTargetPosition;
    public Transform cameraTargetPosition2;

    public Transform doorsParent;

    public BuddhaMinion[] minions;

    public GameObject positionsParent;
    public Transform collidersParent;

    public GameObject bossCameraBounds;
    public GameObject defaultCameraBounds;

    public GameObject upLevelArea;
    public GameObject downLevelArea;
    public GameObject rightLevelArea;
    public GameObject leftLevelArea;

    public bool deathAnimation;
    public SpriteRenderer whiteFlash;

    [EventRef]
    public string swordSeathClip;
    [EventRef]
    public string bossMusic;

    public EnemyHitBox[] myHitBoxes;
    public GameObject corpses;

    /// <summary>
    /// Set once when the fight begins and never cleared here, so later collisions do nothing.
    /// </summary>
    bool battleStarted;
    public GameObject[] enemyList;

    public Transform wave1;
    public Transform wave2;
    public Transform wave3;
    public Transform wave4;

    public GameObject[] minecartsToDisappear;

    // Start is called before the first frame update
    System.Collections.IEnumerator Start()
    {
        // Start is a coroutine, so the save-data check runs only after a quarter second of game
        // time.
        yield return gameTime.WaitForSeconds(.25f);

        // OpenFinalDoor adds this flag. When it is present, the room loads as cleared: corpses are
        // shown, and the trigger colliders are hidden so the fight cannot start again.
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("GardenMiniBossDefeated"))
        {
            corpses.SetActive(true);
            collidersParent.gameObject.SetActive(false);

            DeactivateAllBosses();
        }
        else
        {
            ActivateAllBosses();
        }
    }

    public void ActivateAllBosses()
    {
        // Health is assigned before each minion is activated.
        for (int i = 0; i < minions.Length; i++)
        {
            if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
            {
                // The main story gets less health per minion than other modes, 150 against 180. LowLife,
                // RestoreSpeed and CheckSpawnEnemies all read totalLife, so their thresholds scale
                // with this value.
                minions[i].myHitBox.GetComponent<Atributes>().totalLife = 150;
            }
            else
            {
                minions[i].myHitBox.GetComponent<Atributes>().totalLife = 180;
            }

            minions[i].gameObject.SetActive(true);
        }
    }

    public void DeactivateAllBosses()
    {
        for (int i = 0; i < minions.Length; i++)
        {
            minions[i].gameObject.SetActive(false);
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (battleStarted)
            return;

        //PLAYER
        if (collision.transform.gameObject.layer == 10)
        {
            // Stops every coroutine on this component, including Start if it is still in its
            // delay.
            StopAllCoroutines();
            // Hiding the trigger colliders stops any further collision callbacks from them.
            collidersParent.gameObject.SetActive(false);

            battleStarted = true;
            // The coroutine is started by name, with the triggering player as its argument.
            // StopAllCoroutines in EveryMinionDead is what ends it.
            StartCoroutine("Cutscene", collision.transform.gameObject);
        }
    }

    System.Collections.IEnumerator Cutscene(GameObject currentPlayer)
    {
        if (FmodMusicController.instance != null)
        {
            FmodMusicController.instance.StopMusic(true);
        }

        LevelController.instance.duringBoss = true;

        PlayersManager.instance.StopAllPlayers(false);

        PlayerInfo.cutscene = true;
        // Moves every player to the position of the player who triggered the fight.
        Helpers.instance.TeleportAllPlayersTo(currentPlayer.transform.position, 0, 1);
        yield return gameTime.WaitForSeconds(.1f);

        CameraSystem.instance.scriptedMovement = true;

        // Saves the camera's position so the cutscene can return to it later.
        Vector3 c = CameraSystem.instance.myTransform.position;
        Vector3 t = cameraTargetPosition.position;

        t = cameraTargetPosition.position;
        // The camera stays at z -15, and the target is clamped to the camera's bounds before the
        // pan.
        t.z = -15;
        t = CameraSystem.instance.ClampPosition(t);

        // SetUpdate(true) lets the DOTween pan ignore Time.timeScale.
        CameraSystem.instance.myTransform.DOMove(t, .4f).SetEase(Ease.InOutCubic).SetUpdate(true);

        yield return gameTime.WaitForSeconds(.75f);

        // Each minion joins LevelController's music list, drops its current animation, plays its
        // intro and gets its hit box switched on.
        foreach (BuddhaMinion minion in minions)
        {
            minion.combatMusicType = CombatMusic.Regular;
            LevelController.instance.enemiesActivatingMusic.Add(minion);
            minion.myAnimator.StopAllAnimations();
            minion.myAnimator.PlayAnimationOnce("Intro");
            minion.ActivateHitBox();
        }

        AudioController.Play(swordSeathClip, 1f, 1f);

        yield return gameTime.WaitForSeconds(.75f);

        LevelController.playerInteractedWithScene = true;

        // Each child of doorsParent is expected to carry a BarrierDoor.
        for (int i = 0; i < doorsParent.childCount; i++)
        {
            doorsParent.GetChild(i).GetComponent<BarrierDoor>().CloseDoorCaller();
        }

        yield return gameTime.WaitForSeconds(.75f);

        AudioController.Play(GlobalGameManager.instance.gameSounds.enemyAppearSound, 1f, 1f);

        yield return gameTime.WaitForSeconds(.75f);

        // Pans back to the camera position saved before the cutscene.
        t = c;
        t.z = -15;
        t = CameraSystem.instance.ClampPosition(t);

        CameraSystem.instance.myTransform.DOMove(t, .8f).SetEase(Ease.InOutCubic).SetUpdate(true);

        yield return gameTime.WaitForSeconds(.75f);

        if (FmodMusicController.instance != null)
        {
            FmodMusicController.instance.PlayMusic(bossMusic);
        }

        CameraSystem.instance.scriptedMovement = false;
        PlayerInfo.cutscene = false;
        // Enables the object that holds the minions' shared path animation.
        positionsParent.gameObject.SetActive(true);

        // The first cycle runs at once: speed is set from health, minions jump, and the boss
        // camera bounds replace the default ones.
        RestoreSpeed();
        MinionsJump();
        SetBossCameraBounds();

        yield return gameTime.WaitForSeconds(3);

        // The loop has no exit. It runs until the coroutines on this component are stopped, for
        // example by EveryMinionDead. One pass is: jump; a spin attack if below half health; a
        // wave if a threshold is crossed; a laser; a second laser unless combat assist is on; then
        // a final spin attack.
        while (true)
        {
            RestoreSpeed();
            MinionsJump();

            // Below half of combined health, each pass adds an extra spin attack after 1.5
            // seconds, with the path paused for 2 seconds.
            if (LowLife())
            {
                yield return gameTime.WaitForSeconds(1.5f);
                MinionsAttack();

                // Yielding an IEnumerator makes Unity run PauseMovementFor as a nested coroutine
                // and wait for it to finish.
                yield return PauseMovementFor(2);
            }
            else
            {
                yield return gameTime.WaitForSeconds(3);
            }

            if (CheckSpawnEnemies())
            {
                // Waits for the whole spawn sequence, about 1.1 seconds, before the minions jump
                // again.
                yield return SpawnEnemies();
                MinionsJump();

                yield return gameTime.WaitForSeconds(3);
            }

            MinionsLaser();
            yield return PauseMovementFor(2);

            MinionsJump();

            // With combat assist, the second laser volley and its pause are replaced by a plain
            // 3-second wait.
            if (Helpers.instance.GetPlayerData().combatAssist)
            {
                yield return gameTime.WaitForSeconds(3);
            }
            else
            {
                yield return gameTime.WaitForSeconds(1.5f);
                MinionsLaser();

                yield return PauseMovementFor(2);

                MinionsJump();
                yield return gameTime.WaitForSeconds(2.5f);
            }

            MinionsAttack();

            yield return PauseMovementFor(2);
        }
    }

    /// <summary>
    /// Stops the path animation for the given time. Afterwards it recomputes speed from current
    /// health instead of restoring the earlier value, so the path can resume faster.
    /// </summary>
    System.Collections.IEnumerator PauseMovementFor(float seconds)
    {
        positionsParent.GetComponent<Animation>()["BuddhaMinionPositionsCutscene"].speed = 0;
        yield return gameTime.WaitForSeconds(seconds);
        RestoreSpeed();
    }

    public void SetBossCameraBounds()
    {
        // Only bossCameraBounds is null-checked. defaultCameraBounds must be set whenever boss
        // bounds are.
        if (bossCameraBounds != null)
        {
            bossCameraBounds.gameObject.SetActive(true);
            defaultCameraBounds.gameObject.SetActive(false);
        }
    }

    public void ResetCameraBounds()
    {
        if (bossCameraBounds != null)
        {
            bossCameraBounds.gameObject.SetActive(false);
            defaultCameraBounds.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true only when no minion is alive; an empty array also gives true. A true result
    /// also stops all coroutines here, which ends the fight loop and any spawn in progress.
    /// </summary>
    public bool EveryMinionDead()
    {
        bool alive = false;

        foreach (BuddhaMinion item in minions)
        {
            if (!item.dead)
                alive = true;
        }

        if (alive)
            return false;

        StopAllCoroutines();
        return true;
    }

    /// <summary>
    /// Sums health over every minion, dead ones included, and returns true below 50%. With a total
    /// of 450, that is below 225.
    /// </summary>
    public bool LowLife()
    {
        float totalLife = 0;
        float currentLife = 0;

        foreach (BuddhaMinion minion in minions)
        {
            totalLife += minion.myHitBox.myAtributes.totalLife;
            currentLife += minion.myHitBox.myAtributes.life;
        }

        if (currentLife < totalLife * .5f)
            return true;

        return false;
    }

    public void DeactivateEnemies()
    {
        foreach (GameObject item in enemyList)
        {
            // Each enemy is moved 1000 units up before all of them are disabled together.
            item.transform.position += Vector3.up * 1000;
        }

        Helpers.instance.EnableOrDisableObjects(enemyList, false);
    }

    public void RestoreSpeed()
    {
        float totalLife = 0;
        float currentLife = 0;

        foreach (BuddhaMinion minion in minions)
        {
            totalLife += minion.myHitBox.myAtributes.totalLife;
            currentLife += minion.myHitBox.myAtributes.life;
        }

        float s = 1;
        float s2 = 5;

        // Below 75% of combined health the path animation runs 1.3x faster and minion speed goes
        // from 5 to 6. For example, with a total of 450 in the main story, this starts below 337.5.
        if (currentLife < totalLife * .75f)
        {
            s = 1.3f;
            s2 = 6f;
        }

        positionsParent.GetComponent<Animation>()["BuddhaMinionPositionsCutscene"].speed = s;

        foreach (BuddhaMinion item in minions)
        {
            item.speed = s2;
        }
    }

    /// <summary>
    /// Four thresholds each pair with a wave, and a wave that is already active counts as used. The
    /// checks are independent: at 60% with only wave1 active, the wave2 check returns true. With a
    /// total of 450, the limits are 405, 315, 157.5 and 90.
    /// </summary>
    public bool CheckSpawnEnemies()
    {
        float totalLife = 0;
        float currentLife = 0;

        foreach (BuddhaMinion minion in minions)
        {
            totalLife += minion.myHitBox.myAtributes.totalLife;
            currentLife += minion.myHitBox.myAtributes.life;
        }

        if (currentLife < totalLife * .9f && !wave1.gameObject.activeInHierarchy)
            return true;

        if (currentLife < totalLife * .7f && !wave2.gameObject.activeInHierarchy)
            return true;

        if (currentLife < totalLife * .35f && !wave3.gameObject.activeInHierarchy)
            return true;

        // The fourth wave spawns only on Hard difficulty or outside the main story.
        if (Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard || Helpers.instance.GetPlayerData().gameType != GameType.MainStory)
        {
            if (currentLife < totalLife * .2f && !wave4.gameObject.activeInHierarchy)
                return true;
        }

        return false;
    }

    public System.Collections.IEnumerator SpawnEnemies()
    {
        // The path is frozen while the minions cast.
        positionsParent.GetComponent<Animation>()["BuddhaMinionPositionsCutscene"].speed = 0;

        bool atLeastOneMinionAvailable = false;
        foreach (BuddhaMinion minion in minions)
        {
            // Stunned or dead minions are skipped both when casting and when cancelling.
            if (minion.myHitBox.stunned || minion.dead)
                continue;

            atLeastOneMinionAvailable = true;

            minion.StopAllCoroutines();

            // Both sounds play once for each available minion, so they stack with more casters.
            AudioController.Play(GlobalGameManager.instance.gameSounds.buddhaMinionMagicVoice, 1f, 1f);
            AudioController.Play(swordSeathClip, 1f, 1f);

            minion.myAnimator.PlayAnimationOnce("PrepareAttack");
        }

        yield return gameTime.WaitForSeconds(.5f);

        // If every minion is stunned or dead, no wave appears and the threshold stays unmet. The
        // next pass of the loop tries again.
        if (atLeastOneMinionAvailable)
        {
            // The chain activates only the first inactive wave in order, so each call adds at most
            // one wave. A large drop in health is covered over several passes.
            if (!wave1.gameObject.activeInHierarchy)
            {
                wave1.gameObject.SetActive(true);
            }
            else if (!wave2.gameObject.activeInHierarchy)
            {
                wave2.gameObject.SetActive(true);
            }
            else if (!wave3.gameObject.activeInHierarchy)
            {
                wave3.gameObject.SetActive(true);
            }
            else if (!wave4.gameObject.activeInHierarchy)
            {
                wave4.gameObject.SetActive(true);
            }
        }

        yield return gameTime.WaitForSeconds(.1f);

        foreach (BuddhaMinion minion in minions)
        {
            if (minion.myHitBox.stunned || minion.dead)
                continue;

            minion.StopAllCoroutines();
            minion.myAnimator.PlayAnimationOnce("CancelAttack");
        }

        yield return gameTime.WaitForSeconds(.5f);
        // Resumes the path at the speed the current health calls for.
        RestoreSpeed();
    }

    /// <summary>
    /// Restarts AttackCycle by name on every minion that is neither stunned nor dead, cutting off
    /// whatever coroutine it was running.
    /// </summary>
    public void MinionsJump()
    {
        foreach (BuddhaMinion minion in minions)
        {
            if (minion.myHitBox.stunned || minion.dead)
                continue;

            minion.StopAllCoroutines();
            minion.StartCoroutine("AttackCycle");
        }
    }

    /// <summary>
    /// Unlike MinionsJump, this has no stunned or dead filter. Each minion gets its index in the
    /// array: 0, 1, 2 and so on.
    /// </summary>
    public void MinionsLaser()
    {
        int i = 0;
        foreach (BuddhaMinion minion in minions)
        {
            minion.FireLaserCaller(i);
            i++;
        }
    }

    /// <summary>
    /// Called for every minion, with no stunned or dead filter here.
    /// </summary>
    public void MinionsAttack()
    {
        foreach (BuddhaMinion minion in minions)
        {
            minion.SpinAttackCaller();
        }
    }

    public void OpenFinalDoor()
    {
        // Start reads this flag on later loads to show the room as cleared.
        Helpers.instance.GetPlayerData().dataStrings.Add("GardenMiniBossDefeated");
        StartCoroutine(OpenFinalDoorCoroutine());
    }

    public System.Collections.IEnumerator OpenFinalDoorCoroutine()
    {
        LevelController.instance.playerInvencible = true;
        PlayersManager.instance.StopAllPlayers(false);

        PlayerInfo.cutscene = true;
        CameraSystem.instance.scriptedMovement = true;

        // Saves the camera position so it can return after showing the doors.
        Vector3 startingPos = CameraSystem.instance.myTransform.position;
        Vector3 t = cameraTargetPosition.position;

        t = cameraTargetPosition.position;
        t.z = -15;
        t = CameraSystem.instance.ClampPosition(t);

        // Boss rush progress goes up in every game mode.
        Helpers.instance.GetPlayerData().bossRushProgress++;

        // The camera pans to the doors only in the main story. In other modes the camera stays put and
        // the doors open off the usual view.
        if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            CameraSystem.instance.myTransform.DOMove(t, .4f).SetEase(Ease.InOutCubic).SetUpdate(true);
        }

        // This wait runs in every mode, matching the 0.4-second pan in the main story.
        yield return gameTime.WaitForSeconds(.4f);

        foreach (GameObject item in minecartsToDisappear)
        {
            item.gameObject.SetActive(false);
        }

        for (int i = 0; i < doorsParent.childCount; i++)
        {
            doorsParent.GetChild(i).GetComponent<BarrierDoor>().OpenDoorCaller();
        }

        // The main story holds on the opening doors for 2.5 seconds; other modes wait 1 second.
        if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            yield return gameTime.WaitForSeconds(2.5f);
        }
        else
        {
            yield return gameTime.WaitForSeconds(1f);
        }

        // The return target is the camera position saved before the pan, clamped the same way.
        t = startingPos;
        t.z = -15;
        t = CameraSystem.instance.ClampPosition(t);

        //camera movement towards normal space
        if (Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            CameraSystem.instance.myTransform.DOMove(t, .8f).SetEase(Ease.InOutCubic).SetUpdate(true);

            yield return gameTime.WaitForSeconds(.75f);
        }

        if (FmodMusicController.instance != null)
        {
            // Room music replaces the boss music.
            FmodMusicController.instance.PlayRoomMusic();
        }

        LevelController.instance.duringBoss = false;
        CameraSystem.instance.scriptedMovement = false;
        PlayerInfo.cutscene = false;

        // The DistressSignal quest is completed and a popup is queued only if the quest exists and
        // is not yet completed.
        if (Helpers.instance.GetQuestData("DistressSignal") != null && !Helpers.instance.GetQuestData("DistressSignal").completed)
        {
            Helpers.instance.GetQuestData("DistressSignal").CompleteQuest();
            NewQuestPopupManager.instance.questPopupRow.Add(new NewQuestPopupRowItem("DistressSignal", QuestPopupType.QuestCompleted, 2));
        }
    }
}
