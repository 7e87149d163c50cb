/*
 * Adds this object's transform to the shared camera target list after a one-frame delay, entering
 * it strength times, and removes every entry of it on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AddCameraAnchor : MonoBehaviour
{
	public void OnEnable()
	{
		base.StartCoroutine("OnEnableCoroutine");
	}

	private IEnumerator OnEnableCoroutine()
	{
		yield return null;
		// The Contains check skips adding when the transform is already listed, so copies do not
		// stack, and a strength of 0 adds nothing.
		if (!PseudoSingleton<CameraSystem>.instance.targetsList.Contains(base.transform))
		{
			for (int i = 0; i < this.strength; i++)
			{
				PseudoSingleton<CameraSystem>.instance.targetsList.Add(base.transform);
			}
		}
		yield break;
	}

	public void OnDisable()
	{
		if (PseudoSingleton<CameraSystem>.instance == null)
		{
			return;
		}
		while (PseudoSingleton<CameraSystem>.instance.targetsList.Contains(base.transform))
		{
			PseudoSingleton<CameraSystem>.instance.targetsList.Remove(base.transform);
		}
	}

	public int strength = 1;
}
