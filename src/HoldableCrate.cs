/*
 * A liftable crate that picks a random sprite set and shows a sprite matching the facing of
 * whoever carries it. Start sets the right-facing sprite, runs the base setup, then polls until
 * the crate is first visible. On that first visible frame, CheckPlatformsNearby probes nearby
 * ground once and may deactivate the crate. Update turns the sprite while the crate is lifted, and
 * PlacedOnGround resets it. CheckRespawn either deactivates the crate or runs WaitToRespawn, which
 * resets it to its spawn state.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// One sprite set's five facings. Left-facing views are made by flipping these on X in
/// SetDirectionalSprite.
/// </summary>
[System.Serializable]
public class DirectionalSprite
{
    public Sprite up;
    public Sprite upRight;
    public Sprite right;
    public Sprite downRight;
    public Sprite down;
}

public class HoldableCrate : HoldableObject
{
    public DirectionalSprite[] crates;
    int crateSpriteId;
    bool alreadyTested;
    Vector3 lastDirection;
    public bool crateRespawn;

    public override void Start()
    {
        myPhysics.myTransform = transform;
        crateSpriteId = Random.Range(0, crates.Length-1);
        SetOriginalDirection();
        base.Start();
        StartCoroutine("CheckVisibility");
    }

    /// <summary>
    /// Checks every 0.05 s; the loop ends as soon as CheckPlatformsNearby sets alreadyTested on its
    /// first call.
    /// </summary>
    IEnumerator CheckVisibility()
    {
        while (!alreadyTested)
        {
            yield return gameTime.IndependentWaitSeconds(0.05f);
            if (mySpriteRenderer.isVisible)
            {
                CheckPlatformsNearby();
            }
        }
    }

    public void CheckPlatformsNearby()
    {
        // Nothing in this class clears alreadyTested, so the probe runs at most once per crate.
        if (alreadyTested)
            return;
        alreadyTested = true;
        // A crate with globalHeight above 0 is kept without probing.
        if (myPhysics.globalHeight > 0)
            return;
        // Probes seven points in order and stops at the first match: 1.5 up, 1.5 right, 1.5 left,
        // then 2 right and 2 left each with 2 up, then 5 right and 5 left. The empty branches only
        // serve to stop the chain.
        if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.up * 1.5f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.right * 1.5f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.left * 1.5f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.right * 2f + Vector3.up * 2f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.left * 2f + Vector3.up * 2f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.right * 5f)))
        {

        }
        else if (DisableFromNearbyPlatform(PseudoSingleton<Helpers>.instance.HighestGround(transform.position + Vector3.left * 5f)))
        {

        }
        else
        {
            // No probe matched, so the crate and its platform stay active.
            return;
        }
        // The crate's own platform collider is turned off together with the crate.
        myPlatform.myCollider.enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// True only for a non-null ground without infinityWall whose global ground position lies in
    /// (2.9, 6]. For example, 3 and 6 match, while 2.9 and 6.5 do not.
    /// </summary>
    public bool DisableFromNearbyPlatform(ElevatedGround platform)
    {
        if (platform == null)
            return false;        
        if (platform.infinityWall)
            return false;
        if (platform.GetGlobalGroundPosition() > 2.9f && platform.GetGlobalGroundPosition() <= 6f)
        {
            return true;
        }
        return false;
    }

    void SetOriginalDirection()
    {        
        mySpriteRenderer.sprite = crates[crateSpriteId].right;
    }

    /// <summary>
    /// Respawns only when both crateRespawn and ConditionsForCrateRespawn are true. Otherwise the
    /// crate is deactivated.
    /// </summary>
    public void CheckRespawn()
    {
        if(crateRespawn && ConditionsForCrateRespawn())
        {
            StartCoroutine("WaitToRespawn");
            return;
        }
        gameObject.SetActive(false);
    }

    public bool ConditionsForCrateRespawn()
    {
        return false;
    }

    /// <summary>
    /// After 1 s, checks every 0.25 s until the nearest player is more than 2 units away. This
    /// keeps the crate from reappearing right next to a player.
    /// </summary>
    IEnumerator WaitToRespawn()
    {
        yield return gameTime.WaitForSeconds(1f);
        while (true)
        {
            yield return gameTime.WaitForSeconds(0.25f);
            if(Vector3.Distance(PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).transform.position, transform.position) > 2f)
            {
                // Puts back the original ground, height, position and root parent, and turns the
                // shadow, hitbox, trigger and sprite back on.
                myPhysics.currentElevatedGround = originalGround;
                myPhysics.height = 0;
                transform.position = originalPosition;
                transform.parent = null;
                myPhysics.shadowSprite.gameObject.SetActive(true);
                myHitBox.GetComponent<BoxCollider2D>().gameObject.SetActive(true);
                myTrigger.gameObject.SetActive(true);
                mySpriteRenderer.enabled = true;
                spriteRotationComponent.enabled = false;
                spriteRotationComponent.transform.eulerAngles = Vector3.zero;
                // Kills any tween still running on the rotation transform, so it cannot move the
                // sprite after its angle and offset are reset.
                spriteRotationComponent.transform.DOKill();
                spriteRotationComponent.transform.localPosition = Vector3.up * 0.4f;
                thrown = false;
                lifted = false;
                destroyed = false;
                // The crate's platform is re-applied and the sprite set back to right-facing, the
                // same facing Start uses.
                ApplyMyPlatform(true);
                myPhysics.SetHeightDelta(false);
                SetOriginalDirection();
                // Five blinks, each 0.025 s off and 0.025 s on, so 0.25 s in all.
                for(int i = 0; i < 5; i++)
                {
                    yield return gameTime.WaitForSeconds(0.025f);
                    mySpriteRenderer.enabled = false;
                    yield return gameTime.WaitForSeconds(0.025f);
                    mySpriteRenderer.enabled = true;
                }
                yield break;
            }
        }
    }

    public override void PlacedOnGround(Vector3 direction)
    {
        base.PlacedOnGround(direction);
        SetOriginalDirection();
    }

    /// <summary>
    /// Returns early when the direction is unchanged. A negative x sets flipX and is then mirrored
    /// to positive, so only the five right-half sprites are needed. For example, (-1, 0) flips the
    /// sprite and is passed on as (1, 0).
    /// </summary>
    void SetDirectionalSprite(Vector3 playerDirection)
    {               
        if (playerDirection == lastDirection)
            return;
        lastDirection = playerDirection;
        //Makes an estimation of the 8 directional sprites by flipping the x around
        if (playerDirection.x < 0)
        {
            mySpriteRenderer.flipX = true;
        }else
        {
            mySpriteRenderer.flipX = false;
        }
        playerDirection.x = Mathf.Abs(playerDirection.x);
        //Does the directional math to find out the direction closer to the player
        AxisDirections specificDirection = Helpers.Get8AxisDirection(playerDirection);

        // Any direction value other than these five leaves the current sprite in place.
        if (specificDirection == AxisDirections.UP)
        {
            mySpriteRenderer.sprite = crates[crateSpriteId].up;
        }
        if (specificDirection == AxisDirections.UP_RIGHT)
        {
            mySpriteRenderer.sprite = crates[crateSpriteId].upRight;
        }
        if(specificDirection == AxisDirections.RIGHT)
        {
            mySpriteRenderer.sprite = crates[crateSpriteId].right;
        }
        if (specificDirection == AxisDirections.DOWN_RIGHT)
        {
            mySpriteRenderer.sprite = crates[crateSpriteId].downRight;
        }
        if (specificDirection == AxisDirections.DOWN)
        {
            mySpriteRenderer.sprite = crates[crateSpriteId].down;
        }
    }

    public override void Update()
    {
        base.Update();
        // The sprite follows the carrier's myDirection only while the crate is lifted and
        // currentPlayer is set.
        if (lifted && currentPlayer != null)
        {
            SetDirectionalSprite(currentPlayer.myDirection);
        }
    }
}
