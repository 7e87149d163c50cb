/*
 * Switches a pit between an empty hole and a lava pool, following the saved lavaOn flag or the
 * room's lavaAlwaysOn setting. One frame after enabling, DelayedOnEnable applies the current
 * state, subscribes UpdateLavaStatus to LavaButton.lavaChanged, and fits the bubble emitter and
 * three light layers to the ElevatedGroundGenerator's sizeX and sizeY; OnDisable removes the
 * subscription. UpdateLavaStatus sets the hole, deepWater and lava flags on both the generator and
 * its ElevatedGround component, toggles the lava-only objects, and rebuilds the geometry through
 * UpdateElevatedGround. AdjustHoleContourns and AdjustMechaBarrier are separate public helpers
 * that fit the contour sprites and the barrier collider to the pit.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavaHoleController : MonoBehaviour
{
    public ElevatedGroundGenerator holeElevatedGround;
    public GameObject[] activateWhenLava;
    /// <summary>
    /// Holds the last applied state; it starts false, so a first update with lava off and no forced
    /// lava returns early without changing the pit.
    /// </summary>
    bool lastLavaStatus;
    public Tween sizeTween;
    public ParticleSystem lavaBubbles;
    public Transform lightSpriteParent;
    public Transform light1;
    public Transform light2;
    public Transform light3;
    public SpriteRenderer upHoleC;
    public SpriteRenderer leftHoleC;
    public SpriteRenderer rightHoleC;
    public SpriteRenderer downHoleC;
    public SpriteRenderer leftLavaBorder;
    public SpriteRenderer rightLavaBorder;
    public SpriteRenderer upLavaBorder;
    public BoxCollider2D mechaBarrier;

    void OnEnable()
    {
        StartCoroutine("DelayedOnEnable");
    }

    IEnumerator DelayedOnEnable()
    {
        // Waits one frame before reading LavaButton, the player data and the player room.
        yield return null;
        UpdateLavaStatus();

        // Without a LavaButton instance, the pit is set once here and never follows later toggles.
        if (PseudoSingleton<LavaButton>.instance != null)
        {
            PseudoSingleton<LavaButton>.instance.lavaChanged += UpdateLavaStatus;
        }

        // ShapeModule is a handle to the particle system, so setting scale on this local copy
        // still changes the emitter. For a 6x5 pit, the scale becomes (5, 1, 3).
        ParticleSystem.ShapeModule shape = lavaBubbles.shape;
        lavaBubbles.transform.position = holeElevatedGround.transform.position - Vector3.up * 0.5f;
        shape.scale = new Vector3(holeElevatedGround.sizeX - 1, 1, holeElevatedGround.sizeY - 2);

        // The three light layers each grow by one unit: for a 6x5 pit they are 6x5, 7x6 and 8x7.
        light1.transform.localScale = new Vector3(holeElevatedGround.sizeX, holeElevatedGround.sizeY);
        light2.transform.localScale = new Vector3(holeElevatedGround.sizeX + 1, holeElevatedGround.sizeY + 1);
        light3.transform.localScale = new Vector3(holeElevatedGround.sizeX + 2, holeElevatedGround.sizeY + 2);

        // Centres the lights' parent on the pit, puts light2 and light3 at its origin, and matches
        // light1 to them.
        light2.transform.parent.position = holeElevatedGround.transform.position;
        light2.transform.localPosition = Vector3.zero;
        light3.transform.localPosition = Vector3.zero;
        light1.transform.position = light2.transform.position;
    }

    public void OnDisable()
    {
        if (PseudoSingleton<LavaButton>.instance != null && PseudoSingleton<LavaButton>.instance.lavaChanged != null)
        {
            PseudoSingleton<LavaButton>.instance.lavaChanged -= UpdateLavaStatus;
        }
    }

    public void UpdateLavaStatus()
    {
        // Skips the rebuild when the state is unchanged, unless the room forces lava, in which
        // case it always reapplies.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn == lastLavaStatus && PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn == false)
        {
            return;
        }

        // The effective state is the saved flag, overridden to true when the room forces lava.
        lastLavaStatus = PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn;
        if (PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
        {
            lastLavaStatus = true;
        }

        // Flags are written on both the generator and its ElevatedGround so that the two agree.
        // sizeZ is set to -1 here and to -3 in the hole branch, before UpdateElevatedGround
        // rebuilds with it.
        if (lastLavaStatus)
        {
            holeElevatedGround.hole = false;
            holeElevatedGround.deepWater = true;
            holeElevatedGround.GetComponent<ElevatedGround>().lava = true;
            holeElevatedGround.GetComponent<ElevatedGround>().hole = false;
            holeElevatedGround.GetComponent<ElevatedGround>().deepWater = true;
            PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(activateWhenLava, true);
            holeElevatedGround.sizeZ = -1;
            UpdateElevatedGround();
            return;
        }

        holeElevatedGround.hole = true;
        holeElevatedGround.deepWater = false;
        holeElevatedGround.GetComponent<ElevatedGround>().lava = false;
        holeElevatedGround.GetComponent<ElevatedGround>().hole = true;
        holeElevatedGround.GetComponent<ElevatedGround>().deepWater = false;
        PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(activateWhenLava, false);
        holeElevatedGround.sizeZ = -3;
        UpdateElevatedGround();
    }

    public void UpdateElevatedGround()
    {
        // Saves the generator's position before the rebuild and puts it back afterwards, so it
        // stays where it was placed.
        Vector3 originalPosition = holeElevatedGround.transform.position;
        ElevatedGroundGenerator.editorTime = 0;
        holeElevatedGround.lastUpdateTime = -1;
        holeElevatedGround.ApplyWallSize(true);
        holeElevatedGround.transform.position = originalPosition;

        // The hole wall sorts at -4 when lava is on or forced and at -6 otherwise, using the same
        // condition as UpdateLavaStatus.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
        {
            holeElevatedGround.holeWall.GetComponent<SpriteRenderer>().sortingOrder = -4;
            return;
        }

        holeElevatedGround.holeWall.GetComponent<SpriteRenderer>().sortingOrder = -6;
    }

    /// <summary>
    /// Fits the contour sprites and lava borders to the pit edges. Example with sizeX 6 and sizeY
    /// 4: the down contour is 6x0.58 at y -2.05, the up contour is at y 1.8, the side contours are
    /// at x ±3, the side borders are 3 long at x ±2.75, and the top border is at y 0.75.
    /// </summary>
    public void AdjustHoleContourns()
    {
        downHoleC.size = new Vector2(holeElevatedGround.sizeX, 0.58f);
        upHoleC.size = new Vector2(holeElevatedGround.sizeX, 1.73f);
        leftHoleC.size = new Vector2(0.573f, holeElevatedGround.sizeY);
        rightHoleC.size = new Vector2(0.573f, holeElevatedGround.sizeY);

        downHoleC.transform.parent.position = holeElevatedGround.transform.position;
        downHoleC.transform.localPosition = new Vector3(0, -holeElevatedGround.sizeY * 0.5f - 0.05f);
        rightHoleC.transform.localPosition = new Vector3(holeElevatedGround.sizeX * 0.5f, 0);
        leftHoleC.transform.localPosition = new Vector3(-holeElevatedGround.sizeX * 0.5f, 0);
        upHoleC.transform.localPosition = new Vector3(0, holeElevatedGround.sizeY * 0.5f - 0.2f);

        leftLavaBorder.size = new Vector2(holeElevatedGround.sizeY - 1, 0.5f);
        rightLavaBorder.size = new Vector2(holeElevatedGround.sizeY - 1, 0.5f);
        upLavaBorder.size = new Vector2(holeElevatedGround.sizeX, 0.5f);

        upLavaBorder.transform.parent.position = holeElevatedGround.transform.position;
        upLavaBorder.transform.localPosition = new Vector3(0, holeElevatedGround.sizeY * 0.5f - 1.25f);
        rightLavaBorder.transform.localPosition = new Vector3(holeElevatedGround.sizeX * 0.5f - 0.25f, 0);
        leftLavaBorder.transform.localPosition = new Vector3(-holeElevatedGround.sizeX * 0.5f + 0.25f, 0);

        // The light sprite group sits on the pit's top edge; its first child is raised 1.5 units
        // and stretched to sizeX by 5.
        lightSpriteParent.transform.position = holeElevatedGround.transform.position + Vector3.up * holeElevatedGround.sizeY * 0.5f;
        lightSpriteParent.transform.GetChild(0).transform.localPosition = Vector3.up * 1.5f;
        lightSpriteParent.transform.GetChild(0).GetComponent<SpriteRenderer>().size = new Vector2(holeElevatedGround.sizeX, 5);
    }

    /// <summary>
    /// Moves the barrier onto the pit and copies the size of the generator's BoxCollider2D.
    /// </summary>
    public void AdjustMechaBarrier()
    {
        mechaBarrier.transform.position = holeElevatedGround.transform.position;
        mechaBarrier.size = holeElevatedGround.GetComponent<BoxCollider2D>().size;
    }
}
