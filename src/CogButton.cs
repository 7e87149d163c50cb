/*
 * Draws one cog slot in the cogs popup and forwards its input to the popup. ShowCog fills the slot
 * from a buff, choosing colours, name, duration text and effect icon by whether the buff is
 * active. ShowCogAsInactive empties the slot. OnSelect reports the slot's buff, or null for an
 * empty slot, to the owning CogsPopup. OnClick toggles the buff on or off and reloads both
 * players' stats. On the destroy button it instead asks for confirmation before DestroyCog removes
 * the buff from the current player's list.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CogButton : MonoBehaviour
{
	public SpriteAnimator cogSprite;

	public TweenScale cogTweenScale;

	public GameObject particles;

	public Image cogEffectIcon;

	public FText cogDuration;

	public FText cogName;

	public PlayerBuffs currentBuff;

	/// <summary>
	/// True while the slot holds a buff; ShowCog sets it and ShowCogAsInactive clears it.
	/// </summary>
	public bool buttonActive;

	/// <summary>
	/// Marks the button that destroys cogs rather than one that shows a slot.
	/// </summary>
	public bool destroyButton;

	public CogsPopup myCogsPopup;

	public void OnEnable()
	{
		// Resumes the cog animation each time the button is enabled, for an active buff only.
		if (this.buttonActive && this.currentBuff != null && this.currentBuff.active)
		{
			this.cogSprite.PlayAnimationLoop("Cog", true);
		}
	}

	public void ShowCog(PlayerBuffs buff)
	{
		this.currentBuff = buff;
		this.buttonActive = true;
		if (buff.active)
		{
			this.cogTweenScale.transform.localScale = Vector3.one;
			this.cogTweenScale.enabled = false;
			this.particles.gameObject.SetActive(true);
			this.cogSprite.PlayAnimationLoop("Cog", true);
			this.particles.gameObject.SetActive(true);
			this.cogSprite.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetCogObject(buff.buffType).cogColor;
		}
		else
		{
			this.particles.gameObject.SetActive(false);
			this.cogSprite.StopAllAnimations();
			this.cogTweenScale.enabled = true;
			// Multiplying a Unity Color by 0.8 dims every channel, alpha included, so inactive
			// cogs look darker and slightly transparent.
			this.cogSprite.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetCogObject(buff.buffType).cogColor * 0.8f;
		}
		this.cogSprite.GetComponent<RectTransform>().anchoredPosition = Vector3.up * 10.5f;
		this.cogName.GetComponent<FText>().timeBetweenChars = 0.01f;
		this.cogDuration.gameObject.SetActive(true);
		this.cogName.gameObject.SetActive(true);
		this.cogEffectIcon.gameObject.SetActive(true);
		// ApplyText runs only when the translated name differs from the one shown, so refreshing
		// the same buff leaves the name as it is.
		if (this.cogName.text != TranslationSystem.FindTerm("ItemNames", PseudoSingleton<Helpers>.instance.GetCogObject(buff.buffType).itemName, false))
		{
			this.cogName.text = TranslationSystem.FindTerm("ItemNames", PseudoSingleton<Helpers>.instance.GetCogObject(buff.buffType).itemName, false);
			this.cogName.originalText = string.Empty;
			this.cogName.ApplyText(true, true, string.Empty, true);
		}
		if (!buff.active)
		{
			this.cogDuration.color = Color.grey;
			this.cogEffectIcon.color = Color.grey;
		}
		else
		{
			this.cogDuration.color = Color.white;
			this.cogEffectIcon.color = Color.white;
		}
		if (buff.usesSeconds)
		{
			this.cogDuration.text = PseudoSingleton<Helpers>.instance.MinutesString(buff.remainingSeconds);
			this.cogDuration.originalText = string.Empty;
			this.cogDuration.keepSizeLarge = true;
			this.cogDuration.ApplyText(true, true, string.Empty, true);
		}
		else
		{
			// Use-based buffs read remaining over total; for example, 2 of 3 uses left shows 2/3.
			this.cogDuration.text = buff.remainingUses.ToString() + "/" + buff.totalUses.ToString();
			this.cogDuration.originalText = string.Empty;
			this.cogDuration.keepSizeLarge = true;
			this.cogDuration.ApplyText(true, true, string.Empty, true);
		}
		// Buff types without a branch here keep whatever icon the slot showed before.
		if (buff.buffType == PlayerBuffTypes.Attack)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.attackBuffIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Defense)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.defenseBuffIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Stamina)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.staminaIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Reload)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.reloadBuffIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Speed)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.speedIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Syringe)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.syringeIcon);
		}
		if (buff.buffType == PlayerBuffTypes.Revive)
		{
			this.ApplyImage(PseudoSingleton<BuffsInterfaceController>.instance.reviveIcon);
		}
	}

	public void ShowCogAsInactive()
	{
		this.currentBuff = null;
		this.buttonActive = false;
		this.cogSprite.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		this.particles.gameObject.SetActive(false);
		this.cogDuration.gameObject.SetActive(false);
		this.cogName.gameObject.SetActive(false);
		this.cogEffectIcon.gameObject.SetActive(false);
		this.cogSprite.StopAllAnimations();
		// Dark grey with alpha 225 marks the slot as empty.
		this.cogSprite.GetComponent<Image>().color = new Color32(56, 56, 56, 225);
	}

	public void OnSelect()
	{
		if (this.destroyButton)
		{
			return;
		}
		if (this.buttonActive)
		{
			this.myCogsPopup.SelectedCog(this.currentBuff);
			return;
		}
		this.myCogsPopup.SelectedCog(null);
	}

	public void OnClick()
	{
		if (this.destroyButton)
		{
			if (this.buttonActive)
			{
				// Hands this object and the name DestroyCog, the method below, to the confirmation
				// popup; on an empty slot the click does nothing.
				PseudoSingleton<PopupManager>.instance.ConfirmationPopup(base.gameObject, "DestroyCog", TranslationSystem.FindTerm("Terms", "DestroyCogConfirmation", false), false, false, null, true, string.Empty);
			}
			return;
		}
		if (this.currentBuff != null && this.buttonActive)
		{
			if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("JumpBoots") > 0)
			{
				// Any toggle made while the player owns JumpBoots sets this run-wide flag.
				LevelController.activatedCogsInThisPlaythrough = true;
			}
			this.currentBuff.active = !this.currentBuff.active;
			this.ShowCog(this.currentBuff);
			this.myCogsPopup.UpdateName(this.currentBuff);
		}
		// Both players reload even when only one buff changed, and this also runs when an empty
		// slot is clicked.
		PseudoSingleton<PlayersManager>.instance.playerObjects[0].LoadPlayerStats();
		PseudoSingleton<PlayersManager>.instance.playerObjects[1].LoadPlayerStats();
		PseudoSingleton<BuffsInterfaceController>.instance.UpdateBuff(TButtonNavigation.myPlayer, PlayerBuffTypes.None);
	}

	public void DestroyCog()
	{
		// The buff leaves the list of the player using the menu, and only that player's stats are
		// reloaded.
		if (TButtonNavigation.myPlayer == 0)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().p1Buffs.Remove(this.currentBuff);
			PseudoSingleton<PlayersManager>.instance.playerObjects[0].LoadPlayerStats();
		}
		else
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().p2Buffs.Remove(this.currentBuff);
			PseudoSingleton<PlayersManager>.instance.playerObjects[1].LoadPlayerStats();
		}
		this.ShowCogAsInactive();
	}

	public void ApplyImage(Sprite sprite)
	{
		this.cogEffectIcon.sprite = sprite;
		this.cogEffectIcon.SetNativeSize();
	}
}
