/*
 * Shows up to two moves of a card as buttons, checks stamina when one is picked, and passes it to
 * CardGamePopup.SelectAttackTarget. While enabled, it marks the shared popup as active and polls
 * each frame for the cancel button, which closes it. ShowPopup stores the moves and card, so it
 * must run before the selection methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardGameAttackPopup : MonoBehaviour {
    public FText buttonText1, buttonText2;
    public GameObject exitButton;
    private UnsightedCardMove[] currentMoves;
    private CardController currentCard;

    public void OnEnable() {
        CardGamePopup.instance.popupActive = true;
        // OnEnable fires inside ShowPopup's SetActive, before the moves are stored. The
        // coroutine's 0.1 s wait means a cancel press right after opening is not seen.
        StartCoroutine(CheckInputs());
    }

    public void OnDisable() {
        // Deactivating the object also stops CheckInputs, so the polling loop ends with the popup.
        CardGamePopup.instance.popupActive = false;
    }

    public void ShowPopup(UnsightedCardMove[] moves, CardController selectedCard) {
        gameObject.SetActive(true);
        currentMoves = moves;
        currentCard = selectedCard;
        // One move: button 1 links down to exit and button 2 is hidden. Two moves: navigation
        // chains button 1 to button 2 to exit and back up.
        if (moves.Length == 1) {
            buttonText1.transform.parent.GetComponent<TButtonNavigation>().onDown = exitButton;
            exitButton.GetComponent<TButtonNavigation>().onUp = buttonText1.transform.parent.gameObject;
            buttonText2.gameObject.transform.parent.gameObject.SetActive(false);
        }
        else {
            buttonText1.transform.parent.GetComponent<TButtonNavigation>().onDown = buttonText2.transform.parent.gameObject;
            buttonText2.transform.parent.GetComponent<TButtonNavigation>().onUp = buttonText1.transform.parent.gameObject;
            buttonText2.transform.parent.GetComponent<TButtonNavigation>().onDown = exitButton;
            exitButton.GetComponent<TButtonNavigation>().onUp = buttonText2.transform.parent.gameObject;
            buttonText2.gameObject.transform.parent.gameObject.SetActive(true);

        }
        // The array needs at least one move; an empty one makes this index throw.
        buttonText1.text = "Attack 1: " + moves[0].GetMoveString();
        buttonText1.originalText = "";
        buttonText1.ApplyText();

        //SECOND ATTACK
        if (moves.Length > 1) {            
            buttonText2.text = "Attack 2: " + moves[1].GetMoveString();
            buttonText2.originalText = "";
            buttonText2.ApplyText();
        }
        TEventSystem.instance.SelectObject(buttonText1.transform.parent.gameObject);
    }

    public void SelectedAttack1()
    {
        // For example, a cost of 3 with 2 stamina left shakes the bar and keeps the popup open,
        // while a cost of 2 passes and closes it.
        if(currentMoves[0].stamina > CardGamePopup.instance.playersInterface[0].currentStamina)
        { 
            //NOT ENOUGH STAMINA SFX
            CardGamePopup.instance.playersInterface[0].NotEnoughStamina();
        }
        else
        {
            CardGamePopup.instance.SelectAttackTarget(currentMoves[0], currentCard);
            gameObject.SetActive(false);
        }
    }

    public void SelectedAttack2()
    {
        if (currentMoves[1].stamina > CardGamePopup.instance.playersInterface[0].currentStamina)
        { 
            //NOT ENOUGH STAMINA SFX
            CardGamePopup.instance.playersInterface[0].NotEnoughStamina();
        }
        else
        {
            CardGamePopup.instance.SelectAttackTarget(currentMoves[1], currentCard);
            gameObject.SetActive(false);
        }
    }

    public void CloseAttackPopup() {
        gameObject.SetActive(false);
        // With a controller, the cursor returns to the card; mouse users only see the popup close.
        if (!CardGamePopup.instance.usingMouse) {
            TEventSystem.instance.DeselectCurrentObject();
            TEventSystem.instance.selectedObject = null;
            CardGamePopup.instance.RestoreSelectionRotation();
            CardGamePopup.instance.EnableSelectionSprite();
            currentCard.Selected();
        }
    }

    IEnumerator CheckInputs() {
        yield return gameTime.WaitForSeconds(0.1f);
        while (true) {
            if (GlobalInputManager.instance.inputData.GetInputProfile(0).NegativeInterfaceButtonDown() && !TEventSystem.instance.ignoreInputs) {
                CloseAttackPopup();
            }
            yield return null;
        }
    }
}
