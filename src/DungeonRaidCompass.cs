using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arrow that points from the first alive player toward the reward object while that object is off
/// camera.
/// </summary>
public class DungeonRaidCompass : MonoBehaviour
{
    public SpriteRenderer arrowRenderer;

    Vector3 angleDirection;

    private IEnumerator Start()
    {
        // In the room designer there is no dungeon flow to follow, so the compass removes itself.
        if(Helpers.instance.GetPlayerData().gameType == GameType.RoomDesigner)
        {
            gameObject.SetActive(false);
            yield break;
        }
        //Wait for the teleport object to appear
        while (true) { 
            // The compass starts tracking once either the rewards or the teleports become visible;
            // it always aims at the rewards object, even after that object is hidden again.
            if(DungeonController.instance != null && ((DungeonController.instance.myRewards != null && DungeonController.instance.myRewards.gameObject.activeInHierarchy) || (DungeonController.instance.myTeleports != null && DungeonController.instance.myTeleports.gameObject.activeInHierarchy)))
            { 
                break; 
            }

            yield return gameTime.WaitForSeconds(0.2f);
        }
            
        while (true)
        {
            yield return null;
            //Show the compass if the Teleport object isn't inside the camera
            if(CameraSystem.instance != null && CameraSystem.instance.PositionInsideCamera(DungeonController.instance.myRewards.transform.position, 0f))
            {
                if (arrowRenderer.enabled)
                {
                    arrowRenderer.enabled = false;
                }
            }
            else if (!arrowRenderer.enabled)
            {
                arrowRenderer.enabled = true;
            }

            //If the arrow is enabled it's time to update it's position and rotation
            //otherwise, it is the time to simply skip it to save CPU
            if (arrowRenderer.enabled)
            {
                if (PlayersManager.instance.GetFirstAlivePlayer() != null)
                {
                    //Update the position
                    transform.position = PlayersManager.instance.GetFirstAlivePlayer().myCharacter.myAnimations.myAnimator.transform.position + Vector3.up * 1;

                    //Update the rotation
                    angleDirection.x = DungeonController.instance.myRewards.transform.position.x - transform.position.x;
                    angleDirection.y = DungeonController.instance.myRewards.transform.position.y - transform.position.y;

                    // Only x and y are set, so the angle is measured in the 2D plane.
                    angleDirection = angleDirection.normalized;

                    transform.localEulerAngles = (Vector3.forward * (Mathf.Atan2(angleDirection.y, angleDirection.x) * Mathf.Rad2Deg));
                }
            }
        }
    }
}
