using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Disables this object's BoxCollider2D once the given game time has passed after Start.
/// </summary>
public class DisableCollider : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(this.time);
		base.GetComponent<BoxCollider2D>().enabled = false;
		yield break;
	}

	public float time;
}
