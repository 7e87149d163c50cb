/*
 * Runs a turret enemy that fires at regular intervals while visible and stops firing while
 * something stands on it. FireCoroutine waits initialDelay, then triggers the "Fire" animation
 * halfway through each interval. That animation calls FireLaser, which makes each Turret child of
 * circleFire spawn its first bullet pattern at this object's height. A landing on the
 * ElevatedGround adds the character to a list and restarts CharactersCheckCoroutine. That
 * coroutine halts firing and plays "Squished" until the list is empty, then resumes the fire loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoundLaserEnemy : MonoBehaviour
{
    public float interval = 4;
    public float initialDelay;
    List<TopdownPhysics> charactersOnTopOfMeList = new List<TopdownPhysics>();
    public SpriteAnimator myAnimator;
    ElevatedGround myElevatedGround;
    Transform myTransform;

    public Transform circleFire;

    /// <summary>
    /// The landing handler is added here and removed in OnDisable, so each enable has one
    /// subscription. The fire loop also restarts from initialDelay on each enable.
    /// </summary>
    public void OnEnable() {
        myElevatedGround = GetComponent<ElevatedGround>();
        myTransform = transform;
        StartCoroutine("FireCoroutine");

        myElevatedGround.landedOnMeDelegate += LandedOnMe;
    }
    public void OnDisable() {
        myElevatedGround.landedOnMeDelegate -= LandedOnMe;
    }
    public void LandedOnMe(TopdownPhysics target) {
        charactersOnTopOfMeList.Add(target);
        // Restarting the check coroutine replays the "Squished" animation every time another
        // character lands.
        StopCoroutine("CharactersCheckCoroutine");
        StartCoroutine("CharactersCheckCoroutine");
    }
    IEnumerator CharactersCheckCoroutine() {
        StopCoroutine("FireCoroutine");
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("Squished");
        while (charactersOnTopOfMeList.Count >= 1) {
            for (int i = 0; i < charactersOnTopOfMeList.Count; i++) {
                // Drops characters that have been deactivated or now stand on other ground. The
                // list is checked again every 0.2 s until it is empty.
                if (!charactersOnTopOfMeList[i].gameObject.activeInHierarchy || charactersOnTopOfMeList[i].currentElevatedGround != myElevatedGround) {
                    charactersOnTopOfMeList.Remove(charactersOnTopOfMeList[i]);
                }
            }
            yield return new WaitForSeconds(0.2f);
        }
        myAnimator.StopAllAnimations();
        myAnimator.PlayAnimationOnce("Idle");
        StartCoroutine("FireCoroutine");
    }
    IEnumerator FireCoroutine() {
        yield return new WaitForSeconds(initialDelay);
        while (true) {
            // Example: with interval 4, firing is attempted at 2, 6, 10 s and so on after
            // initialDelay. A beat that comes while the enemy is off-screen fires nothing but
            // still uses up its time.
            yield return new WaitForSeconds(interval * 0.5f);
            if (myAnimator.mySpriteRenderer.isVisible) {PreFireAnimation();}
            yield return new WaitForSeconds(interval * 0.5f);
        }
    }

    public void PreFireAnimation() {
        myAnimator.PlayAnimationOnce("Fire");
    }

    //method called in animator to sync better
    public void FireLaser() {
        for (int i = 0; i < circleFire.childCount; i++) {
            if (circleFire.GetChild(i).GetComponent<Turret>() != null) {
                // Each turret's first bullet pattern is changed in place, so its bullets start at
                // this enemy's ElevatedGround height.
                circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0].addedBulletHeight = GetComponent<ElevatedGround>().height;
                circleFire.GetChild(i).GetComponent<Turret>().SpawnBullet(circleFire.GetChild(i).GetComponent<Turret>().bulletPatterns[0]);
            }
        }
    }
}
