/*
 * Represents an empty sector slot on the card board. Selecting it moves the popup's card selection
 * here and fills the info panel with a fixed name and description, clearing the health, chip slot
 * and type labels.
 */
using UnityEngine;

public class CardSectorSlot : CardBaseSlot
{

	public override void Selected(bool rotate = true)
	{
		// Always passes true to the base, whatever argument the caller gave.
		base.Selected(true);

		PseudoSingleton<CardGamePopup>.instance.MoveCardSelectionTo(this);


		ShowInfoText();
	}

	public override void Unselect()
	{
		base.Unselect();
	}

	public override void ShowInfoText()
	{
		PseudoSingleton<CardGamePopup>.instance.cardName.text = "Sector Slot";
		PseudoSingleton<CardGamePopup>.instance.cardDescription.text =  "Empty slot for sector cards. \n" ;
		PseudoSingleton<CardGamePopup>.instance.cardHealth.text = "";
		PseudoSingleton<CardGamePopup>.instance.cardChipSlots.text = "";
		PseudoSingleton<CardGamePopup>.instance.cardType.text ="";
		UpdateInfoLabels();
	}
}
