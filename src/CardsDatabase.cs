/*
 * Asset holding the card definitions, with one array for each card kind.
 */
using UnityEngine;

public class CardsDatabase : ScriptableObject
{
	public UnsightedCardObject[] unsightedList;
	public MoveCardObject[] moveList;
	public SectorCardObject[] sectorList;
	public ChipCardObject[] chipList;
	public GadgetCardObject[] gadgetList;
}
