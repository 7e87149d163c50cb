/*
 * Fills whichever of Text, FText and TextMesh is attached with a term looked up through
 * TranslationSystem, with optional upper- or lowercasing. Start caches the components, writes the
 * text and registers the FText in TranslationSystem.labelsList. OnDestroy removes that entry
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITranslateText : MonoBehaviour
{
	// Inherits from MonoBehaviour
	public string myKeyElement = "Terms";
	public string myElement;
	public bool upper;


	public bool lower;
	private TextMesh myTextMeshComponent;
	private Text myTextComponent;
	private ApplyOutlineText myOutlineComponent;


	public FText myFtext;

	void Start()
	{
		// The regular font overrides the lower option, and this must happen before the first
		// UpdateText.
		if (PseudoSingleton<Helpers>.instance.UsingRegularFont(null)) {
			lower = false;
		}

		this.myTextComponent = base.GetComponent<Text>();
		this.myTextMeshComponent = base.GetComponent<TextMesh>();
		this.myOutlineComponent = base.GetComponent<ApplyOutlineText>();
		this.myFtext = base.GetComponent<FText>();
		this.UpdateText(false);
		TranslationSystem.labelsList.Add(this.myFtext);
		// A TextMesh in a flipped player room is mirrored by negating its x scale, once per Start.
		if (this.myTextMeshComponent != null && PseudoSingleton<MapManager>.instance != null && PseudoSingleton<MapManager>.instance.playerRoom != null && PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			base.transform.localScale = new Vector3(-base.transform.localScale.x, base.transform.localScale.y, base.transform.localScale.z);
		}
	}

	public void OnDestroy()
	{
		TranslationSystem.labelsList.Remove(this.myFtext);
	}

	public virtual void UpdateText(bool forceUpdateLabels = false)
	{
		if (this.myTextComponent != null)
		{
			this.myTextComponent.text = TranslationSystem.FindTerm(this.myKeyElement, this.myElement, this.upper);
		}
		if (this.myFtext != null)
		{
			this.myFtext.text = TranslationSystem.FindTerm(this.myKeyElement, this.myElement, this.upper);
			// FText font 1 discards the translation and shows the raw element key in capitals.
			if (this.myFtext.fontID == 1)
			{
				this.myFtext.text = this.myElement.ToUpper();
			}
			// Lowercasing runs after the upper handling, so lower wins when both are set.
			if (lower) {
				myFtext.text = myFtext.text.ToLower();
			}
			// For an inactive FText, only originalText is cleared and ApplyText is skipped.
			if (this.myFtext.gameObject.activeInHierarchy)
			{
				this.myFtext.originalText = "";
				this.myFtext.ApplyText(forceUpdateLabels, true, "", true);
            } else
            {
				this.myFtext.originalText = "";
            }
		}
		if (this.myOutlineComponent != null)
		{
			// The outline takes its string from the Text component, not from FText.
			this.myOutlineComponent.ApplyText(this.myTextComponent.text);
		}
		if (this.myTextMeshComponent != null)
		{
			this.myTextMeshComponent.text = TranslationSystem.FindTerm(this.myKeyElement, this.myElement, this.upper);
		}
	}
}
