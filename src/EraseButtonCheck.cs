/*
 * An empty OnEnable handler; enabling the object runs no code here.
 */
using UnityEngine;
using UnityEngine.UI;

public class EraseButtonCheck : MonoBehaviour
{
	private void OnEnable()
	{
	}
}
