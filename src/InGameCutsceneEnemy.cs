/*
 * Makes a decorative enemy pace back and forth forever between its starting position and a target
 * point, idling and flipping its sprite at each end. The start position and original facing are
 * captured on the first enable. They are restored on every later enable, so the patrol restarts
 * from the same spot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class InGameCutsceneEnemy : MonoBehaviour
{
    public Transform targetPoint;
    public float idleTime;
    public float walkTime;
    public float delay;

    public SpriteAnimator myAnimator;

    public Vector3 startingPos;

    public bool originalFlipX;

    public void OnEnable()
    {
        // Vector3.zero marks a start position that has not been captured yet; once it is set,
        // later enables reuse the stored values.
        if (startingPos == Vector3.zero)
        {
            startingPos = transform.position;
            originalFlipX = myAnimator.GetComponent<SpriteRenderer>().flipX;
        }

        StartCoroutine("Walk");
    }

    IEnumerator Walk()
    {

        myAnimator.GetComponent<SpriteRenderer>().flipX = originalFlipX;

        // Kills any move tween left over from a previous enable before snapping back to the start.
        transform.DOKill();

        transform.position = startingPos;

        myAnimator.PlayAnimationLoop("Idle");

        yield return gameTime.WaitForSeconds(delay);

        while(true)
        {
            myAnimator.PlayAnimationLoop("Idle");

            yield return gameTime.WaitForSeconds(idleTime);

            myAnimator.ToggleFlipX();

            transform.DOMove(targetPoint.position, walkTime).SetEase(Ease.Linear);

            myAnimator.PlayAnimationLoop("Walk");

            yield return gameTime.WaitForSeconds(walkTime);

            myAnimator.PlayAnimationLoop("Idle");

            yield return gameTime.WaitForSeconds(idleTime);

            myAnimator.ToggleFlipX();

            transform.DOMove(startingPos, walkTime).SetEase(Ease.Linear);

            myAnimator.PlayAnimationLoop("Walk");

            yield return gameTime.WaitForSeconds(walkTime);
            
        }
    }

}
