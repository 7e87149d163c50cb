/*
 * Moves the object back and forth along its local x axis, forever, between its starting x and
 * endPosition, using linear DOTween moves of time seconds each. Before each move it sets the scale
 * to face the direction of travel. It waits on gameTime for each leg to finish before the next
 * begins. The first leg targets the start position, so it only waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RollingSpikesMovement : MonoBehaviour
{
    /// <summary>
    /// Local x the object rolls to on every second leg.
    /// </summary>
    public float endPosition;
    /// <summary>
    /// Seconds for each leg; the coroutine waits this long between legs.
    /// </summary>
    public float time;
    private float originalPosition;


    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Captured once, so the start position stays fixed for the life of the loop.
        originalPosition = transform.localPosition.x;
        // Example: start 0, endPosition 5: leg 1 holds at 0 with scale 1; leg 2 moves to 5 with
        // scale 1; leg 3 returns to 0 with scale -1.
        while (true)
        {
            // Roll to other side
            if (originalPosition < transform.localPosition.x)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);
            // Kills any running tween so two moves never fight over the transform.
            transform.DOKill();
            // One loop means the tween plays once and ends on the target.
            transform.DOLocalMoveX(originalPosition, time).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);

            // Wait for animation to finish
            yield return gameTime.WaitForSeconds(time);
            
            // Rollback
            if (endPosition < transform.localPosition.x)
                transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.localScale = new Vector3(1, 1, 1);
            // A scale of -1 on x is set only when the target lies left of the object.
            transform.DOKill();
            transform.DOLocalMoveX(endPosition, time).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);

            // Wait for animation to finish
            yield return gameTime.WaitForSeconds(time);
        }
    }
}
