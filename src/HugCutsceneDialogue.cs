/*
 * Dialogue starts a coroutine that waits 0.5 s and opens the dialogue box. It plays two lines tied
 * to raquelPortrait and one tied to almaPortrait, then closes the box. It then sets the music
 * parameter "kiss2" to 1 and swaps hugCut for kissCut.
 */
using System.Collections;
using UnityEngine;

public class HugCutsceneDialogue : MonoBehaviour
{
    public GameObject hugCut, kissCut;

    public GameObject raquelPortrait, almaPortrait;

    public void Dialogue()
    {
        // Started by string name, so it can only be stopped by that same name.
        StartCoroutine("DialogueCoroutine");
    }


    //************* Raquel CUTSCENE - GOOD ENDING - DIALOGUE ****
    IEnumerator DialogueCoroutine()
    {
        yield return gameTime.WaitForSeconds(0.5f);

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));  // STARTS
      
        
        // voiceOnlyPortrait is set before each speaker's lines, while ShowDialogue gets a null
        // portrait prefab.
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = raquelPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GoodEnding", "Raquel4", gameObject, PortraitType.RightPortrait, null, "Happy", true));


        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GoodEnding", "Raquel5", gameObject, PortraitType.RightPortrait, null, "Happy", true));


        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = almaPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("GoodEnding", "Alma7", gameObject, PortraitType.LeftPortrait, null, "HappySad", true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());       // END

        //AUDIO, PARAMETER: kiss2, value 1
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("kiss2", 1);

        // The swap happens only after the dialogue box has closed and the music parameter is set.
        kissCut.gameObject.SetActive(true);
        hugCut.gameObject.SetActive(false);

    }
}
