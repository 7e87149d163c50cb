/*
 * Places a wave of ice cubes on positions given by this object's child transforms. The first spot
 * is the child nearest the midpoint between the first player and the boss, and the others are the
 * next-nearest unused children around it. Four cubes spawn, or six when the boss's life is below
 * 75% of its total: for example, 70 of 100 gives six and 80 of 100 gives four. Cubes come from the
 * pool 0.3 s apart, and only the first one gets the camera anchor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceCubeSpawner : MonoBehaviour
{
    List<Vector3> usedPositions = new List<Vector3>();

    public ObjectPool iceCubePool;

    public Transform aquariumBoss;

    public IEnumerator SpawnCubes()
    {
        // Cleared on every call so earlier waves do not block positions.
        usedPositions = new List<Vector3>();

        bool firstCubeUsed = false;

        // Only the first entry in playerObjects is used for the midpoint.
        int i = 0;

        usedPositions.Add(nearestPositionNotUsed((PseudoSingleton<PlayersManager>.instance.playerObjects[i].myCharacter.transform.position + aquariumBoss.transform.position) * 0.5f));

        // Each call searches around the first position, but because the list grows, each call
        // returns the next-nearest free child.
        usedPositions.Add(nearestPositionNotUsed(usedPositions[0]));
        usedPositions.Add(nearestPositionNotUsed(usedPositions[0]));
        usedPositions.Add(nearestPositionNotUsed(usedPositions[0]));

        if(aquariumBoss.GetComponent<AquariumBoss>().myHitBox.myAtributes.life < aquariumBoss.GetComponent<AquariumBoss>().myHitBox.myAtributes.totalLife * 0.75f)
        {
            usedPositions.Add(nearestPositionNotUsed(usedPositions[0]));
            usedPositions.Add(nearestPositionNotUsed(usedPositions[0]));
        }

        foreach(var iceCubePos in usedPositions)
        {
            //Camara
            SortingObject sortingObject = iceCubePool.activateSortingObject(false, null, false);
            sortingObject.transform.position = iceCubePos;
            sortingObject.gameObject.SetActive(true);
            

            if (!firstCubeUsed)
            {
                firstCubeUsed = true;
                sortingObject.GetComponent<AddCameraAnchor>().enabled = true;
            }


            yield return gameTime.WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Linear scan over the children that keeps the closest one whose position does not exactly
    /// equal a used position. Returns Vector3.zero when there are no children or all are used.
    /// </summary>
    public Vector3 nearestPositionNotUsed(Vector3 target)
    {
        Vector3 nearestPos = Vector3.zero;
        float magnitude = 999999;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (Vector3.Distance(target, transform.GetChild(i).transform.position) < magnitude)
            {
                bool isUsed = false;

                foreach (var pos in usedPositions)
                {
                    if (transform.GetChild(i).transform.position == pos) isUsed = true;
                }

                if (!isUsed)
                {
                    nearestPos = transform.GetChild(i).transform.position;
                    magnitude = Vector3.Distance(target, transform.GetChild(i).transform.position);
                }
            }
        }

        return nearestPos;
    }
}
