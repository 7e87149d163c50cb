/*
 * Holds the settings for enabling a number of randomly chosen children under a parent; it defines
 * no behaviour.
 */
using UnityEngine;

public class ActivateRandomChild : MonoBehaviour
{
	public int numberOfChildsToEnable;
	public Transform targetParent;

	private int myRandomIdSeed;
}
