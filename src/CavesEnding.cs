/*
 * On start, both NPCs appear if the drill NPC still has remaining hours. Otherwise only the
 * samurai appears, moved to the middle position.
 */
using UnityEngine;

public class CavesEnding : MonoBehaviour
{
	public GameObject samuraiNPC;
	public GameObject drillNPC;

	public Transform middlePos;
	void Start()
	{
		if(PseudoSingleton<Helpers>.instance.GetNPCData("DrillNPC").remainingHours > 0)
		{
			drillNPC.gameObject.SetActive(true);
			samuraiNPC.gameObject.SetActive(true);
		}
		else
		{
			samuraiNPC.transform.position = middlePos.transform.position;
			samuraiNPC.gameObject.SetActive(true);
		}
	}
}
