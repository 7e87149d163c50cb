/*
 * Holds two public FText references, topText and bottomText, and no behavior.
 */
using UnityEngine;

public class EndingCutsceneText : MonoBehaviour
{
	public FText topText;
	public FText bottomText;
}
