/*
 * Holds the attack and stamina of one card move. For example, attack 3 and stamina 2 format as "
 * [cardgameattack] 3 [cardgamestamina] 2".
 */
using UnityEngine;

[System.Serializable]
public class UnsightedCardMove
{
	public int attack;
	public int stamina;

	public string GetMoveString()
	{
		string moveString = " [cardgameattack] " + attack + " [cardgamestamina] " + stamina;

		return moveString;
	}
}
