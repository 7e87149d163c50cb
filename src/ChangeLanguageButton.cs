/*
 * A language picker button that highlights itself when its language is the current one and
 * switches to that language when clicked. OnEnable caches the Image and TButtonNavigation before
 * Start runs, so the first UpdateButton call in Start can use them. Start subscribes UpdateButton
 * to the shared graphicsSettingsChanged event, and OnDisable removes it. OnClick changes the
 * language, then raises that same event, so every subscribed language button repaints together.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLanguageButton : MonoBehaviour{
	public Languages thisLanguage;
	TButtonNavigation myButtonComponent;
	Image myImageComponent;
	public 	Color basicButtonColor,highLightButtonColor;

	public void OnEnable()
	{
		myImageComponent = GetComponent<Image>();
		myButtonComponent = GetComponent<TButtonNavigation>();
	}

	public void Start()
	{
		PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged += UpdateButton;
		UpdateButton();
	}

	public void OnDisable()
	{
		PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged-= UpdateButton;
	}

	public void UpdateButton()
	{
		// The stored language decides the state: the matching button is highlighted and every
		// other button is unlit.
		if(PseudoSingleton<GlobalGameData>.instance.currentData.language ==  thisLanguage)
		{
			HighlightButton();
			return;
		}
		UnlitButton();
	}

	public void HighlightButton()
	{
		basicButtonColor = GetComponent<TButtonNavigation>().normalColor;
		highLightButtonColor = new Color32(48,75,128,100);
		myButtonComponent.normalColor = highLightButtonColor;
		// If this button currently has navigation focus, the image shows the navigation highlight
		// colour instead, so focus stays visible on the active language.
		if(PseudoSingleton<TEventSystem>.instance.selectedObject != gameObject)
		{
			myImageComponent.color = highLightButtonColor;
			return;
		}
		myImageComponent.color = GetComponent<TButtonNavigation>().highlightColor;
	}

	public void UnlitButton()
	{
		basicButtonColor = new Color32(23,37,64,52);
		// normalColor is set on the navigation component as well as on the image, so both hold the
		// unlit colour.
		highLightButtonColor = GetComponent<TButtonNavigation>().highlightColor;myButtonComponent.normalColor = basicButtonColor;
		myImageComponent.color = basicButtonColor;
	}

	public void OnClick()
	{
		// The translation system is updated before the language is stored, so later lookups use
		// the new language.
		TranslationSystem.UpdateLanguage(thisLanguage, false);
		PseudoSingleton<GlobalGameData>.instance.currentData.language = thisLanguage;
		// The language is written to disk only in main story games; otherwise it stays in memory.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
		{
			PseudoSingleton<GlobalGameData>.instance.SaveData();
		}
		// Raising a delegate that has no subscribers would throw, so it is checked for null first.
		if(PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged != null)
		{
			PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged();
		}
		// The popup is closed only after every subscribed button has repainted.
		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}
}
