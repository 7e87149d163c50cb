/*
 * After one frame, sets the current music's unsighted parameter to 1 if the named NPC has no hours
 * left.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CogShopMusicParameter : MonoBehaviour
{
	public string npcName;

	private IEnumerator Start()
	{
		yield return null;
		if (PseudoSingleton<Helpers>.instance.GetNPCData(this.npcName).remainingHours <= 0)
		{
			PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("unsighted", 1f);
		}
		yield break;
	}
}
