/*
 * Moves the object up and down along its local y axis forever, between its starting y and
 * endPosition, after an initial delay. Each leg is a linear DOTween move of time seconds, and
 * gameTime waits for it to end before the next. Instead of flipping scale, it loops "Roll" when
 * the target lies below the object and "RollReverse" otherwise. The first leg targets the start
 * position, so it only waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RollingSpikesMovementVertical : MonoBehaviour
{
    public float endPosition;
    public float time;
    private float originalPosition;
    /// <summary>
    /// Must be assigned, since every leg calls it.
    /// </summary>
    public SpriteAnimator myAnimator;
    /// <summary>
    /// Seconds waited once before the first leg.
    /// </summary>
    public float delay;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Read before the delay, so it records where the object sits at Start.
        originalPosition = transform.localPosition.y;
        // Lets several spikes with the same settings move out of step.
        yield return gameTime.WaitForSeconds(delay);
        // Example: start 0, endPosition 4: after the delay it holds at 0 playing "RollReverse",
        // rises to 4 with "RollReverse", then falls to 0 with "Roll".
        while (true)
        {
            // Roll to other side
            if (originalPosition < transform.localPosition.y)
                myAnimator.PlayAnimationLoop("Roll");
            else
                myAnimator.PlayAnimationLoop("RollReverse");
            
            // Kills any running tween so only one move drives the transform.
            transform.DOKill();
            transform.DOLocalMoveY(originalPosition, time).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);

            // Wait for animation to finish
            yield return gameTime.WaitForSeconds(time);
            
            // Rollback
            if (endPosition < transform.localPosition.y)
                myAnimator.PlayAnimationLoop("Roll");
            else
                myAnimator.PlayAnimationLoop("RollReverse");
            
            // Repeats the kill before the return leg for the same reason.
            transform.DOKill();
            transform.DOLocalMoveY(endPosition, time).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);

            // Wait for animation to finish
            yield return gameTime.WaitForSeconds(time);
        }
    }
}
