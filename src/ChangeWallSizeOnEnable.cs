/*
 * Grows the dungeon's walls to at least this room's sizes shortly after the object is enabled. The
 * coroutine waits, then UpdateWallSize enlarges the up, right and left walls held by
 * DungeonWallsGenerator without ever shrinking them, and growing the up walls also stretches the
 * ground sprite and camera bounds and refreshes the camera limits. After a second wait, an
 * ElevatedGroundGenerator on the same object, if present, re-applies its own wall size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChangeWallSizeOnEnable : MonoBehaviour
{
    public int upWallSize = 6;
    public int leftWallSize = 6;
    public int rightWallSize = 6;

    public void OnEnable()
    {
        StartCoroutine("DelayedOnEnable");
    }

    private IEnumerator DelayedOnEnable()
    {
        // Wall sizes are applied 0.15 s after enabling, and the local ground 0.1 s after that.
        yield return gameTime.IndependentWaitSeconds(0.15f);

        UpdateWallSize();

        yield return gameTime.IndependentWaitSeconds(0.1f);
        if (GetComponent<ElevatedGroundGenerator>() != null)
        {
            ElevatedGroundGenerator.editorTime++;
            GetComponent<ElevatedGroundGenerator>().ApplyWallSize(false);
        }
    }

    public void UpdateWallSize()
    {
        // Only grows: a wall already at or above the target keeps its size, so enabling again with
        // the same sizes changes nothing.
        if (PseudoSingleton<DungeonWallsGenerator>.instance.upWall1.sizeZ < upWallSize)
        {
            ElevatedGroundGenerator.editorTime++;
            // A wall of size 3 growing to 8 counts as 6 here, so the ground and camera bounds grow
            // by 2 rather than 5.
            float previousUpWallSize = Mathf.Max(PseudoSingleton<DungeonWallsGenerator>.instance.upWall1.sizeZ, 6f);
            PseudoSingleton<DungeonWallsGenerator>.instance.upWall1.sizeZ = upWallSize;
            PseudoSingleton<DungeonWallsGenerator>.instance.upWall2.sizeZ = upWallSize;

            PseudoSingleton<DungeonWallsGenerator>.instance.upWall1.ApplyWallSize(false);
            PseudoSingleton<DungeonWallsGenerator>.instance.upWall2.ApplyWallSize(false);

            // The ground and camera bounds grow by the extra size beyond the previous size (at least 6)
            // and shift up by half of it so the bottom edge stays put; for a size of 10 over 6, 4 is
            // added and the centre moves up 2.
            float sizeToAdd = upWallSize - previousUpWallSize;
            PseudoSingleton<DungeonWallsGenerator>.instance.groundSprite.size += Vector2.up * sizeToAdd;
            PseudoSingleton<DungeonWallsGenerator>.instance.groundSprite.transform.position += Vector3.up * sizeToAdd * 0.5f;
            PseudoSingleton<DungeonWallsGenerator>.instance.cameraBoundaries.localScale += Vector3.up * sizeToAdd;
            PseudoSingleton<DungeonWallsGenerator>.instance.cameraBoundaries.transform.position += Vector3.up * sizeToAdd * 0.5f;
            PseudoSingleton<CameraSystem>.instance.UpdateCameraLimits();
        }

        if (PseudoSingleton<DungeonWallsGenerator>.instance.rightWall1.sizeZ < rightWallSize)
        {
            ElevatedGroundGenerator.editorTime++;
            PseudoSingleton<DungeonWallsGenerator>.instance.rightWall1.sizeZ = rightWallSize;
            PseudoSingleton<DungeonWallsGenerator>.instance.rightWall1.ApplyWallSize(false);
        }

        if (PseudoSingleton<DungeonWallsGenerator>.instance.leftWall1.sizeZ < leftWallSize)
        {
            ElevatedGroundGenerator.editorTime++;
            PseudoSingleton<DungeonWallsGenerator>.instance.leftWall1.sizeZ = leftWallSize;
            PseudoSingleton<DungeonWallsGenerator>.instance.leftWall1.ApplyWallSize(false);
        }
    }
}
