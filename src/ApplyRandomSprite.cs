/*
 * On each enable, shows one sprite picked from the list, with every index equally likely.
 */
using UnityEngine;

public class ApplyRandomSprite : MonoBehaviour
{
	public Sprite[] list;
	
	public void OnEnable()
	{
		GetComponent<SpriteRenderer>().sprite = list[Random.Range(0, list.Length)];
	}
}
