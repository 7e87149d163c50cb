/*
 * Moves a projectile by raycasting ahead of its Move component each frame and, on the first
 * blocking hit, snaps it to the hit point, reports the hit to enemy hitboxes, plays wall sounds,
 * debris, holes and particles, and fires its collision event. OnEnable caches components and
 * starts optional coroutines: one keeps meteor-shot particles following the sprite, the other
 * drops ice or lava platforms over deep water. The collided flag stops all further raycasting and
 * height tracking in Update once set, and OnEnable clears it so a pooled bullet starts fresh.
 * OnDisable settles a hit recorded by the trigger, stops the particles and disables movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletRaycaster : MonoBehaviour
{
    //global variables

    private Transform myTransform;
    protected Move myMovement;
    protected SortingObject mySortingObjectComponent;

    public CollisionTrigger myCollisionTrigger;
    public Transform spriteTransform;

    public Atributes myAtributes;

    public ObjectPool ricochetBulletPool;
    public string ricochetBulletPoolName;

    /// <summary>
    /// Only when set does Update track ground and slope height after the raycast.
    /// </summary>
    [HideInInspector]
    public PlayerInfo myPlayer;
    public bool mechaMissile;
    public bool meteorShot;

    public bool dontHaveWallHitEffect;

    /// <summary>
    /// Set on the first blocking raycast hit; while true, Update neither raycasts nor updates
    /// height.
    /// </summary>
    protected bool collided;

    public bool flame;
    public bool iceFlame;
    public GameObject icePlatformPrefab, lavaPlatformPrefab;

    /// <summary>
    /// Parent the particle group had before its first detach, kept so the group can copy that
    /// parent's rotation.
    /// </summary>
    private Transform originalMeteorShotParticleParent;

    public Transform shadowSprite;
    public Transform meteorShotParticleParent;

    protected RaycastHit2D raycastHit;

    /// <summary>
    /// Ground from the previous frame, compared in Update to tell whether the bullet is still on
    /// the same slope.
    /// </summary>
    private ElevatedGround previousElevatedGround;

    public virtual void OnEnable()
    {
        // Looked up by name only when no pool is assigned, so a pool set in the inspector takes
        // precedence.
        if (ricochetBulletPool == null && !string.IsNullOrEmpty(ricochetBulletPoolName))
        {
            ricochetBulletPool = ObjectPoolManager.instance.GetPoolByName(ricochetBulletPoolName);
        }

        myTransform = transform;
        myMovement = GetComponent<Move>();
        mySortingObjectComponent = GetComponent<SortingObject>();

        collided = false;

        if (shadowSprite != null)
        {
            shadowSprite.eulerAngles = spriteTransform.eulerAngles;
        }

        if (meteorShotParticleParent != null)
        {
            StartCoroutine("ParticleCoroutine");
        }

        // Platforms are only spawned for ice-flame bullets that have a prefab and travel below a
        // global height of 1.5.
        if (icePlatformPrefab != null && mySortingObjectComponent.globalHeight < 1.5f && iceFlame)
        {
            StartCoroutine("IceShurikenPlatformSpawner");
        }
    }

    /// <summary>
    /// Runs every frame until the bullet is deactivated, which stops its coroutines.
    /// </summary>
    private IEnumerator IceShurikenPlatformSpawner()
    {
        while (true)
        {
            yield return null;
            // A platform is dropped only when none of the sampled points around the bullet, 0.75
            // away, already counts as overlapping.
            if (!AnyPointOverlapPlatform(.75f))
            {
                ElevatedGround elevatedGround = PseudoSingleton<Helpers>.instance.HighestGround(transform.position, false, true);
                // Only deep water gets a platform; deep water that is also lava gets the lava
                // prefab instead of the ice one.
                if (elevatedGround.deepWater)
                {
                    GameObject newPlatform = null;
                    if (elevatedGround.lava)
                    {
                        newPlatform = Instantiate(lavaPlatformPrefab).gameObject;
                    }
                    else
                    {
                        newPlatform = Instantiate(icePlatformPrefab).gameObject;
                    }

                    newPlatform.GetComponent<IcePlatform>().destroyOtherPlatforms = false;
                    newPlatform.transform.position = transform.position;
                }
            }
        }
    }


    /// <summary>
    /// Samples the centre and the four diagonal corners at platformSize offset, e.g. 0.75 gives
    /// (±0.75, ±0.75) around the bullet, and returns true as soon as any sample overlaps.
    /// </summary>
    public bool AnyPointOverlapPlatform(float platformSize)
    {
        if (OverlappingPlatform(transform.position) ||

            OverlappingPlatform(transform.position + Vector3.up * platformSize + Vector3.right * platformSize) ||
            OverlappingPlatform(transform.position - Vector3.up * platformSize + Vector3.right * platformSize) ||
            OverlappingPlatform(transform.position + Vector3.up * platformSize - Vector3.right * platformSize) ||
            OverlappingPlatform(transform.position - Vector3.up * platformSize - Vector3.right * platformSize) ||

            OverlappingPlatform(transform.position + Vector3.right * platformSize - Vector3.up * platformSize) ||
            OverlappingPlatform(transform.position - Vector3.right * platformSize - Vector3.up * platformSize) ||
            OverlappingPlatform(transform.position + Vector3.right * platformSize + Vector3.up * platformSize) ||
            OverlappingPlatform(transform.position - Vector3.right * platformSize + Vector3.up * platformSize)
            )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when a collider other than this bullet is ElevatedGround that is not deep water and
    /// lower than 2, or when no collider at all is under the point; either way no platform is
    /// spawned there.
    /// </summary>
    public bool OverlappingPlatform(Vector3 position)
    {
        Collider2D[] hits = null;
        // Mask 256 is bit 8, so only colliders on layer 8 are returned.
        hits = Physics2D.OverlapPointAll(position, 256);
        foreach (var hit in hits)
        {
            if (hit.gameObject != gameObject)
            {
                ElevatedGround testElevatedGround = hit.transform.GetComponent<ElevatedGround>();
                if (testElevatedGround != null && !testElevatedGround.deepWater && testElevatedGround.height < 2)
                {
                    return true;
                }
            }
        }

        if (hits.Length == 0)
            return true;
        return false;
    }

    public void Disappear()
    {
        gameObject.SetActive(false);
    }

    private IEnumerator ParticleCoroutine()
    {
        if (originalMeteorShotParticleParent == null)
        {
            originalMeteorShotParticleParent = meteorShotParticleParent.transform.parent;
        }

        // Detached so the particles live in world space and are not moved or deactivated along
        // with the bullet.
        meteorShotParticleParent.transform.parent = null;
        yield return null;

        for (int i = 0; i < meteorShotParticleParent.transform.childCount; i++)
        {
            if (meteorShotParticleParent.GetChild(i).GetComponent<ParticleSystem>() != null)
            {
                meteorShotParticleParent.GetChild(i).GetComponent<ParticleSystem>().Play();
            }
        }

        // Each frame the group follows the sprite's position but copies the rotation of its former
        // parent, not the sprite's.
        while (true)
        {
            meteorShotParticleParent.transform.position = spriteTransform.position;
            meteorShotParticleParent.transform.eulerAngles = originalMeteorShotParticleParent.eulerAngles;
            yield return null;
        }
    }

    /// <summary>
    /// Detaches the group and stops each child system; Stop with its default behaviour ends
    /// emission while particles already emitted finish.
    /// </summary>
    public void DisableParticles()
    {
        if (meteorShotParticleParent != null)
        {
            meteorShotParticleParent.transform.parent = null;
            for (int i = 0; i < meteorShotParticleParent.transform.childCount; i++)
            {
                if (meteorShotParticleParent.GetChild(i).GetComponent<ParticleSystem>() != null)
                {
                    meteorShotParticleParent.GetChild(i).GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }

    public virtual void Update()
    {
        if (flame)
        {
            // Flame shots slow down: at 60 fps the lerp factor is about 7/60 ≈ 0.117, so roughly
            // 88% of the speed remains each frame.
            myMovement.movement = Vector3.Lerp(myMovement.movement, Vector3.zero, Time.deltaTime * 7);
        }

        if (!collided)
        {
            CastRaycast();

            // A null collider means nothing lies within this frame's ray length.
            if (raycastHit.collider != null)
            {
                //if it's a mecha missile, skip
                if (mechaMissile && raycastHit.transform.GetComponent<ElevatedGround>() != null &&
                    raycastHit.transform.GetComponent<ElevatedGround>().ignoredByMissile)
                {
                    // Returning leaves collided false, so ignored walls are tested again next
                    // frame, and this frame skips the height update below.
                    return;
                }

                //if it's a laser, skip
                if (raycastHit.transform.GetComponent<ElevatedGround>() != null &&
                    raycastHit.transform.GetComponent<ElevatedGround>().ignoredByProjectiles)
                {
                    return;
                }

                // Set before any effect, so later frames stop raycasting even when the enemy check
                // below returns early.
                collided = true;

                // Snapped onto the surface so wall effects and the OnDisable particles spawn at
                // the hit point.
                myTransform.position = raycastHit.point;

                //raycast hit an enemy
                if (raycastHit.transform.gameObject.GetComponent<EnemyHitBox>() != null &&
                    raycastHit.transform.gameObject.layer == 12)
                {
                    // A hitbox that defends against small bullets or is defending blocks the shot
                    // only when its owner is lower than the bullet; the method then returns with
                    // no damage, sound or collision event, and the bullet stays collided.
                    if (raycastHit.transform.gameObject.GetComponent<EnemyHitBox>().myAtributes.defendAgainst.Contains(HitObjectType.SmallBullet) ||
                        raycastHit.transform.gameObject.GetComponent<EnemyHitBox>().defending)
                    {
                        if (raycastHit.transform.gameObject.GetComponent<EnemyHitBox>().myAtributes.myOwner.globalHeight <
                                mySortingObjectComponent.globalHeight)
                        {
                            return;
                        }
                    }
                    raycastHit.transform.gameObject.GetComponent<EnemyHitBox>().recievedBulletDamage = true;
                    raycastHit.transform.gameObject.GetComponent<EnemyHitBox>().CollidedWith(myCollisionTrigger.gameObject);
                }

                if (raycastHit.transform.GetComponent<ElevatedGround>() != null && !flame && !dontHaveWallHitEffect)
                {
                    //wall sound effect
                    if (raycastHit.normal.y < -.5f)
                    {
                        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.bulletHitWall, .4f);
                    }
                    else
                    {
                        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.bulletHitWall, .8f);
                    }

                    //then do the debris

                    if (raycastHit.normal.y < .5f)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            ScenarioDebris scenarioDebris = ObjectPoolManager.instance
                                .ActivateSortingObjectPool(
                                    "BulletDebrisPool",
                                    false,
                                    mySortingObjectComponent,
                                    false).GetComponent<ScenarioDebris>();

                            scenarioDebris.ApplyMovement(
                                Random.Range(8, 12),
                                PseudoSingleton<Helpers>.instance.GetSemiRandomVector3(80) * Random.Range(3, 6),
                                Vector3.zero);

                            scenarioDebris.transform.position = raycastHit.point + raycastHit.normal * .1f;
                            scenarioDebris.GetComponent<ScenarioDebris>().debrisRenderer.color = Color.grey;
                            scenarioDebris.GetComponent<ScenarioDebris>().noFallEffect = true;
                        }
                    }

                    // Only for downward normals, a hole decal goes to the hit point with its child
                    // sprite scaled randomly between 1 and 1.25, raised by the bullet's global
                    // height, jittered, randomly flipped, and parented to the wall or its sprites
                    // parent so it moves with it.
                    if (raycastHit.normal.y < 0)
                    {
                        GameObject createdShit = ObjectPoolManager.instance.ActivatePoolObject(
                                "BulletWallHole",
                                Vector3.one,
                                true);

                        createdShit.transform.position = raycastHit.point;
                        createdShit.transform.GetChild(0).transform.localScale = Vector3.one * (1 + Random.value * .25f);
                        createdShit.transform.GetChild(0).transform.localPosition = new Vector3(0, mySortingObjectComponent.globalHeight, 0);
                        createdShit.transform.GetChild(0).transform.localPosition += new Vector3(Random.value * .2f * PseudoSingleton<Helpers>.instance.RandomDirection(), Random.value * .25f * PseudoSingleton<Helpers>.instance.RandomDirection(), 0);
                        createdShit.transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = PseudoSingleton<Helpers>.instance.RandomBool();
                        createdShit.transform.parent = raycastHit.transform;

                        if (raycastHit.transform.GetComponent<ElevatedGround>().spritesParent != null)
                        {
                            createdShit.transform.parent = raycastHit.transform.GetComponent<ElevatedGround>().spritesParent;
                        }

                        //put it a little ahead to face the player
                        transform.position += Vector3.forward * -1;
                    }

                    // Upward normals move the bullet one unit along +z, the reverse of the -z step
                    // for downward normals; a normal with y exactly 0 moves it neither way.
                    if (raycastHit.normal.y > 0)
                    {
                        //put it a little ahead to face the player
                        transform.position += Vector3.forward;
                    }

                    //if it's a mecha missile, destroy the rock
                    if (mechaMissile && raycastHit.transform.childCount >= 3 &&
                        raycastHit.transform.GetChild(2).GetComponent<RockBlock>() != null)
                    {
                        // The rock is destroyed only when the hit object's third child is a
                        // RockBlock, and the level is marked as touched by the player.
                        LevelController.playerInteractedWithScene = true;
                        raycastHit.transform.GetChild(2).GetComponent<RockBlock>().DestroyBlock(true);
                    }

                    //the wall particles effects
                    BlasterParticles();
                }

                // Flames reverse at 30% of their speed and stay collided, so they never raycast
                // again; other bullets fire the trigger's collision event instead.
                if (flame)
                {
                    myMovement.movement *= -.3f;
                }
                else
                {
                    myCollisionTrigger.collisionEnterEvent.Invoke();
                }
            }

            if (myPlayer != null)
            {
                previousElevatedGround = mySortingObjectComponent.currentElevatedGround;

                //get the elevatedgrounds under the origin point
                mySortingObjectComponent.CheckCurrentGround(false, false, false, false);

                if (mySortingObjectComponent.currentElevatedGround != null &&
                    mySortingObjectComponent.currentElevatedGround.slope &&
                    previousElevatedGround == mySortingObjectComponent.currentElevatedGround
                    )
                {
                    // On the same slope as last frame, height shifts by the gap between the ground
                    // object's local y and the stored ground height, e.g. 0.6 against 0.5 adds
                    // 0.1, before the sprites are placed.
                    mySortingObjectComponent.height += mySortingObjectComponent.groundObject.localPosition.y -
                                                       mySortingObjectComponent.currentGroundHeight;
                }

                mySortingObjectComponent.SetSpritesAtHeight();
            }
        }
    }

    /// <summary>
    /// Runs the full OnEnable setup if called before it; the ray starts at the bullet, follows its
    /// movement and reaches 1.5 times this frame's travel, e.g. speed 10 at 0.02 s gives 0.3 units,
    /// so a surface is found before the bullet passes it.
    /// </summary>
    public virtual void CastRaycast()
    {
        if (myMovement == null)
        {
            OnEnable();
        }

        raycastHit = PseudoSingleton<Helpers>.instance.WorldRaycast(
                myTransform.position, 
                myMovement.movement, 
                mySortingObjectComponent.globalHeight, 
                myMovement.movement.magnitude * 1.5f * gameTime.deltaTime,
                false,
                null,
                mySortingObjectComponent.largeCreature,
                false,
                false,
                false);
    }

    /// <summary>
    /// If the trigger recorded a collision, spawns wall particles and, for an enemy hitbox not
    /// attacked in the last 0.1 s, reports bullet damage; particles are then stopped and movement
    /// disabled.
    /// </summary>
    public virtual void OnDisable()
    {
        if (myCollisionTrigger != null && myCollisionTrigger.lastCollision != null)
        {
            //set the particles
            BlasterParticles();

            //if what we hit was an enemy, treat it as an enemy hit
            if (myCollisionTrigger.lastCollision.gameObject.GetComponent<EnemyHitBox>() != null &&
                Time.time > myCollisionTrigger.lastCollision.gameObject.GetComponent<EnemyHitBox>().lastAttackTime + .1f)
            {
                myCollisionTrigger.lastCollision.gameObject.GetComponent<EnemyHitBox>().recievedBulletDamage = true;
                myCollisionTrigger.lastCollision.gameObject.GetComponent<EnemyHitBox>().CollidedWith(myCollisionTrigger.gameObject);
            }
        }

        DisableParticles();

        myMovement.enabled = false;
    }

    public void BlasterParticles()
    {
        // Bullets without wall effects spawn nothing; otherwise the pooled effect sits at the
        // bullet with its first child moved to the main sprite's position before it is activated.
        if (dontHaveWallHitEffect)
        {
            return;
        }

        GameObject myWallEffect = ObjectPoolManager.instance.ActivatePoolObject("BlasterLevel1Wall", Vector3.one, false);

        myWallEffect.transform.position = transform.position;

        myWallEffect.transform.GetChild(0).transform.position = mySortingObjectComponent.mainSpriteRenderer.transform.position;
        myWallEffect.gameObject.SetActive(true);
    }
}
