using UnityEngine;

/// <summary>
/// Shared text and backdrop for the turn banner in the card mini-game.
/// </summary>
public class CardGameTurnMessage : PseudoSingleton<CardGameTurnMessage>
{
	public FText text;
	public RectTransform bg;
}
