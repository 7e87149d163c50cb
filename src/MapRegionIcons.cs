/*
 * Hides this icon at Start when any listed region is unseen, unless an existing UIMap has
 * revealAllMap set.
 */
using UnityEngine;
using System;

public class MapRegionIcons : MonoBehaviour {
	public string[] myRegions;

	// Use this for initialization
	void Start () {
		for (int i = 0; i < myRegions.Length; i++) {
			if (!WorldMapScreenController.instance.seenRegions.Contains(myRegions[i])) {
				if (UIMap.instance == null || !UIMap.instance.revealAllMap) {
					gameObject.SetActive(false);
				}
			}
		}
	}
}
