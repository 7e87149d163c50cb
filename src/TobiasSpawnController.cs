/*
 * Decides at scene start which Tobias to show. None is shown when his remaining hours are zero or
 * less. The regular Tobias and his arm are shown once he has been met or any dog is rescued, and
 * the first-meeting Tobias otherwise.
 */
using UnityEngine;

public class TobiasSpawnController : MonoBehaviour
{
	public GameObject tobiasPart1;
	public GameObject tobiasNPC;
	public GameObject tobiasArm;

	void Start ()
	{
		if (PseudoSingleton<Helpers>.instance.GetNPCData ("TobiasNPC").remainingHours <= 0)
		{
			tobiasNPC.gameObject.SetActive (false);
			tobiasArm.gameObject.SetActive (false);
			tobiasPart1.gameObject.SetActive (false);
		}
		else if (PseudoSingleton<Helpers>.instance.GetNPCData ("TobiasNPC").met || PlayerHasDog ())
		{
			// Only these two are switched on; the first-meeting object is left as it is.
			tobiasNPC.gameObject.SetActive (true);
			tobiasArm.gameObject.SetActive (true);
		}
		else
		{
			tobiasPart1.gameObject.SetActive (true);
		}
	}

	public bool PlayerHasDog ()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs == null)
		{
			return false;
		}

		foreach (PlayerDogData dog in PseudoSingleton<Helpers>.instance.GetPlayerData().playerDogs)
		{			
			if (dog.rescued)
			{
				return true;
			}
		}

		return false;
	}
}
