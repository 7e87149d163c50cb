/*
 * Base for selectable card-game elements. One static currentCard holds the selection for all
 * instances, and Selected moves it here after unselecting the previous holder. Hovering selects
 * only while the keyboard is in use and the card is not being destroyed, and clicks go to the
 * virtual OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardBaseSelector : MonoBehaviour, IEventSystemHandler, IPointerClickHandler, IPointerEnterHandler
{
	public bool startSelected;

	/// <summary>
	/// Shared by every subclass; null when nothing is selected.
	/// </summary>
	public static CardBaseSelector currentCard;

	[HideInInspector]
	public bool selected;

	[HideInInspector]
	public bool beingDestroyed;

	public GameObject onUp;

	public GameObject onDown;

	public GameObject onLeft;

	public GameObject onRight;

	public void Start()
	{
		if (startSelected)
		{
			Selected();
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (!beingDestroyed && PseudoSingleton<GlobalInputManager>.instance.isSomeoneUsingKeyboard)
		{
			Selected();
		}
	}

	public void OnSelect()
	{
		PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
		Selected();
	}

	public virtual void Selected(bool rotate = true)
	{
		PseudoSingleton<TEventSystem>.instance.DeselectCurrentObject();
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuSelect, 1f, 1f);
		// The old card is unselected only if it is another card still flagged selected, so
		// reselecting this card keeps it current.
		if (currentCard != null && currentCard != this && currentCard.selected)
		{
			currentCard.Unselect();
		}
		PseudoSingleton<CardGamePopup>.instance.RestoreSelectionRotation();
		currentCard = this;
		selected = true;
	}

	/// <summary>
	/// Clears currentCard only when this card holds it, so unselecting a stale card leaves another
	/// card's selection intact.
	/// </summary>
	public virtual void Unselect()
	{
		if (currentCard == this)
		{
			currentCard = null;
		}
		selected = false;
	}

	public virtual void ShowInfoText()
	{
	}

	public void UpdateInfoLabels()
	{
		// Each label's originalText is blanked before ApplyText with an empty string, emptying all
		// five popup labels.
		PseudoSingleton<CardGamePopup>.instance.cardType.originalText = "";
		PseudoSingleton<CardGamePopup>.instance.cardType.ApplyText(true, true, "", true);
		PseudoSingleton<CardGamePopup>.instance.cardHealth.originalText = "";
		PseudoSingleton<CardGamePopup>.instance.cardHealth.ApplyText(true, true, "", true);
		PseudoSingleton<CardGamePopup>.instance.cardChipSlots.originalText = "";
		PseudoSingleton<CardGamePopup>.instance.cardChipSlots.ApplyText(true, true, "", true);
		PseudoSingleton<CardGamePopup>.instance.cardName.originalText = "";
		PseudoSingleton<CardGamePopup>.instance.cardName.ApplyText(true, true, "", true);
		PseudoSingleton<CardGamePopup>.instance.cardDescription.originalText = "";
		PseudoSingleton<CardGamePopup>.instance.cardDescription.ApplyText(true, true, "", true);
	}

	public void OnPointerClick(PointerEventData data)
	{
		OnClick();
	}

	public virtual void OnClick()
	{
	}
}
