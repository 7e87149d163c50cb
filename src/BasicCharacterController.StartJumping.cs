using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public partial class BasicCharacterController : MonoBehaviour
{
    #region global variables


    #endregion

    /// <summary>
    /// Moves the character to point over duration while the sprite arcs up to jumpHeight and back;
    /// jumping stays true until the optional landing pause ends.
    /// </summary>
    private IEnumerator StartJumping(Vector3 point, float duration, bool startOnGround, float jumpHeight, bool landingAnimation)
    {
        jumping = true;

        myDirection = (point - myTransform.position).normalized;

        //flipping the animator is good if it's not 8-angle animations
        myAnimations.myAnimator.SetFlipX((myDirection.x) < 0);
        // Direction x is made positive after the flip so only right-facing animation names are
        // chosen.
        myDirection.x = Mathf.Abs(myDirection.x);

        myAnimations.StopAllCoroutines();

        myAnimations.PlayAnimation("Jump" + Helpers.Get8AxisDirection(myDirection), -1, 0, 1, false);

        if (myAnimations.myAnimator.myReflexTransform.parent.localPosition != shadowOriginalPos)
        {
            myAnimations.myAnimator.myReflexTransform.parent.DOLocalMove(shadowOriginalPos, duration); //the reflex position's parent is the shadow sprite transform
        }

        myPhysics.myCollider.offset = colliderOriginalPos;

        myTransform.DOMove(point, duration);

        //if started the jump on the ground, make it seem that it's on the air (it's a 8-bit game)
        if (startOnGround)
        {
            // Starting one sixteenth of a unit below zero keeps the up and down tweens symmetric,
            // since the descent also ends at -.0625.
            myAnimations.myAnimator.transform.localPosition = Vector3.up * -.0625f;
        }

        //stop any tweening and start it
        myAnimations.myAnimator.transform.DOKill();
        // The rise takes the first half with OutCubic and the fall the second half with InCubic,
        // so the total matches duration.
        myAnimations.myAnimator.transform.DOLocalMoveY(jumpHeight, duration * .5f).SetEase(Ease.OutCubic);

        //wait half the duration
        yield return gameTime.WaitForSeconds(duration * .5f);

        //go down in the second half
        myAnimations.myAnimator.transform.DOLocalMoveY(-.0625f, duration * .5f).SetEase(Ease.InCubic);

        yield return gameTime.WaitForSeconds(duration * .5f);

        if(landingAnimation)
        {
            myAnimations.PlayAnimation("Landing" + PseudoSingleton<Helpers>.instance.Get4AxisDirection(myDirection), 1, 0, 1, false);
            // Landing adds a fixed .2 seconds after duration before jumping is cleared.
            yield return gameTime.WaitForSeconds(.2f);
        }

        jumping = false;

        //changed the active state to the idle state
        myAnimations.ResetAnimations();
    }
}
