/*
 * Sets up who stands at the tombstone in the ending. Vana and Olga are hidden when their remaining
 * hours have run out. The others depend on the final cutscene level and on the Iris flag in player
 * data.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

public class TombstoneEnding : MonoBehaviour
{
	public GameObject iris;
	public GameObject olga;
	public GameObject raquel;
	public GameObject alma;
	public GameObject vana;

	public void Start()
	{
		if (PseudoSingleton<Helpers>.instance.GetNPCData("VanaNPC").remainingHours <= 0)
		{
			vana.gameObject.SetActive (false);
		}

		if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours <= 0)
		{
			olga.gameObject.SetActive (false);
		}

		// In these two levels Alma, Raquel and Iris are all hidden and the later checks are
		// skipped; Vana and Olga keep the result of the hours checks.
		if (CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.Nobody || CraterTowerExplosionCutscene.myLevel == FinalCutsceneLevel.OnlyVana)
		{
			alma.gameObject.SetActive (false);
			raquel.gameObject.SetActive (false);
			iris.gameObject.SetActive (false);
			return;
		}

		// Raquel is shown only in the SavedRaquel ending.
		if (CraterTowerExplosionCutscene.myLevel != FinalCutsceneLevel.SavedRaquel)
		{
			raquel.gameObject.SetActive (false);
		}

		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains ("Iris"))
		{
			iris.gameObject.SetActive (false);
		}
	}
}
