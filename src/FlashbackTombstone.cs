/*
 * Plays a scripted scene at a grave. It swaps the current ambiance for the rain event, waits six
 * seconds, then shows seven dialogue lines in a fixed order, moving between the left Olga portrait
 * and the right Vana portrait. After the box closes and one more second passes, it activates
 * fadeOut. OnDisable stops the rain and brings back the room's normal ambiance. This also happens
 * if the object is disabled partway through the scene.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using FMODUnity;

public class FlashbackTombstone : MonoBehaviour {

    public GameObject fadeOut;
    public GameObject vanaPortrait;
    public GameObject olgaPortrait;
    [EventRef] public string rainAmbiance;

    IEnumerator Start() {
        FmodMusicController.instance.StopAmbiance(true);
        FmodMusicController.instance.PlayAmbiance(rainAmbiance);
        yield return gameTime.WaitForSeconds(6f);

        // Each step is yielded as its own coroutine, so a line finishes before the next one opens.
        // The two string keys choose the text, and the last argument sets the portrait's
        // expression.
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Olga", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Vana", gameObject, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));

        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Vana2", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Olga2", gameObject, PortraitType.LeftPortrait, olgaPortrait, "Sad"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Vana3", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Vana4", gameObject, PortraitType.RightPortrait, vanaPortrait, "EyesClosed"));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("Tombstone", "Vana5", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(1f);

        // Activating fadeOut is the only way this script ends the scene, so whatever follows must
        // be driven by that object.
        fadeOut.gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        FmodMusicController.instance.StopAmbiance(true);
        FmodMusicController.instance.PlayRoomAmbiance();
    }
}
