/*
 * Makes a UI item draggable between slots through one static itemBeingDragged shared with drop
 * containers. While dragged, the item is lifted to the canvas root and moved by pointer deltas.
 * Dropping it on another item swaps their places. Dropping it elsewhere returns it home unless a
 * container has reparented it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TDragDrop : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IDropHandler
{
	public static TDragDrop itemBeingDragged;

	private int startIndex;

	[HideInInspector]
	public Vector3 startPosition;

	[HideInInspector]
	public Transform startParent;

	[HideInInspector]
	public RectTransform myTransform;

	private Image myImage;

	private Vector3 myPos;

	private bool beignSwapped;

	private void OnEnable()
	{
		myTransform = GetComponent<RectTransform>();
		myImage = GetComponent<Image>();
		startPosition = base.transform.position;
		startParent = base.transform.parent;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		myTransform.DOKill();
		itemBeingDragged = this;
		startPosition = base.transform.position;
		startParent = base.transform.parent;
		startIndex = myTransform.GetSiblingIndex();
		// Turning off the home grid stops it from re-laying out the remaining siblings while this
		// item is away.
		if (startParent.GetComponent<GridLayoutGroup>() != null)
		{
			startParent.GetComponent<GridLayoutGroup>().enabled = false;
		}
		// Without raycasting on the dragged image, drop events reach whatever lies under the
		// pointer.
		myImage.raycastTarget = false;
		myTransform.SetParent(myImage.canvas.transform);
		myTransform.SetSiblingIndex(1);
	}

	public void OnDrag(PointerEventData eventData)
	{
		myPos = myTransform.position;
		// Each pointer pixel moves the item 0.025 world units, so a 40-pixel drag moves it one
		// unit.
		myPos.x += eventData.delta.x * 0.0625f * 0.4f;
		myPos.y += eventData.delta.y * 0.0625f * 0.4f;
		myPos.z = myTransform.position.z;
		Camera.main.WorldToScreenPoint(myPos);
		myTransform.position = myPos;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		itemBeingDragged = null;
		// Unity's event system calls OnDrop before OnEndDrag, so a swap has already set
		// beignSwapped by this point.
		if (!beignSwapped)
		{
			if (myTransform.parent == myImage.canvas.transform)
			{
				myTransform.SetParent(startParent);
			}
			// A container that reparented the item leaves it there, so only an item back in its
			// home parent tweens home.
			if (myTransform.parent == startParent)
			{
				myTransform.DOMove(startPosition, 0.3f).SetEase(Ease.OutBack).SetUpdate(isIndependentUpdate: true);
			}
		}
		beignSwapped = false;
		myImage.raycastTarget = true;
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (this == itemBeingDragged)
		{
			return;
		}
		if (itemBeingDragged != null)
		{
			itemBeingDragged.SwapWith(this);
		}
	}

	public void SwapWith(TDragDrop target)
	{
		// The target goes to this item's saved start slot, not its current canvas parent. Both
		// moves tween for 0.3 s on unscaled time.
		PlaceAt(target.myTransform.parent, target.myTransform.GetSiblingIndex(), target.myTransform.position);
		target.PlaceAt(startParent, startIndex, startPosition);
		beignSwapped = true;
	}

	public void PlaceAt(Transform myParent, int childIndex, Vector3 destinyPosition)
	{
		myTransform.SetParent(myParent);
		myTransform.SetSiblingIndex(childIndex);
		myTransform.DOKill();
		myTransform.DOMove(destinyPosition, 0.3f).SetEase(Ease.OutBack).SetUpdate(isIndependentUpdate: true);
	}
}
