/*
 * Moves a foreground layer in parallax with the camera and, in the Garden area, fades a child
 * shadow sprite with the day cycle. Update recomputes the layer position every frame, in edit mode
 * too, from the camera position scaled by cameraSpeedMultiplier. Each enable starts a coroutine
 * that finds the shadow child and polls the day stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class ForegroundLayer : MonoBehaviour 
{
    /// <summary>
    /// Camera heights below this value shrink the vertical parallax factor. The very low default
    /// keeps that branch unused unless it is raised.
    /// </summary>
    public float minCameraY = -99999;
	public Transform cameraTransform;
	public float cameraSpeedMultiplier;

	Transform myTransform;
	/// <summary>
	/// Only x and y are ever written, so the z of the assigned position stays 0.
	/// </summary>
	Vector3 myPos;




	void OnEnable()
	{
		myTransform = transform;
		StartCoroutine("GardenShadowsFix");
	}
	IEnumerator GardenShadowsFix()
	{
		// The short delay lets the MapManager's current room be read before the area check.
		yield return gameTime.WaitForSeconds(.15f);
		if(PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.playerRoom != null)
        {
            if(PseudoSingleton<MapManager>.instance.playerRoom.areaName == "Garden")
            {
                SpriteRenderer gardenShadows = null;
                for(int i = 0; i < transform.childCount; i++)
                {
                    // The first child whose name contains "GardenShadows" and that has a
                    // SpriteRenderer is used.
                    if(transform.GetChild(i).gameObject.name.Contains("GardenShadows") && transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
                    {
                        gardenShadows = transform.GetChild(i).GetComponent<SpriteRenderer>();
                        break;
                    }
                }
                
                if(gardenShadows == null)
                {
                    yield break;
                }
                Color originalColor = gardenShadows.color;
                Color offColor = gardenShadows.color;
                offColor.a = 0f;
                // Entering at night hides the shadows at once instead of fading them.
                if(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
                {
                	gardenShadows.color = offColor;
                }
                // Every 2 seconds the day stage is checked. On a change between night and any
                // other stage, the sprite fades over 3.5 seconds to transparent or back to its
                // starting colour, and the loop then waits until the stage changes again.
                while(true)
                {
                    yield return gameTime.WaitForSeconds(2);
                    if(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
                    {
                        gardenShadows.DOColor(offColor, 3.5f);
                        while(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
                        {
                            yield return gameTime.WaitForSeconds(2);
                        }
                    }
                    else
                    {
                        gardenShadows.DOColor(originalColor, 3.5f);
                        while(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() != DayStages.Night)
                        {
                            yield return gameTime.WaitForSeconds(2);
                        }
                    }
                }
            }
        }
	}	
	void Update()
    {
        if(cameraTransform == null)
        {
            if(PseudoSingleton<CameraSystem>.instance != null)
            {
                cameraTransform = PseudoSingleton<CameraSystem>.instance.myTransform;
            }
            return;
        }

        if(cameraTransform.position.y > minCameraY)
        {
            myPos.y = cameraTransform.position.y*cameraSpeedMultiplier;
        }
        else
        {
            // Below minCameraY the factor drops by 0.018 per unit of depth and is clamped to 0–1.
            // For example, a multiplier of 0.5 with the camera 10 units below gives 0.32.
            myPos.y = cameraTransform.position.y*Mathf.Clamp(cameraSpeedMultiplier - (minCameraY - cameraTransform.position.y) * .018f, 0f, 1f);     
        }
        myPos.x = cameraTransform.position.x*cameraSpeedMultiplier;
        
        myTransform.position = myPos;
	}	
}
