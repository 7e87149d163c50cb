/*
 * Tints this object's SpriteRenderer to match the current day stage, polling on a coroutine and
 * tweening between stage colours with DOTween. ColorCycle applies the starting stage at once, then
 * every intervalCheckTime seconds compares the stage it last applied with the current one and
 * calls SetDayStage with transitionTime when they differ. When a BadEndingController instance
 * exists, its currentDayStage replaces the global stage and transitionTime is set to 10 for the
 * rest of the component's life. AfterTweenCheck runs after each colour change and hides the
 * renderer when the final colour is fully transparent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using FMODUnity;
using DG.Tweening;

public partial class DayCycleColor : MonoBehaviour {
	public float intervalCheckTime = 1;
	public float transitionTime = 5;

	public Color morningColor;
	public Color dayColor;
	public Color eveningColor;
	public Color nightColor;
	
	public void OnEnable () {
		StartCoroutine("ColorCycle");
	}

	public IEnumerator ColorCycle () {
		yield return gameTime.WaitForSeconds(0.1f);
		DayStages lastDayStage = Helpers.instance.GetCurrentDayStage();
		if (BadEndingController.instance != null) {
			lastDayStage = BadEndingController.instance.currentDayStage;
			transitionTime = 10;

		}
		SetDayStage(lastDayStage, 0);
		while (true) {
			yield return gameTime.WaitForSeconds(intervalCheckTime);
			// With a BadEndingController present, the outer test always passes and the global
			// stage is ignored; the inner test fires only when the controller's currentDayStage
			// differs from the one last applied.
			if (lastDayStage != Helpers.instance.GetCurrentDayStage() || BadEndingController.instance != null) {
				if (BadEndingController.instance == null || lastDayStage != BadEndingController.instance.currentDayStage) {
					lastDayStage = Helpers.instance.GetCurrentDayStage();
					if (BadEndingController.instance != null) {
						lastDayStage = BadEndingController.instance.currentDayStage;
					}
					SetDayStage(lastDayStage, transitionTime);
				}
			}
		}
	}

	/// <summary>
	/// Tweens the sprite to the colour of the stage over duration seconds; zero applies it at once.
	/// </summary>
	public void SetDayStage (DayStages stage, float duration) {
		// Any stage other than Morning, Evening or Night, Day included, falls back to dayColor.
		Color target = dayColor;
		if (stage == DayStages.Morning) {
			target = morningColor;
		} else if (stage == DayStages.Evening) {
			target = eveningColor;
		} else if (stage == DayStages.Night) {
			target = nightColor;
		}
		SpriteRenderer myRenderer = GetComponent<SpriteRenderer>();
		// The renderer is re-enabled because AfterTweenCheck may have hidden it after a
		// transparent stage, and DOKill stops a running colour tween on it before the new one
		// starts.
		myRenderer.enabled = true;
		myRenderer.DOKill();
		// Zero or negative durations set the colour directly and still run AfterTweenCheck.
		if (duration <= 0) {
			myRenderer.color = target;
			AfterTweenCheck();
			return;
		}
		myRenderer.DOColor(target, duration).OnComplete(AfterTweenCheck);
	}

	public void AfterTweenCheck () {
		if (GetComponent<SpriteRenderer>().color.a == 0) {
			GetComponent<SpriteRenderer>().enabled = false;
		}
	}
}
