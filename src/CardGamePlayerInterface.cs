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
        // Each stamina point is 4 units wide, so 5 stamina gives a bar 20 wide.
        staminaBarFill.sizeDelta = new Vector2(4 * currentStamina, 4);
        // The 53 offset places the max marker after the bar start. For maxStamina 5, that is x =
        // 73.
        staminaBarMaxIndicator.anchoredPosition = new Vector2(53 + 4 * maxStamina, 0);
        // Particles are switched back on one short wait after the bar is resized.
        yield return gameTime.WaitForSeconds(0.01f);
        particles.SetActive(true);
    }

    public void ShowCurrentStamina() {
        staminaText.text = currentStamina.ToString() + "/" + maxStamina.ToString();
        staminaText.originalText = "";
        staminaText.ApplyText();
    }

    public void ShowStaminaDepletion(int amount) {
        staminaBarDepletion.sizeDelta = new Vector2(4 * amount, 4);
    }

    public void ShowCurrentLife() {
        heartText.text = currentLife.ToString();
        heartText.originalText = "";
        heartText.ApplyText();
    }
}
