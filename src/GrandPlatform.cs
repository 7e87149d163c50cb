/*
 * Drives a platform whose height (the Zsize of its ElevatedGround) toggles between bottomValue and
 * topValue. Triggers such as button hits, lit bulbs, rolling balls, energy changes or the optional
 * PlatformCycle timer all go through EyeButtonHit. EyeButtonHit flips targetValue and restarts the
 * ChangeSize coroutine. ChangeSize tweens the height and the shadow scales, and it may first
 * freeze time and move the camera for a cutscene. Each frame until the target is reached, it calls
 * UpdatePlatformSize and UpdatePlatformLayer to resize the sprites and shadows and to move the
 * platform between sorting layers.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class GrandPlatform : MonoBehaviour
{
	public Transform topPlatform;

	public Transform shadow;

	public SpriteRenderer bodySprite;

	public ElevatedGround elevatedGround;

	public Transform silhouetteRenderer;

	public Transform objectSprite;

	public Transform horizontalShadow;

	public Transform verticalShadow;

	public Transform groundShadow;

	public Transform groundShadowSpriteTransform;

	public SpriteRenderer degradeRenderer;

	public SpriteRenderer groundShadowRenderer;

	public SortingGroup sortingGroup;

	/// <summary>
	/// Holds the running height tween so that a new ChangeSize can kill it before starting another.
	/// </summary>
	private Tween sizeTween;

	public float animationDuration = 0.4f;

	public float bottomValue;

	public float topValue = 3f;

	public float targetValue;

	public bool startGrand;

	public float interval;

	public bool playCutscene;

	public Transform customCameraPosition;

	public bool timeIndependent;

	public bool startInvervalAnimation = true;

	private float cameraAnimationTime;

	/// <summary>
	/// Camera travel speed in units per second; it sets how long a cutscene camera move takes.
	/// </summary>
	private float cameraSpeed = 26f;

	public bool forceSoundPlay;

	public void OnEnable()
	{
	}

	public void Start()
	{
		GetComponent<ElevatedGround>().movableGround = true;
		if (degradeRenderer == null)
		{
			GenerateWallDegrade();
		}
		if (startGrand)
		{
			GetComponent<ElevatedGround>().Zsize = bottomValue;
			targetValue = topValue;
		}
		else
		{
			targetValue = bottomValue;
		}
		// StartCoroutine runs ChangeSize immediately up to its first yield. When no cutscene wait
		// comes first, the size and shadow tweens are therefore built with 0.1 s before the
		// configured duration is restored, so the level opens almost in its resting state.
		float configuredDuration = animationDuration;
		animationDuration = 0.1f;
		StopAllCoroutines();
		StartCoroutine("ChangeSize");
		animationDuration = configuredDuration;
		if (interval > 0f && startInvervalAnimation)
		{
			StartCoroutine("PlatformCycle");
		}
	}

	private IEnumerator PlatformCycle()
	{
		while (true)
		{
			// Each wait is followed by a toggle. Because EyeButtonHit stops all coroutines and
			// restarts this one, the timer starts again from zero after every toggle, whatever
			// caused it.
			yield return gameTime.WaitForSeconds(interval);
			LevelController.playerInteractedWithScene = true;
			EyeButtonHit();
		}
	}

	public void GenerateWallDegrade()
	{
		degradeRenderer = Object.Instantiate(bodySprite.gameObject, bodySprite.transform.parent).GetComponent<SpriteRenderer>();
		degradeRenderer.color = new Color(1f, 1f, 1f, 0.5f);
		degradeRenderer.sprite = PseudoSingleton<MapManager>.instance.currentAreaDescription.areaDegrade;
		degradeRenderer.drawMode = SpriteDrawMode.Sliced;
		degradeRenderer.transform.position = bodySprite.transform.position - Vector3.forward * 0.1f;
		degradeRenderer.size = bodySprite.size;
	}

	public void RollingBallRecieved()
	{
		EyeButtonHit();
	}

	public void IndependentBulbLit()
	{
		if (GetComponent<Elevator>() != null)
		{
			return;
		}
		// In the first 3 seconds of a scene, a platform without a timer snaps quickly into the
		// state its bulb sets.
		if (gameTime.timeSinceSceneLoad < 3f && interval == 0f)
		{
			animationDuration = 0.05f;
		}
		EyeButtonHit();
	}

	public void EyeButtonHit()
	{
		// This flips between the two ends. With bottomValue 0 and topValue 3, a target of 0
		// becomes 3 and a target of 3 becomes 0.
		if (targetValue == bottomValue)
		{
			targetValue = topValue;
		}
		else
		{
			targetValue = bottomValue;
		}
		// This stops both the running ChangeSize and PlatformCycle, so only one height animation
		// runs and the cycle timer resets.
		StopAllCoroutines();
		StartCoroutine("ChangeSize");
		if (interval > 0f)
		{
			StartCoroutine("PlatformCycle");
		}
	}

	public void BlockButtonActivated()
	{
		PlatformEnergized();
	}

	public void BlockButtonDeactivated()
	{
		PlatformDenergized();
	}

	public void PlatformEnergized()
	{
		EyeButtonHit();
	}

	public void PlatformDenergized()
	{
		// A timed platform only stops cycling where it is; a platform without a timer toggles back
		// instead.
		if (interval > 0f)
		{
			StopCoroutine("PlatformCycle");
		}
		else
		{
			EyeButtonHit();
		}
	}

	private IEnumerator ChangeSize()
	{
		Vector3 tempCameraPosition = Vector3.zero;
		bool tweenCamera = false;
		// The cutscene runs only after the first 3 seconds of the scene. It stops the players,
		// sets the time scale to 0 and animates the camera on independent time.
		if (playCutscene && gameTime.timeSinceSceneLoad > 3f)
		{
			PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
			PlayerInfo.cutscene = true;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			tweenCamera = true;
			Time.timeScale = 0f;
			tempCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
			if (customCameraPosition == null)
			{
				customCameraPosition = base.transform;
			}
			// The camera moves to 15 units toward the viewer on z from the focus point, clamped by
			// the camera system. The move takes distance / 26 s, so a 13-unit move takes 0.5 s.
			Vector3 cameraTarget = customCameraPosition.position + Vector3.forward * -15f;
			cameraTarget = PseudoSingleton<CameraSystem>.instance.ClampPosition(cameraTarget);
			float distance = Vector3.Distance(tempCameraPosition, cameraTarget);
			cameraAnimationTime = distance / cameraSpeed;
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraTarget, cameraAnimationTime).SetEase(Ease.OutSine)
				.SetUpdate(isIndependentUpdate: true);
			yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);
		}
		if (sizeTween != null)
		{
			sizeTween.Kill();
		}
		sizeTween = DOTween.To(() => elevatedGround.Zsize, delegate(float x)
		{
			elevatedGround.Zsize = x;
		}, targetValue, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
		groundShadow.DOKill();
		horizontalShadow.DOKill();
		verticalShadow.DOKill();
		// The direction is read before the new tween has advanced, so rising shrinks the side
		// shadows and grows the ground shadow, and lowering does the reverse.
		if (elevatedGround.Zsize < targetValue)
		{
			// The sound plays only if the body is on screen and the player has interacted with the
			// scene, unless forceSoundPlay overrides both.
			if (bodySprite.isVisible || forceSoundPlay)
			{
				if (LevelController.playerInteractedWithScene || forceSoundPlay)
				{
					AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
				}
			}
			horizontalShadow.DOScaleX(0f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
			verticalShadow.DOScaleY(0f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
			groundShadow.DOScaleY(1f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
		}
		else
		{
			if (bodySprite.isVisible || forceSoundPlay)
			{
				if (LevelController.playerInteractedWithScene || forceSoundPlay)
				{
					AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformLowering);
				}
			}
			horizontalShadow.DOScaleX(1f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
			verticalShadow.DOScaleY(1f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
			groundShadow.DOScaleY(0f, animationDuration).SetEase(Ease.OutQuad).SetUpdate(tweenCamera);
		}
		do
		{
			UpdatePlatformSize();
			UpdatePlatformLayer();
			yield return null;
		}
		while (elevatedGround.Zsize != targetValue);
		UpdatePlatformSize();
		UpdatePlatformLayer();
		if (tweenCamera)
		{
			// After a short pause, the camera goes back to its saved position over the same time
			// it took to arrive, and then the time scale and player control are restored.
			yield return gameTime.IndependentWaitSeconds(0.4f);
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(tempCameraPosition, cameraAnimationTime).SetEase(Ease.OutSine)
				.SetUpdate(isIndependentUpdate: true);
			yield return gameTime.IndependentWaitSeconds(cameraAnimationTime);
			PlayerInfo.cutscene = false;
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			Time.timeScale = 1f;
		}
		yield return null;
	}

	public void UpdatePlatformLayer()
	{
		// Above 0.01 the platform draws in Default order 0 with its ground shadow. At exactly 0 it
		// uses Ground order -2, and below 0 it uses Ground order -6. A height between 0 and 0.01
		// leaves the last state unchanged. The sortingOrder checks keep the settings from being
		// reassigned every frame.
		if (elevatedGround.Zsize > 0.01)
		{
			if (sortingGroup.sortingOrder != 0)
			{
				groundShadowRenderer.enabled = true;
				sortingGroup.sortingLayerName = "Default";
				sortingGroup.sortingOrder = 0;
			}
		}
		else if (elevatedGround.Zsize == 0f)
		{
			if (sortingGroup.sortingOrder != -2)
			{
				groundShadowRenderer.enabled = false;
				sortingGroup.sortingLayerName = "Ground";
				sortingGroup.sortingOrder = -2;
			}
		}
		else if (elevatedGround.Zsize < 0f && sortingGroup.sortingOrder != -6)
		{
			groundShadowRenderer.enabled = false;
			sortingGroup.sortingLayerName = "Ground";
			sortingGroup.sortingOrder = -6;
		}
	}

	public void UpdatePlatformSize()
	{
		// The body keeps its width and takes the current height as its sliced height.
		bodySprite.size = Vector2.right * bodySprite.size.x + Vector2.up * elevatedGround.Zsize;
		if (degradeRenderer != null)
		{
			degradeRenderer.size = bodySprite.size;
		}
		if (elevatedGround.Zsize > 0f)
		{
			// The top rides on the upper edge of the body when raised. At zero or below it sits on
			// the lower edge.
			topPlatform.position = Vector3.up * bodySprite.bounds.max.y + Vector3.right * topPlatform.position.x + Vector3.forward * topPlatform.position.z;
		}
		else
		{
			topPlatform.position = Vector3.up * bodySprite.bounds.min.y + Vector3.right * topPlatform.position.x + Vector3.forward * topPlatform.position.z;
		}
		// The shadow widens by half the height and shifts by half of the extra width. With width 2
		// and height 3, the scale is 3.5 and the offset is 0.75.
		shadow.localScale = Vector3.right * (bodySprite.size.x + elevatedGround.Zsize * 0.5f) + Vector3.up * shadow.localScale.y + Vector3.forward * 1f;
		shadow.localPosition = Vector3.right * (shadow.localScale.x - bodySprite.size.x) * 0.5f + Vector3.up * shadow.localPosition.y + Vector3.forward * shadow.localPosition.z;
		silhouetteRenderer.localScale = Vector3.right * bodySprite.size.x + Vector3.up * bodySprite.size.y + Vector3.forward * 1f;
		// The silhouette is centred half its height above objectSprite, so its base lines up with
		// that transform.
		silhouetteRenderer.transform.position = objectSprite.position + Vector3.up * silhouetteRenderer.localScale.y * 0.5f;
		groundShadowSpriteTransform.GetComponent<SpriteRenderer>().size = Vector2.right * (bodySprite.size.x + elevatedGround.Zsize * 0.5f) + Vector2.up * 0.5f;
		// The ground shadow sprite gets the same widened size, and its offset is a quarter of the
		// height, such as 0.75 for height 3.
		groundShadowSpriteTransform.localPosition = Vector3.right * (elevatedGround.Zsize * 0.25f) + Vector3.up * groundShadowSpriteTransform.localPosition.y + Vector3.forward * groundShadowSpriteTransform.localPosition.z;
	}
}
