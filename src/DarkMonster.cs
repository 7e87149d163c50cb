/*
 * The code drives a boss-like dark monster enemy built on EnemyController. When enabled, it checks
 * the player's saved strings for its own defeat key and immediately becomes a corpse if that key
 * is found; otherwise it starts AttackCycle. AttackCycle loops forever, circling the player when
 * close, walking toward them when far, then lunging. Update is the single place that moves the
 * transform, by adding myPhysics.delta each frame, so every movement coroutine only sets delta.
 * Damage lands only while the monster is stunned or frozen, and stun comes from being parried
 * enough times. DeathAnimation saves the defeat key that OnEnable later checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using DG.Tweening;

public class DarkMonster : EnemyController
{
  /// <summary>
  /// Assigned as basicAnimationsAnimator in SetBasicAnimationsAnimator, so base-class walk, idle
  /// and fail animations play on the legs.
  /// </summary>
  public SpriteAnimator myLegAnimator;
  [EventRef]
  public string footstepSound;
  [EventRef]
  public string cutsceneLandSound;
  public bool dontCheckForWalls;

  /// <summary>
  /// Moved to the monster's position and activated whenever the monster becomes a corpse, both in
  /// SetCorpse and at the end of DeathAnimation.
  /// </summary>
  public GameObject raquelAxe;
  /// <summary>
  /// Set by CutsceneFall and cleared by the next Landing, so only that one landing runs the
  /// cutscene effects.
  /// </summary>
  public bool cutsceneFall = false;
  private bool resumeBehaviourWhenFall = false;
  public SpriteRenderer headSprite;
  public int numberOfParries;
  /// <summary>
  /// Delta set during the previous CirclePlayer frame; a mismatch after a yield means something
  /// outside the loop changed delta.
  /// </summary>
  private Vector3 previousDelta;

  private BasicCharacterCollider lastParryPlayer;
  public bool gotHitByMeteorWeapon;

  /// <summary>
  /// Appended to "DarkMonsterDefeatedID" to form the saved defeat key, so monsters with different
  /// IDs are recorded separately.
  /// </summary>
  public int darkMonsterID;

  /// <summary>
  /// Spawns pooled smoke 1.5 units left of the body and plays the footstep; both are suppressed
  /// during the first second after a scene load.
  /// </summary>
  public void LeftLegSmoke()
  {
    if (gameTime.timeSinceSceneLoad < 1f) { return; }

    SortingObject smoke = ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, myPhysics);
    smoke.myTransform.position += Vector3.left * 1.5f;
    AudioController.Play(footstepSound);
  }

  public void RightLegSmoke()
  {
    if (gameTime.timeSinceSceneLoad < 1f) { return; }

    SortingObject smoke = ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, myPhysics);
    smoke.myTransform.position += Vector3.right * 1.5f;
    AudioController.Play(footstepSound);
  }

  /// <summary>
  /// Same as the side steps, but offset only 0.5 units downward.
  /// </summary>
  public void DownLegSmoke()
  {
    if (gameTime.timeSinceSceneLoad < 1f) { return; }

    SortingObject smoke = ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, myPhysics);
    smoke.myTransform.position += Vector3.down * 0.5f;
    AudioController.Play(footstepSound);
  }

  /// <summary>
  /// Reads the key that DeathAnimation adds to the player's data strings.
  /// </summary>
  public bool DarkMonsterDead()
  {
    if (Helpers.instance.GetPlayerData().dataStrings.Contains("DarkMonsterDefeatedID" + this.darkMonsterID)) { return true; }

    return false;
  }

  /// <summary>
  /// Unity calls OnEnable before Start on first activation, so the emergency speed of 9 is already
  /// set when Start copies speed into the jump and search speeds.
  /// </summary>
  public override void OnEnable()
  {
    if (LabEmergencyController.isInEmergency)
    {
      speed = 9f;
    }

    this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0f);

    // The defeat check comes before base.OnEnable, so a defeated monster never runs base enabling
    // or starts AttackCycle.
    if (DarkMonsterDead())
    {
      this.dead = true;
      this.SetCorpse();
      Destroy(this.gameObject);
      return;
    }


    base.OnEnable();

    this.spriteRotationAxis.transform.eulerAngles = Vector3.zero;
    this.spriteRotationAxis.enabled = false;
    StartCoroutine("AttackCycle");
  }

  public override void SetCorpse(bool neverFlip = false)
  {
    if (this.raquelAxe != null)
    {
      this.raquelAxe.transform.position = this.transform.position;
      this.raquelAxe.gameObject.SetActive(true);
    }

    base.SetCorpse(neverFlip);
  }

  /// <summary>
  /// After base.FacePoint, the legs get the inverse of the flip state left on the basic animator's
  /// renderer, and the main animator is kept unflipped.
  /// </summary>
  public override void FacePoint(Vector3 target)
  {
    base.FacePoint(target);
    myLegAnimator.SetFlipX(!basicAnimationsAnimator.mySpriteRenderer.flipX);
    myAnimator.SetFlipX(false);
  }

  /// <summary>
  /// Stops every coroutine, including AttackCycle, and drops the monster from height 50 with
  /// gravity 35 while its shadow scales from 0 to 1 over one second. Landing completes the
  /// sequence; without resumeBehaviourAutomatically, ResumeBehaviour must be called by hand.
  /// </summary>
  public void CutsceneFall(bool resumeBehaviourAutomatically = false)
  {
    this.resumeBehaviourWhenFall = resumeBehaviourAutomatically;
    this.cutsceneFall = true;
    StopAllStatus();
    StopAllCoroutines();

    myPhysics.height = 50f;
    myPhysics.gravity = 35f;
    myPhysics.SetSpritesAtHeight();

    myPhysics.shadowSprite.localScale = Vector3.zero;
    myPhysics.shadowSprite.DOScale(Vector3.one, 1f);
    // A zero delta makes the drop straight down.
    myPhysics.delta = Vector3.zero;

    this.headSprite.GetComponent<DarkMonsterEye>().StopSpinning();
  }

  public override void Landing(float value)
  {
    if (this.cutsceneFall)
    {
      CameraSystem.instance.StrongShake();
      ActivateColliders();
      this.cutsceneFall = false;

      AudioController.Play(cutsceneLandSound);

      if (this.resumeBehaviourWhenFall)
      {
        // Resumes the behaviour one second after touchdown instead of on the landing frame.
        StartCoroutine("DelayedResumeBehaviour");
      }
    }

    base.Landing(value);
  }

  IEnumerator DelayedResumeBehaviour()
  {
    yield return gameTime.WaitForSeconds(1d);
    ResumeBehaviour();
  }

  public void ActivateColliders()
  {
    myPhysics.myCollider.enabled = true;
    this.myHitBox.GetComponent<BoxCollider2D>().enabled = true;
  }

  public void DeactivateColliders()
  {
    myPhysics.myCollider.enabled = false;
    this.myHitBox.GetComponent<BoxCollider2D>().enabled = false;
  }

  /// <summary>
  /// Re-enables only the physics collider; the hitbox collider is switched on by ActivateColliders
  /// during Landing.
  /// </summary>
  public void ResumeBehaviour()
  {
    myPhysics.myCollider.enabled = true;
    StartCoroutine("AttackCycle");
    this.cutsceneFall = false;
    this.headSprite.GetComponent<DarkMonsterEye>().ResumeSpin();
  }

  /// <summary>
  /// OnEnable starts AttackCycle, and StopAllCoroutines right after cancels it; the walk then
  /// replaces it. The direction is scaled by speed without normalizing, so (1,0) at speed 9 moves 9
  /// units per second, and a longer vector moves faster.
  /// </summary>
  public void WalkTo(Vector3 direction, float time)
  {
    this.OnEnable();
    StopAllStatus();
    StopAllCoroutines();
    myLegAnimator.PlayAnimationLoop("Walk");
    StartCoroutine(WalkCoroutine(direction, time));
  }

  IEnumerator WalkCoroutine(Vector3 direction, float time)
  {
    followPlayer = false;
    headSprite.enabled = true;
    myPhysics.delta = direction * speed;

    yield return gameTime.WaitForSeconds(time);

    // After the timed walk, delta is not reset here; AttackCycle's moves overwrite it.
    StartCoroutine("AttackCycle");
  }

  #region BASIC BEHAVIOUR
  /// <summary>
  /// Keeps the main animator unflipped unless an attack is running.
  /// </summary>
  public override void FaceWalkingDirection()
  {
    base.FaceWalkingDirection();
    if (!attacking)
    {
      myAnimator.SetFlipX(false);
    }
  }

  public override void SetBasicAnimationsAnimator()
  {
    basicAnimationsAnimator = myLegAnimator;
  }

  public override void Start()
  {
    base.Start();
    basicMovementAnimation = "Walk";
    deflectPlayerAttacks = true;
    basicIdleAnimation = "";
    basicJumpingAnimation = "";
    prepareJumpAnimation = "";
    landingAnimation = "";
    destroyPillars = true;

    basicJumpSpeed = speed;
    playerSearchSpeed = speed;

    myPhysics.CheckCurrentGround(true, true);
    myPhysics.SetSpritesAtHeight();
  }

  /// <summary>
  /// Integrates delta into the position every frame. During a lab emergency, the elevator clamp
  /// also runs here each frame, on top of the checks inside the movement loops.
  /// </summary>
  void Update()
  {
    myPhysics.SetHeightDelta();

    myPosition = myTransform.position;

    DetectCollision(true, dead);

    if (LabEmergencyController.isInEmergency)
    {
      CheckIfElevatorRoom();
    }

    myPosition += myPhysics.delta * gameTime.deltaTime;
    myTransform.position = myPosition;
  }

  /// <summary>
  /// While the player's room is LabElevatorRoom, this stops rightward motion past x = -58. For
  /// example, x = -50 with delta.x = 9 becomes delta.x = 0 and returns true. Leftward motion and
  /// other rooms return false untouched.
  /// </summary>
  public bool CheckIfElevatorRoom()
  {
    if (MapManager.instance.playerRoom.sceneName == "LabElevatorRoom")
    {
      if (this.transform.position.x > -58f && myPhysics.delta.x > 0f)
      {
        myPhysics.delta.x = 0f;
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Resets the parry count and hitbox flags, then repeats: optional wall check, reposition, face
  /// the player and, if a player is alive and within 8 units outside a cutscene, lunge.
  /// </summary>
  public override IEnumerator AttackCycle()
  {
    AddEnemyToMusicList();

    this.numberOfParries = 0;
    myHitBox.clashable = false;
    myHitBox.defending = false;
    myHitBox.stunned = false;
    this.headSprite.enabled = true;
    this.followPlayer = true;
    this.FaceNearestPlayer();

    while (true)
    {
      if (!this.dontCheckForWalls)
      {
        yield return CheckForWalls(true);
      }

      // A distance of exactly 8 matches neither branch, so no reposition happens that pass.
      if (GetPlayerDistance() < 8f)
      {
        yield return CirclePlayer();
      }
      else if (GetPlayerDistance() > 8f)
      {
        yield return GoToPlayer();
      }

      TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
      FacePoint(myTransform.position + GetPlayerDirection());

      if (PlayerInfo.AtLeastOnePlayerAlive())
      {
        if (GetPlayerDistance() > 8f)
        {
          yield return GoToPlayer();
        }

        if (GetPlayerDistance() < 8f && !PlayerInfo.cutscene)
        {
          yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 26f, 0.6f, 0.2f, 0.3f, 1, true, 0f, false, true, true));

          // During a lab emergency, only the first lunge runs.
          if (!LabEmergencyController.isInEmergency) {
            yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 26f, 0.6f, 0.2f, 0.6f, 2, true, 0f, false, true, true));
          }
          // WaitForAttackEnded hides the head, so it is shown again after the lunges.
          headSprite.enabled = true;
        }
      }

      currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
      FacePoint(myTransform.position + GetPlayerDirection());
    }
  }

  public override void WaitForAttackEnded()
  {
    base.WaitForAttackEnded();
    headSprite.enabled = false;
  }

  /// <summary>
  /// Walks toward the player, re-aiming every frame, for up to 0.75 s (1.25 s with combatAssist) or
  /// until within 4 units. Hitting the elevator clamp ends the walk after a 0.5 s idle pause.
  /// </summary>
  IEnumerator GoToPlayer()
  {
    followPlayer = false;
    TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
    FacePoint(myTransform.position + GetPlayerDirection());
    myLegAnimator.PlayAnimationLoop("Walk");

    float walkTime = 0.75f;

    if (Helpers.instance.GetPlayerData().combatAssist)
    {
      walkTime = 1.25f;
    }

    for (; walkTime > 0 && GetPlayerDistance() > 4f; walkTime -= gameTime.deltaTime)
    {
      Vector3 testDirection = GetPlayerDirection();
      myPhysics.delta = testDirection.normalized * speed;

      if (CheckIfElevatorRoom())
      {
        // A negative timer makes the for loop exit at its next test.
        walkTime = -1f;
        PlayIdleAnimation();
        myPhysics.delta = Vector3.zero;
        yield return gameTime.WaitForSeconds(0.5);
      }

      yield return null;
    }

    myPhysics.delta = Vector3.zero;
    PlayIdleAnimation();
  }

  /// <summary>
  /// Mirrors GoToPlayer in reverse: moves away for up to 0.5 s or until the player is 15 units
  /// away.
  /// </summary>
  IEnumerator EscapeFromPlayer()
  {
    followPlayer = false;
    TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
    FacePoint(myTransform.position - GetPlayerDirection());
    myLegAnimator.PlayAnimationLoop("Walk");

    for (float walkTime = 0.5f; walkTime > 0 && GetPlayerDistance() < 15f; walkTime -= gameTime.deltaTime)
    {
      Vector3 testDirection = -GetPlayerDirection();
      myPhysics.delta = testDirection.normalized * speed;

      yield return null;
    }

    myPhysics.delta = Vector3.zero;
    PlayIdleAnimation();
  }

  /// <summary>
  /// For one second, strafes at full speed perpendicular to the line to the player's ground
  /// position, in a randomly chosen direction.
  /// </summary>
  IEnumerator CirclePlayer()
  {
    followPlayer = false;
    if (deltaTween != null) {deltaTween.Kill();}

    int circleDirection = 1;
    if (Random.Range(0, 2) == 1)
    {
      circleDirection = -1;
    }

    TopdownPhysics currentPlayer = GetNearestPlayer().myCharacter.myPhysics;
    FacePoint(currentPlayer.transform.position);

    myPhysics.delta = Helpers.instance.
      PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
    myLegAnimator.PlayAnimationLoop("Walk");
    Vector3 nextPoint = GetPlayerDirection();

    for (float circleTime = 1f; circleTime > 0; circleTime -= gameTime.deltaTime)
    {
      nextPoint = GetPlayerDirection();
      myPhysics.delta = Helpers.instance.PerpendicularVector(myTransform.position, currentPlayer.GetCharacterGroundPosition(), circleDirection);
      myPhysics.delta = myPhysics.delta.normalized * speed;
      previousDelta = myPhysics.delta;
      FacePoint(myTransform.position + myPhysics.delta);

      if (CheckIfElevatorRoom())
      {
        circleTime = -1f;
        PlayIdleAnimation();
        myPhysics.delta = Vector3.zero;
        yield return gameTime.WaitForSeconds(0.5);
      }

      yield return null;
      // If delta changed during the frame, for example because Update's elevator clamp zeroed
      // delta.x, the strafe direction reverses.
      if (myPhysics.delta != previousDelta)
      {
        circleDirection *= -1;
      }
    }

    myPhysics.delta = Vector3.zero;
    PlayIdleAnimation();
  }

  /// <summary>
  /// Does nothing while the head is hidden, which leaves parry, clash and attack-end animations in
  /// place.
  /// </summary>
  public override void PlayIdleAnimation()
  {
    if (!headSprite.enabled)
      return;

    myLegAnimator.PlayAnimationLoop("Idle");
  }

  /// <summary>
  /// Counts the parry and remembers the player who parried, for ParriedCoroutine's meteor-weapon
  /// check.
  /// </summary>
  public override void GotParried(BasicCharacterCollider hitObject)
  {
    numberOfParries++;
    headSprite.enabled = false;
    lastParryPlayer = hitObject;
    base.GotParried(hitObject);
  }

  /// <summary>
  /// With fewer than three parries, the monster brakes over 0.125 s, plays the fail animation,
  /// counter-lunges and restarts AttackCycle. With three or more, it becomes stunned, slides to a
  /// stop over 2.25 s, is knocked back, rolls and enters ParryStun.
  /// </summary>
  public override IEnumerator ParriedCoroutine()
  {
    headSprite.enabled = false;

    string nextAnimation = "AttackFail";
    if (this.facingDirection.y > backAnimationValue)
    {
      nextAnimation += "BACK";
    }

    // A meteor-weapon parry counts twice. One such parry gives 1 in GotParried plus 1 here, for a
    // total of 2, which selects the third counter-lunge variant.
    if (lastParryPlayer != null && this.lastParryPlayer.myController.myInfo.IsUsingMeteorWeapon())
    {
      this.numberOfParries++;
    }

    if (numberOfParries < 3)
    {
      myHitBox.stunned = false;

      if (deltaTween != null) {deltaTween.Kill();}
      deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 0.125f).SetEase(Ease.OutSine);

      yield return gameTime.WaitForSeconds(0.06f);

      basicAnimationsAnimator.StopAllAnimations();
      yield return basicAnimationsAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false);

      // A count of 0 is reachable through ClashedCoroutine, which resets it before calling this.
      if (numberOfParries == 1 || numberOfParries == 0)
      {
        yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30f, 0.6f, 0.3f, 0.8f, 2, true, 0f, false, true, true));
      }

      if (numberOfParries == 2)
      {
        yield return StartCoroutine(AttackCoroutine(null, 0f, 0f, 0.25f, true, 30f, 0.6f, 0.3f, 0.8f, 3, true, 0f, false, true, true));
      }

      numberOfParries = 0;
      // Stopping by name first keeps only one AttackCycle loop running.
      StopCoroutine("AttackCycle");
      StartCoroutine("AttackCycle");
    }
    else
    {
      myHitBox.stunned = true;
      this.numberOfParries = 0;

      if (deltaTween != null) {deltaTween.Kill();}
      deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 2.25f).SetEase(Ease.OutSine);

      yield return gameTime.WaitForSeconds(0.06f);

      basicAnimationsAnimator.StopAllAnimations();
      StartCoroutine(basicAnimationsAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false));

      yield return gameTime.WaitForSeconds(0.225f);

      if (deltaTween != null) {deltaTween.Kill();}
      // Knockback opposite the facing direction at 20 units per second, braked to zero over 0.15
      // s.
      myPhysics.delta = -this.facingDirection.normalized;
      myPhysics.delta *= 20f;

      if (deltaTween != null) {deltaTween.Kill();}
      deltaTween = DOTween.To(()=> myPhysics.delta, x=> myPhysics.delta = x, Vector3.zero, 0.15f).SetEase(Ease.OutSine);

      nextAnimation = "RollFail";
      if (this.facingDirection.y > backAnimationValue)
      {
        nextAnimation += "BACK";
      }

      basicAnimationsAnimator.StopAllAnimations();
      yield return basicAnimationsAnimator.PlayAnimation(nextAnimation, 1, 0, 1f, false, false);

      if (currentTrail != null)
      {
        currentTrail.Stop(this.myPhysics, false);
      }

      StartCoroutine("ParryStun");
    }
  }

  /// <summary>
  /// A clash clears the parry count and the last parrying player, so clashes never build toward a
  /// stun.
  /// </summary>
  public override void Clashed(Atributes hitObject)
  {
    headSprite.enabled = false;
    this.lastParryPlayer = null;
    this.numberOfParries = 0;
    base.Clashed(hitObject);
  }

  public override IEnumerator ClashedCoroutine()
  {
    headSprite.enabled = false;
    this.lastParryPlayer = null;
    this.numberOfParries = 0;
    yield return ParriedCoroutine();
  }

  public override void ParriedHitAnimation()
  {
    headSprite.enabled = false;
    basicAnimationsAnimator.PlayAnimationLoop("RollFail");
  }

  /// <summary>
  /// Outside stun or freeze, a hit only plays its sound and applies special statuses; the base
  /// damage handling runs only while stunned or frozen.
  /// </summary>
  public override void GotHit(Atributes hitObject)
  {
    if (dead) { return; }
    GotHitSound(hitObject);

    if (myHitBox.stunned || frozen)
    {
      base.GotHit(hitObject);
    }

    CheckSpecialStatus(hitObject);
  }

  /// <summary>
  /// Bounce-back applies under the same stunned-or-frozen rule as damage.
  /// </summary>
  public override void GotHitBounceBack(Atributes hitObject)
  {
    if (myHitBox.stunned || frozen)
    {
      base.GotHitBounceBack(hitObject);

      if (currentTrail != null)
      {
        currentTrail.Stop(this.myPhysics, false);
      }
    }
  }

  public override void StopAllStatus()
  {
    this.spriteRotationAxis.enabled = false;
    base.StopAllStatus();
  }

  /// <summary>
  /// Saves the defeat key, launches the monster at 10 units per second in a direction chosen by hit
  /// type, waits until heightDelta reads exactly zero, then blinks with explosions before leaving a
  /// corpse and the axe. The achievement is skipped if gotHitByMeteorWeapon is set.
  /// </summary>
  public override IEnumerator DeathAnimation(Atributes hitObject)
  {
    #region DEATH
    if (!gotHitByMeteorWeapon)
    {
      AchievementUnlockedPopup.instance.AddAchievement("DarkMonster");
    }

    Helpers.instance.GetPlayerData().dataStrings.Add("DarkMonsterDefeatedID" + this.darkMonsterID);

    if (LabEmergencyController.isInEmergency)
    {
      LabEmergencyController.instance.LabMonsterKilled();
      FmodMusicController.instance.currentMusicEvent.setParameterValue("monster", 0f);
    }

    if (deltaTween != null) {deltaTween.Kill();}
    headSprite.enabled = false;
    basicAnimationsAnimator.PlayAnimationLoop("RollFail");

    // Small bullets push along the bullet's movement, and destructible objects along their own
    // delta. Explosions, and any owner without a BasicCharacterController, push away from the
    // owner. Characters push along their facing direction.
    if (hitObject.myType == HitObjectType.SmallBullet)
    {
      myPhysics.delta = hitObject.myOwner.GetComponent<Move>().movement.normalized * 10f;
    }
    else
    {
      if (hitObject.myType == HitObjectType.DestructableObject)
      {
        myPhysics.delta = hitObject.myOwner.GetComponent<TopdownPhysics>().delta.normalized * 10f;
      }
      else
      {
        if (hitObject.myType == HitObjectType.Explosion)
        {
          myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
        }
        else
        {
          if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
          {
            myPhysics.delta = hitObject.myOwner.GetComponent<BasicCharacterController>().myDirection.normalized * 10f;
          }
          else
          {
            myPhysics.delta = (myPhysics.transform.position - hitObject.myOwner.transform.position).normalized * 10f;
          }
        }
      }
    }

    myPhysics.heightDelta = 15f;
    while (myPhysics.heightDelta != 0f)
    {
      yield return null;
    }

    BloodFXPool.instance.ApplyBlood(myPhysics, Lists.instance.enemyBloodColor, false);

    basicAnimationsAnimator.PlayAnimationLoop("Stunned");
    myPhysics.delta = Vector3.zero;

    // Nine blink cycles of 0.05 s off and 0.05 s on last 0.9 s in total, with one explosion per
    // cycle at a random point in the hitbox, raised by globalHeight.
    for (int i = 0; i < 9; i++)
    {
      basicAnimationsAnimator.mySpriteRenderer.enabled = false;
      yield return gameTime.WaitForSeconds(0.05f);
      basicAnimationsAnimator.mySpriteRenderer.enabled = true;
      yield return gameTime.WaitForSeconds(0.05f);

      ObjectPoolManager.instance
        .ActivatePoolObject("Explosion", Vector3.one).transform.position = Helpers.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>()) + (Vector3.up * myPhysics.globalHeight);
    }

    if (this.raquelAxe != null)
    {
      this.raquelAxe.transform.position = this.transform.position;
      this.raquelAxe.gameObject.SetActive(true);
    }

    base.SetCorpse();
    myHitBox.Morte();
    #endregion
  }
  #endregion
}
