/*
 * Each time the object is enabled, switches its children on one by one with interval seconds
 * between them. It can hide all children first and can run from the last child to the first.
 */
using System.Collections;
using UnityEngine;

public class EnableChildsTimer : MonoBehaviour
{
	public float interval;
	public bool reverseChild;
	private bool timeIndependnet;
	public bool disableAllChildsBefore = true;
	public void OnEnable()
	{
		base.StartCoroutine("ChildsEnabler");
	}
	public IEnumerator ChildsEnabler()
	{
		int i = 0;
		if (this.disableAllChildsBefore)
		{
			i = 0;
			while (i < base.transform.childCount)
			{
				base.transform.GetChild(i).gameObject.SetActive(false);
				i++;
			}
		}
		i = 0;
		if (this.reverseChild)
		{
			i = base.transform.childCount - 1;
		}
		// The bounds check ends the loop in either direction; a wait still follows the last child.
		while (i >= 0 && i < base.transform.childCount)
		{
			base.transform.GetChild(i).gameObject.SetActive(true);
			if (this.timeIndependnet)
			{
				yield return gameTime.IndependentWaitSeconds(this.interval);
			}
			else
			{
				yield return gameTime.WaitForSeconds(this.interval);
			}
			if (this.reverseChild)
			{
				i--;
			}
			else
			{
				i++;
			}
		}
		yield break;
	}
}
