/*
 * Plays a four-frame hair loop that advances every 0.075 seconds of game time. Frames come from
 * tiredHair when tired, or otherwise from the directional animation for the current 8-way
 * direction. SetDirection mirrors left-facing vectors by flipping the sprite and making x
 * positive, so direction lookup only sees right-side or vertical vectors. SetAboveBody and
 * SetBelowBody swap the sorting order and the local z offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicHair : MonoBehaviour
{
    SpriteRenderer myRenderer;
    public DirectionalSpriteAnimation[] hairAnimation;
    public Sprite[] tiredHair;
    /// <summary>
    /// Wraps over 0–3, so tiredHair and each directional frames array need at least four entries.
    /// </summary>
    int currentIndex;
    AxisDirections currentDirection;
    AxisDirections lastDirection;
    bool tired;

    [HideInInspector]
    public Transform myTransform;

    public void OnEnable()
    {
        // The renderer has to be cached before the loop starts, because the loop writes
        // myRenderer.sprite straight away.
        SetDependencies();
        // Stopping first keeps enable cycles and restarts from running two loops at once.
        StopAllCoroutines();
        StartCoroutine(HairAnimation());
    }
    public void SetDependencies()
    {
        if (myRenderer == null)
        {
            myRenderer = GetComponent<SpriteRenderer>();
            myTransform = transform;
        }
    }
    public void RestartAnimation()
    {
        StopAllCoroutines();
        StartCoroutine(HairAnimation());
    }
    IEnumerator HairAnimation()
    {
        while (true)
        {
            if (tired)
            {
                myRenderer.sprite = tiredHair[currentIndex];
            }
            else
            {
                myRenderer.sprite = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(hairAnimation, currentDirection).frames[currentIndex];
            }
            currentIndex++;
            if (currentIndex >= 4)
                currentIndex = 0;
            yield return gameTime.WaitForSeconds(.075f);
        }
    }
    public void SetDirection(Vector3 vector, bool setTired = false)
    {
        SetDependencies();
        tired = setTired;
        // Example: (-1, 1) sets flipX and becomes (1, 1), so a diagonal to the upper left uses the
        // upper-right frames mirrored.
        if (vector.x < 0)
        {
            vector.x = Mathf.Abs(vector.x);
            if (myRenderer.flipX != true)
            {
                myRenderer.flipX = true;
            }
        }
        else
        {
            if (myRenderer.flipX)
            {
                myRenderer.flipX = false;
            }
        }
        currentDirection = Helpers.Get8AxisDirection(vector);
    }
    public void SetAboveBody()
    {
        SetDependencies();
        myRenderer.sortingOrder = 3;
        // Keeps the local y, resets x to 0 and sets z to -0.1; SetBelowBody mirrors this with +0.1
        // and sorting order -3.
        myTransform.localPosition = Vector3.up * myTransform.localPosition.y + Vector3.forward * -0.1f;
    }
    public void SetBelowBody()
    {
        SetDependencies();
        myRenderer.sortingOrder = -3;
        myTransform.localPosition = Vector3.up * myTransform.localPosition.y + Vector3.forward * 0.1f;
    }
}
