/*
 * A button that labels itself in the current language whenever it is enabled. On click it reloads
 * the global save data and refreshes the title screen's user name. SwitchProfiles blocks input for
 * its two-second wait so no other button acts while the data changes.
 */
using System.Collections;
using UnityEngine;

public class SwitchProfileButton : MonoBehaviour
{
	public void OnClick()
	{
		StartCoroutine("SwitchProfiles");
	}

	public void OnEnable()
	{
		DisplayButtonText();
	}

	public void DisplayButtonText()
	{
		// English is the fallback for any language not listed below.
		string originalText = "Switch Profile";
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.English)
		{
			originalText = "Switch Profile";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Portuguese)
		{
			originalText = "Trocar Perfil";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Spanish)
		{
			originalText = "Cambiar Perfil";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.German)
		{
			originalText = "Profil Wechseln";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.French)
		{
			originalText = "Changer de Profil";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Japanese)
		{
			originalText = "プロフィール切り替え";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Korean)
		{
			originalText = "프로필 변경";
		}
		if (PseudoSingleton<GlobalGameData>.instance.currentData.language == Languages.Chinese)
		{
			originalText = "切换档案";
		}
		// The label is the first child's FText; originalText and text are both set before
		// ApplyText.
		base.transform.GetChild(0).GetComponent<FText>().originalText = originalText;
		base.transform.GetChild(0).GetComponent<FText>().text = originalText;
		base.transform.GetChild(0).GetComponent<FText>().ApplyText();
	}

	private IEnumerator SwitchProfiles()
	{
		PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;
		yield return gameTime.WaitForSeconds(2.0);
		PseudoSingleton<GlobalGameData>.instance.LoadData();
		UpdateUsername("newUserName");
		PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
	}

	public void UpdateUsername(string newUsername)
	{
		// When ContainsUnusualCharacter reports the name, alwaysUseRegularFont is set on the FText
		// of the BetaTitleScreen object itself.
		if (PseudoSingleton<Helpers>.instance.ContainsUnusualCharacter(newUsername))
		{
			PseudoSingleton<BetaTitleScreen>.instance.GetComponent<FText>().alwaysUseRegularFont = true;
		}
		PseudoSingleton<BetaTitleScreen>.instance.xboxUserNameField.GetComponent<FText>().text = newUsername;
		PseudoSingleton<BetaTitleScreen>.instance.xboxUserNameField.GetComponent<FText>().originalText = newUsername;
		// The title screen object is activated before the name field applies its text.
		PseudoSingleton<BetaTitleScreen>.instance.gameObject.SetActive(true);
		PseudoSingleton<BetaTitleScreen>.instance.xboxUserNameField.GetComponent<FText>().ApplyText();
	}
}
