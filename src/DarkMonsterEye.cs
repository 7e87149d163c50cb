/*
 * Aims a sprite-based eye at the owner's nearest player: while enabled, a coroutine re-picks the
 * frame every 0.075 s from the angle between the owner and that player. StopSpinning halts it on a
 * fixed frame, and ResumeSpin starts it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DarkMonsterEye : MonoBehaviour
{
    [Header("REFERENCES")]
    public Sprite[] spriteList;
    SpriteRenderer mySpriteRenderer;

    public EnemyController myOwner;

    void OnEnable()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        StartCoroutine("EyeFollow");
    }

    IEnumerator EyeFollow()
    {
        while (true)
        {
            float ang = Helpers.instance.GetAngle(myOwner.transform.position, myOwner.GetNearestPlayer().transform.position);
            // Each sprite covers an equal slice of 360 degrees, so with 8 sprites div is 45 and an
            // angle of 100 gives floor(2.22) = frame 2. The clamp holds out-of-range angles on the
            // first or last frame.
            float div = 360f / spriteList.Length;
            mySpriteRenderer.sprite = spriteList[Mathf.Clamp(Mathf.FloorToInt(ang / div), 0, spriteList.Length - 1)];

            yield return gameTime.WaitForSeconds(0.075f);
        }
    }

    public void StopSpinning()
    {
        StopAllCoroutines();
        // 180 degrees lands halfway through the list, e.g. frame 4 of 8.
        float ang = 180f;
        float div = 360f / spriteList.Length;
        mySpriteRenderer.sprite = spriteList[Mathf.Clamp(Mathf.FloorToInt(ang / div), 0, spriteList.Length - 1)];
    }

    public void ResumeSpin()
    {
        StartCoroutine("EyeFollow");
    }
}
