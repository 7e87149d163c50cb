/*
 * Serializable data classes for card definitions. CardObject holds the name, number, art and type
 * that all cards share, and each subclass adds the fields for one card kind, such as a creature's
 * level, health, chip slots, moves and affinities.
 */
using UnityEngine;

//The 5 types of Card Objects
//1. UNSIGHTED
//2. MOVE
//3. SECTOR
//4. CHIP
//5. GADGET

[System.Serializable]
public class CardObject
{
	public string name;
	public int number;
	public Sprite mainArt;
	public cardType type;
}

[System.Serializable]
public class UnsightedCardObject : CardObject
{
	public int level;
	public int health;
	public int chipSlots;
	public UnsightedCardMove[] moves;
	public cardAffinity[] affinities;
}

[System.Serializable]
public class MoveCardObject : CardObject
{
	public string text;
}

[System.Serializable]
public class SectorCardObject : CardObject
{
	public cardAffinity[] positiveAffinities;
	public cardAffinity[] negativeAffinities;
}

[System.Serializable]
public class ChipCardObject : CardObject
{
	public int size;
	public Color color;
	public string text;
}

[System.Serializable]
public class GadgetCardObject : CardObject
{
	public string text;
}
