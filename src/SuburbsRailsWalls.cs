/*
 * Sizes the collider from the parent sprite; a 4x6 parent gives 1.1x5 when the wall is vertical
 * and 3.5x1.2 otherwise.
 */
using UnityEngine;

public class SuburbsRailsWalls : MonoBehaviour
{
	public bool verticalWall;

	private void Start()
	{
		if (verticalWall)
		{
			GetComponent<BoxCollider2D>().size = new Vector2(1.1f, base.transform.parent.GetComponent<SpriteRenderer>().size.y - 1f);
		}
		else
		{
			GetComponent<BoxCollider2D>().size = new Vector2(base.transform.parent.GetComponent<SpriteRenderer>().size.x - 0.5f, 1.2f);
		}
	}
}
