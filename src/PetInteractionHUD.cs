/*
 * Holds the pet HUD objects for player one and player two.
 */
using UnityEngine;

public class PetInteractionHUD : PseudoSingleton<PetInteractionHUD>
{
	public GameObject p1PetHud;
	public GameObject p2PetHud;
}
