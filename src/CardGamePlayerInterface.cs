/*
 * Holds one player's stamina, deck and life counts and draws them. The stamina bar uses 4 units of
 * width per point, with a max indicator and a depletion preview. Spending methods clamp at zero
 * and then refresh the bar, labels or heart particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CardGamePlayerInterface : MonoBehaviour {
    public RectTransform staminaBarFill;
    public RectTransform staminaBarMaxIndicator;
    public RectTransform staminaBarDepletion;
    public RectTransform staminaBarContainer;
    public GameObject particles;

    public FText staminaText;
    public FText deckText;
    public FText heartText;

    public RectTransform heartIcon, deckIcon;

    public int maxStamina, currentStamina;
    public int maxDeck, currentDeck;
    public int currentLife;

    public ParticleSystem heartParticles;

    public IEnumerator FillStaminaBar() {
        particles.SetActive(false);
        // For example, 5 of 8 stamina gives a fill width of 20 and an indicator at x 53 + 32 = 85.
        staminaBarFill.sizeDelta = new Vector2(4 * currentStamina, 4);
        staminaBarMaxIndicator.anchoredPosition = new Vector2(53 + 4 * maxStamina, 0);
        yield return gameTime.WaitForSeconds(0.01f);
        // Particles stay off while the bar resizes and come back on after 0.01 s.
        particles.SetActive(true);
    }

    /// <summary>
    /// Shakes the stamina bar when a move costs more than is left.
    /// </summary>
    public void NotEnoughStamina() {
        // Passing true completes a running shake first, so each new shake starts from the rest
        // position.
        staminaBarContainer.DOKill(true);
        staminaBarContainer.DOShakeAnchorPos(0.3f, 4f);
    }

    /// <summary>
    /// Spends stamina, never below zero, and redraws the bar and its label.
    /// </summary>
    public void DepletStamina(int amount) {
        // For example, spending 3 with 2 left gives 0, not -1.
        currentStamina = System.Math.Max(0, currentStamina - amount);
        // Clears any depletion preview before the bar is redrawn.
        ShowStaminaDepletion(0);
        ShowCurrentStamina();
        StartCoroutine(FillStaminaBar());
    }

    /// <summary>
    /// Takes life, never below zero, shows it and plays the heart particles.
    /// </summary>
    public void DepletLife(int amount) {
        currentLife = System.Math.Max(0, currentLife - amount);
        ShowCurrentLife();
        heartParticles.Play();
    }

    public void ShowCurrentStamina() {
        staminaText.text = currentStamina.ToString() + "/" + maxStamina.ToString();
        staminaText.originalText = "";
        staminaText.ApplyText();
    }

    public void ShowStaminaDepletion(int amount) {
        // Same 4 units per point as the fill, so the preview lines up with it.
        staminaBarDepletion.sizeDelta = new Vector2(4 * amount, 4);
    }

    public void ShowCurrentLife() {
        heartText.text = currentLife.ToString();
        heartText.originalText = "";
        heartText.ApplyText();
    }
}
