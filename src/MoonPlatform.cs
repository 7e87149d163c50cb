using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class MoonPlatform : MonoBehaviour
{
    public SpriteRenderer[] mySprites;
    public BoxCollider2D myCollider;

    float tweenTime = 2;

    public RemovePlayerFromPlatform removePlayerFromPlatform;

	public void OnEnable ()
    {
		StartCoroutine("DelayedOnEnable");
	}

    /// <summary>
    /// Waits 0.1 s so the MoonDevice instance can exist before subscribing, then applies the
    /// current moon state with a short tween rather than the usual 2 s.
    /// </summary>
    IEnumerator DelayedOnEnable()
    {
        yield return new WaitForSeconds(.1f);
        if (PseudoSingleton<MoonDevice>.instance != null)
        {
            PseudoSingleton<MoonDevice>.instance.moonDevicePressed += MoonStatusChanged;
        }
        tweenTime = 0.1f;
        MoonStatusChanged();
        tweenTime = 2;
    }

    /// <summary>
    /// The platform stands only while the museum lights are off: its sprites fade in over
    /// tweenTime and its collider blocks. With the lights on it fades out, and players standing on
    /// it are moved off.
    /// </summary>
    public void MoonStatusChanged()
    {
        bool visible = !PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn;
        foreach (SpriteRenderer sprite in mySprites)
        {
            sprite.DOKill();
            sprite.DOFade(visible ? 1f : 0f, tweenTime);
        }
        myCollider.enabled = visible;
        if (removePlayerFromPlatform != null)
        {
            removePlayerFromPlatform.gameObject.SetActive(!visible);
        }
    }

    public void OnDisable()
    {
        if (PseudoSingleton<MoonDevice>.instance != null)
        {
            PseudoSingleton<MoonDevice>.instance.moonDevicePressed -= MoonStatusChanged;
        }
    }
}
