/*
 * On each enable, shows the alive variant or the dead variant of an NPC's object, using the NPC's
 * remaining hours. Unassigned variants are skipped.
 */
using UnityEngine;

public class ObjectStatusBasedOnNPC : MonoBehaviour
{
	public string npcName;
	public GameObject npcAlive;
	public GameObject npcDead;

	private void OnEnable()
	{
		// Zero or negative hours count as dead.
		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours <= 0)
		{
			if (npcAlive != null)
			{
				npcAlive.gameObject.SetActive(false);
			}

			if (npcDead != null)
			{
				npcDead.gameObject.SetActive(true);
			}
		}
		else
		{
			if (npcAlive != null)
			{
				npcAlive.gameObject.SetActive(true);
			}

			if (npcDead != null)
			{
				npcDead.gameObject.SetActive(false);
			}
		}
	}
}
