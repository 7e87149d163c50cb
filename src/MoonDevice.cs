using UnityEngine;

public partial class MoonDevice : PseudoSingleton<MoonDevice>
{
	public delegate void MoonDevicePressed();

	public Transform earth;

	public Transform sun;

	public SpriteRenderer moonShadow;

	public MoonDevicePressed moonDevicePressed;

	public void Start()
	{
		GetComponent<SortingObject>().CheckCurrentGround();
		// Sorting is worked out from the current ground first and then copied onto itself.
		GetComponent<SortingObject>().CopyOtherObject(GetComponent<SortingObject>(), true);
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
		{
			SetSpritesOff();
		}
		else
		{
			SetSpritesOn();
		}
	}

	/// <summary>
	/// Toggles the saved museum light flag, then notifies subscribers after the state has changed.
	/// </summary>
	/// <summary>
	/// Lights on: the sun shows and the moon's shadow is hidden.
	/// </summary>
	public void SetSpritesOn()
	{
		sun.gameObject.SetActive(true);
		earth.gameObject.SetActive(false);
		moonShadow.enabled = false;
	}

	/// <summary>
	/// Lights off: the earth shows and the moon's shadow is drawn.
	/// </summary>
	public void SetSpritesOff()
	{
		sun.gameObject.SetActive(false);
		earth.gameObject.SetActive(true);
		moonShadow.enabled = true;
	}

	public void EyeButtonHit()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
		{
			TurnOnLight();
		}
		else
		{
			TurnOffLight();
		}
		if (moonDevicePressed != null)
		{
			moonDevicePressed();
		}
	}

	public void TurnOnLight()
	{
		// The music parameter "lightson" follows the saved flag: 1 when on, 0 when off.
		PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("lightson", 1f);
		PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn = true;
		if (!PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			// A lower alpha (49) is used with the lights on than with them off (255); rooms with
			// custom colours keep their own light.
			PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 49), 2f);
		}
		SetSpritesOn();
	}

	public void TurnOffLight()
	{
		PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("lightson", 0f);
		PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn = false;
		if (!PseudoSingleton<MapManager>.instance.playerRoom.customLight.useCustomLightColors)
		{
			PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, byte.MaxValue), 2f);
		}
		SetSpritesOff();
	}
}
