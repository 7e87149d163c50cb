/*
 * One pooled world button. ShowButton stores a receiver and a method name, sets the translated
 * label, sizes the button to the text, and opens it with a vertical and then a horizontal scale
 * tween on unscaled time. A coroutine keeps the button on its target every frame. OnClick sends
 * the stored method name to the receiver, and HideButton shrinks the button to zero and then
 * deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class WorldButtonObject : MonoBehaviour
{
    RectTransform myTransform;
    Vector3 originPosition;
    public GameObject tutorialHand;
    public ApplyOutlineText letter;
    WorldButtonObject[] myButtonObjects;
    [HideInInspector]
    public GameObject messageReciever;
    string function;
    void OnEnable()
    {
        myTransform = GetComponent<RectTransform>();
        originPosition = base.transform.localPosition;
    }

    public void ShowButton(GameObject messageReciever, string function, string buttonName, Transform buttonPositionTarget = null)
    {        
        gameObject.SetActive(true);
        this.messageReciever = messageReciever;
        this.function = function;
        letter.ApplyText(TranslationSystem.FindTerm("Terms", buttonName, true));
        letter.gameObject.SetActive(false);
        tutorialHand.gameObject.SetActive(false);        
        // Width is 8.125 per character of the label text plus 10 and height is 32, so a
        // 4-character label gives 42.5.
        myTransform.sizeDelta = new Vector2(letter.GetComponent<Text>().text.Length * 8.125f + 10, 32);        
        gameObject.SetActive(true);        
        // Starts as a thin sliver; DOKill without completing stops an earlier hide tween, so its
        // OnComplete cannot deactivate the button that was just reopened.
        myTransform.localScale = new Vector2(.025f, 0);
        myTransform.DOKill(false);
        myTransform.DOScaleY(1, .3f).SetUpdate(true).OnComplete(HorizontalTween);
        // With no target given, the button follows the receiver itself.
        if (buttonPositionTarget == null)
            buttonPositionTarget = messageReciever.transform;
        StartCoroutine("ButtonCoroutine", buttonPositionTarget);
        StartCoroutine("TutorialCoroutine");
    }

    IEnumerator TutorialCoroutine()
    {
        yield return gameTime.WaitForSeconds(.75f);
        tutorialHand.gameObject.SetActive(true);
    }
    public void StopTutorial()
    {
        // Stops the coroutine only on an active object, then hides the hand in either case.
        if (gameObject.activeInHierarchy)
            StopCoroutine("TutorialCoroutine");
        tutorialHand.gameObject.SetActive(false);
    }

    public void HorizontalTween()
    {
        // Disabling and then re-enabling PlaySpriteAnimation runs its disable and enable callbacks
        // again.
        GetComponent<PlaySpriteAnimation>().enabled = false;
        GetComponent<PlaySpriteAnimation>().enabled = true;
        letter.gameObject.SetActive(true);
        myTransform.DOScaleX(1, .3f).SetUpdate(true);
    }

    IEnumerator ButtonCoroutine(Transform buttonPositionTarget)
    {
        while (true)
        {
            // Snaps to the target's world position, then limits the anchored y to -128..72 and
            // zeroes z.
            myTransform.position = buttonPositionTarget.position;
            myAnchorPosition = myTransform.anchoredPosition;
            myAnchorPosition.y = Mathf.Clamp(myAnchorPosition.y, -128, 72);
            myAnchorPosition.z = 0;
            myTransform.anchoredPosition = myAnchorPosition;
            yield return null;
        }
    }
    Vector3 myAnchorPosition;
    public void OnClick()
    {        
        // Always passes the first player, whoever clicks.
        messageReciever.SendMessage(function, PlayersManager.instance.players[0]);
    }

    public void HideButton()
    {
        StopTutorial();
        myTransform.DOKill(false);
        myTransform.DOScale(0, .3f).SetUpdate(true).OnComplete(DeactivateObject);
    }

    public void DeactivateObject()
    {
        gameObject.SetActive(false);
    }
}
