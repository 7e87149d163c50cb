/*
 * Board slot that hands its four navigation neighbours to the card it holds and toggles a
 * highlight object.
 */
using UnityEngine;

public class CardBaseSlot : CardBaseSelector
{
	public CardController currentCardOnThisField;

	public GameObject slotLight;

	public void CopyNavigationToCard()
	{
		if (!(currentCardOnThisField == null))
		{
			currentCardOnThisField.onRight = onRight;
			currentCardOnThisField.onLeft = onLeft;
			currentCardOnThisField.onUp = onUp;
			currentCardOnThisField.onDown = onDown;
		}
	}

	public void ActivateHighlight()
	{
		slotLight.gameObject.SetActive(true);
		// Made last sibling on both calls so the light draws above the slot's other children.
		slotLight.transform.SetAsLastSibling();
	}

	public void CancelHighlight()
	{
		slotLight.gameObject.SetActive(false);
		slotLight.transform.SetAsLastSibling();
	}
}
