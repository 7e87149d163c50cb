/*
 * Receives dropped items and reparents them into its grid. The grid is enabled for items from
 * elsewhere and disabled for items returning to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TDragDropContainer : MonoBehaviour, IDropHandler, IEventSystemHandler
{
	public GridLayoutGroup myGrid;

	public virtual void OnDrop(PointerEventData eventData)
	{
		if (TDragDrop.itemBeingDragged == null)
		{
			return;
		}
		if (TDragDrop.itemBeingDragged.startParent != myGrid.transform)
		{
			myGrid.enabled = true;
		}
		else
		{
			myGrid.enabled = false;
		}
		TDragDrop.itemBeingDragged.myTransform.SetParent(myGrid.transform);
	}
}
