/*
 * Runs the two-phase final battle once FinalBoss2Trigger.seenThisCutscene turns true. In phase
 * one, Phase1Loop brings out the controllers in myControllers one at a time, each starting where
 * the last one left. AssignBG fades the matching background in and the previous one out, and sets
 * music parameters, while MiniDarkMonsterSpawn adds minions. Damage draws every hit from one
 * shared myAtributes pool. The first time the pool empties, phaseTwo is set and Phase1Loop hands
 * over to Phase2Loop, which refills the pool and alternates two boss pairs. The second emptying
 * ends the battle, and EndingCutscene loads the next room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossController : PseudoSingleton<FinalBossController>
{
    public bool phaseTwo = false;
    public int[] phasesLife;
    Atributes myAtributes;

    public GameObject lightBall;
    public EnemyController[] myControllers;

    public EnemyController factoryBoss, museumBoss, aquariumBoss, gardenBoss;

    public GameObject factoryBGParent, museumBGParent, aquariumBGParent, gardenBGParent, gardenAquariumBGParent, museumFactoryBGParent;
    public SpriteRenderer[] factoryBGSprites,
        museumBGSprites,
        aquariumBGSprites,
        gardenBGSprites,
        gardenAquariumBGSprites,
        museumFactoryBGSprites;

    /// <summary>
    /// Filled by GetOriginalBGColors. Fades keep each sprite's RGB and only lerp alpha between zero
    /// and the alpha stored here.
    /// </summary>
    private Color[] factoryBGColors, museumBGColors, aquariumBGColors, gardenBGColors, gardenAquariumBGColors, museumFactoryBGColors;

    /// <summary>
    /// Must run before any ShowBG or HideBG, which index these arrays in step with the sprite
    /// arrays; Start calls it first.
    /// </summary>
    public void GetOriginalBGColors()
    {
        int i = 0;
        factoryBGColors = new Color[factoryBGSprites.Length];
        foreach (SpriteRenderer spr in factoryBGSprites)
        {
            factoryBGColors[i] = factoryBGSprites[i].color;
            i++;
        }

        i = 0;
        museumBGColors = new Color[museumBGSprites.Length];
        foreach (SpriteRenderer spr in museumBGSprites)
        {
            museumBGColors[i] = museumBGSprites[i].color;
            i++;
        }

        i = 0;
        aquariumBGColors = new Color[aquariumBGSprites.Length];
        foreach (SpriteRenderer spr in aquariumBGSprites)
        {
            aquariumBGColors[i] = aquariumBGSprites[i].color;
            i++;
        }

        i = 0;
        gardenBGColors = new Color[gardenBGSprites.Length];
        foreach (SpriteRenderer spr in gardenBGSprites)
        {
            gardenBGColors[i] = gardenBGSprites[i].color;
            i++;
        }

        i = 0;
        gardenAquariumBGColors = new Color[gardenAquariumBGSprites.Length];
        foreach (SpriteRenderer spr in gardenAquariumBGSprites)
        {
            gardenAquariumBGColors[i] = gardenAquariumBGSprites[i].color;
            i++;
        }

        i = 0;
        museumFactoryBGColors = new Color[museumFactoryBGSprites.Length];
        foreach (SpriteRenderer spr in museumFactoryBGSprites)
        {
            museumFactoryBGColors[i] = museumFactoryBGSprites[i].color;
            i++;
        }
    }

    private IEnumerator ShowBG(SpriteRenderer[] bgSprites, Color[] originalColors, GameObject bgParent)
    {
        // Waits while the parent is still active, so a fade-in of a background that HideBG is
        // still fading out starts only after HideBG deactivates it.
        while (bgParent != null && bgParent.gameObject.activeInHierarchy == true)
        {
            yield return null;
        }

        // Alpha is zeroed before the parent is activated, so the background appears fully
        // transparent at first.
        int i = 0;
        foreach (SpriteRenderer spr in bgSprites)
        {
            Color color = originalColors[i];
            spr.color = new Color(color.r, color.g, color.b, 0f);
            i++;
        }
        if (bgParent != null)
        {
            bgParent.gameObject.SetActive(true);
        }

        // t counts game-time seconds. At t = 0.5, a sprite whose stored alpha is 0.8 gets alpha
        // 0.4. The loop stops once t reaches 1, so the fade lasts about one second.
        float t = 0;
        while (true)
        {
            t += gameTime.deltaTime;
            i = 0;
            if (t >= 1)
            {
                t = 1;
                break;
            }
            foreach (SpriteRenderer spr in bgSprites)
            {
                Color color = originalColors[i];
                var value = Mathf.Lerp(0f, color.a, t);
                spr.color = new Color(color.r, color.g, color.b, value);
                i++;
            }
            yield return null;
        }
    }

    private IEnumerator HideBG(SpriteRenderer[] bgSprites, Color[] originalColors, GameObject bgParent)
    {
        // With a null parent nothing fades. Otherwise alpha goes from the stored value to zero
        // over about one second, and then the parent is deactivated, which releases any ShowBG
        // waiting on it.
        if (bgParent != null)
        {
            float t = 0;
            while (true)
            {
                t += gameTime.deltaTime;
                int i = 0;
                if (t >= 1)
                {
                    t = 1;
                    break;
                }
                foreach (SpriteRenderer spr in bgSprites)
                {
                    Color color = originalColors[i];
                    var value = Mathf.Lerp(color.a, 0f, t);
                    spr.color = new Color(color.r, color.g, color.b, value);
                    i++;
                }
                yield return null;
            }

            bgParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unity runs this Start as a coroutine, checking the static flag every frame until either path
    /// of FinalBoss2Trigger sets it.
    /// </summary>
    public IEnumerator Start()
    {
        GetOriginalBGColors();
        while (FinalBoss2Trigger.seenThisCutscene == false)
        {
            yield return null;
        }
        // Started by name so that StopCoroutine can later stop them by the same names, as
        // Phase1Loop does when phase two starts.
        StartCoroutine("Phase1Loop");
        StartCoroutine("MiniDarkMonsterSpawn");
        PseudoSingleton<FmodMusicController>.instance.StopMusic();
    }
    private IEnumerator Phase1Loop()
    {
        // Each boss after the first is placed where the previous one was when it left. The loop
        // wraps from the last controller back to the first indefinitely.
        Vector3 initialPosition = myControllers[0].transform.position;

        bool firstScenario = true;
        while (true)
        {
            for (int i = 0; i < myControllers.Length; i++)
            {
                myControllers[i].transform.position = initialPosition;
                myControllers[i].gameObject.SetActive(true);
                // Only the first call passes true, which records the museum background as current
                // without fading it or setting music.
                AssignBG(myControllers[i], firstScenario);

                // The 0.3-second wait comes before the check, so a controller that has not set
                // finalBossAlreadyAppeared by then is passed over at once.
                yield return gameTime.WaitForSeconds(0.3f);
                while (myControllers[i].finalBossAlreadyAppeared)
                {
                    yield return gameTime.WaitForSeconds(0.05f);

                    // Damage sets phaseTwo when the pool first empties; this coroutine then starts
                    // Phase2Loop and stops the minion spawner and itself by name.
                    if (phaseTwo)
                    {
                        StartCoroutine("Phase2Loop");
                        StopCoroutine("MiniDarkMonsterSpawn");
                        StopCoroutine("Phase1Loop");
                    }
                }
                firstScenario = false;
                initialPosition = myControllers[i].transform.position;
            }
        }
    }

    public GameObject raquelFinalBossPortrait;
    public bool battleEnded = false;
    public SpriteAnimator raquelInGameSprite;
    private IEnumerator Phase2Cutscene()
    {
        yield return null;
    }
    private IEnumerator Phase2Loop()
    {
        yield return WaitUntilEveryBossDisappear();
        myAtributes.life = myAtributes.totalLife;

        yield return gameTime.WaitForSeconds(2);

        // Clears the dead flags left from phase one so these four bosses can fight again.
        museumBoss.dead = false;
        factoryBoss.dead = false;
        aquariumBoss.dead = false;
        gardenBoss.dead = false;
        bool phase2CutscenePassed = false;
        while (true)
        {
            // Damage ignores every hit while phaseTwo is set and this is still false, which covers
            // the gap between the pool emptying and this point.
            phaseTwoStarted = true;

            // The phase-two cutscene runs only on the first pass. The second check is then always
            // true, so every pass shows the museum and factory pair.
            if (!phase2CutscenePassed)
            {
                phase2CutscenePassed = true;
                yield return Phase2Cutscene();
            }
            if (phase2CutscenePassed)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("factorymuseum", 1f);
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("aquariumgarden", 0);
                // previousSprites refers to the background shown last, from phase one or the
                // previous pair.
                StartCoroutine(HideBG(previousSprites, previousColors, previousBGParent));
                StartCoroutine(ShowBG(museumFactoryBGSprites, museumFactoryBGColors, museumFactoryBGParent));
                previousBGParent = museumFactoryBGParent;
                previousColors = museumFactoryBGColors;
                previousSprites = museumFactoryBGSprites;
                museumBoss.transform.position = boss1Pos.position;
                factoryBoss.transform.position = boss2Pos.position;
                museumBoss.gameObject.SetActive(true);
                factoryBoss.gameObject.SetActive(true);
            }

            // Each pair fights for 25 seconds, then the loop waits for both to disappear before
            // the next pair. The museum-factory and garden-aquarium pairs alternate until the
            // battle ends.
            yield return gameTime.WaitForSeconds(25);

            yield return WaitUntilEveryBossDisappear();

            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("factorymuseum", 0f);
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("aquariumgarden", 1f);
            StartCoroutine(HideBG(previousSprites, previousColors, previousBGParent));
            StartCoroutine(ShowBG(gardenAquariumBGSprites, gardenAquariumBGColors, gardenAquariumBGParent));
            previousBGParent = gardenAquariumBGParent;
            previousColors = gardenAquariumBGColors;
            previousSprites = gardenAquariumBGSprites;
            gardenBoss.transform.position = boss1Pos.position;
            aquariumBoss.transform.position = boss2Pos.position;
            gardenBoss.gameObject.SetActive(true);
            aquariumBoss.gameObject.SetActive(true);

            yield return gameTime.WaitForSeconds(25);

            yield return WaitUntilEveryBossDisappear();
        }
    }
    /// <summary>
    /// Asks every controller to stop after its next attack, then checks every 0.2 seconds until
    /// each active one is waitingToDisappear. Inactive controllers count as done, and an empty
    /// array ends the wait at once.
    /// </summary>
    private IEnumerator WaitUntilEveryBossDisappear()
    {
        foreach (EnemyController controller in myControllers)
        {
            controller.stopAfterNextAttack = true;
        }
        while (true)
        {
            bool allActivesInvisible = true;
            foreach (EnemyController controller in myControllers)
            {
                controller.stopAfterNextAttack = true;
                if (controller.gameObject.activeInHierarchy && !controller.waitingToDisappear)
                {
                    allActivesInvisible = false;
                }
            }
            if (allActivesInvisible)
                break;
            yield return gameTime.WaitForSeconds(0.2f);
        }
        foreach (EnemyController controller in myControllers)
        {
            if (controller.gameObject.activeInHierarchy && controller.finalBossAlreadyAppeared)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fb1SecondPhaseSwap, 1.5f, 1f);
                // Started on the controller itself, so the disappear sequence runs as that
                // controller's coroutine rather than this component's.
                controller.StartCoroutine(controller.FinalBossDisappear());
            }
        }
        // The two waits give 1.2 seconds to the disappear sequences before the caller continues.
        yield return gameTime.WaitForSeconds(0.6f);
        yield return gameTime.WaitForSeconds(0.6f);
    }
    /// <summary>
    /// The background shown last. Each swap hides it and then stores the one it shows.
    /// </summary>
    GameObject previousBGParent;
    Color[] previousColors;
    SpriteRenderer[] previousSprites;
    public void AssignBG(EnemyController bossObject, bool firstScenario = false)
    {
        if (firstScenario == true)
        {
            previousBGParent = museumBGParent;
            previousColors = museumBGColors;
            previousSprites = museumBGSprites;
            return;
        }

        // If bossObject matches none of the four bosses, the previous background still fades out
        // but these fields stay unchanged, so the next call fades the same one again.
        if (previousBGParent != null)
        {
            StartCoroutine(HideBG(previousSprites, previousColors, previousBGParent));
        }

        if (bossObject == aquariumBoss)
        {
            // Each branch zeroes the four phase-one music parameters before raising its own, so
            // only one of them is at 1.
            StopAllMusicParameters();
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("aquarium", 1f);
            StartCoroutine(ShowBG(aquariumBGSprites, aquariumBGColors, aquariumBGParent));
            previousBGParent = aquariumBGParent;
            previousColors = aquariumBGColors;
            previousSprites = aquariumBGSprites;
        }

        if (bossObject == gardenBoss)
        {
            StopAllMusicParameters();
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("garden", 1f);
            StartCoroutine(ShowBG(gardenBGSprites, gardenBGColors, gardenBGParent));
            previousBGParent = gardenBGParent;
            previousColors = gardenBGColors;
            previousSprites = gardenBGSprites;
        }

        if (bossObject == factoryBoss)
        {
            StopAllMusicParameters();
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("factory", 1f);
            StartCoroutine(ShowBG(factoryBGSprites, factoryBGColors, factoryBGParent));
            previousBGParent = factoryBGParent;
            previousColors = factoryBGColors;
            previousSprites = factoryBGSprites;
        }

        if (bossObject == museumBoss)
        {
            StopAllMusicParameters();
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("museum", 1f);
            StartCoroutine(ShowBG(museumBGSprites, museumBGColors, museumBGParent));
            previousBGParent = museumBGParent;
            previousColors = museumBGColors;
            previousSprites = museumBGSprites;
        }
    }

    /// <summary>
    /// The phase-two parameters "factorymuseum" and "aquariumgarden" are left untouched.
    /// </summary>
    public void StopAllMusicParameters()
    {
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("aquarium", 0f);
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("garden", 0f);
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("factory", 0f);
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("museum", 0f);
    }

    public GameObject rotatingBalls, rotatingBalls2, rotatingBalls3;
    public GameObject disappearParticles;
    /// <summary>
    /// Freezes every active, living controller: stops its coroutines and tween, zeroes its movement
    /// delta, and starts a flash owned by this component.
    /// </summary>
    public void StopAllBosses()
    {
        foreach (EnemyController enemyController in myControllers)
        {
            if (enemyController.gameObject.activeInHierarchy && !enemyController.dead)
            {
                enemyController.StopAllCoroutines();
                if (enemyController.deltaTween != null)
                    enemyController.deltaTween.Kill();
                enemyController.myPhysics.delta = Vector3.zero;
                enemyController.PlayIdleAnimation();
                StartCoroutine(FlashBossSprite(enemyController));
            }
        }
    }
    public ParticleSystem thunderParticles;
    public GameObject finalOverlay;
    public Transform boss1Pos;
    public Transform boss2Pos;
    /// <summary>
    /// Stops whatever coroutines dead controllers still run. EndingCutscene calls this 6.5 seconds
    /// after it starts.
    /// </summary>
    public void StopExplosions()
    {
        foreach (EnemyController enemyController in myControllers)
        {
            if (enemyController.dead == true)
                enemyController.StopAllCoroutines();
        }
    }

    private IEnumerator FlashBossSprite(EnemyController boss)
    {
        while (true)
        {
            // Ends once the boss is deactivated; until then it toggles the renderer every 0.03
            // seconds.
            if (!boss.gameObject.activeInHierarchy)
                yield break;
            boss.myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.03f);
            boss.myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.03f);
        }
    }

    bool phaseTwoStarted = false;
    public void Damage(int value, Atributes hitObject, EnemyController myEnemyController)
    {
        // After the battle ends, and in the gap before Phase2Loop sets phaseTwoStarted, hits
        // change nothing.
        if (battleEnded)
            return;
        if (phaseTwo && !phaseTwoStarted)
            return;
        // Example: with life 10, a hit of 4 leaves 6. A later hit of 7 leaves -1, calls OnDeath on
        // the hit controller and, in phase one, sets phaseTwo.
        myAtributes.life -= value;

        if (myAtributes.life <= 0)
            myEnemyController.OnDeath(hitObject);

        // A second emptying ends the fight. battleEnded makes later hits return early, so
        // EndingCutscene starts only once.
        if (phaseTwo && phaseTwoStarted && myAtributes.life <= 0)
        {
            PseudoSingleton<LevelController>.instance.playerInvencible = true;
            battleEnded = true;
            StopAllBosses();
            StartCoroutine("EndingCutscene");
        }

        // Set after the ending check, so the hit that first empties the pool cannot also end the
        // battle.
        if (myAtributes.life <= 0)
            phaseTwo = true;

        if (myAtributes.totalLife < 0)
            myAtributes.totalLife = 0;

        EnemyLifeBarPool.instance.ApplyLifeBar(myAtributes, true, 5f);
    }

    /// <summary>
    /// Its waits add up to 9.5 seconds before the room loads.
    /// </summary>
    private IEnumerator EndingCutscene()
    {
        yield return gameTime.WaitForSeconds(1.5f);
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        Time.timeScale = 1;

        yield return gameTime.WaitForSeconds(2.5f);


        finalOverlay.gameObject.SetActive(true);
        PseudoSingleton<FmodMusicController>.instance.StopMusic();

        yield return gameTime.WaitForSeconds(2.5f);
        StopExplosions();

        yield return gameTime.WaitForSeconds(3);

        PseudoSingleton<MapManager>.instance.LoadRoom("FinalBoss2Room", true);
    }

    public EnemyController[] miniDarkMonsters;
    public Transform[] spawnPoints;
    private IEnumerator MiniDarkMonsterSpawn()
    {
        while (true)
        {
            // Checks every 7 seconds and spawns at most one minion per check, and only while fewer
            // than 3 are active. With two active, one is added; with three, none. Dead minions are
            // never reused.
            yield return gameTime.WaitForSeconds(7);

            if (miniDarkMonstersActive() < 3) // Max active enemies
            {
                foreach (EnemyController enemyController in miniDarkMonsters)
                {
                    if (!enemyController.dead && !enemyController.gameObject.activeInHierarchy)
                    {
                        // Passes the spawn points, the first living player's position and
                        // playerObjects[1]'s position to GetFarthestPointFrom.
                        enemyController.transform.position = PseudoSingleton<Helpers>.instance.GetFarthestPointFrom(spawnPoints, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position, PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position);
                        enemyController.playSpawnAnimation = true;
                        enemyController.gameObject.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Counts minions that are both active and not dead.
    /// </summary>
    public int miniDarkMonstersActive()
    {
        int _miniDarkMonstersActive = 0;
        foreach (EnemyController enemyController in miniDarkMonsters)
        {
            if (!enemyController.dead && enemyController.gameObject.activeInHierarchy)
                _miniDarkMonstersActive += 1;
        }
        return _miniDarkMonstersActive;
    }
}
