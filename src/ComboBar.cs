/*
 * Tracks one player's combo multiplier, which stays between 1 and maxComboValue (2, or 3 with
 * ComboChipB equipped), and shows it as a bar with a text label. Both AddComboValue overloads
 * raise the value, pass part of the gain to the player's syringe and restart DecreaseComboBar.
 * That coroutine redraws the bar two frames later, waits five seconds, then drains the value back
 * to 1. The hit overload also returns the damage scaled by the multiplier.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ComboBar : MonoBehaviour
{
	public float comboValue;

	public RectTransform barFill;

	public Image barFillImage;

	public FText valueText;

	private Vector3 startingPos;

	public int playerNum;

	public int maxComboValue;

	private int lastColorID;

	public void Start()
	{
		startingPos = GetComponent<RectTransform>().anchoredPosition;
		barFillImage = barFill.GetComponent<Image>();
		UpdateComboBar();
	}

	public void OnEnable()
	{
		// Skipped while startingPos is still zero; otherwise a zero gain redraws the bar and
		// restarts its decay.
		if (startingPos != Vector3.zero)
		{
			AddComboValue(0f);
		}
	}

	public void CheckMaxComboValue()
	{
		maxComboValue = 2;
		if (Helpers.instance.NumberOfChipsEquipped("ComboChipB", playerNum) > 0)
		{
			maxComboValue = 3;
		}
	}

	public void AddComboValue(float ammountToAddInCombo)
	{
		// A player riding the spinner without attacking gains no combo.
		if (PlayersManager.instance.playerObjects[playerNum].myCharacter.ridingSpinner && !PlayersManager.instance.playerObjects[playerNum].myCharacter.spinnerAttacking)
		{
			return;
		}
		CheckMaxComboValue();
		// The syringe gets a quarter of the gain before the chip and assist bonuses apply.
		LifeBarsManager.instance.syringeList[playerNum].AddSyringeValue(ammountToAddInCombo * 0.25f, false, true);
		if (Helpers.instance.NumberOfChipsEquipped("ComboChipA", playerNum) > 0 && ammountToAddInCombo > 0f)
		{
			// Each ComboChipA adds 50%: with two chips, a gain of 0.1 becomes 0.2.
			ammountToAddInCombo *= 1f + 0.5f * Helpers.instance.NumberOfChipsEquipped("ComboChipA", playerNum);
		}
		if (Helpers.instance.GetPlayerData().combatAssist)
		{
			ammountToAddInCombo *= 1.5f;
		}
		comboValue += ammountToAddInCombo;
		comboValue = Mathf.Clamp(comboValue, 1f, maxComboValue);
		// This runs when the bar is active or the combo is above 1.1. The bar is switched on so
		// the coroutine can start, and switched off again if a parent still leaves it inactive in
		// the hierarchy.
		if ((comboValue > 1.1f && !base.gameObject.activeInHierarchy) || base.gameObject.activeInHierarchy)
		{
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
			if (base.gameObject.activeInHierarchy)
			{
				StopCoroutine("DecreaseComboBar");
				StartCoroutine("DecreaseComboBar");
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
		ShakeComboBar();
	}

	public int AddComboValue(MeleeWeaponClass meleeWeaponClass, bool projectileDamage, bool enemyWasStunned, int damage)
	{
		CheckMaxComboValue();
		// Raises an unset value to 1, so the returned damage is never scaled below its base.
		if (comboValue < 1f)
		{
			comboValue = 1f;
		}
		if (PlayersManager.instance.playerObjects[playerNum].myCharacter.ridingSpinner && !PlayersManager.instance.playerObjects[playerNum].myCharacter.spinnerAttacking)
		{
			LifeBarsManager.instance.syringeList[playerNum].AddSyringeValue(0.015f, false, true);
			return Mathf.CeilToInt(damage * comboValue);
		}
		float comboGain = 0f;
		if (projectileDamage)
		{
			comboGain = 0.015f;
		}
		else
		{
			if (meleeWeaponClass == MeleeWeaponClass.Sword)
			{
				comboGain = 0.04f;
			}
			if (meleeWeaponClass == MeleeWeaponClass.Axe)
			{
				comboGain = 0.1f;
			}
			if (meleeWeaponClass == MeleeWeaponClass.Shuriken)
			{
				comboGain = 0.04f;
			}
		}
		if (enemyWasStunned && !projectileDamage)
		{
			// Melee hits on a stunned enemy triple the gain, so an axe hit gives 0.3 instead of
			// 0.1.
			comboGain *= 3f;
		}
		LifeBarsManager.instance.syringeList[playerNum].AddSyringeValue(comboGain * 0.25f, false, true);
		if (Helpers.instance.NumberOfChipsEquipped("ComboChipA", playerNum) > 0 && comboGain > 0f)
		{
			comboGain *= 1f + 0.5f * Helpers.instance.NumberOfChipsEquipped("ComboChipA", playerNum);
		}
		comboValue += comboGain;
		comboValue = Mathf.Clamp(comboValue, 1f, maxComboValue);
		if ((comboValue > 1.1f && !base.gameObject.activeInHierarchy) || base.gameObject.activeInHierarchy)
		{
			if (!base.gameObject.activeSelf)
			{
				base.gameObject.SetActive(true);
			}
			if (base.gameObject.activeInHierarchy)
			{
				StopCoroutine("DecreaseComboBar");
				StartCoroutine("DecreaseComboBar");
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
		ShakeComboBar();
		// Near the cap, damage is rounded up; above 1.1 it is rounded down; otherwise it is
		// returned unscaled. With a cap of 2 and damage 10, a value of 1.95 gives 20 and a value
		// of 1.5 gives 15.
		if (comboValue > maxComboValue - 0.1f)
		{
			return Mathf.CeilToInt(damage * comboValue);
		}
		if (comboValue > 1.1f)
		{
			return Mathf.FloorToInt(damage * comboValue);
		}
		return damage;
	}

	public void ShakeComboBar()
	{
		GetComponent<RectTransform>().DOShakeAnchorPos(0.2f, 2f, 40, 90f).OnComplete(ShakeEnd).SetUpdate(true);
	}

	public void ShakeEnd()
	{
		GetComponent<RectTransform>().anchoredPosition = startingPos;
	}

	public void UpdateComboBar()
	{
		if (comboValue <= 1f)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		float barWidth = 36f;
		if (maxComboValue > 2)
		{
			// With a cap of 3, the range above 1 is halved to fit the same 36-unit width, so a
			// value of 2 fills 18.
			barFill.sizeDelta = Vector2.right * (barWidth * ((comboValue - 1f) * 0.5f)) + Vector2.up * 2f;
		}
		else
		{
			barFill.sizeDelta = Vector2.right * barWidth * (comboValue - 1f) + Vector2.up * 2f;
		}
		// One extra unit keeps a sliver visible. Widths past 36 are clamped, and the clamped bar
		// is 3 tall.
		barFill.sizeDelta += Vector2.right;
		if (barFill.sizeDelta.x > barWidth)
		{
			barFill.sizeDelta = Vector2.right * barWidth + Vector2.up * 3f;
		}
		SetBarColor();
		SetComboText();
	}

	/// <summary>
	/// Colours the bar by the whole part of the combo: red below 2x, yellow below 3x, white from
	/// there. The colour is tweened only when the band changes.
	/// </summary>
	public void SetBarColor()
	{
		int colorID = Mathf.Clamp((int)comboValue - 1, 0, 2);
		if (colorID == lastColorID)
		{
			return;
		}
		lastColorID = colorID;
		Color[] colors = { Color.red, Color.yellow, Color.white };
		barFillImage.DOKill();
		barFillImage.DOColor(colors[colorID], 0.2f).SetUpdate(true);
	}

	public void OnDisable()
	{
		barFillImage.color = Color.red;
		lastColorID = 0;
		barFillImage.DOKill();
	}

	public void SetComboText()
	{
		int i = 0;
		string text = comboValue.ToString();
		// At the cap, the label shows the whole number. Otherwise it shows the value's first four
		// characters, padded with zeros, so 1.5 becomes 1.50x.
		if (maxComboValue - 0.02f < comboValue)
		{
			valueText.text = maxComboValue.ToString();
		}
		else
		{
			valueText.text = "";
			for (; i < 4; i++)
			{
				if (i < text.Length)
				{
					valueText.text += text[i];
				}
				else
				{
					valueText.text += "0";
				}
			}
		}
		valueText.text += "x";
		valueText.keepSizeLarge = true;
		valueText.ApplyText(false, true, "", true);
	}

	private IEnumerator DecreaseComboBar()
	{
		yield return 0;
		yield return 0;
		UpdateComboBar();
		// After the five-second hold, the value drains by 0.125 per second, so a full 3x combo
		// takes 16 seconds to reach 1.
		yield return gameTime.WaitForSeconds(5.0);
		while (comboValue > 1f)
		{
			comboValue -= Time.deltaTime * 0.125f;
			comboValue = Mathf.Clamp(comboValue, 1f, maxComboValue);
			UpdateComboBar();
			yield return null;
		}
	}
}
