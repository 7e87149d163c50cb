/*
 * Every quarter second, hides targetObject while player 1 or player 2 is hookshot climbing and
 * shows it again otherwise, with player 1 checked first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GardenVillageShopSignFix : MonoBehaviour 
{
	public GameObject targetObject;

	IEnumerator Start ()
	{
		while (true) {
			yield return gameTime.WaitForSeconds (0.25f);

			//if player 1 is hookshotting
			if (PseudoSingleton<PlayersManager>.instance.playerObjects [0].myCharacter != null && PseudoSingleton<PlayersManager>.instance.playerObjects [0].myCharacter.hookshotClimbing) {
				// The active state is checked first so SetActive is only called when the state
				// changes.
				if (targetObject.gameObject.activeInHierarchy) {
					targetObject.gameObject.SetActive (false);
				}

				//or if player 2 is hookshotting
			} else if (PseudoSingleton<PlayersManager>.instance.playerObjects [1].myCharacter != null && PseudoSingleton<PlayersManager>.instance.playerObjects [1].myCharacter.hookshotClimbing) {
				if (targetObject.gameObject.activeInHierarchy) {
					targetObject.gameObject.SetActive (false);
				}

			} else {
				if (!targetObject.gameObject.activeInHierarchy) {
					targetObject.gameObject.SetActive (true);
				}
			}
		}
	}
}
