/*
 * Each frame, places this object's RectTransform at another UI element's anchored position plus a
 * fixed offset.
 */
using UnityEngine;

public class FollowUIElement : MonoBehaviour
{
    public RectTransform elementToFollow;

    public Vector2 offset;

    private RectTransform myRectTransform;

    public void OnEnable()
    {
        myRectTransform = this.GetComponent<RectTransform>();
    }

    public void Update()
    {
        // Anchored positions are relative to each element's own anchors and parent.
        myRectTransform.anchoredPosition = elementToFollow.anchoredPosition;
        myRectTransform.anchoredPosition += offset;
    }
}
