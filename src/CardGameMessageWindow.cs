using UnityEngine;
using DG.Tweening;

public class CardGameMessageWindow : PseudoSingleton<CardGameMessageWindow> {
    public FText myText;

    /// <summary>
    /// Shows the message with the window back in its place; slide moves it there over 0.3 s
    /// instead of at once.
    /// </summary>
    public void ShowMessage(string message, bool slide) {
        myText.text = message;
        myText.originalText = "";
        myText.ApplyText();
        GetComponent<RectTransform>().DOKill();
        if (slide) {
            GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.3f);
        } else {
            GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Slides the window up out of view, where HideCompletely parks it.
    /// </summary>
    public void HideMessage() {
        GetComponent<RectTransform>().DOKill();
        GetComponent<RectTransform>().DOAnchorPos(Vector2.up * 500, 0.3f);
    }

    public void HideCompletely() {
        GetComponent<RectTransform>().DOKill();
        // It is parked 500 units up and off screen instead of being deactivated. Any running move
        // tween is killed first so it cannot bring the window back.
        GetComponent<RectTransform>().anchoredPosition = Vector2.up * 500; //Move us out of the way from being able to be seen
    }
}
