/*
 * Runs the startup logo sequence once started through AfterHumbleLogo. The background and first
 * logo fade to black over 0.8 s, then the Unity and FMOD logos fade in over 1 s and fade out, and
 * finally the last logo object is shown. All waits use IndependentWaitSeconds. The mouse is made
 * visible at Start and again at the end.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogoController : MonoBehaviour
{
    public GameObject dravaVexLogo;
    public SpriteRenderer backgroundColor;
    public SpriteRenderer humbleLogoGif;
    public SpriteRenderer fmodLogo;
    public SpriteRenderer unityLogo;

    public void Start()
    {
        dravaVexLogo.gameObject.SetActive(false);
        PseudoSingleton<MouseController>.instance.MakeMouseVisible();

    }

    public void AfterHumbleLogo()
    {

        StartCoroutine("AfterHumbleLogoCoroutine");
    }

    public IEnumerator AfterHumbleLogoCoroutine()
    {
        backgroundColor.DOColor(Color.black, 0.8f).SetEase(Ease.InQuad);
        humbleLogoGif.DOColor(Color.black, 0.8f).SetEase(Ease.InQuad);
        yield return gameTime.IndependentWaitSeconds(0.8f);
        humbleLogoGif.gameObject.SetActive(false);
        unityLogo.DOColor(Color.white, 1f).SetEase(Ease.InQuad);
        fmodLogo.DOColor(Color.white, 1f).SetEase(Ease.InQuad);
        // Together with the 1 s fade-in, this wait keeps both logos fully visible for about 2 s.
        yield return gameTime.IndependentWaitSeconds(3f);
        unityLogo.DOColor(new Color(1,1,1,0), 1f).SetEase(Ease.OutQuad);
        fmodLogo.DOColor(new Color(1, 1, 1, 0), 1f).SetEase(Ease.OutQuad);
        yield return gameTime.IndependentWaitSeconds(1f);

        dravaVexLogo.gameObject.SetActive(true);
        PseudoSingleton<MouseController>.instance.MakeMouseVisible();
    }
}
