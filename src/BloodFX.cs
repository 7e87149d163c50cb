/*
 * Sets up one pooled blood splat and controls its lifetime. ApplyBlood copies sorting and height
 * from a source object, or pins the splat to ground level, then tints it and picks the next sprite
 * from the pool's shared index. OnEnable chooses the material, starts an alpha flicker and sets
 * the footstep collider from the visual-effects setting. Leaving the camera view starts a delayed
 * deactivation, which coming back into view cancels. In the listed rooms, and whenever a
 * GymMinigame instance exists, splats fade out after five seconds.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class BloodFX : MonoBehaviour
{
	public FootstepTrigger footstepTrigger;
	public SpriteRenderer mainRenderer;
	public SpriteRenderer subBloodRenderer;
	public Material reflectionMaskMaterial;

	public void ApplyBlood(SortingObject myCopy, Color myColor, bool big)
	{
		if (myCopy != null)
		{
			GetComponent<SortingObject>().CopyOtherObject(myCopy);
		}

		// With no source, the splat is reset to height zero, off any elevated ground and stuck to
		// the ground.
		if (myCopy == null)
		{
			GetComponent<SortingObject>().height = 0;
			GetComponent<SortingObject>().currentElevatedGround = null;
			GetComponent<SortingObject>().stickToGround = true;
			GetComponent<SortingObject>().SetSpritesAtHeight();
		}
		mainRenderer.enabled = true;
		mainRenderer.color = myColor;
		subBloodRenderer.color = myColor;
		footstepTrigger.color = myColor;
		footstepTrigger.myCollider.enabled = false;
		GetComponent<SortingGroup>().enabled = false;
		if (myCopy != null && myCopy.currentElevatedGround != null)
		{
			GetComponent<SortingGroup>().enabled = true;
		}
		else
		{
			GetComponent<SortingGroup>().enabled = true;
			mainRenderer.sortingLayerName = "Ground";
			subBloodRenderer.sortingLayerName = "Ground";
			// Unparenting keeps the ground splat fixed in the world when its former parent moves.
			transform.parent = null;
		}
		if (big)
		{
			SetSprite(PseudoSingleton<BloodFXPool>.instance.bigBloodSprites, PseudoSingleton<BloodFXPool>.instance.bigSubBloodSprites);
		}
		else
		{
			SetSprite(PseudoSingleton<BloodFXPool>.instance.bloodSprites, PseudoSingleton<BloodFXPool>.instance.subBloodSprites);
		}
		// The object is activated only when it is not on elevated ground marked as a hole.
		if (GetComponent<SortingObject>().currentElevatedGround == null || !GetComponent<SortingObject>().currentElevatedGround.hole)
		{
			gameObject.SetActive(true);
		}
		if (PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "AquariumBossRoom" || PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "SuburbsRailsBoss" || PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "SuburbsRailsCombatRoom" || PseudoSingleton<GymMinigame>.instance != null || PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "CavesMinecartBossPuzzle" || SceneManager.GetActiveScene().name == "DungeonCavesBoss")
		{
			StartCoroutine("BloodDisappear");
		}
	}

	private IEnumerator BloodDisappear()
	{
		// Stops the flicker first, so the fade to zero alpha is not overwritten every other frame.
		StopCoroutine("BloodColorAnimation");
		yield return gameTime.WaitForSeconds(5f);
		mainRenderer.DOColor(new Color(mainRenderer.color.r, mainRenderer.color.g, mainRenderer.color.b, 0f), 0.5f);
		yield return gameTime.WaitForSeconds(0.5f);
		gameObject.SetActive(false);
		yield break;
	}

	public void SetSprite(Sprite[] sprites, Sprite[] subSprites)
	{
		PseudoSingleton<BloodFXPool>.instance.bloodIndex++;
		// The index is shared between big and small arrays, and is increased before use. The >=
		// check wraps it: index 3 with 4 sprites becomes 4, then 0. subSprites is read at the same
		// index.
		if (PseudoSingleton<BloodFXPool>.instance.bloodIndex >= sprites.Length)
		{
			PseudoSingleton<BloodFXPool>.instance.bloodIndex = 0;
		}
		mainRenderer.sprite = sprites[PseudoSingleton<BloodFXPool>.instance.bloodIndex];
		subBloodRenderer.sprite = subSprites[PseudoSingleton<BloodFXPool>.instance.bloodIndex];
	}

	private void OnEnable()
	{
		// The reflection mask material is used only on ground-level splats when reflections equals
		// 1. Splats on elevated ground get the default material.
		if (GetComponent<SortingObject>().currentElevatedGround == null)
		{
			if (PseudoSingleton<GlobalGraphicsSettings>.instance.reflections == 1)
			{
				mainRenderer.sharedMaterial = reflectionMaskMaterial;
				ReflexActivator.AddReflexSurface(mainRenderer);
			}
		}
		else
		{
			mainRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		}
		StartCoroutine("BloodColorAnimation");
		if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects != 1)
		{
			footstepTrigger.myCollider.enabled = true;
		}
		else
		{
			footstepTrigger.myCollider.enabled = false;
		}
		// activeBloods is counted only for splats that ended up with the reflection mask material.
		if (mainRenderer.sharedMaterial == reflectionMaskMaterial)
		{
			PseudoSingleton<BloodFXPool>.instance.activeBloods++;
		}
	}

	private IEnumerator BloodColorAnimation()
	{
		while (true)
		{
			// Sets a new random alpha between 0.7 and 0.85 every two frames.
			mainRenderer.color = new Color(mainRenderer.color.r, mainRenderer.color.g, mainRenderer.color.b, UnityEngine.Random.Range(0.7f, 0.85f));
			yield return null;
			yield return null;
		}
	}

	public void OnBecameInvisible()
	{
		// Acts only when the sub renderer is also out of view and the object is active. Restarting
		// the coroutine resets its five-second timer.
		if (!subBloodRenderer.isVisible && gameObject.activeInHierarchy)
		{
			StopCoroutine("BloodDeactivation");
			StartCoroutine("BloodDeactivation");
		}
	}

	public void OnBecameVisible()
	{
		if (subBloodRenderer.isVisible)
		{
			StopCoroutine("BloodDeactivation");
		}
	}

	public void OnDisable()
	{
		ReflexActivator.RemoveReflexSurface(mainRenderer);
	}

	private IEnumerator BloodDeactivation()
	{
		// The main sprite and its reflection are removed at once. The object itself is disabled
		// after five seconds, and only if it is still out of view.
		PseudoSingleton<BloodFXPool>.instance.activeBloods--;
		mainRenderer.enabled = false;
		mainRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		ReflexActivator.RemoveReflexSurface(mainRenderer);
		footstepTrigger.myCollider.enabled = false;
		yield return gameTime.WaitForSeconds(5f);
		if (!subBloodRenderer.isVisible)
		{
			gameObject.SetActive(false);
		}
		yield break;
	}
}
