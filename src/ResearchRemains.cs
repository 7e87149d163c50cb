/*
 * A one-time pickup that the player collects through a dialogue. Start hides it for good once
 * "ResearchCollected" is in the player's data strings. Interaction enters cutscene mode, stops the
 * players and opens the "CollectResearch" dialogue. The Yes coroutine finishes the pickup and the
 * No coroutine cancels it. Yes may also play a map cutscene when both "Iris" and
 * "ResearchIconIconActivated" are set, and it always ends by recording the pickup and disabling
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ResearchRemains : MonoBehaviour
{
    public GameObject researchSprite;
    public GameObject irisPortrait;
    public InteractionTrigger myInteractionTrigger;
    // Start is called before the first frame update
    public void Start()
    {
        // Runs once when the object starts. A save that already holds the collection flag hides
        // both the sprite and this object, so the pickup cannot be taken twice.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearchCollected"))
        {
            researchSprite.SetActive(false);
            gameObject.SetActive(false);

        }

    }

    public void Interaction(){
        StartCoroutine("CollectionCoroutine");
    }

    IEnumerator CollectionCoroutine(){
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);

        // Forces normal time speed before the dialogue opens, so time-scaled waits inside the
        // dialogue run at normal speed.
        Time.timeScale = 1f;

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CollectResearch", "1", gameObject, PortraitType.LeftPortrait));
    }

    IEnumerator Yes(){
        researchSprite.SetActive(false);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollected,1.5f);
        
        // Both flags must be present. In that case Iris comments, the activation flag is removed
        // and the map cutscene runs before the pickup is recorded.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ResearchIconIconActivated")){
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedResearch", gameObject, PortraitType.RightPortrait, irisPortrait));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            //Bad time to have it, iris already has it
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("ResearchIconIconActivated");
            yield return MapCutscene();

        }else{
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }


        // Runs after either branch. This flag is what Start checks on later loads, and the item is
        // added exactly once here, just before the object disables itself.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ResearchCollected");
        PseudoSingleton<Helpers>.instance.AddPlayerItem("Research", 1, false, false);

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();

        gameObject.SetActive(false);
    }

    IEnumerator No(){
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        // Lifts the trigger 100 units away for 0.1 s and then puts it back, which breaks its
        // contact with the player and lets it be entered again.
        myInteractionTrigger.transform.position += Vector3.up*100f;
        yield return gameTime.WaitForSeconds(0.1f);
        myInteractionTrigger.transform.position -= Vector3.up*100f;
        
        
    }

    /// <summary>
    /// Adds the map popup and takes the last entry of currentPopups as that popup, which assumes
    /// AddPopup appends. It then waits 0.2 s and polls every 0.1 s until no popup of any kind is
    /// still open.
    /// </summary>
    public IEnumerator MapCutscene(){
	    PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count-1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[]{"ResearcherPin"});
    
        yield return gameTime.IndependentWaitSeconds(0.2f);
        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0){
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }


    

}
