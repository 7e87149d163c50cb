/*
 * Builds a dialogue choice menu by cloning a hidden template button, once for each choice. When a
 * clone is clicked, it sends its message and parameter to the caller. The template is the left or
 * right prefab, picked to match the side of the current dialogue portrait. Extra "offer meteor"
 * and "goodbye" entries are appended to the lists the caller passed in, so those lists are changed
 * in place. messages needs at least as many entries as choices.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChoicePopup : PopupObject {
	public GameObject leftButtonPrefab;
	public GameObject rightButtonPrefab;
	GameObject buttonPrefab;

    public void Initiate(GameObject caller, List<string> choices, List<string> messages,List<string> parameters=null, bool canOfferMeteors = false, bool goodbye = false)
    {
        if(PseudoSingleton<DialogueSystem>.instance.currentPortrait == PortraitType.RightPortrait)
        {
            buttonPrefab = rightButtonPrefab;
        } else
        {
            buttonPrefab = leftButtonPrefab;
        }

        // parameters is padded with empty strings so that parameters[i] is always in range. For
        // example, 3 choices with null parameters gives ["", "", ""].
        if(parameters == null)
        {
            parameters = new List<string>();
        }
        while(parameters.Count < choices.Count)
        {
            parameters.Add("");
        }

        // The template stays hidden and is not auto-selected; each clone is activated on its own.
        buttonPrefab.SetActive(false);
        buttonPrefab.GetComponent<TButtonNavigation>().startSelected = false;
        // Offered only when canOfferMeteors is set, the player holds a nonzero amount of
        // MeteorDust and timeOfDayPasses is true.
        if(canOfferMeteors && PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorDust") != 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses)
        {
            choices.Add(TranslationSystem.FindTerm("Terms","OfferMeteor", false) +" [meteorDustIcon]");
            messages.Add("OfferMeteor");
            parameters.Add("");
        }
        if(goodbye)
        {
            choices.Add(TranslationSystem.FindTerm("Terms","Goodbye", false));
            messages.Add("Goodbye");
            parameters.Add("");
        }
        GameObject choice0 = null;
        for(int i = 0; i < choices.Count; i++)
        {
            GameObject choice = Instantiate(buttonPrefab, buttonPrefab.transform.parent);
            choice.transform.SetParent(buttonPrefab.transform.parent);
            // The label is expected at child index 1 of the button.
            choice.transform.GetChild(1).GetComponent<FText>().timeBetweenChars = 0.01f;
            choice.transform.GetChild(1).GetComponent<FText>().text = choices[i];
            choice.GetComponent<SendMessageOnClick>().message = messages[i];
            choice.GetComponent<SendMessageOnClick>().parameters = parameters[i];
            choice.GetComponent<SendMessageOnClick>().target = caller;
            // Local position and scale are reset after reparenting, so each clone starts from a
            // neutral transform.
            choice.transform.localPosition = Vector3.zero;
            choice.transform.localScale = Vector3.one;
            choice.SetActive(true);
            // Neighbouring buttons are linked up and down. The first button has no onUp and the
            // last has no onDown, so navigation does not wrap around.
            if(choice0 != null)
            {
               choice.GetComponent<TButtonNavigation>().onUp = choice0;
               choice0.GetComponent<TButtonNavigation>().onDown = choice;
            }
            
            // The first choice gets focus at once.
            if(i == 0)
            {
                PseudoSingleton<TEventSystem>.instance.SelectObject(choice);
            }
            choice0 = choice;
        }
    }
}
