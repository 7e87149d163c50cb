/*
 * Loads graphics preferences from PlayerPrefs, notifies listeners and applies a 16:9 resolution.
 * It steps the saved choice down when the display's reported width is too small and saves the
 * result. SetResolution stores a new choice, resets the quality profile to 0 and reloads
 * everything.
 */
using FMOD;
using FMODUnity;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DG.Tweening;

public class GlobalGraphicsSettings : PseudoSingleton<GlobalGraphicsSettings>
{
	public delegate void VoidDelegate();

	public int targetFPS;
	public int reflections;
	public int visualEffects;
	public int resolution;
	public int qualityProfile;

	/// <summary>
	/// Invoked after prefs load and again each time SetGraphicsSettings lowers the resolution.
	/// </summary>
	public VoidDelegate graphicsSettingsChanged;

	[HideInInspector]
	public float timeMultiplier;

	void Start()
	{
		LoadGraphicsPrefs();
	}

	public void SetGraphicsSettings()
	{
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        Resolution[] resolutions = Screen.resolutions;
        float maxResolution = 0;

        // Keeps the width of the last entry in Screen.resolutions; an empty list leaves 0.
        foreach (Resolution res in resolutions)
        {
            maxResolution = res.width;
        }

        // The checks cascade: with width 1024 and a saved 1920, it drops to 1280 and then to 800,
        // and stops because 1024 is at least 780. A width of 0 falls all the way to 400.
        if(maxResolution < 1870 && resolution == 1920)
        {
            resolution = 1280;

            if(graphicsSettingsChanged != null)
                graphicsSettingsChanged();
        }

        if(maxResolution < 1240 && resolution == 1280)
        {
            resolution = 800;

            if(graphicsSettingsChanged != null)
                graphicsSettingsChanged();
        }

        if(maxResolution < 780 && resolution == 800)
        {
            resolution = 400;

            if(graphicsSettingsChanged != null)
                graphicsSettingsChanged();
        }

		// A value other than these five changes no resolution but is still saved below.
		if (resolution == 400)
		{
            Screen.SetResolution(400, 225, PseudoSingleton<GlobalGameData>.instance.currentData.fullscreen);
		}else if(resolution == 800)
		{
            Screen.SetResolution(800, 450, PseudoSingleton<GlobalGameData>.instance.currentData.fullscreen);
        }else if(resolution == 1280)
		{
			Screen.SetResolution(1280, 720, PseudoSingleton<GlobalGameData>.instance.currentData.fullscreen);
		}else if(resolution == 1920)
		{
			Screen.SetResolution(1920, 1080, PseudoSingleton<GlobalGameData>.instance.currentData.fullscreen);
		}else if(resolution == 2560)
		{
			Screen.SetResolution(2560, 1440, PseudoSingleton<GlobalGameData>.instance.currentData.fullscreen);
		}

		PlayerPrefs.SetInt("Resolution", resolution);
	}

	public void LoadGraphicsPrefs()
	{
		Cursor.lockState = CursorLockMode.Confined;

		// Defaults: reflections 1, visual effects 3, resolution 1920, quality profile 3.
		reflections = PlayerPrefs.GetInt("Reflections", 1);
		visualEffects = PlayerPrefs.GetInt("VisualEffects", 3);
		resolution = PlayerPrefs.GetInt("Resolution", 1920);
        qualityProfile = PlayerPrefs.GetInt("QualityProfile", 3);

		if(graphicsSettingsChanged != null)
			graphicsSettingsChanged();

		SetGraphicsSettings();
	}

	public void SetResolution(int targetResolution)
	{
		PlayerPrefs.SetInt("Resolution", targetResolution);
		PlayerPrefs.SetInt("QualityProfile", 0);
		LoadGraphicsPrefs();
	}
}
