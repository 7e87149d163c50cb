/*
 * Drives the camera's colour grading and the world light colour from the current day stage and the
 * player's area and room. When the player's room is known, the camera gets its own copy of the
 * matching profile, and the grading is tweened to it. A loop then checks every half second for a
 * day stage change. On a change it updates the music's night parameter, the world light and the
 * grading over eight seconds. A second loop re-applies area-specific light levels every 2.2
 * seconds. Both light methods stop all of this component's coroutines in CraterTower areas.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;

public class LevelPostProcessingController : PseudoSingleton<LevelPostProcessingController>
{
	public PostProcessingProfile currentPostProcessProfile;

	/// <summary>
	/// Static, so it is shared by every instance; while true, the light steps here are skipped and
	/// only the colour grading keeps following the day stage.
	/// </summary>
	public static bool customWorldLight;

	/// <summary>
	/// Last day stage acted on; UpdateAudioNight reads it, so it must be assigned before that call.
	/// </summary>
	private DayStages lastRegisteredDayStage;

	public void SetDependencies()
	{
		// Puts the stage's profile on the camera first so the next line can copy it.
		PseudoSingleton<CameraSystem>.instance.cameraView.GetComponent<PostProcessingBehaviour>().profile = GetCurrentTimePostProcessingProfile();
		currentPostProcessProfile = Object.Instantiate(PseudoSingleton<CameraSystem>.instance.cameraView.GetComponent<PostProcessingBehaviour>().profile);
		// The camera now renders the copy, so the grading tweens change this copy and not the
		// shared profile asset.
		PseudoSingleton<CameraSystem>.instance.cameraView.GetComponent<PostProcessingBehaviour>().profile = currentPostProcessProfile;
		// A visualEffects setting of 2 or lower turns off bloom on the copy only.
		if (PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects <= 2)
		{
			currentPostProcessProfile.bloom.enabled = false;
		}
	}

	private void Start()
	{
		// Started by name; any StopAllCoroutines call on this component also ends it.
		StartCoroutine("DetectColorChange");
	}

	private IEnumerator DetectColorChange()
	{
		yield return null;
		// Profile and light lookups dereference playerRoom, so nothing runs until the map manager
		// has one.
		while (PseudoSingleton<MapManager>.instance.playerRoom == null)
		{
			yield return null;
		}
		SetDependencies();
		lastRegisteredDayStage = PseudoSingleton<Helpers>.instance.GetCurrentDayStage();
		UpdateAudioNight();
		if (!customWorldLight)
		{
			// A 0.1 second transition makes the first lighting change nearly instant on entry.
			SetCurrentTimeLight(0.1f);
		}
		// The loop below only begins after this nested transition has finished.
		yield return TransitionProfileTo(GetCurrentTimePostProcessingProfile().colorGrading, 0.1f);
		yield return gameTime.WaitForSeconds(0.02f);
		// Started only after the first transition, so the area overrides are applied on top of the
		// day-stage light.
		StartCoroutine("SpecialLightFix");
		while (true)
		{
			// Polled every 0.5 seconds. A stage change during an eight-second transition is not
			// seen until that transition ends.
			yield return gameTime.WaitForSeconds(0.5f);
			if (lastRegisteredDayStage != PseudoSingleton<Helpers>.instance.GetCurrentDayStage())
			{
				lastRegisteredDayStage = PseudoSingleton<Helpers>.instance.GetCurrentDayStage();
				UpdateAudioNight();
				if (!customWorldLight)
				{
					SetCurrentTimeLight(8f);
				}
				yield return TransitionProfileTo(GetCurrentTimePostProcessingProfile().colorGrading, 8f);
			}
		}
	}

	public void UpdateAudioNight()
	{
		// Only Night sets the music's night value to 1; morning, day and evening all set it to 0.
		if (lastRegisteredDayStage == DayStages.Night)
		{
			PseudoSingleton<FmodMusicController>.instance.night = 1f;
		}
		else
		{
			PseudoSingleton<FmodMusicController>.instance.night = 0f;
		}
		PseudoSingleton<FmodMusicController>.instance.UpdateNightCycle();
	}

	private IEnumerator SpecialLightFix()
	{
		while (true)
		{
			// Re-checks every 2.2 seconds, so a change to the museum light or lava flag reaches
			// the world light within that time.
			yield return gameTime.WaitForSeconds(2.2f);
			CheckSpecialRoomLight();
		}
	}

	private IEnumerator TransitionProfileTo(ColorGradingModel nextColorGrading, float transitionTime)
	{
		ColorGradingModel.Settings colorSettings = currentPostProcessProfile.colorGrading.settings;
		DOTween.To(() => colorSettings.basic.contrast, delegate(float x)
		{
			colorSettings.basic.contrast = x;
		}, nextColorGrading.settings.basic.contrast, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.basic.saturation, delegate(float x)
		{
			colorSettings.basic.saturation = x;
		}, nextColorGrading.settings.basic.saturation, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.basic.hueShift, delegate(float x)
		{
			colorSettings.basic.hueShift = x;
		}, nextColorGrading.settings.basic.hueShift, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.basic.tint, delegate(float x)
		{
			colorSettings.basic.tint = x;
		}, nextColorGrading.settings.basic.tint, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.basic.temperature, delegate(float x)
		{
			colorSettings.basic.temperature = x;
		}, nextColorGrading.settings.basic.temperature, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.basic.postExposure, delegate(float x)
		{
			colorSettings.basic.postExposure = x;
		}, nextColorGrading.settings.basic.postExposure, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.channelMixer.red, delegate(Vector3 x)
		{
			colorSettings.channelMixer.red = x;
		}, nextColorGrading.settings.channelMixer.red, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.channelMixer.green, delegate(Vector3 x)
		{
			colorSettings.channelMixer.green = x;
		}, nextColorGrading.settings.channelMixer.green, transitionTime).SetEase(Ease.Linear);
		DOTween.To(() => colorSettings.channelMixer.blue, delegate(Vector3 x)
		{
			colorSettings.channelMixer.blue = x;
		}, nextColorGrading.settings.channelMixer.blue, transitionTime).SetEase(Ease.Linear);
		// Timed with Time.time, while the waits use gameTime.
		float endingTime = Time.time + transitionTime;
		while (Time.time < endingTime)
		{
			yield return gameTime.WaitForSeconds(0.2f);
			// Writes the tweened values to the profile every 0.2 seconds, so the grading moves in
			// steps; an eight-second transition gives about 40 writes.
			currentPostProcessProfile.colorGrading.settings = colorSettings;
		}
		// An extra wait after the last write before the caller resumes.
		yield return gameTime.WaitForSeconds(0.2f);
	}

	/// <summary>
	/// Each stage uses the room's own profile when the room has customLight with that stage's
	/// profile set. Otherwise it uses the area's profile for that stage. Morning is the fallback
	/// for any stage that is not Night, Evening or Day.
	/// </summary>
	public PostProcessingProfile GetCurrentTimePostProcessingProfile()
	{
		DayStages currentDayStage = PseudoSingleton<Helpers>.instance.GetCurrentDayStage();
		if (PseudoSingleton<SceneDescription>.instance != null)
		{
			// Logs the scene description object every time a profile is looked up.
			Debug.Log(PseudoSingleton<SceneDescription>.instance.gameObject);
		}
		if (currentDayStage == DayStages.Night)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.nightCameraProfile != null)
			{
				return PseudoSingleton<MapManager>.instance.playerRoom.customLight.nightCameraProfile;
			}
			return PseudoSingleton<MapManager>.instance.currentAreaDescription.nightCameraProfile;
		}
		if (currentDayStage == DayStages.Evening)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.eveningCameraProfile != null)
			{
				return PseudoSingleton<MapManager>.instance.playerRoom.customLight.eveningCameraProfile;
			}
			return PseudoSingleton<MapManager>.instance.currentAreaDescription.eveningCameraProfile;
		}
		if (currentDayStage == DayStages.Day)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.dayCameraProfile != null)
			{
				return PseudoSingleton<MapManager>.instance.playerRoom.customLight.dayCameraProfile;
			}
			return PseudoSingleton<MapManager>.instance.currentAreaDescription.dayCameraProfile;
		}
		if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.morningCameraProfile != null)
		{
			return PseudoSingleton<MapManager>.instance.playerRoom.customLight.morningCameraProfile;
		}
		return PseudoSingleton<MapManager>.instance.currentAreaDescription.morningCameraProfile;
	}

	public void CheckSpecialRoomLight()
	{
		// CraterTower overrides everything unless the room uses custom light colours. It sets
		// alpha 30 during the escape cutscene and 230 otherwise, over 0.05 seconds.
		if (PseudoSingleton<MapManager>.instance.areaName.Contains("CraterTower") && !PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			if (RaquelBody.escapeCutscene)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 30), 0.05f);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 230), 0.05f);
			}
			// Stops this component's coroutines, including both polling loops, so the day-stage
			// light and grading stop updating.
			StopAllCoroutines();
			return;
		}
		// Rooms with custom light colours keep whatever SetCurrentTimeLight gave them.
		if (PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			return;
		}
		if (PseudoSingleton<MapManager>.instance.areaName.Contains("Museum"))
		{
			// The museum uses alpha 101 with its lights on and 222 with them off, tweened over 1
			// second.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 101), 1f);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 222), 1f);
			}
		}
		else if (PseudoSingleton<MapManager>.instance.areaName.Contains("Factory"))
		{
			// The factory uses alpha 90 when the saved lava flag is set, the room always has lava,
			// or the scene is FactoryBossRoom. Otherwise it uses 140.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn || PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FactoryBossRoom")
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 90), 1f);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 140), 1f);
			}
		}
	}

	public void SetCurrentTimeLight(float transitionTime = 2f)
	{
		// Same CraterTower rule as CheckSpecialRoomLight, except the escape cutscene alpha is 50
		// here.
		if (PseudoSingleton<MapManager>.instance.areaName.Contains("CraterTower") && !PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			if (RaquelBody.escapeCutscene)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 50), 0.05f);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 230), 0.05f);
			}
			StopAllCoroutines();
			return;
		}
		// For rooms without custom colours, museum and factory areas use fixed alphas over 2
		// seconds and return early. For example, a museum with its lights on gets alpha 101 even
		// when the caller passes 8.
		if (!PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			if (PseudoSingleton<MapManager>.instance.areaName.Contains("Museum"))
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
				{
					PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 101), 2f);
				}
				else
				{
					PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 222), 2f);
				}
				return;
			}
			if (PseudoSingleton<MapManager>.instance.areaName.Contains("Factory"))
			{
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn || PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FactoryBossRoom")
				{
					PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 90), 2f);
				}
				else
				{
					PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 140), 2f);
				}
				return;
			}
		}
		// Reached by rooms with custom colours and by areas other than the museum, factory or
		// CraterTower. The stage colour comes from the room's customLight or, without one, from
		// the area description. Morning is again the fallback.
		DayStages currentDayStage = PseudoSingleton<Helpers>.instance.GetCurrentDayStage();
		if (currentDayStage == DayStages.Night)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.playerRoom.customLight.nightLightColor, transitionTime);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.currentAreaDescription.nightLightColor, transitionTime);
			}
		}
		else if (currentDayStage == DayStages.Evening)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.playerRoom.customLight.eveningLightColor, transitionTime);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.currentAreaDescription.eveningLightColor, transitionTime);
			}
		}
		else if (currentDayStage == DayStages.Day)
		{
			if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.playerRoom.customLight.dayLightColor, transitionTime);
			}
			else
			{
				PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.currentAreaDescription.dayLightColor, transitionTime);
			}
		}
		else if (PseudoSingleton<MapManager>.instance.playerRoom.customLight != null && PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.playerRoom.customLight.morningLightColor, transitionTime);
		}
		else
		{
			PseudoSingleton<WorldLightController>.instance.TweenLightColor(PseudoSingleton<MapManager>.instance.currentAreaDescription.morningLightColor, transitionTime);
		}
	}
}
