using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// This controls the behaviour of the enemy.
/// </summary>
public class EagleWeakpoint : EnemyController
{
    //Refrences
    public Transform targetParent;
    /// <summary>
    /// Told of this weakpoint's death through Death(); the fight's end is handled there.
    /// </summary>
    public EaglesController myController;

    /// <summary>
    /// Start the idle loop and schedule the reparenting
    /// </summary>
    public override void Start()
    {
        base.Start();

        myAnimator.PlayAnimationLoop("Idle");
        StartCoroutine("Reparent");
    }

    /// <summary>
    /// Reparent self to the target parent after a short delay
    /// </summary>
    IEnumerator Reparent()
    {
        // The half-second wait lets the target parent settle before this object is moved under it.
        yield return gameTime.WaitForSeconds(0.5f);
        transform.parent = targetParent;
    }

    /// <summary>
    /// GotHit stuff
    /// </summary>
    /// <param name="hitObject">Just pass whatever reaches this when you override this method, it can be null</param>
    public override void GotHit(Atributes hitObject)
    {
        // Only the hit sound plays here; damage and death are left to the base class.
        GotHitSound(hitObject);
    }

    /// <summary>
    /// GotHit stuff
    /// </summary>
    /// <param name="hitObject">Just pass whatever reaches this when you override this method, it can be null</param>
    public override void GotHitBounceBack(Atributes hitObject)
    {
    }


    /// <summary>
    /// Disable the hitbox and play the close animation
    /// </summary>
    public void CloseWeakpoint()
    {
        // Both the hitbox component and its collider are turned off, so a closed weakpoint can
        // neither take nor register hits.
        myHitBox.enabled = false;
        myHitBox.GetComponent<BoxCollider2D>().enabled = false;
        myAnimator.PlayAnimationOnce("Close");
    }

    /// <summary>
    /// Enable the hitbox and play the open animation
    /// </summary>
    public void OpenWeakpoint()
    {
        myHitBox.enabled = true;
        myHitBox.GetComponent<BoxCollider2D>().enabled = true;
        myAnimator.PlayAnimationOnce("Open");
    }

    /// <summary>
    /// Allow the meatsack to choose how to die
    /// </summary>
    public override IEnumerator DeathAnimation(Atributes hitObject)
    {
        // The player is made invincible first, so nothing can hurt them while the boss dies.
        PseudoSingleton<LevelController>.instance.playerInvencible = true;
        myHitBox.GetComponent<BoxCollider2D>().enabled = false;
        // The coin drop happens before the controller is told, and only once, because the collider
        // is already off.
        myHitBox.DropCoin(myHitBox.dropValue);
        myController.Death();
        yield return null;
    }
}
