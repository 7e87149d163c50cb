/*
 * Eases a cog's rotation speed and its animator's extraWait to match the lava state. It checks one
 * frame after being enabled and again whenever LavaButton raises lavaChanged. With lava on, speed
 * goes to -58.5 over 3 s and extraWait from 0.3 to 0. With lava off, speed goes to 0 over 1.5 s
 * and extraWait to 0.3, then it is set to 9999.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;


public class FactoryCog : MonoBehaviour
{
	public SpriteAnimator cogAnimator;

	public Rotate cogRotate;

	public Tween rotateSpeedTween;

	public Tween animationExtraWaitTween;

	private void OnEnable()
	{
		StartCoroutine("DelayedOnEnable");
	}

	private IEnumerator DelayedOnEnable()
	{
		yield return null;
		CheckStatus();
		if (PseudoSingleton<LavaButton>.instance != null)
		{
			// OnDisable removes this handler, so enabling the cog again does not subscribe it
			// twice.
			PseudoSingleton<LavaButton>.instance.lavaChanged += CheckStatus;
		}
	}

	public void OnDisable()
	{
		if (PseudoSingleton<LavaButton>.instance != null && PseudoSingleton<LavaButton>.instance.lavaChanged != null)
		{
			PseudoSingleton<LavaButton>.instance.lavaChanged -= CheckStatus;
		}
	}

	public void CheckStatus()
	{
		float changeDuration = 3f;
		// Within 3 s of a scene load, changes take only 0.1 s, so cogs appear already in their
		// final state instead of visibly spinning up.
		if (gameTime.timeSinceSceneLoad < 3f)
		{
			changeDuration = 0.1f;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
		{
			// Killing the previous tween first keeps two tweens from writing speed at once when
			// lavaChanged fires mid-transition.
			rotateSpeedTween?.Kill();
			rotateSpeedTween = DOTween.To(() => cogRotate.speed, delegate(float x)
			{
				cogRotate.speed = x;
			}, -58.5f, changeDuration * 1f).SetEase(Ease.InSine);
			cogAnimator.extraWait = 0.3f;
            animationExtraWaitTween?.Kill();
            animationExtraWaitTween = DOTween.To(() => cogAnimator.extraWait, delegate(float x)
            {
                cogAnimator.extraWait = x;
            }, 0f, changeDuration * 1f).SetEase(Ease.OutSine);
        }
		else
		{
            rotateSpeedTween?.Kill();
            rotateSpeedTween = DOTween.To(() => cogRotate.speed, delegate (float x)
            {
                cogRotate.speed = x;
            }, 0f, changeDuration * 0.5f).SetEase(Ease.OutSine);
            cogAnimator.extraWait = 0f;
            animationExtraWaitTween?.Kill();
            animationExtraWaitTween = DOTween.To(() => cogAnimator.extraWait, delegate (float x)
            {
                cogAnimator.extraWait = x;
            }, 0.3f, changeDuration * 1f).SetEase(Ease.OutSine).OnComplete(SetExtraWait);
        }
	}

	public void SetExtraWait()
	{
		cogAnimator.extraWait = 9999f;
	}
}
