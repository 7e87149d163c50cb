/*
 * Shows a stamina bar above one player's on-screen position for 1.15 s after that player's last
 * stamina recharge time. Each frame it sizes the frame to total stamina and the fill to current
 * stamina, and it colours both by state. A white-to-green flash plays when a charge happened in
 * the last 0.2 s. Start caches child 0 as the fill, so it must run before Update.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StaminaBar : MonoBehaviour
{
    private float ySize;
    private RectTransform myTransform;
    private RectTransform fillTransform;
    private Image myImage;
    public Image fillImage;
    public Color orangeColor;
    private Tween imageTween;
    public int playerNum;

    public void Start()
    {
        myTransform = GetComponent<RectTransform>();
        myImage = GetComponent<Image>();
        fillImage = transform.GetChild(0).GetComponent<Image>();
        fillTransform = transform.GetChild(0).GetComponent<RectTransform>();
        // Only the height is cached. The width is rebuilt every frame from total stamina.
        ySize = myTransform.sizeDelta.y;
    }

    private void Update()
    {
        // With no players manager, both images are hidden until one exists.
        if (PseudoSingleton<PlayersManager>.instance == null)
        {
            if (myImage.enabled)
            {
                myImage.enabled = false;
            }
            if (fillImage.enabled)
            {
                fillImage.enabled = false;
            }
            return;
        }
        // A bar whose playerNum has no player is hidden. Slot 1 with a single player is one
        // example.
        if (playerNum >= PseudoSingleton<PlayersManager>.instance.players.Count)
        {
            if (myImage.enabled)
            {
                myImage.enabled = false;
            }
            if (fillImage.enabled)
            {
                fillImage.enabled = false;
            }
            return;
        }
        // More than 1.15 s after the last recharge the bar hides itself.
        if (Time.time - PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.lastStaminaRechargeTime > 1.15f)
        {
            if (myImage.enabled)
            {
                myImage.enabled = false;
            }
            if (fillImage.enabled)
            {
                fillImage.enabled = false;
            }
            return;
        }
        if (!myImage.enabled)
        {
            myImage.enabled = true;
        }
        if (!fillImage.enabled)
        {
            fillImage.enabled = true;
        }
        // The offsets stack: 2 units above the player, plus 0.65 on a spinner and plus 2 on a
        // mecha.
        myTransform.position = PseudoSingleton<MouseController>.instance.playerAimInterface[playerNum].screenPlayerPosition + Vector3.up * 2f;
        if (PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.ridingSpinner)
        {
            myTransform.position += Vector3.up * 0.65f;
        }
        if (PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.ridingMecha)
        {
            myTransform.position += Vector3.up * 2f;
        }
        // The tween gate stops the flash from restarting every frame. It runs 8 yoyo loops of 0.05
        // s, about 0.4 s, while the fill eases to its new width over 0.15 s.
        if (Time.time - PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.staminaChargeTime < 0.2f && (imageTween == null || !imageTween.IsPlaying()))
        {
            myImage.color = Color.white;
            imageTween = myImage.DOColor(Color.green, 0.05f).SetEase(Ease.Linear).SetLoops(8, LoopType.Yoyo);
            fillTransform.DOSizeDelta(Vector2.up * 1f + Vector2.right * Mathf.Clamp(PseudoSingleton<PlayersManager>.instance.players[playerNum].currentStamina * 0.62f, 2f, 99f), 0.15f).SetEase(Ease.OutSine);
        }
        // The frame width is total stamina times 0.62 plus 5 units of border. Total 100 gives 67.
        myTransform.sizeDelta = Vector2.up * ySize + Vector2.right * PseudoSingleton<PlayersManager>.instance.players[playerNum].totalStamina * 0.62f;
        myTransform.sizeDelta += Vector2.right * 5f;
        // The fill is not snapped while the flash plays, so the 0.15 s size tween can finish.
        // Current stamina 50 gives width 31, 0 gives the minimum 2, and 200 clamps to 99.
        if (imageTween == null || !imageTween.IsPlaying())
        {
            fillTransform.sizeDelta = Vector2.up * 1f + Vector2.right * Mathf.Clamp(PseudoSingleton<PlayersManager>.instance.players[playerNum].currentStamina * 0.62f, 2f, 99f);
        }
        // Colour order: drained shows red, above half shows yellow with a white frame unless
        // flashing, and anything else shows orange. With 40 of 100, for example, the bar is
        // orange.
        if (PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.staminaDrained)
        {
            fillImage.color = Color.red;
            myImage.color = PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[playerNum].depletedColor;
        }
        else if (PseudoSingleton<PlayersManager>.instance.players[playerNum].currentStamina > PseudoSingleton<PlayersManager>.instance.players[playerNum].totalStamina * 0.5f)
        {
            fillImage.color = Color.yellow;
            if (imageTween == null || !imageTween.IsPlaying())
            {
                myImage.color = Color.white;
            }
        }
        else
        {
            fillImage.color = orangeColor;
            myImage.color = PseudoSingleton<LifeBarsManager>.instance.weaponHUDList[playerNum].mediumColor;
        }
    }

    public void OnDisable()
    {
        // Killing the flash tween on disable keeps it from driving the image while hidden.
        if (imageTween != null && imageTween.IsPlaying())
        {
            imageTween.Kill();
        }
    }
}
