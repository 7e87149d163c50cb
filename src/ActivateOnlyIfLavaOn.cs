/*
 * Keeps target active while lava is on, either from player data or because the room always has
 * lava. When activateOnlyIfOff is set it does the reverse. It checks again whenever LavaButton
 * raises lavaChanged.
 */
using System.Collections;
using UnityEngine;

public class ActivateOnlyIfLavaOn : MonoBehaviour
{
	public GameObject target;

	public bool activateOnlyIfOff;

	private void OnEnable()
	{
		StartCoroutine("DelayedOnEnable");
	}

	private IEnumerator DelayedOnEnable()
	{
		// Waits one frame before the first check and before subscribing.
		yield return null;
		CheckStatus();
		if (PseudoSingleton<LavaButton>.instance)
		{
			PseudoSingleton<LavaButton>.instance.lavaChanged += CheckStatus;
		}
	}

	public void OnDisable()
	{
		// Unsubscribing on disable means a later re-enable does not leave a second handler
		// attached.
		if (PseudoSingleton<LavaButton>.instance && PseudoSingleton<LavaButton>.instance.lavaChanged != null)
		{
			PseudoSingleton<LavaButton>.instance.lavaChanged -= CheckStatus;
		}
	}

	public void CheckStatus()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
		{
			target.gameObject.SetActive(!activateOnlyIfOff);
		}
		else
		{
			target.gameObject.SetActive(activateOnlyIfOff);
		}
	}
}
