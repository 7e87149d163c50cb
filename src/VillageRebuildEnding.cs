using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class VillageRebuildEnding : MonoBehaviour
{
	public GameObject olgaNPC;
	public GameObject sharkNPC;
	public GameObject chipNPC;
	public GameObject archerNPC3;
	public GameObject weaponShopNPC;
	
	public GameObject grandmaNPC;
	
	public void Start()
	{
		// A value above zero shows the NPC, and zero or below swaps in the other object, so
		// exactly one object of each pair is active.
		if (PseudoSingleton<Helpers>.instance.GetNPCData("OlgaNPC").remainingHours > 0)
		{
			olgaNPC.gameObject.SetActive(true);
			sharkNPC.gameObject.SetActive(false);
		}
		else
		{
			olgaNPC.gameObject.SetActive(false);
			sharkNPC.gameObject.SetActive(true);
		}
		if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").remainingHours > 0)
		{
			chipNPC.gameObject.SetActive(true);
			archerNPC3.gameObject.SetActive(false);
		}
		else
		{
			chipNPC.gameObject.SetActive(false);
			archerNPC3.gameObject.SetActive(true);
		}
		if (PseudoSingleton<Helpers>.instance.GetNPCData("GrandmaNPC").remainingHours > 0)
		{
			grandmaNPC.gameObject.SetActive(true);
		}
		else
		{
			grandmaNPC.gameObject.SetActive(false);
		}
		if (PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").remainingHours > 0)
		{
			weaponShopNPC.gameObject.SetActive(true);
		}
		else
		{
			weaponShopNPC.gameObject.SetActive(false);
		}
	}
}
