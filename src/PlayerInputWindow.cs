/*
 * Drives one player's entry in a row of sibling UI panels. Its sibling index decides the player,
 * the title colour and text, and the left/right navigation targets patched in when it is selected.
 * Clicking it tells the ChangeControllerWindow which player to configure and opens the
 * configuration panel. UpdateInputLabels fills a multi-line text with each action's current
 * binding from that player's input profile.
 */
using UnityEngine.UI;
using UnityEngine;

public class PlayerInputWindow : MonoBehaviour
{
	public Text myTitle;
	public Text gameWindowTitle;

	public GameObject configurationPanel;
	public Text configurationLabel;

	public int myPlayer;

	public Text inputLabels;

	private void Start()
	{
		// myPlayer is zero-based for the profile and colour lookups, while the displayed name and
		// title add one, so index 0 is shown as Player 1.
		myPlayer = transform.GetSiblingIndex();
		myTitle.color = Lists.instance.playerColors[myPlayer];
		UpdateInputLabels();
		name = TranslationSystem.FindTerm("Terms", "Player", false) + " " + (transform.GetSiblingIndex() + 1) + " CONTAINER";
		myTitle.text = TranslationSystem.FindTerm("Terms", "Player", false) + " " + (transform.GetSiblingIndex() + 1);
	}

	public void OnSelect()
	{
		// The term key embeds the one-based number, e.g. ConfigurePlayer2Control for the second
		// sibling.
		gameWindowTitle.text = TranslationSystem.FindTerm("Terms", "ConfigurePlayer" + (transform.GetSiblingIndex() + 1) + "Control", false);

		if (GetComponent<TButtonNavigation>().onUp != null)
		{
			GetComponent<TButtonNavigation>().onUp.GetComponent<TButtonNavigation>().onDown = gameObject; //Set the 'last' button's 'onDown' to this button
		}

		// Unlike onUp, onDown is not null-checked, so this button must always have an onDown
		// target.
		GetComponent<TButtonNavigation>().onDown.GetComponent<TButtonNavigation>().onUp = gameObject; //Set this button as the 'onDown' button's 'onUp'

	    //Set up'onRight'
		GetComponent<TButtonNavigation>().onRight = null;
		// onRight and onLeft are cleared first and then only point at an adjacent sibling that is
		// active, so an inactive neighbour is skipped rather than linked.
		if (transform.GetSiblingIndex() + 1 < transform.parent.childCount && transform.parent.GetChild(transform.GetSiblingIndex() + 1).gameObject.activeSelf == true) {
			GetComponent<TButtonNavigation>().onRight = transform.parent.GetChild(transform.GetSiblingIndex() + 1).gameObject;
		}

		//Set up 'onLeft'
		GetComponent<TButtonNavigation>().onLeft = null;
		if (transform.GetSiblingIndex() - 1 >= 0 && transform.parent.GetChild(transform.GetSiblingIndex() - 1).gameObject.activeSelf == true)
		{
			GetComponent<TButtonNavigation>().onLeft = transform.parent.GetChild(transform.GetSiblingIndex() - 1).gameObject;
		}
	}

	private void OnClick()
	{
		//Deselect
		TEventSystem.instance.DeselectCurrentObject();

		// currentPlayer is one-based here, unlike myPlayer.
		configurationLabel.transform.parent.GetComponent<ChangeControllerWindow>().currentPlayer = transform.GetSiblingIndex() + 1;

		configurationPanel.gameObject.SetActive(true);
		configurationLabel.transform.parent.gameObject.SetActive(true);
	}

	public void UpdateInputLabels()
	{
		// Produces twelve lines in a fixed order (weapon0, weapon1, dash, heal, pause, reload,
		// map, run, up, down, left, right), separated by newlines with none after the last. Only
		// the four directions pass an axis as a fallback.
		inputLabels.text = "";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).weapon0Input, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).weapon1Input, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).dash, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).heal, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).pause, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).reload, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).map, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).run, null);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).up, GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).upAxis);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).down, GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).downAxis);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).left, GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).leftAxis);
		inputLabels.text += "\n";
		AddKeyOrAxis(GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).right, GlobalInputManager.instance.inputData.GetInputProfile(myPlayer).rightAxis);
	}

	private void AddKeyOrAxis(KeyCode currentKey, string currentAxis)
	{
		// A key binding wins over an axis. With neither, six dashes fill the slot, the same width
		// that is passed to clampString for real names.
		if (currentKey != KeyCode.None)
		{
			inputLabels.text += Helpers.clampString(Helpers.keyName(currentKey), 6);
			return;
		}

		if (!Helpers.IsNullOrEmpty(currentAxis))
		{
			inputLabels.text += Helpers.clampString(Helpers.axisName(currentAxis), 6);
			return;
		}

		inputLabels.text += "------";
	}
}
