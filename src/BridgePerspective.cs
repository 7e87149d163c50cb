/*
 * Tilts a bridge toward a target point while activated, and fades its parts and lights in and out.
 * Start caches each child's scale and colour. ActivateBridge fades the parts in one by one, and
 * DeactivateBridge eases the rotation back to zero and restores the cache. Both stop all
 * coroutines first, so only one animation runs at a time.
 */
using DG.Tweening;
using UnityEngine;

public class BridgePerspective : MonoBehaviour
{
    public Transform pointToLookAt;

    public float Xmultiplier;

    public float Ymultiplier;

    public SpriteRenderer lights1;
    public SpriteRenderer lights2;

    public void Start()
    {
        GetOriginalValues();
    }

    public Vector3[] bridgeScale;
    public Color[] bridgeColor;

    /// <summary>
    /// The arrays are sized by the child count at this moment, and SetOriginalValues indexes them
    /// by the current count, so children must not be added afterwards.
    /// </summary>
    public void GetOriginalValues()
    {
        bridgeScale = new Vector3[transform.childCount];
        bridgeColor = new Color[transform.childCount];
        for (int i=0;i<transform.childCount;i++)
        {
            bridgeScale[i] = transform.GetChild(i).transform.localScale;
            bridgeColor[i] = transform.GetChild(i).GetComponent<SpriteRenderer>().color;
        }
    }

    public void SetOriginalValues()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).transform.localScale = bridgeScale[i];
            transform.GetChild(i).GetComponent<SpriteRenderer>().color = bridgeColor[i];
        }
    }

    bool activated;

    public void ActivateBridge()
    {
        activated = true;

        StopAllCoroutines();
        StartCoroutine("StartAnimation");
        lights1.DOColor(Color.white, 0.2f);
        lights2.DOColor(Color.white, 0.2f);
    }

    public void DeactivateBridge()
    {

        lights1.DOColor(new Color(1,1,1,0), 0.2f);
        lights2.DOColor(new Color(1, 1, 1, 0), 0.2f);

        StopAllCoroutines();
        StartCoroutine("EndAnimation");
    }

    /// <summary>
    /// The bridge parts fade in to their stored colours one after another.
    /// </summary>
    System.Collections.IEnumerator StartAnimation()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            SpriteRenderer part = transform.GetChild(i).GetComponent<SpriteRenderer>();
            // Each part starts transparent and the fades begin 0.05 s apart, so with ten parts the
            // last fade starts 0.45 s after the first.
            part.color = new Color(bridgeColor[i].r, bridgeColor[i].g, bridgeColor[i].b, 0);
            part.DOColor(bridgeColor[i], 0.2f);
            yield return gameTime.WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// The tilt stops and eases back flat, then the stored scale and colours are restored.
    /// </summary>
    System.Collections.IEnumerator EndAnimation()
    {
        // Cleared at the coroutine's first step, inside StartCoroutine, so Update stops overriding
        // the rotation before DORotate eases it back.
        activated = false;
        transform.DORotate(Vector3.zero, 0.3f);
        yield return gameTime.WaitForSeconds(0.3f);
        SetOriginalValues();
    }

    void Update()
    {
        if (!activated)
            return;

        // The rotation is rebuilt from zero each frame so it does not accumulate. With the target
        // 2 units to the right and an Xmultiplier of 5, the bridge turns 10 degrees about Y.
        this.transform.eulerAngles = Vector3.zero;

        this.transform.eulerAngles += Vector3.up * (pointToLookAt.position.x - this.transform.position.x) * Xmultiplier;
        this.transform.eulerAngles += Vector3.right * (this.transform.position.y - pointToLookAt.position.y) * Ymultiplier;

    }
}
