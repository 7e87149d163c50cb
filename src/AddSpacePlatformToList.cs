/*
 * Each time this object is enabled, it adds the SpriteRenderer of its first child to the
 * controller's platformsPath list, creating the list first if it is null.
 */
using System.Collections.Generic;
using UnityEngine;


public class AddSpacePlatformToList : MonoBehaviour
{
    public SpacePlatformsController myPlatformsController;

    public void OnEnable()
    {
        if (myPlatformsController.platformsPath == null)
        {
            myPlatformsController.platformsPath = new List<SpriteRenderer>();
        }
        myPlatformsController.platformsPath.Add(transform.GetChild(0).GetComponent<SpriteRenderer>());
    }
}
