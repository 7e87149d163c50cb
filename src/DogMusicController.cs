/*
 * One frame after the object starts, sets the current music event's "dogs" parameter to 1 if one
 * or more dogs are rescued, and to 2 if more than four are.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogMusicController : MonoBehaviour
{
	IEnumerator Start ()
	{
		yield return null;
		
		if (NumberOfDogsRescued() > 0)
		{
			PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("dogs",1f);
		}
		
		if (NumberOfDogsRescued() > 4)
		{
			PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("dogs",2f);
		}
	}
	
	public int NumberOfDogsRescued ()
	{
		int rescuedCount = 0;
		
		// A missing dog list counts as zero rescued.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null)
		{
			return 0;
		}
		
		foreach (PlayerDogData dogData in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
		{
			// Entries with dogID 4 never count toward the total.
			if (dogData.dogID == 4) continue;
			
			if (dogData.rescued)
			{
				rescuedCount += 1;
			}
		}
		
		return rescuedCount;
	}
}
