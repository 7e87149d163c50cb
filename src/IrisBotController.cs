/*
 * Drives a companion that hovers near a target chosen every quarter second. The target is the
 * nearest player, or, once the IrisNPC affinity reaches 4, the nearest live enemy within 20 units
 * from the level's music-activating list. OnEnable snaps the companion onto the nearest player and
 * starts FollowPlayer, which steers by writing myPhysics.delta and hands targets not on layer 10
 * within 2 units to AttackCoroutine. Update handles each frame: it eases height toward
 * targetHeight, applies collision and moves the transform by delta. GoToTarget and ResetBehaviour
 * stop and restart the follow loop, and CancelAttack undoes an interrupted attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using FMODUnity;

public class IrisBotController : MonoBehaviour
{
    public TopdownPhysics myPhysics;
    public float heightSpeed = 3f;
    /// <summary>
    /// Scratch value for Update's position step.
    /// </summary>
    private Vector3 myPosition;
    private Transform myTransform;
    public float targetHeight;
    public SpriteAnimator myAnimator;
    public float movementSpeed = 7f;
    [EventRef]
    public string jumpSound;
    [EventRef]
    public string landingSound;
    public float acceleration = 4f;
    public float deacceleration = 2f;
    /// <summary>
    /// Refreshed by FindBestTarget on every pass of the follow loop.
    /// </summary>
    private TopdownPhysics currentTarget;
    /// <summary>
    /// Eases delta to zero during each attack phase, and is killed before a new one starts so two
    /// tweens never write delta at once.
    /// </summary>
    public Tween deltaTween;
    public float prepareAttackSpeed;
    public float prepareAttackTime;
    public float attackSpeed;
    public float attackTime;
    public BoxCollider2D myAttackHitBox;
    private Move myMovementScript;
    private EnemyController nearestEnemy;
    private float nearestEnemyDistance;
    public bool worried;
    public bool tooFarAway;
    /// <summary>
    /// True while AttackCoroutine has the animator's TweenPosition tween paused, so CancelAttack
    /// only calls TogglePause to undo that pause.
    /// </summary>
    private bool attacking;

    public void OnEnable()
    {
        myPhysics = GetComponent<TopdownPhysics>();
        if (myMovementScript == null)
        {
            myMovementScript = GetComponent<Move>();
        }
        // Starts on the nearest player's position and height. Gravity is zeroed because Update
        // manages height itself.
        currentTarget = Helpers.instance.GetNearestPlayer(transform.position).myCharacter.myPhysics;
        myPhysics.height = currentTarget.height;
        transform.position = currentTarget.transform.position;
        myPhysics.SetSpritesAtHeight();
        myPhysics.gravity = 0f;
        myTransform = transform;
        // Started by name so that StopCoroutine("FollowPlayer") in GoToTarget can find it.
        StartCoroutine("FollowPlayer");
    }

    /// <summary>
    /// Steers toward a fixed point until within 1 unit, then brakes, and finishes on the first
    /// frame delta is exactly zero. It does not restart FollowPlayer, which is ResetBehaviour's
    /// job. A faceAfter of 1 faces right at the end; any other value faces left.
    /// </summary>
    public IEnumerator GoToTarget(Vector3 target, bool turnOffAfter, int faceAfter = 1)
    {
        StopCoroutine("FollowPlayer");
        CancelAttack();
        if (target.x < transform.position.x)
        {
            // An x scale of -1 mirrors the sprite to face left.
            myAnimator.transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
        }
        else
        {
            myAnimator.transform.localScale = Vector3.right + Vector3.up + Vector3.forward;
        }
        while (true)
        {
            if (Vector3.Distance(target, transform.position) > 1)
            {
                // MoveTowards changes delta by at most acceleration per frame. With the defaults,
                // from rest the speed goes 4, then 7, the cap.
                myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, Vector3.Normalize(target - transform.position) * movementSpeed, acceleration);
            }
            else
            {
                myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, Vector3.zero, deacceleration);
            }
            yield return null;
            // Checked after the yield, so the loop ends only once braking has brought delta
            // exactly to zero, which MoveTowards reaches exactly.
            if (myPhysics.delta == Vector3.zero)
            {
                break;
            }
        }
        if (turnOffAfter)
        {
            gameObject.SetActive(false);
        }
        if (faceAfter == 1)
        {
            myAnimator.transform.localScale = Vector3.right + Vector3.up + Vector3.forward;
        }
        else
        {
            myAnimator.transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
        }
    }

    public void ResetBehaviour()
    {
        // This also stops an AttackCoroutine or GoToTarget mid-way, so CancelAttack must run next
        // to close the hitbox and unpause the tween.
        StopAllCoroutines();
        CancelAttack();
        StartCoroutine("FollowPlayer");
    }

    private void CancelAttack()
    {
        if (attacking)
        {
            attacking = false;
            myAttackHitBox.enabled = false;
            myAnimator.transform.GetComponent<TweenPosition>().myTween.TogglePause();
        }
    }
    IEnumerator FollowPlayer()
    {
        myAnimator.PlayAnimationLoop("Idle");
        while (true)
        {
            // Targets are re-evaluated every 0.25 s. Between passes, Update keeps moving with the
            // last delta.
            yield return gameTime.WaitForSeconds(0.25f);
            currentTarget = FindBestTarget();
            // Hovers 0.7 above the target; Update chases this height.
            targetHeight = currentTarget.globalHeight + 0.7f;
            LookAtTarget();

            // Beyond 7 units, Update skips the height delta and collision while the companion
            // catches up.
            if (Vector3.Distance(currentTarget.transform.position, transform.position) > 7)
            {
                tooFarAway = true;
            }
            else
            {
                tooFarAway = false;
            }
            if (Vector3.Distance(currentTarget.transform.position, transform.position) > 2)
            {
                if (currentTarget.gameObject.layer == 10 && currentTarget.GetComponent<BasicCharacterController>().running == true)
                {
                    // Faster when the target is running: with the default movementSpeed this is 7
                    // + 2.5 = 9.5.
                    myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, Vector3.Normalize(currentTarget.transform.position - transform.position) * (movementSpeed + 5f / 2), acceleration);
                }
                else
                {
                    myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, Vector3.Normalize(currentTarget.transform.position - transform.position) * movementSpeed, acceleration);
                }
            }
            else
            {
                // Within 2 units, a layer-10 target only makes it brake. Any other target starts
                // an attack, and the loop waits for the whole attack to finish.
                if (currentTarget.gameObject.layer == 10)
                {
                    myPhysics.delta = Vector3.MoveTowards(myPhysics.delta, Vector3.zero, deacceleration);
                }
                else
                {
                    yield return AttackCoroutine();
                }
            }

            if (currentTarget != null)
            {
                if (currentTarget.gameObject.layer == 10)
                {
                    // Stops and plays Worried for 1.5 s. The worried flag also freezes Update's
                    // height easing for that time.
                    if(currentTarget.GetComponent<BasicCharacterController>().gotHit == true || currentTarget.GetComponent<BasicCharacterController>().dead == true)
                    {
                        worried = true;
                        myPhysics.delta = Vector3.zero;
                        myAnimator.PlayAnimationLoop("Worried");
                        yield return gameTime.WaitForSeconds(1.5f);
                        myAnimator.PlayAnimationLoop("Idle");
                        worried = false;
                    }
                }
            }
        }
        
    }


    public void LookAtTarget()
    {
        if (currentTarget.transform.position.x < transform.position.x)
        {
            myAnimator.transform.localScale = Vector3.left + Vector3.up + Vector3.forward;
        }
        else
        {
            myAnimator.transform.localScale = Vector3.right + Vector3.up + Vector3.forward;
        }
    }
    /// <summary>
    /// Recoils away from the target, then lunges at it with the hitbox open.
    /// </summary>
    IEnumerator AttackCoroutine()
    {
        myPhysics.delta = Vector3.zero;
        // Pauses the animator's TweenPosition tween for the attack. Every exit path toggles it
        // back.
        myAnimator.transform.GetComponent<TweenPosition>().myTween.TogglePause();
        attacking = true;
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }
        Vector3 direction = (currentTarget.objectSprite.transform.position - myAnimator.transform.position).normalized;
        LookAtTarget();
        myAnimator.PlayAnimationOnce("PrepareAttack");
        // The recoil starts at prepareAttackSpeed and the tween eases it to zero over
        // prepareAttackTime.
        myPhysics.delta = -direction * prepareAttackSpeed;
        deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, (Vector3.zero), prepareAttackTime).SetEase(Ease.OutSine);
        yield return gameTime.WaitForSeconds(prepareAttackTime);
        // Rechecked after the wind-up: if the target is gone or inactive, or a cutscene has
        // started, the lunge is skipped and only cleanup runs.
        if(currentTarget != null)
        {
            if (currentTarget.gameObject.activeInHierarchy)
            {
                if (!DuringCutscene())
                {
                    myAttackHitBox.GetComponent<Atributes>().isDog = true;
                    myAttackHitBox.enabled = true;
                    // Recomputed because the target may have moved during the wind-up.
                    direction = (currentTarget.objectSprite.transform.position - myAnimator.transform.position).normalized;
                    LookAtTarget();
                    myAnimator.PlayAnimationOnce("Attack");
                    if (deltaTween != null)
                    {
                        deltaTween.Kill();
                    }
                    myPhysics.delta = direction.normalized * attackSpeed;
                    deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, (Vector3.zero), attackTime).SetEase(Ease.OutSine);
                    // The hitbox is open for the first three quarters of the lunge. For example,
                    // an attackTime of 0.4 gives 0.3 s open, then 0.1 s closed, plus 0.25 s of
                    // recovery.
                    yield return gameTime.WaitForSeconds(attackTime * 3 / 4);
                    myAttackHitBox.enabled = false;
                    yield return gameTime.WaitForSeconds(attackTime * 1 / 4);
                    yield return gameTime.WaitForSeconds(0.25f);
                }
            }
        }
        attacking = false;
        myAnimator.transform.GetComponent<TweenPosition>().myTween.TogglePause();
        myAnimator.PlayAnimationLoop("Idle");
        // The extra 0.25 s cooldown is skipped during cutscenes.
        if (!DuringCutscene())
        {
            yield return gameTime.WaitForSeconds(0.25f);
        }
    }
    /// <summary>
    /// Below affinity 4 it always returns the nearest player. Otherwise it searches for enemies
    /// only outside GymMinigame, with a non-empty enemy list, more than 3 s after the scene loaded
    /// and outside cutscenes. It falls back to the nearest player when no enemy qualifies.
    /// </summary>
    public TopdownPhysics FindBestTarget()
    {
        if(Helpers.instance.GetNPCData("IrisNPC").affinity < 4)
        {
            return Helpers.instance.GetNearestPlayer(transform.position).myCharacter.myPhysics;
        }
        if (GymMinigame.instance == null && LevelController.instance.enemiesActivatingMusic != null && LevelController.instance.enemiesActivatingMusic.Count > 0 && gameTime.timeSinceSceneLoad > 3 && !DuringCutscene())
        {
            nearestEnemy = null;
            // The search radius is 20 units. The comparison is strict, so an enemy at exactly 20
            // units is skipped, and on a tie the enemy earlier in the list wins.
            nearestEnemyDistance = 20;
            foreach (EnemyController enemy in LevelController.instance.enemiesActivatingMusic)
            {
                if (Vector3.Distance(enemy.transform.position, transform.position) < nearestEnemyDistance)
                {
                    if(enemy.dead == false && enemy.gameObject.activeInHierarchy)
                    {
                        nearestEnemyDistance = (Vector3.Distance(enemy.transform.position, transform.position));
                        nearestEnemy = enemy;
                    }
                }
            }
            if(nearestEnemy == null)
            {
                return (Helpers.instance.GetNearestPlayer(transform.position).myCharacter.myPhysics);
            }
            else
            {
                return (nearestEnemy.myPhysics);
            }
        }
        else
        {
            return (Helpers.instance.GetNearestPlayer(transform.position).myCharacter.myPhysics);
        }
    }
    /// <summary>
    /// While the crater cutscene's deathCutscene flag is set, this returns false even if
    /// PlayerInfo.cutscene is true, so targeting and attacks continue.
    /// </summary>
    public bool DuringCutscene()
    {
        if(DarkMonsterCraterCutscene.instance != null)
        {
            if (DarkMonsterCraterCutscene.instance.deathCutscene == true)
            {
                return false;
            }
        }
        if (PlayerInfo.cutscene == true)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        // The 0.2 band keeps height from oscillating around the target. Height changes at
        // heightSpeed units per second, for example 3 by default.
        if (Mathf.Abs(myPhysics.height - targetHeight) > 0.2f && worried == false)
        {
            if (myPhysics.globalHeight < targetHeight)
            {
                myPhysics.height += Time.deltaTime * heightSpeed;
            }
            else
            {
                myPhysics.height -= Time.deltaTime * heightSpeed;
            }
        }
        if(tooFarAway == false)
        {
            myPhysics.SetHeightDelta();

            if (!PlayerInfo.cutscene)
            {
                // The mask 1 << 3 collides against layer 3 only.
                myPhysics.BasicCollision(myPhysics.myCollider, 1 << 3);
            }
        }

        myPosition = myTransform.position;
        // Moves the position by delta scaled by gameTime.deltaTime.
        myPosition = myPosition + (myPhysics.delta * gameTime.deltaTime);
        if (myPhysics.delta != Vector3.zero)
        {
            // Only a non-zero delta is passed on, so Move keeps its previous movement value while
            // stopped.
            myMovementScript.movement = myPhysics.delta;
        }
        myTransform.position = myPosition;
    }
}
