/*
 * Plays a one-shot smoke animation whose sprite set and flips are chosen from the direction it was
 * given, then hides itself again. PlaySmoke shows the sorting object, clears the old sprite,
 * applies the sorting order and scale, and starts SmokeCoroutine. The coroutine picks the frames,
 * waits for SpriteAnimator to finish them, and then deactivates the sorting object.
 */
using UnityEngine;
using System.Collections;

public class DynamicSmokeObject : MonoBehaviour
{
    public AxisDirections originDirection;
    public SpriteAnimator myAnimator;

    public SortingObject mySortingObject;

    public void PlaySmoke(AxisDirections targetOriginDirection, int sortingOrder = 0, float scale = 1)
    {
        mySortingObject.myGameObject.SetActive(true);
        // Clearing the sprite first stops the last frame of the previous play from showing before
        // the new animation sets its first frame.
        myAnimator.mySpriteRenderer.sprite = null;
        myAnimator.mySpriteRenderer.sortingOrder = sortingOrder;
        originDirection = targetOriginDirection;
        StartCoroutine("SmokeCoroutine");
        myAnimator.mySpriteRenderer.transform.localScale = Vector3.one * scale;
    }

    IEnumerator SmokeCoroutine()
    {
        Sprite[] transitionSprites = null;

        // Both flips are reset so that flips from an earlier play do not carry over. Only the
        // branches below turn them back on.
        myAnimator.SetFlipX(false);
        myAnimator.SetFlipY(false);

        // UP reuses the vertical frames flipped on Y, so one sprite set serves both vertical
        // directions.
        if (originDirection == AxisDirections.DOWN || originDirection == AxisDirections.UP)
        {
            transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.verticalSmoke;
            if (originDirection == AxisDirections.UP)
            {
                myAnimator.SetFlipY(true);
            }
        }
        // A horizontal direction picks one of two sets at random. Random.Range(0, 2) returns 0 or
        // 1. On 1 the opposite-side set is used and flipped on X, so both choices face the same
        // way but look different.
        if (originDirection == AxisDirections.RIGHT)
        {
            if (Random.Range(0, 2) == 0)
            {
                transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.leftSmoke;
            }
            else
            {
                transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.rightSmoke;
                myAnimator.SetFlipX(true);
            }
        }
        if (originDirection == AxisDirections.LEFT)
        {
            if (Random.Range(0, 2) == 0)
            {
                transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.rightSmoke;
            }
            else
            {
                transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.leftSmoke;
                myAnimator.SetFlipX(true);
            }
        }

        // All four diagonals share one set. LEFT diagonals flip X and UP diagonals flip Y. For
        // example, UP_LEFT flips both and DOWN_RIGHT flips neither.
        if (Helpers.isDiagonal(originDirection))
        {
            transitionSprites = PseudoSingleton<DynamicSmokeSpritesHolder>.instance.diagonalSmoke;
            if (originDirection == AxisDirections.UP_LEFT || originDirection == AxisDirections.DOWN_LEFT)
            {
                myAnimator.SetFlipX(true);
            }
            if (originDirection == AxisDirections.UP_LEFT || originDirection == AxisDirections.UP_RIGHT)
            {
                myAnimator.SetFlipY(true);
            }
        }
        myAnimator.StopAllAnimations();
        // Yielding on the animator's coroutine waits until the whole frame sequence has played
        // before hiding the object.
        yield return myAnimator.StartCoroutine(myAnimator.PlayGenericAnimation(transitionSprites));

        transform.eulerAngles = Vector3.zero;

        mySortingObject.myGameObject.SetActive(false);

    }
}
