/*
 * A button prompt that follows a target transform and shows the key or icon a given player must
 * press. ShowButton stores the player and input name, plays a grow-in along X, sizes the
 * background and then starts an endless vertical bob. HideButton shrinks X to zero and deactivates
 * the object. OnEnable reapplies the label and starts a watcher that turns the object off whenever
 * its X scale is below 0.3. When HideHUDCheat hides prompts, a plain "Interact" text replaces the
 * key.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IngameInputPopup:MonoBehaviour
{
	public RectTransform graphicsContainer;

	public RectTransform backgroundRect;

	public FText buttonName;

	public Image buttonIcon;

	private int playerNum;

	private string inputName;

	/// <summary>
	/// True between ShowButton and HideButton; it lets OnEnable refresh the key name when the popup
	/// is re-enabled while shown.
	/// </summary>
	private bool buttonBeingShown;

	public void OnEnable()
	{
		if (HideHUDCheat.buttonPromptsHidden)
		{
			buttonName.text = "Interact";
			buttonIcon.enabled = false;
			buttonName.fontID = 3;
			if (buttonName.gameObject.activeInHierarchy)
				buttonName.ApplyText(true);
		}else
		{
			if (buttonBeingShown)
				PseudoSingleton<GlobalInputManager>.instance.GetKeyCodeName(playerNum, inputName, buttonName, buttonIcon);
		}
		StartCoroutine("CheckScale");
	}

	private IEnumerator CheckScale()
	{
		// The initial 0.5 s wait outlasts the 0.3 s grow-in, which starts from an X scale of 0.
		yield return gameTime.WaitForSeconds(0.5);
		while (true)
		{
			yield return gameTime.WaitForSeconds(0.2f);
			if (graphicsContainer.transform.localScale.x < 0.3f)
				gameObject.SetActive(false);
		}
	}

	public void ShowButton(int targetPlayerNum, string targetInputName, Transform targetPoint)
	{
		buttonBeingShown = true;
		GetComponent<UIFollowTargetPosition>().targetTransform = targetPoint;
		playerNum = targetPlayerNum;
		inputName = targetInputName;
		StartCoroutine("ShowButtonCoroutine");
	}

	private IEnumerator ShowButtonCoroutine()
	{
		graphicsContainer.localPosition = Vector3.right;
		// Starts at X scale 0 with Y and Z at 1, so DOScaleX grows it horizontally;
		// SetUpdate(true) makes the tween ignore Time.timeScale.
		graphicsContainer.localScale = Vector3.up + Vector3.forward;
		graphicsContainer.DOKill();
		graphicsContainer.DOScaleX(1f, 0.30f).SetEase(Ease.OutSine).SetUpdate(true);
		if (HideHUDCheat.buttonPromptsHidden)
		{
			buttonName.text = "Interact";
			buttonIcon.enabled = false;
			buttonName.fontID = 3;
			buttonName.gameObject.SetActive(true);
			if (buttonName.gameObject.activeInHierarchy)
				buttonName.ApplyText(true);
			buttonIcon.gameObject.SetActive(false);
		}else
		{
			PseudoSingleton<GlobalInputManager>.instance.GetKeyCodeName(playerNum, inputName, buttonName, buttonIcon);
		}
		yield return new WaitForSeconds(0.10f);
		if (!buttonIcon.gameObject.activeSelf)
		{
			// Width is 4 per character, clamped to 35–200, so a 12-character label gets 48. With
			// prompts hidden the minimum is 45: "Interact" gives 32, raised to 45. An icon keeps
			// the width at 35.
			backgroundRect.sizeDelta = Vector2.right * Mathf.Clamp(buttonName.text.Length * 4, 35, 200) + Vector2.up * backgroundRect.sizeDelta.y;
			if (HideHUDCheat.buttonPromptsHidden)
				backgroundRect.sizeDelta = Vector2.right * Mathf.Clamp(buttonName.text.Length * 4, 45, 200) + Vector2.up * backgroundRect.sizeDelta.y;
		}else
		{
			backgroundRect.sizeDelta = Vector2.right * 35f + Vector2.up * backgroundRect.sizeDelta.y;
		}
		yield return new WaitForSeconds(0.20f);
		// An endless yoyo toward local y 5 over 1.5 s; only a DOKill, in ShowButtonCoroutine or
		// HideButton, stops it.
		graphicsContainer.DOLocalMoveY(5f, 1.5f, false).SetEase(Ease.InOutSine).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
	}

	public void HideButton()
	{
		buttonBeingShown = false;
		// Killing first removes the bob loop and any unfinished grow-in before the shrink starts.
		graphicsContainer.DOKill();
		graphicsContainer.DOScaleX(0f, 0.30f).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(DeactivateObject);
	}

	public void DeactivateObject()
	{
		gameObject.SetActive(false);
	}
}
