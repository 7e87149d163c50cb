/*
 * Plays a one-shot frame sequence on startup, showing each sprite for the matching entry in times.
 * It waits with Unity's WaitForSeconds rather than gameTime, and leaves the last sprite displayed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class IndependentSpriteAnimator : MonoBehaviour
{
    public Sprite[] sprites;
    public float[] times;
    public UnityEvent animationFinishEvent;
    public SpriteRenderer mySpriteRenderer;

    IEnumerator Start()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();

        for (int i = 0; i < sprites.Length; i++)
        {
            mySpriteRenderer.sprite = sprites[i];

            yield return new WaitForSeconds(times[i]);
        }
    }
}
