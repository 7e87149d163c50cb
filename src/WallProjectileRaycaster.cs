/*
 * Drives a projectile that grows in when enabled, turns its sprite, shadow and collider to match
 * its movement, and casts rays ahead from several origins. It shrinks away and deactivates after
 * lifeTime. OnEnable resets the stored hit, starts the scale-in tweens and starts
 * DisableCoroutine. That coroutine applies the rotation one frame later and ends the projectile.
 * Once collided is set, Update stops tracking ground height and CastRaycast stops casting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class WallProjectileRaycaster : BulletRaycaster
{

    TopdownPhysics myPhysics;

    public float lifeTime = 3;
    public Transform shadowTransform;
    public Transform colliderTransform;

    public TrailRenderer trailRenderer;
    public Transform[] raycastOrigins;

    public override void OnEnable()
    {
        // The hit is cleared before base.OnEnable so a reused projectile does not start with a
        // stale collider. CastRaycast stops casting once raycastHit holds a collider.
        raycastHit = default(RaycastHit2D);

        myPhysics = GetComponent<TopdownPhysics>();
        base.OnEnable();

        myCollisionTrigger.gameObject.SetActive(true);
        spriteTransform.DOKill();
        spriteTransform.localScale = Vector3.zero;
        spriteTransform.DOScale(1, 0.3f);

        shadowTransform.DOKill();
        shadowTransform.localScale = Vector3.zero;
        shadowTransform.DOScale(1, 0.3f);

        mySortingObjectComponent.SetSpritesAtHeight();

        StartCoroutine("DisableCoroutine");
    }

    public void ApplyBulletRotation()
    {
        // The sprite starts at the movement's angle and is then skewed by up to 45 degrees. For
        // example, movement (1,1) gives 45 degrees, takes the last branch and subtracts sin(45°) ×
        // 45 ≈ 31.8, ending near 13.2 degrees. Pure right or pure up movement gets no skew.
        spriteTransform.eulerAngles = Vector3.forward * Mathf.Atan2(myMovement.movement.normalized.y, myMovement.movement.normalized.x) * Mathf.Rad2Deg;
        float normalAngle = Mathf.Atan2(myMovement.movement.normalized.y, myMovement.movement.normalized.x);
        if (Mathf.Abs(myMovement.movement.y) > Mathf.Abs(myMovement.movement.x))
        {
            if (myMovement.movement.x > myMovement.movement.y)
            {
                spriteTransform.eulerAngles -= Vector3.forward * (Mathf.Cos(normalAngle) * 0.85f) * 45;
            }
            else
            {
                spriteTransform.eulerAngles += Vector3.forward * (Mathf.Cos(normalAngle) * 0.85f) * 45;
            }
        }
        else
        {
            if (myMovement.movement.x > myMovement.movement.y)
            {
                spriteTransform.eulerAngles += Vector3.forward * Mathf.Sin(normalAngle) * 45;
            }
            else
            {
                spriteTransform.eulerAngles -= Vector3.forward * Mathf.Sin(normalAngle) * 45;
            }
        }
        shadowTransform.eulerAngles = spriteTransform.eulerAngles;
        colliderTransform.eulerAngles = spriteTransform.eulerAngles;
        // The trail is cleared before it is enabled, so it does not draw a streak from wherever
        // the object was before.
        trailRenderer.Clear();
        trailRenderer.enabled = true;
    }

    IEnumerator DisableCoroutine()
    {
        // Waits one frame so the rotation uses the movement value as it stands then.
        yield return null;
        ApplyBulletRotation();

        yield return gameTime.WaitForSeconds(lifeTime);
        // Stops movement, marks the projectile as collided and removes its trigger before the 0.2
        // s shrink. The 0.8 s wait uses Unity's scaled WaitForSeconds, not gameTime.
        myMovement.movement = Vector3.zero;
        collided = true;
        myCollisionTrigger.gameObject.SetActive(false);
        spriteTransform.DOKill();
        spriteTransform.DOScaleX(0, 0.2f);
        shadowTransform.DOKill();
        shadowTransform.DOScaleX(0, 0.2f);
        yield return new WaitForSeconds(0.8f);
        trailRenderer.enabled = false;
        gameObject.SetActive(false);
    }
    public override void Update()
    {
        base.Update();
        if (!collided)
        {
            myPhysics.CheckCurrentGround(false);
            myPhysics.SetSpritesAtHeight();
        }
    }

    public override void CastRaycast()
    {
        if (!collided)
        {
            // Tries each origin in order and stops at the first hit. Each ray reaches 1.5 times
            // the distance covered in one frame of gameTime.
            for (int i = 0; i < raycastOrigins.Length && raycastHit.collider == null; i++)
            {
                raycastHit = Helpers.instance.WorldRaycast(raycastOrigins[i].position, myMovement.movement, mySortingObjectComponent.globalHeight, myMovement.movement.magnitude * 1.5f * gameTime.deltaTime);
            }
        }
    }
}
