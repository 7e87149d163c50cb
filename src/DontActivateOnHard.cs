/*
 * Enables the target object on every difficulty except Hard, where it is disabled.
 */
using UnityEngine;
using DG.Tweening;

public class DontActivateOnHard : MonoBehaviour
{
	public GameObject target;
	
	public void Start()
	{
		if(Helpers.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			target.gameObject.SetActive(false);
		}
		else
		{
			target.gameObject.SetActive(true);
		}
	}
}
