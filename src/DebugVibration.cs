/*
 * Changes one setting on the Nintendo Switch vibration manager while an object on layer 10 touches
 * this collider, with type choosing the setting.
 */
using UnityEngine;

public class DebugVibration : MonoBehaviour
{
	public int type;

	public void OnCollisionStay2D(Collision2D collision)
	{
		Debug.Log("Collision!!!");
		// OnCollisionStay2D runs on every physics step while contact lasts, so the setting keeps
		// changing during contact; the log line runs for every layer.
		if (collision.gameObject.layer != 10)
		{
			return;
		}
		// Types 0 to 9 are raise and lower pairs for low amplitude, high amplitude, low frequency,
		// high frequency and duration; any other value changes nothing.
		if (type == 0)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.AddAmplitudeLow();
		}
		if (type == 1)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.DecAmplitudeLow();
		}
		if (type == 2)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.AddamplitudeHigh();
		}
		if (type == 3)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.DecamplitudeHigh();
		}
		if (type == 4)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.AddfrequencyLow();
		}
		if (type == 5)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.DecfrequencyLow();
		}
		if (type == 6)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.AddfrequencyHigh();
		}
		if (type == 7)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.DecfrequencyHigh();
		}
		if (type == 8)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.AddDuration();
		}
		if (type == 9)
		{
			PseudoSingleton<NintendoSwitchVibrationManager>.instance.DecDuration();
		}
	}
}
