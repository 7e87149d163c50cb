/*
 * Drives one room button on the map screen. Selecting the room shows its translated name and moves
 * a pulsing selection frame onto it. Clicking it toggles a map pin, and ApplyPin lays out a placed
 * pin beside the room icon or alternating with it. Pin state lives in the
 * UIMap.currentArea.dungeonMap entry whose scene name matches this object's name, and roomPin 0
 * means no pin. FindNearRooms fills in missing navigation neighbours by raycasting from the room's
 * edges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class MapRoomPrefab : MonoBehaviour {
	public FText roomName;
	public GameObject selectionUI;
	public int roomIndex;
	public GameObject mapPinPopup;
	public Image roomIcon;
	public Image roomPin;
	bool haveRoomIcon;

	/// <summary>
	/// Only one selection frame is shown at a time: the previous room's frame is hidden before this
	/// room is stored as lastSelectedRoom.
	/// </summary>
	public void SelectRoom() {
        ShowRoomName();
        if (UIMap.instance.lastSelectedRoom != null) {
            UIMap.instance.lastSelectedRoom.selectionUI.gameObject.SetActive(false);
        }
        UIMap.instance.lastSelectedRoom = this;
		UIMap.instance.lastSelectedRoom.selectionUI.gameObject.SetActive(true);
		// Reparenting to the room's parent and moving the frame to the last sibling draws it above
		// every room in that container.
		selectionUI.transform.parent = transform.parent;
		selectionUI.transform.SetAsLastSibling();
		selectionUI.transform.localScale = Vector3.one;
		// The frame scales to 1.1 and back as two yoyo loops of 0.15 s each. SetUpdate(true) makes
		// the pulse run independently of Time.timeScale.
		selectionUI.transform.DOScale(1.1f, 0.15f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
	}

	public void ShowRoomName() {
		roomName.fontID = 3;
		roomName.originalText = "";
		// The lookup key is the GameObject's name. A failed lookup yields text containing "text
		// not found", which is replaced by "?".
		roomName.text = TranslationSystem.FindTerm("RoomNames",gameObject.name, false);
		if(roomName.text.Contains("text not found")){
			roomName.text = "?";
		}
		roomName.ApplyText();
	}

	public void OnSelect(){
		SelectRoom();
	}

	public void OnClick() {
		// Every dungeonMap entry with this scene name is acted on. A set pin is removed; otherwise
		// the pin popup opens with this room as its target.
		foreach (AlreadyPlacedRoom place in UIMap.instance.currentArea.dungeonMap) {
			if (place.myRoomDescription.sceneName == gameObject.name) {
				if (place.roomPin != 0) {
					DeleteRoomPin();
				} else {
					PopupManager.instance.AddPopup(mapPinPopup, gameObject);
				}
			}
		}
	}

	public void ApplyPin() {
		foreach (AlreadyPlacedRoom place in UIMap.instance.currentArea.dungeonMap) {
			if (place.myRoomDescription.sceneName == gameObject.name) {
				if (place.roomPin != 0) {
					// haveRoomIcon is only ever set to true, never cleared, so it stays true for
					// later calls and for DeleteRoomPin.
					if(roomIcon.gameObject.activeInHierarchy && roomIcon.sprite != null && roomIcon.enabled){
						haveRoomIcon = true;
					}
					roomPin.gameObject.SetActive(true);
					roomPin.transform.parent = transform.parent;
					roomPin.transform.SetAsLastSibling();
					// roomPin indexes pinList directly, so it must lie within that list's range.
					roomPin.sprite = Lists.instance.mapPinDatabase.pinList[place.roomPin];
					roomPin.SetNativeSize();
					if(haveRoomIcon){
						// For a 1x1 room, or an icon wider than 10, the icon and pin alternate
						// through RoomIconFlash. A room wider than 1 moves the pin 4 right and the
						// icon 4 left, leaving them 8 apart. Any other shape splits them
						// vertically in the same way.
						if(place.roomSize == new Vector2(1f,1f) || roomIcon.GetComponent<RectTransform>().sizeDelta.x > 10){
							StartCoroutine("RoomIconFlash");
						}else if(place.roomSize.x > 1f){
							roomPin.GetComponent<RectTransform>().anchoredPosition += (Vector2.right *4);
							roomIcon.GetComponent<RectTransform>().anchoredPosition -= (Vector2.right *4);
						}else{
							roomPin.GetComponent<RectTransform>().anchoredPosition += (Vector2.up *4);
							roomIcon.GetComponent<RectTransform>().anchoredPosition -= (Vector2.up *4);
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the pin and the icon in turn for 0.6 s each, using gameTime.IndependentWaitSeconds.
	/// The loop runs until it is stopped by name in DeleteRoomPin.
	/// </summary>
	IEnumerator RoomIconFlash(){
        while (true){
			roomIcon.gameObject.SetActive(false);
			roomPin.gameObject.SetActive(true);
			yield return gameTime.IndependentWaitSeconds(0.6f);
			roomIcon.gameObject.SetActive(true);
			roomPin.gameObject.SetActive(false);
			yield return gameTime.IndependentWaitSeconds(0.6f);
		}
	}

    public void DeleteRoomPin() {
		Debug.Log("Delete room pin");
		roomPin.gameObject.SetActive(false);
		// Puts the icon back at this room's position, which also undoes any side-by-side offset,
		// and stops the alternation.
		if(haveRoomIcon){
			roomIcon.gameObject.SetActive(true);
			roomIcon.transform.position = transform.position;
			StopCoroutine("RoomIconFlash");
		}

		// Pin data is cleared for the entry named after UIMap.lastSelectedRoom rather than this
		// object, so the intended room must be the last one selected.
		foreach (AlreadyPlacedRoom place in UIMap.instance.currentArea.dungeonMap) {
			if (place.myRoomDescription.sceneName == UIMap.instance.lastSelectedRoom.gameObject.name) {
				place.roomPin = 0;
			}
		}
	}

	/// <summary>
	/// Only neighbours that are still null are searched. The room's own collider is disabled during
	/// the casts so the rays cannot hit this room, and it is re-enabled at the end.
	/// </summary>
	public void FindNearRooms(bool debug = false){
		BoxCollider2D myCollider = GetComponent<BoxCollider2D>();
		TButtonNavigation myButton = GetComponent<TButtonNavigation>();
		RectTransform myRect = GetComponent<RectTransform>();
		float finalScale = NewQuestPopupManager.instance.transform.localScale.x;
        myButton.reafirmNeighboors = false;

		myCollider.enabled = false;

		if(myButton.onRight == null){
			// Two parallel rays are cast 15 units on the UI layer, offset by 40% of the rect size
			// scaled by the quest popup manager's x scale. For example, a height of 20 at scale
			// 0.5 gives offsets of ±4. A hit by the second ray replaces the first.
			RaycastHit2D test = Physics2D.Raycast(myCollider.bounds.center + Vector3.up*(myRect.sizeDelta.y*0.4f * finalScale), Vector2.right, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onRight = test.collider.gameObject;
			} 
			test = Physics2D.Raycast(myCollider.bounds.center - Vector3.up*(myRect.sizeDelta.y*0.4f * finalScale), Vector2.right, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onRight = test.collider.gameObject;
			} 
		}

		if(myButton.onLeft == null){
			RaycastHit2D test = Physics2D.Raycast(myCollider.bounds.center + Vector3.up*(myRect.sizeDelta.y*0.4f * finalScale), Vector2.left, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onLeft = test.collider.gameObject;
			} 
			test = Physics2D.Raycast(myCollider.bounds.center - Vector3.up*(myRect.sizeDelta.y*0.4f * finalScale), Vector2.left, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onLeft = test.collider.gameObject;
			} 
		}
		if(myButton.onUp == null){
			RaycastHit2D test = Physics2D.Raycast(myCollider.bounds.center + Vector3.right*(myRect.sizeDelta.x*0.4f * finalScale), Vector2.up, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onUp = test.collider.gameObject;
			} 
			test = Physics2D.Raycast(myCollider.bounds.center - Vector3.right*(myRect.sizeDelta.x*0.4f * finalScale), Vector2.up, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onUp = test.collider.gameObject;
			} 
		}
		if(myButton.onDown == null){
			RaycastHit2D test = Physics2D.Raycast(myCollider.bounds.center + Vector3.right*(myRect.sizeDelta.x*0.4f * finalScale), Vector2.down, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onDown = test.collider.gameObject;
			} 
			test = Physics2D.Raycast(myCollider.bounds.center - Vector3.right*(myRect.sizeDelta.x*0.4f * finalScale), Vector2.down, 15, (1 << LayerMask.NameToLayer("UI")));
			if(test.collider != null){
				myButton.onDown = test.collider.gameObject;
			} 
		}

		// If nothing is found to the right, the materials button is used. If nothing is found to
		// the left, the last floor button is used, and that button points right at this room when
		// it has no right neighbour or this room lies further left than its current one.
		if(myButton.onRight == null){
			myButton.onRight = UIMap.instance.materialsButton.gameObject;
		}
		if(myButton.onLeft == null){
			myButton.onLeft = UIMap.instance.lastFloorButton.gameObject;
			if(UIMap.instance.lastFloorButton.GetComponent<TButtonNavigation>().onRight == null || transform.position.x < UIMap.instance.lastFloorButton.GetComponent<TButtonNavigation>().onRight.transform.position.x){
				UIMap.instance.lastFloorButton.GetComponent<TButtonNavigation>().onRight = gameObject;
			}
        }

        myCollider.enabled = true;
    }
}
