/*
 * Pseudo-singleton that fetches its SpriteRenderer on Start and disables it, hiding the bounds
 * sprite.
 */
using UnityEngine;

public class MapRoomBounds : PseudoSingleton<MapRoomBounds> {
	public SpriteRenderer myRenderer;
	// Use this for initialization
	public void Start () {
		myRenderer = GetComponent<SpriteRenderer>();
        myRenderer.enabled = false;
    }
}
