/*
 * One step of a dialogue sequence: the dialogue and portrait to show and an optional camera target
 * to pan to over cameraAnimationTime seconds first.
 */
using UnityEngine;

[System.Serializable]
public class DialogueObject {
	public string dialogueName;
	public string dialogueID;
	public GameObject dialoguePortrait;
	public PortraitType portraitType;
	public string portraitAnimation;
	public bool loopPortraitAnimation;
	public Transform cameraTarget;
	public float cameraAnimationTime = 0.5f;
}
