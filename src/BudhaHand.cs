/*
 * Drives a floating hand enemy that keeps gravity at zero and moves by the velocity in
 * myPhysics.delta, applied each frame in Update after collision detection. OnEnable restarts
 * AttackCycle, a looping coroutine that picks a smash, a laser shot or a short movement coroutine
 * from the nearest player's distance and the hand's remaining life. Height is animated by one
 * DOTween tween held in heightTween, which each sequence kills before replacing and which the hit
 * and parry handlers kill so gravity can pull the hand down. The smash ends by making the Turret
 * children of circleFire fire. SpawnEnemies lifts the hand and spawns shadow enemies that keep a
 * reference back to it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class BudhaHand : EnemyController
{
    /// <summary>
    /// Each shadow made by SpawnShadowAt is added here. SpawnShadows stops trying new points once
    /// this holds two or more.
    /// </summary>
    [HideInInspector] public List<SamuraiEnemy> currentShadows = new List<SamuraiEnemy>();
    public BudhaController myBudhaController;

    public GameObject punchWarning;
    /// <summary>
    /// Start sets this to -50 and SpawnEnemies sets it to Time.time after the shadows appear.
    /// </summary>
    private float lastSpawnTime;
    /// <summary>
    /// Static, so it is shared by every BudhaHand and the 5-second laser cooldown in AttackCycle
    /// applies to all hands together.
    /// </summary>
    private static float lastLaserTime;
    /// <summary>
    /// Set to true after the first pass of AttackCycle. Each later restart from OnEnable then opens
    /// with a smash or an escape instead of a random delay.
    /// </summary>
    private bool firstTimePassed;
    public GameObject samuraiShadowPrefab;
    public SortingObject laserSpawnPoint;

    private Coroutine laserAimLineCoroutine;
    [EventRef] public string preFireSound;
    [EventRef] public string handSmashSound;
    public LineRenderer laserAimLine;

    public SpriteRenderer laserBallSprite;

    /// <summary>
    /// Only one tween writes myPhysics.height at a time. Every height animation kills this one
    /// before it assigns a new one.
    /// </summary>
    private Tween heightTween;

    public Transform circleFire;

    /// <summary>
    /// Holds the delta written in the last CirclePlayer frame. If delta differs after the yield,
    /// the circling direction is flipped.
    /// </summary>
    private Vector3 previousDelta;
    
    public override void OnEnable()
    {
        base.OnEnable();
        // Rotation is reset and the rotation axis disabled, so the hand sprite stays upright.
        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;
        // Stopping before starting keeps a re-enable from running two attack cycles at once.
        StopCoroutine("AttackCycle");
        StartCoroutine("AttackCycle");
        // Zero gravity keeps the hand at whatever height its tweens set. GotHit and GotParried
        // raise it to 60.
        myPhysics.gravity = 0;
    }

    public override void Start()
    {
        base.Start();

        deflectPlayerAttacks = false;

        // Only Idle is named; the jump-related animations are blanked.
        basicIdleAnimation = "Idle";
        basicJumpingAnimation = "";
        prepareJumpAnimation = "";
        landingAnimation = "";

        lastSpawnTime = -50;

        // Both speeds copy the base speed.
        basicJumpSpeed = speed;
        playerSearchSpeed = speed;
        myPhysics.CheckCurrentGround();
        myPhysics.SetSpritesAtHeight();
    }

    private void Update()
    {
        // Update order is: height delta, then collision detection on the current position, then
        // the move by delta scaled by gameTime.deltaTime. For example, a delta of (4,0,0) over 0.5
        // s of game time moves the hand 2 units.
        myPhysics.SetHeightDelta();
        myPosition = myTransform.position;
        DetectCollision(fast: false, ricochetWalls: false);
        myPosition += myPhysics.delta * gameTime.deltaTime;
        myTransform.position = myPosition;
    }

    public override void PlayIdleAnimation()
    {
        Debug.Log("Playing idle animation");
        myAnimator.StopAllAnimations();
        // The int overload of Random.Range excludes its upper bound, so the third argument is
        // drawn from 0 to 8.
        myAnimator.StartCoroutine(myAnimator.PlayAnimation("Idle",-1,Random.Range(0,9),1f, false, false));
    }

    public override IEnumerator AttackCycle()
    {
        followPlayer = true;

        PlayIdleAnimation();
        // Below half life and not on deep water, the cycle waits 0.5 s, smashes and jumps past the
        // escape. With totalLife 100, a life of 49 smashes, while 50 escapes first.
        if (firstTimePassed)
        {
            if (myHitBox.myAtributes.life < myHitBox.myAtributes.totalLife * 0.5f)
            {
                if (myPhysics.currentElevatedGround == null || !myPhysics.currentElevatedGround.deepWater)
                {
                    yield return gameTime.WaitForSeconds(0.5f);
                    yield return HandSmash();
                    goto endfirst;
                }
            }
            
            yield return EscapeFromPlayer();
        }

        endfirst:
        
        if(!firstTimePassed)yield return gameTime.WaitForSeconds(Random.value);//To prevent a fight starting with initial patterns to be the same
        
        firstTimePassed = true;
        FaceNearestPlayer();
        // Each pass runs a wall check and a 0.5 s wait, then an attack choice and a movement step,
        // then another 0.5 s. An extra 1 s is added at several points while more than three
        // enemies are activating music.
        while (true)
        {
            yield return CheckForWalls();
            yield return gameTime.WaitForSeconds(0.5f);
            
            if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 3)
            {
                yield return gameTime.WaitForSeconds(1);
            }
            
            if (PlayerInfo.AtLeastOnePlayerAlive())
            {
                // A smash needs the player within 7 units and no deep water underfoot. Otherwise a
                // laser fires only if more than 5 s have passed since any hand's last laser.
                // lastLaserTime starts at 0, so the first laser can come once Time.time passes 5.
                if (GetPlayerDistance() < 7 && (myPhysics.currentElevatedGround == null || !myPhysics.currentElevatedGround.deepWater))
                {
                    yield return HandSmash();
                    if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 3)
                    {
                        yield return gameTime.WaitForSeconds(1);
                    }
                }
                else if(Time.time>lastLaserTime+5)
                {
                    lastLaserTime = Time.time;
                    yield return HandLaser();
                }
            }
            
            // Movement bands: under 3 escapes, 3 to under 10 circles, over 10 approaches. A
            // distance of exactly 10 matches no branch, so that pass has no movement.
            if (GetPlayerDistance() < 3f)
            {
                yield return EscapeFromPlayer();
            }
            else if (GetPlayerDistance() < 10)
            {
                yield return CirclePlayer();
            }
            else if (GetPlayerDistance() > 10)
            {
                yield return GoToPlayer();
            }

            if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 3)
            {
                yield return gameTime.WaitForSeconds(1);
            }

            // The movement coroutines set followPlayer to false, so it is restored here.
            followPlayer = true;
            yield return gameTime.WaitForSeconds(0.5f);
        }
    }

    IEnumerator SpawnEnemies()
    {
        // Rises to height 3 over 1 s, shakes, spawns shadows, holds 1.5 s, then sinks back to 0.
        myPhysics.gravity = 0;
            
        if (heightTween != null)
        {
            heightTween.Kill();
        }

        heightTween = DOTween.To(() => myPhysics.height, x => myPhysics.height = x, 3, 1f)
            .SetEase(Ease.OutSine);
        // The tween only writes the height value, so sprites are repositioned after every frame
        // until it finishes.
        while (heightTween.IsPlaying())
        {
            yield return null;
            myPhysics.SetSpritesAtHeight();
        }

        yield return gameTime.WaitForSeconds(0.25f);
        
        //Shake
        myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.1f;
        // After the initial +0.1 offset, each of the 15 passes swings to -0.1 and back to +0.1,
        // taking about 1.05 s in all. The final -0.1 returns the sprite to rest.
        for (int i = 0; i < 15; i++)
        {
            myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.2f;
            yield return gameTime.WaitForSeconds(0.035f);
            myPhysics.objectSprite.transform.localPosition += Vector3.right * 0.2f;
            yield return gameTime.WaitForSeconds(0.035f);
        }
        myPhysics.objectSprite.transform.localPosition -= Vector3.right * 0.1f;

        yield return gameTime.WaitForSeconds(0.125f);
        
        SpawnShadows();
        lastSpawnTime = Time.time;
        
        yield return gameTime.WaitForSeconds(1.5f);

        Debug.Log("Ainda nessa coroutine");
        if (heightTween != null)
        {
            heightTween.Kill();
        }
        heightTween = DOTween.To(() => myPhysics.height, x => myPhysics.height = x, 0, 1f)
            .SetEase(Ease.OutSine);
        while (heightTween.IsPlaying())
        {
            yield return null;
            myPhysics.SetSpritesAtHeight();
        }
    }

    public void SpawnShadows()
    {
        // Candidate points are tried in order: 3 units right, 3 left, the hand's own position, 2
        // down and 2 up.
        List<Vector3> spawnPoints = new List<Vector3>();
        
        spawnPoints.Add(transform.position + Vector3.right*3);
        spawnPoints.Add(transform.position + Vector3.left*3);
        spawnPoints.Add(transform.position);
        spawnPoints.Add(transform.position + Vector3.down*2);
        spawnPoints.Add(transform.position + Vector3.up*2);

        foreach (var point in spawnPoints)
        {
            if (PossiblePoint(point))
            {
                SpawnShadowAt(point);
            }

            // The count is checked after each attempt. If the list already holds two shadows, one
            // more can still spawn at the first free point before the method returns.
            if (currentShadows.Count >= 2)
            {
                return;
            }
        }
    }

    public bool PossiblePoint(Vector3 position)
    {
        // A point counts as free only when HighestGroundHeight, called with 1.25 as the second
        // argument, returns exactly 0.
        return PseudoSingleton<Helpers>.instance.HighestGroundHeight(position, 1.25f) == 0;
    }

    public void SpawnShadowAt(Vector3 position)
    {
        var shadowX = Instantiate(samuraiShadowPrefab, null);

        shadowX.transform.position = position;
        // The shadow starts at this hand's current height, which is near 3 when called from
        // SpawnEnemies.
        shadowX.GetComponent<TopdownPhysics>().height = GetComponent<TopdownPhysics>().height;
        
        // The back-reference and list entry are set before the shadow is activated.
        shadowX.GetComponent<SamuraiEnemy>().budhaHand = this;
        currentShadows.Add(shadowX.GetComponent<SamuraiEnemy>());
        shadowX.gameObject.SetActive(true);
    }

    IEnumerator HandLaser()
    {
        myAnimator.StopAllAnimations();
        myAnimator.mySpriteRenderer.flipX = false;

        myAnimator.PlayAnimationOnce("PointUp");
        
        yield return gameTime.WaitForSeconds(0.25f);

        laserSpawnPoint.gameObject.SetActive(true);
        // The target is captured once, so the aim line and the projectile track this player even
        // if another one comes nearer.
        var currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        laserAimLineCoroutine = StartCoroutine(LaserAimLine(currentPlayer));
        yield return new WaitForSeconds(0.75f);
        
        // Ten flicker passes of about 0.032 s each. preFireSound plays on odd passes, five times
        // in all.
        for (int i = 0; i < 10; i++)
        {
            myAnimator.mySpriteRenderer.color = Color.red;
            laserAimLine.enabled = false;
            yield return new WaitForSeconds(0.016f);
            myAnimator.mySpriteRenderer.color = Color.white;
            laserAimLine.enabled = true;
            yield return new WaitForSeconds(0.016f);
            if (i % 2 == 1)
            {
                AudioController.Play(preFireSound);
            }
        }
        
        // The aim line is stopped and hidden before the projectile is released.
        StopCoroutine(laserAimLineCoroutine);
        laserAimLine.enabled = false;

        var laserX = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyLaser", false, laserSpawnPoint, false);
        // Unparenting lets the projectile move on its own instead of following the hand. It takes
        // its start height from the spawn point and travels at speed 35.
        laserX.transform.parent = null;
        laserX.GetComponent<LaserBallProjectile>().startingHeight = laserSpawnPoint.height;
        laserX.GetComponent<LaserBallProjectile>().target = currentPlayer;
        laserX.GetComponent<LaserBallProjectile>().speed = 35f;
        laserX.gameObject.SetActive(true);
        laserSpawnPoint.gameObject.SetActive(false);
        
        yield return gameTime.WaitForSeconds(2);
        myAnimator.StopAllAnimations();
        
        myAnimator.PlayAnimationOnce("PointDown");
    }

    IEnumerator LaserAimLine(SortingObject nearestPlayer)
    {
        laserAimLine.enabled = true;
        // The start point is set once, at the laser ball. Only the end point, 0.5 above the target
        // sprite, is updated each frame.
        laserAimLine.SetPosition(0, laserBallSprite.transform.position);
        while (true)
        {
            laserAimLine.SetPosition(1, nearestPlayer.objectSprite.transform.position+Vector3.up*0.5f);

            // When the player is higher on screen than the hand, the line gets sorting order -1,
            // and otherwise 1.
            if (nearestPlayer.objectSprite.transform.position.y > transform.position.y)
            {
                laserAimLine.sortingOrder = -1;
            }
            else
            {
                laserAimLine.sortingOrder = 1;
            }
            yield return null;
        }
    }

    IEnumerator HandSmash()
    {
        Debug.Log("Start hand smash");
        myPhysics.gravity = 0;
        
        myAnimator.StopAllAnimations();
        
        myAnimator.PlayAnimationOnce("CloseHand");

        if (heightTween != null)
        {
            heightTween.Kill();
        }

        // Rises to height 4 over 1 s with an OutBack overshoot. It then holds 0.4 s, tints red for
        // 0.06 s and drops to 0 in 0.35 s.
        heightTween = DOTween.To(() => myPhysics.height, x => myPhysics.height = x, 4, 1f)
            .SetEase(Ease.OutBack);
        
        float sound = Time.time;
        
        while (heightTween.IsPlaying())
        {
            // The warning fires 0.7 s into the rise. Adding 20 to the threshold moves it past the
            // end of the 1 s tween, so it fires once per smash.
            if (Time.time > sound + 0.7f)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fb2BallWarning, 1, 0.8f);
                punchWarning.gameObject.SetActive(true);
                punchWarning.transform.position = transform.position;
                // Unparented after placement, so the warning marker stays on that spot instead of
                // following the hand.
                punchWarning.transform.parent = null;
                sound += 20;
            }

            yield return null;
            myPhysics.SetSpritesAtHeight();
        }

        
        yield return gameTime.WaitForSeconds(0.4f);
        myAnimator.mySpriteRenderer.color = Color.red;
        yield return gameTime.WaitForSeconds(0.06f);
        
        if (heightTween != null)
        {
            heightTween.Kill();
        }

        heightTween = DOTween.To(() => myPhysics.height, x => myPhysics.height = x, 0, 0.35f)
            .SetEase(Ease.InBack);
        
        while (heightTween.IsPlaying())
        {
            yield return null;
            myPhysics.SetSpritesAtHeight();
        }

        myAnimator.mySpriteRenderer.color = Color.white;
        //Hitbox

        attacking = true;
        myHitBox.clashable = true;
        facingDirection = GetPlayerDirection();

        //Adding some extra time because sprites and hitboxes are not syncronized with physics
        yield return gameTime.WaitForSeconds(0.03f);

        attacking = false;
        myHitBox.clashable = false;
        myAnimator.mySpriteRenderer.color = Color.white;
        
        FireLaser();

        PseudoSingleton<CameraSystem>.instance.startShake(10,7);
        var smoke = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        smoke.PlaySmoke(Helpers.Get8AxisDirection(Vector3.right));
        // Each smoke puff is played in one direction and offset 0.2 toward the opposite side.
        smoke.transform.position+=Vector3.left*0.2f;
        var smoke2 = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.dynamicSmokePoolShortcut.activateSortingObject(true, myPhysics).GetComponent<DynamicSmokeObject>();
        smoke2.PlaySmoke(Helpers.Get8AxisDirection(Vector3.left));
        smoke2.transform.position+=Vector3.right*0.2f;
        
        yield return gameTime.WaitForSeconds(0.5f);
        
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("OpenHand");
        // Two yoyo loops move the animator's local y to 0 and back, about 0.35 s in total.
        myAnimator.transform.DOLocalMoveY(0,0.175f).SetEase(Ease.OutSine).SetLoops(2,LoopType.Yoyo);
        
        yield return gameTime.WaitForSeconds(0.5f);
    }

    public void FireLaser()
    {
        AudioController.Play(handSmashSound);
        circleFire.gameObject.SetActive(true);
        // Children without a Turret are skipped. Each Turret fires its first bullet pattern once,
        // with addedBulletHeight set to the hand's global height.
        for (int i = 0; i < circleFire.childCount; i++)
        {
            if (circleFire.GetChild(i).GetComponent<Turret>() != null)
            {
                circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0].addedBulletHeight = myPhysics.globalHeight;
                circleFire.GetChild(i).GetComponent<Turret>().SpawnBullet(circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0]);
            }
        }
    }

    IEnumerator CirclePlayer()
    {
        followPlayer = false;

        // The side to circle on is chosen at random, +1 or -1, with equal odds.
        var circleDirection = 1;

        if (Random.Range(0, 2) == 1)
        {
            circleDirection = -1;
        }
        
        var currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(currentPlayer.transform.position);
        myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
        GetPlayerDirection();

        // For 0.5 s of game time, delta is set each frame perpendicular to the line toward the
        // player's ground position, at full speed.
        for (float circleTime = 0.5f; circleTime > 0f; circleTime -= gameTime.deltaTime)
        {
            GetPlayerDirection();
            myPhysics.delta = PseudoSingleton<Helpers>.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
            myPhysics.delta = myPhysics.delta.normalized * speed;
            previousDelta = myPhysics.delta;
            FacePoint(myTransform.position + myPhysics.delta);
            yield return null;
            // If delta changed during the frame, the circling side is flipped.
            if (myPhysics.delta != previousDelta)
            {
                circleDirection *= -1;
            }
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    /// <summary>
    /// Empty override: every FacePoint call in this class does nothing.
    /// </summary>
    public override void FacePoint(Vector3 target)
    {
        
    }

    IEnumerator GoToPlayer()
    {
        followPlayer = false;

        var currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(myTransform.position + GetPlayerDirection());
        // Walks toward the player for at most 0.75 s and stops early once within 4 units.
        for (float walkTime = 0.75f; walkTime > 0f && GetPlayerDistance() > 4f; walkTime -= gameTime.deltaTime)
        {
            var direction = GetPlayerDirection();
            myPhysics.delta = direction.normalized * speed;
            yield return null;
        }
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    IEnumerator EscapeFromPlayer()
    {
        followPlayer = false;


        var currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
        FacePoint(myTransform.position - GetPlayerDirection());
        
        // Backs away for at most 0.3 s, and only while the player is closer than 15 units.
        for (float walkTime = 0.3f; walkTime > 0f && GetPlayerDistance() < 15f; walkTime -= gameTime.deltaTime)
        {
            var direction = - GetPlayerDirection();
            myPhysics.delta = direction.normalized * speed;
            yield return null;
        }
        
        myPhysics.delta = Vector3.zero;
        PlayIdleAnimation();
    }

    public override void GotParried(BasicCharacterCollider hitObject)
    {
        base.GotParried(hitObject);
        // Killing the tween hands height back to physics. Gravity 60 and an upward heightDelta of
        // 15 pop the hand up before it falls.
        myPhysics.gravity = 60;
        heightTween.Kill();
        myPhysics.heightDelta = 15;
    }

    public override void GotHit(Atributes hitObject)
    {
        myPhysics.gravity = 60;
        // Hides the aim line and laser spawn point that HandLaser turns on, in case a laser
        // sequence was under way.
        laserAimLine.enabled = false;
        laserSpawnPoint.gameObject.SetActive(false);
        
        if (heightTween != null)
        {
            heightTween.Kill();
        }
        base.GotHit(hitObject);
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
        // Shuriken hits push the hand back with strength 2, and all other weapon classes with 10.
        if (hitObject.meleeWeaponClass == MeleeWeaponClass.Shuriken)
        {
            bounceBackStrenght = 2;
        }
        else
        {
            bounceBackStrenght = 10;
        }

        base.GotHitBounceBack(hitObject);
    }

    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }
        myAnimator.PlayAnimationLoop("GotHit");
        myPhysics.delta = Vector3.zero;
        dead = true;
        // Fifteen blinks of 0.1 s each, 1.5 s in all. Each blink places an explosion at a random
        // point inside the hitbox collider, raised by the hand's global height.
        for (int i = 0; i < 15; i++)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(0.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(0.05f);
            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position =
                PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) +
                Vector3.up * myPhysics.globalHeight;
        }

        yield return null;
        
        //Spawn corpse
        if(currentTrail!=null)currentTrail.Stop(myPhysics);
        SetCorpse();
        myHitBox.Morte();
    }
}
