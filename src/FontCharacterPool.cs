/*
 * Hands out FontCharacterObject instances cloned from the first child of this object. New clones
 * are parented under the GlobalGameManager transform, and an entry counts as free only while its
 * parent is still that transform, so activateObject returns the first such entry and clones a new
 * one when none is found.
 */
using System.Collections.Generic;
using UnityEngine;

public class FontCharacterPool : MonoBehaviour {
	[HideInInspector]
	public RectTransform myTransform;

	List<FontCharacterObject> objectList = new List<FontCharacterObject>();
	
	GameObject template;
	/// <summary>
	/// Kept equal to objectList.Count; every add and removal updates both.
	/// </summary>
	public int objectListCount;
	
	int i;
	
	void GetDependencies () {
		myTransform = GetComponent<RectTransform>();
			template = myTransform.GetChild(0).gameObject;
	}
	
	public void CreateNewInstance () {
		if (template == null) {
			GetDependencies();
		}
		GameObject newCharacterObject = (GameObject)Instantiate(template);
		objectList.Add(newCharacterObject.GetComponent<FontCharacterObject>());
		objectListCount += 1;
		objectList[objectListCount-1].myRectTransform.SetParent(PseudoSingleton<GlobalGameManager>.instance.myTransform);
	}
	
	public virtual FontCharacterObject activateObject () {
		i = 0;
		while (i < objectListCount) {
			// Destroyed entries are removed in place without advancing i, so the next entry shifts
			// into the same slot.
			if (objectList[i] == null) {
				objectList.RemoveAt(i);
				objectListCount -= 1;
			}
			else {
				if (objectList[i].myRectTransform.parent == PseudoSingleton<GlobalGameManager>.instance.myTransform) {
					if (objectList[i].gameObject.activeSelf == false) {
						objectList[i].gameObject.SetActive(true);
					}
					return objectList[i];
				}
				i += 1;
			}
		}
		
		CreateNewInstance();
		// After the scan, i equals the old count, which is the index of the clone just added.
		if(objectList[i].gameObject.activeSelf == false) {
			objectList[objectListCount-1].gameObject.SetActive(true);
		}
		return objectList[objectListCount-1];
	}
}
