/*
 * Moves a block that other code pushes by writing ElevatedGround.pushForce and calling ApplyDelta,
 * which turns that force into a velocity. Each Update keeps the ElevatedGround height in step and
 * refuses to move while a height difference exists. It then locks the chosen axis, resolves
 * collisions, plays the FMOD sliding sound, spawns trailing smoke and integrates the position.
 * Ordinary blocks stop after one frame unless pushed again, while ice blocks and meteor-pushed
 * blocks keep their velocity. All pushables share a list on LevelController, and an ice block
 * stays put while any other listed block moves.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class PushableObject : TopdownPhysics
{
    public bool onlyPushableByMecha;
    private ElevatedGround myElevatedGround;
    public float deceleration;
    public Vector3 lastPushDirection;
    /// <summary>
    /// Number of enabled pushables, raised in OnEnable and lowered in OnDisable.
    /// </summary>
    public static int pushableObjectCount;
    [EventRef]
    public string slidingSound;
    /// <summary>
    /// Created on each enable and stopped and released on disable, so each enable/disable pair owns
    /// one instance.
    /// </summary>
    EventInstance soundInstance;
    public GameObject tutorialArrow;
    public bool onlyMoveHorizontaly;
    public bool onlyMoveVertically;
    public bool dontSpawnSmokes;
    /// <summary>
    /// Position captured on each enable; the axis locks pin the block to these coordinates.
    /// </summary>
    float originalY;
    float originalX;
    float smokeInterval;
    public bool dontSetHeightDelta;
    public bool aquariumBlockFix;
    public bool ice;
    /// <summary>
    /// Delta before collision handling, compared afterwards to tell whether a meteor push was
    /// changed by a collision.
    /// </summary>
    Vector3 beforeDelta;
    public bool pushedByMeteor;
    TopdownPhysics whoIsPushing;
    float lastSmokeTime;

    public void Start()
    {
        // Every pushable, ice or not, joins this shared list, which AnotherIceBlockMoving scans.
        // Entries are never removed here, so destroyed blocks show up as null and are skipped
        // there.
        if (LevelController.instance.iceBlocks == null)
        {
            LevelController.instance.iceBlocks = new List<PushableObject>();
        }

        LevelController.instance.iceBlocks.Add(this);

        for (int i = 0; i < transform.childCount; i++)
        {
            // A child whose name contains SpecialIceTrigger is centred and given 90% of this
            // block's box size with the same offset, so a 2×2 box yields a 1.8×1.8 trigger.
            if (transform.GetChild(i).gameObject.name.Contains("SpecialIceTrigger"))
            {
                if (transform.GetChild(i).GetComponent<BoxCollider2D>() != null &&
                    GetComponent<BoxCollider2D>() != null)
                {
                    transform.GetChild(i).localPosition = Vector3.zero;
                    transform.GetChild(i).GetComponent<BoxCollider2D>().size =
                        GetComponent<BoxCollider2D>().size * 0.9f;
                        transform.GetChild(i).GetComponent<BoxCollider2D>().offset =
                        GetComponent<BoxCollider2D>().offset;
                }
            }
        }
    }
    public override void OnEnable()
    {
        pushableObjectCount++;
        base.OnEnable();
        // ElevatedGround is required: it is used without a check and carries the push force that
        // ApplyDelta reads.
        myElevatedGround = GetComponent<ElevatedGround>();
        myElevatedGround.pushable = true;
        iAmPushable = true;
        smokeInterval = 0.12f;
        soundInstance = RuntimeManager.CreateInstance(slidingSound);
        originalY = transform.position.y;
        originalX = transform.position.x;
    }
    /// <summary>
    /// Height-based sprite placement is skipped entirely when dontSetHeightDelta is set.
    /// </summary>
    public override void SetSpritesAtHeight()
    {
        if (dontSetHeightDelta)
        {
            return;
        }

        base.SetSpritesAtHeight();
    }
    public void OnDisable()
    {
        pushableObjectCount--;
        soundInstance.stop(STOP_MODE.IMMEDIATE);
        soundInstance.release();
    }
    public void Update()
    {
        if (ice)
        {
            // An ice block is held still while any other registered block moves.
            if (AnotherIceBlockMoving())
            {
                delta = Vector3.zero;
            }
        }
        //Se ele estiver em um elevatedGround, deixar o height Divided no height dele para o empurrar tambÃ©m sobe no elevated ground
        if (currentElevatedGround != null)
        {
            // A positive global ground position wins; zero or below falls back to the block's own
            // height.
            if (currentElevatedGround.GetGlobalGroundPosition() > 0)
            {
                myElevatedGround.height = currentElevatedGround.GetGlobalGroundPosition();
            }
            else
            {
                myElevatedGround.height = height;
            }
        }
        else
        {
            myElevatedGround.height = height;
        }
        SetHeightDelta(false);
        myPosition = myTransform.position;
        // While a height difference remains, the velocity is cleared and the method returns before
        // the sound, smoke and movement code.
        if (heightDelta != 0)
        {
            //if touched a corner, putting it back to their place
            if (aquariumBlockFix && Vector3.Distance(transform.position, new Vector3(58.5f, 42.5f, 0)) < 2f)
            {
                transform.position = new Vector3(58.5f, 42.5f, 0);
            }
            delta = Vector3.zero;
            return;
        }

        // Axis locks are applied here, again after collision and once more before integration,
        // because collision handling can change delta and position in between.
        if (onlyMoveHorizontaly)
        {
            myPosition.y = originalY;
            myElevatedGround.pushForce.y = 0f;
            delta.y = 0;
        }

        if (onlyMoveVertically)
        {
            myPosition.x = originalX;
            myElevatedGround.pushForce.x = 0f;
            delta.x = 0;
        }

        //If it is in move
        if (delta != Vector3.zero)
        {
            //Detect collision
            DetectCollision();
            if (onlyMoveHorizontaly)
            {
                transform.position = new Vector3(transform.position.x, originalY, transform.position.z);
            }

            if (onlyMoveVertically)
            {
                transform.position = new Vector3(originalX, transform.position.y, transform.position.z);
            }
        }

        


        //Running sound and smoke
        PLAYBACK_STATE state;
        // The sound starts only when it is not already playing. dontSpawnSmokes overrides the ice
        // pitch, giving pitch 3 at half volume when both are set.
        if (delta != Vector3.zero)
        {
            soundInstance.getPlaybackState(out state);
            if (state != PLAYBACK_STATE.PLAYING)
            {
                if (ice)
                {
                    soundInstance.setPitch(2.5f);
                }
                if (dontSpawnSmokes)
                {
                    soundInstance.setPitch(3f);
                    soundInstance.setVolume(.5f);
                }
                soundInstance.start();
            }
            // Smoke spawns at most every 0.12 s of scaled time, at the two trailing corners.
            // Horizontal motion takes priority, so a diagonal delta of (1, 1) spawns at the left
            // corners.
            if (Time.time - lastSmokeTime > smokeInterval)
            {
                lastSmokeTime = Time.time;
                if (delta.x > 0)
                {
                    SpawnSmoke(AxisDirections.DOWN_LEFT);
                    SpawnSmoke(AxisDirections.UP_LEFT);
                }
                else if (delta.x < 0)
                {
                    SpawnSmoke(AxisDirections.DOWN_RIGHT);
                    SpawnSmoke(AxisDirections.UP_RIGHT);
                }
                else if (delta.y < 0)
                {
                    SpawnSmoke(AxisDirections.UP_RIGHT);
                    SpawnSmoke(AxisDirections.UP_LEFT);
                }
                else if (delta.y > 0)
                {
                    SpawnSmoke(AxisDirections.DOWN_RIGHT);
                    SpawnSmoke(AxisDirections.DOWN_LEFT);
                }
            }
            
        }
        else
        {
            soundInstance.stop(STOP_MODE.IMMEDIATE);
        }
        //Applies the delta

        if (onlyMoveHorizontaly)
        {
            delta.y = 0;
            myPosition.y = originalY;
            myElevatedGround.pushForce.y = 0f;
        }

        if (onlyMoveVertically)
        {
            myPosition.x = originalX;
            myElevatedGround.pushForce.x = 0f;
            delta.x = 0;
        }
        
        // Integration uses the game's delta time. For example, an ice push of (1, 0) becomes (6,
        // 0) in ApplyDelta and moves 0.12 units in a 0.02 s frame.
        myPosition += delta * gameTime.deltaTime;
        myTransform.position = myPosition;

            // Ordinary blocks lose their velocity each frame and move only while ApplyDelta keeps
            // being called; ice and meteor-pushed blocks keep sliding until something else changes
            // delta.
            if (!ice && !pushedByMeteor)
            {
                delta = Vector3.zero;
            }

        // The push force is consumed each frame, so a pusher must set it again to keep pushing.
        myElevatedGround.pushForce = Vector3.zero;
    }
    /// <summary>
    /// The default mask is layer 3 only.
    /// </summary>
    public void DetectCollision(int layerMask = (1 << 3))
    {
        if (pushedByMeteor)
        {
            beforeDelta = delta;
        }

        BasicCollision(myCollider, layerMask, false);

        if (onlyMoveHorizontaly)
        {
            delta.y = 0;
            myPosition.y = originalY;
            this.transform.position = new Vector3(transform.position.x, originalY, transform.position.z);
        }

        if (onlyMoveVertically)
        {
            delta.x = 0;
            myPosition.x = originalX;
            this.transform.position = new Vector3(originalX, transform.position.y, transform.position.z);
        }

        // Any change that collision handling makes to a meteor push ends it: the flag clears and
        // the block stops.
        if (pushedByMeteor)
        {
            if (beforeDelta != delta)
            {
                pushedByMeteor = false;
                delta = Vector3.zero;
            }
        }
    }

    public bool AnotherIceBlockMoving()
    {
        if (LevelController.instance.iceBlocks == null)
        {
            return false;
        }
        foreach (var iceBlock in LevelController.instance.iceBlocks)
        {
            if (iceBlock != this && iceBlock != null && iceBlock.isActiveAndEnabled && iceBlock.delta != Vector3.zero)
            {
                return true;
            }
        }

        return false;
    }
    public void ApplyDelta()
    {
        // An ice block accepts a push only when no other registered block moves and it is at rest
        // itself, so it cannot be redirected mid-slide.
        if (ice)
        {
            if (AnotherIceBlockMoving())
            {
                return;
            }
        }

        if (ice)
        {
            if (delta != Vector3.zero)
            {
                return;
            }
        }

        LevelController.playerInteractedWithScene = true;
        lastPushDirection = myElevatedGround.pushForce;
        delta = myElevatedGround.pushForce;
        // Meteor pushes are scaled by 18 and ice pushes by 6. The conditions exclude each other,
        // so a meteor push on ice is scaled by 18 only; a force of (0.5, 0) becomes (9, 0).
        if (!pushedByMeteor && ice)
        {
            delta *= 6f;
        }
        if (pushedByMeteor)
        {
            delta *= 18f;
        }
    }


    public void SpawnSmoke(AxisDirections direction)
        {
        if (dontSpawnSmokes)
        {
            return;
        }
        
        // A visualEffects setting of 1 suppresses smoke.
        if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects == 1)
        {
            return;
        }
        Vector3 spawnPosition = Vector3.zero;
            // Corners come from the collider bounds. UP_RIGHT and DOWN_LEFT keep the bounds' z,
            // while the mixed corners use z 0.
            if (direction == AxisDirections.UP_RIGHT)
            {
                spawnPosition = myCollider.bounds.max;
            }
            else if (direction == AxisDirections.UP_LEFT)
            {
                spawnPosition = (Vector3.right * myCollider.bounds.min.x) + (Vector3.up * myCollider.bounds.max.y);
            }
            else if (direction == AxisDirections.DOWN_RIGHT)
            {
                spawnPosition = (Vector3.right * myCollider.bounds.max.x) + (Vector3.up * myCollider.bounds.min.y);
            }
            else if (direction == AxisDirections.DOWN_LEFT)
            {
                spawnPosition = myCollider.bounds.min;
            }
            // Random.Range with int bounds excludes the upper bound, so each of the two smoke
            // pools is picked half the time.
            if (Random.Range(0, 2) == 0)
            {
                ObjectPoolManager.instance.smallSmokePool1.activateSortingObject(true, this).myTransform.position = spawnPosition;
            }
            else
            {
                ObjectPoolManager.instance.smallSmokePool2.activateSortingObject(true, this).myTransform.position = spawnPosition;
            }
        }
}
