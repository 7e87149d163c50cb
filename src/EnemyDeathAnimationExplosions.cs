/*
 * Replaces the base death with a flicker-and-explosions sequence. OnEnable caches each sprite's
 * color and re-enables the controller. DeathCoroutine turns off the collider and controller and
 * halts sprite animation coroutines. It then switches the sprites to the default material and, for
 * time seconds, spawns pooled explosions inside the collider bounds while toggling alpha, before
 * calling Morte on the hit box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animation that makes the sprites flicker while explosions spawn around the model.
/// </summary>
public class EnemyDeathAnimationExplosions : EnemyDeathAnimation
{
    public SpriteRenderer[] mySprite;
    public float time;
    private Color[] spriteColor;

    #region Functions
    public override void OnEnable()
    {
        base.OnEnable();

        //Cache sprite color values
        spriteColor = new Color[mySprite.Length];
        int s = 0;
        foreach (SpriteRenderer sprite in mySprite)
        {
            spriteColor[s] = sprite.color;
            ++s;
        }

        //Enables the controller
        myController.enabled = true;
    }

    public override IEnumerator DeathCoroutine()
    {
        // Marking the controller dead and stopping its coroutines first keeps it from acting
        // during the animation.
        myController.myPhysics.myCollider.enabled = false;
        myController.dead = true;
        myController.enabled = false;
        myController.StopAllCoroutines();

        Vector3 explosionPosition;
        int s;

        foreach (SpriteRenderer sprite in mySprite)
        {
            if (sprite.GetComponent<SpriteAnimator>() != null)
            {
                sprite.GetComponent<SpriteAnimator>().StopAllCoroutines();
            }

            if (sprite.GetComponent<PlaySpriteAnimation>() != null)
            {
                sprite.GetComponent<PlaySpriteAnimation>().StopAllCoroutines();
            }
        }

        s = 0;
        // Each pass below yields two 0.05-second waits, so a new explosion appears roughly every
        // 0.1 seconds until finishTime.
        float finishTime = Time.time + time;

        Helpers.ChangeMaterial(mySprite, PseudoSingleton<Lists>.instance.defaultSpriteMaterial);

        while (Time.time < finishTime)
        {
            // Picks a random point within the collider's size around the pivot; y is shifted 0.5
            // toward the sign of the scale's y, so upward normally and downward when flipped, and
            // z sits one unit nearer the camera.
            explosionPosition.x = spriteRotationPivot.position.x + Random.Range(myController.myPhysics.myCollider.size.x * -0.5f, myController.myPhysics.myCollider.size.x * 0.5f);
            explosionPosition.y = spriteRotationPivot.position.y + Mathf.Sign(myController.myScale.y) * 0.5f + Random.Range(myController.myPhysics.myCollider.size.y * -0.5f, myController.myPhysics.myCollider.size.y * 0.5f); ;
            explosionPosition.z = spriteRotationPivot.position.z - Vector3.forward.z;

            ObjectPoolManager.instance.ActivatePoolObject("Explosion",myController.myScale, true).transform.position = explosionPosition;

            s = 0;

            // Sets every sprite fully transparent, then the second loop restores full alpha after
            // the wait.
            for (; s < spriteColor.Length; s++)
            {
                spriteColor[s].a = 0f;
                mySprite[s].color = spriteColor[s];
            }

            yield return gameTime.WaitForSeconds(0.05f);

            s = 0;

            for (; s < spriteColor.Length; s++)
            {
                spriteColor[s].a = 1f;
                mySprite[s].color = spriteColor[s];
            }

            yield return gameTime.WaitForSeconds(0.05f);
        }

        myHitBox.Morte(false,true);
    }
    #endregion
}
