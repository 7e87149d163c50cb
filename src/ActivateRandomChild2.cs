/*
 * Activates one child chosen at random, with each child equally likely. The object needs at least
 * one child.
 */
using UnityEngine;

public class ActivateRandomChild2 : MonoBehaviour
{
	private void Start()
	{
		int index = Random.Range(0, base.transform.childCount);
		base.transform.GetChild(index).gameObject.SetActive(value: true);
	}
}
