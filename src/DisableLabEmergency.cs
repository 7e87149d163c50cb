/*
 * Ends the lab emergency when this object starts. It clears the emergency flag and zeroes the
 * alarm and monster audio parameters. It also records LabMonsterKilled only if that flag is
 * absent.
 */
using System;
using UnityEngine;

public class DisableLabEmergency : MonoBehaviour
{
	private void Start()
	{
		LabEmergencyController.isInEmergency = false;
		PseudoSingleton<FmodMusicController>.instance.currentAmbianceEvent.setParameterValue("alarm", 0f);
		PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("monster", 0f);
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("LabMonsterKilled"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("LabMonsterKilled");
		}
	}
}
