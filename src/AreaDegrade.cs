/*
 * At start, shows the current area's degrade sprite on this object's SpriteRenderer.
 */
using UnityEngine;

public class AreaDegrade : MonoBehaviour
{
	void Start()
	{
		GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaDegrade;
	}
}
