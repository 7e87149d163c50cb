using UnityEngine;
using DG.Tweening;

public class CardGameMessageWindow : PseudoSingleton<CardGameMessageWindow> {
    public FText myText;

    public void HideCompletely() {
        GetComponent<RectTransform>().DOKill();
        // It is parked 500 units up and off screen instead of being deactivated. Any running move
        // tween is killed first so it cannot bring the window back.
        GetComponent<RectTransform>().anchoredPosition = Vector2.up * 500; //Move us out of the way from being able to be seen
    }
}
