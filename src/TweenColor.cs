/*
 * Colour tween for BaseTween. OnEnable caches the components once. SpecificTweenCoroutine then
 * picks the first target found in a fixed order: Image, MeshRenderer material, SpriteRenderer,
 * CanvasRenderer with CanvasGroup, then Text. It sets the from colour and starts a DOTween toward
 * to over duration, storing it in myTween. Only the SpriteRenderer branch fires onCompleteEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using DG.Tweening;

public class TweenColor : BaseTween
{
    public Color from = Color.white;
    public Color to = Color.white;

    public UnityEvent onCompleteEvent;

    SpriteRenderer myRenderer;
    Image myImage;
    MeshRenderer myMeshRenderer;
    Text myText;
    CanvasRenderer myCanvasRenderer;

    /// <summary>
    /// Lookups run once, so components added later aren't seen.
    /// </summary>
    bool gotDependencies;

    public override void OnEnable()
    {
        // The SpriteRenderer is looked up apart from the other components and keeps its own null
        // check.
        if(myRenderer == null)
        {
            myRenderer = GetComponent<SpriteRenderer>();
        }

        GetDependencies();

        base.OnEnable();
    }

    public void GetDependencies()
    {
        if(gotDependencies)
        {
            return;
        }

        gotDependencies = true;

        myImage = GetComponent<Image>();
        myMeshRenderer = GetComponent<MeshRenderer>();
        myText = GetComponent<Text>();
        myCanvasRenderer = GetComponent<CanvasRenderer>();
    }

    public override IEnumerator SpecificTweenCoroutine()
    {
        if (myImage != null)
        {
            myImage.color = from;
            myTween = myImage.DOColor(to, duration);
            yield break;
        }

        if (myMeshRenderer != null)
        {
            // Renderer.material gives this renderer its own material instance, so other objects
            // that share the material keep their colour.
            myMeshRenderer.material.color = from;
            myTween = myMeshRenderer.material.DOColor(to, duration);
            yield break;
        }

        if(myRenderer != null)
        {
            myRenderer.color = from;
            myTween = myRenderer.DOColor(to, duration).OnComplete(onCompleteEvent.Invoke);
            yield break;
        }

        // Only the group alpha is tweened, to to.a. For example, to with alpha 0 fades the whole
        // group out, and the RGB part of to is unused.
        if (myCanvasRenderer != null && gameObject.GetComponent<CanvasGroup>() != null)
        {
            myCanvasRenderer.SetColor(from);

            CanvasGroup canvasGroupRenderer = gameObject.GetComponent<CanvasGroup>();

            myTween = DOTween.To(() => canvasGroupRenderer.alpha, x => canvasGroupRenderer.alpha = x, to.a, duration);
            yield break;
        }

        if(myText != null)
        {
            myText.color = from;
            myTween = myText.DOColor(to, duration);
            yield break;
        }
    }
}
