/*
 * Colours a graphics-options button as selected when the current GlobalGraphicsSettings value for
 * its category (FPS, profile, resolution or visual effects) equals myValue. It subscribes to
 * graphicsSettingsChanged while enabled, and each change resets the button to unlit and then
 * highlights it if the value matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsButtonHighlighter : MonoBehaviour
{
	public GraphicsButtonType myType;

	public int myValue;

	private TButtonNavigation myButtonComponent;

	private Image myImageComponent;

	public Color basicButtonColor;

	public Color highLightButtonColor;

	public void OnEnable()
	{
		myImageComponent = GetComponent<Image>();
		myButtonComponent = GetComponent<TButtonNavigation>();
		// UpdateButton runs at once so that the button is correct when the menu opens, not only
		// after the next change.
		PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged += UpdateButton;
		UpdateButton();
	}

	public void OnDisable()
	{
		PseudoSingleton<GlobalGraphicsSettings>.instance.graphicsSettingsChanged -= UpdateButton;
	}

	public void UpdateButton()
	{
		UnlitButton();
		if (myType == GraphicsButtonType.FPS && PseudoSingleton<GlobalGraphicsSettings>.instance.targetFPS == myValue)
		{
			HighlightButton();
		}
		if (myType == GraphicsButtonType.Profiles && PseudoSingleton<GlobalGraphicsSettings>.instance.qualityProfile == myValue)
		{
			HighlightButton();
		}
		if (myType == GraphicsButtonType.Resolution && PseudoSingleton<GlobalGraphicsSettings>.instance.resolution == myValue)
		{
			HighlightButton();
		}
		if (myType == GraphicsButtonType.VisualEffects && PseudoSingleton<GlobalGraphicsSettings>.instance.visualEffects == myValue)
		{
			HighlightButton();
		}
	}

	public void HighlightButton()
	{
		basicButtonColor = GetComponent<TButtonNavigation>().normalColor;
		highLightButtonColor = new Color32(48, 75, 128, 100);
		myButtonComponent.normalColor = highLightButtonColor;
		// A button that is currently selected shows its navigation highlight colour instead, so
		// the selection cue stays visible.
		if (PseudoSingleton<TEventSystem>.instance.selectedObject != base.gameObject)
		{
			myImageComponent.color = highLightButtonColor;
		}
		else
		{
			myImageComponent.color = GetComponent<TButtonNavigation>().highlightColor;
		}
	}

	public void UnlitButton()
	{
		// The navigation component's normal colour is also reset, so later deselection returns to
		// the unlit colour.
		basicButtonColor = new Color32(23, 37, 64, 52);
		highLightButtonColor = GetComponent<TButtonNavigation>().highlightColor;
		myButtonComponent.normalColor = basicButtonColor;
		myImageComponent.color = basicButtonColor;
	}
}
