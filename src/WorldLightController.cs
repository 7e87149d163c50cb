/*
 * Controls a world light colour by writing _Color on the renderer's shared material, so every
 * renderer that uses that material changes with it. The static lightSet and globalLightColor carry
 * the colour between instances: the first enabled controller publishes its targetColor, and later
 * ones adopt the stored colour. SetLightColor applies a colour at once, and TweenLightColor fades
 * to it. Both notify lightColorChanged listeners.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public class WorldLightController : PseudoSingleton<WorldLightController>
{
    public delegate void VoidDelegate();
    public Color targetColor;
    public VoidDelegate lightColorChanged;
    private static bool lightSet;
    public static Color globalLightColor;

    Tween materialColorTween;
    public void OnEnable()
    {
        if (lightSet)
        {
            targetColor = globalLightColor;
        }
        else
        {
            globalLightColor = targetColor;
            lightSet = true;
        }
        // Applying the colour on enable also kills any leftover tween and notifies listeners.
        SetLightColor(targetColor);
    }

    public void SetLightColor(Color nextColor)
    {
        targetColor = nextColor;
        globalLightColor = nextColor;
        if (materialColorTween != null)
        {
            materialColorTween.Kill();
        }
        // The renderer's own colour is set to black while the material carries the light colour.
        GetComponent<SpriteRenderer>().color = Color.black;
        GetComponent<SpriteRenderer>().sharedMaterial.SetColor("_Color", targetColor);

        if (lightColorChanged != null)
        {
            lightColorChanged();
        }
    }

    public void TweenLightColor(Color nextColor, float tweenTime, bool timeIndependent = false)
    {
        targetColor = nextColor;
        globalLightColor = nextColor;
        // No tween or notification happens when the material already has the target colour.
        // Material.color reads the same _Color property.
        if (GetComponent<SpriteRenderer>().sharedMaterial.color != targetColor)
        {
            GetComponent<SpriteRenderer>().color = Color.black;
            if (materialColorTween != null)
            {
                materialColorTween.Kill();
            }
            // SetUpdate(timeIndependent) lets the fade ignore the time scale. Listeners are called
            // 0.1 s after the fade starts and again in TweenFinished when it ends.
            materialColorTween = GetComponent<SpriteRenderer>().sharedMaterial.DOColor(targetColor, "_Color", tweenTime).OnComplete(TweenFinished).SetUpdate(timeIndependent);
            StartCoroutine("WaitAndCall");
        }
    }


    IEnumerator WaitAndCall()
    {
        yield return gameTime.WaitForSeconds(0.1f);
        if (lightColorChanged != null)
        {
            lightColorChanged();
        }
    }

    public void TweenFinished()
    {
        if (lightColorChanged != null)
        {
            lightColorChanged();
        }
    }

    public void OnDisable()
    {
        // Killing the tween stops the shared material from being changed after this controller is
        // disabled.
        if (materialColorTween != null)
        {
            materialColorTween.Kill();
        }
    }

}
