/*
 * On start, caches its SortingObject and moves every direct child's SpriteRenderer to the Ground
 * sorting layer; connectedToTop and ladder are plain data.
 */
using UnityEngine;

public class Vine : MonoBehaviour
{
	public bool connectedToTop;
	public bool ladder;
	public SortingObject mySortingObject;
	
	public void Start()
	{
		this.mySortingObject = base.GetComponent<SortingObject>();
		int i = 0;
		// Only direct children are visited, so grandchildren keep their own sorting layer.
		while (i < base.transform.childCount)
		{
			if (this.transform.GetChild(i).GetComponent<SpriteRenderer>() != null)
			{
				this.transform.GetChild(i).GetComponent<SpriteRenderer>().sortingLayerName = "Ground";
			}
			i++;
		}
	}
}
