/*
 * MonoBehaviour that holds a DOTween tween handle and a stored Vector2 position.
 */
using UnityEngine;
using DG.Tweening;

public class LetterAnimation : MonoBehaviour {

    public Tween myTween;

    private RectTransform myRectTransform;
    public Vector2 originalPos;

    public void Apply(string effect)
    {
    }
}
