/*
 * Builds the achievements screen: a completion counter plus one cloned button for each entry in
 * the achievement database, in database order. Start first calls the Helpers Steam and GOG
 * verification, then starts the button coroutine and fills in the counter from the saved
 * achievement list. Each button is set up through its children by index: 0 and 1 hold the title
 * and description text, 2 holds the icon image, 3 is an image that turns green when the
 * achievement is earned, and 4 is switched on when earned. The buttons are linked into a vertical
 * navigation chain that begins at the return button.
 */
using System.Collections;
using UnityEngine;

public class AchievementsPopup : MonoBehaviour
{
	public GameObject achievementButtonPrefab;

	public GameObject returnButton;

	public FText completionText;

	private void Start()
	{
		PseudoSingleton<Helpers>.instance.VerifyAllSteamAchievements();
		PseudoSingleton<Helpers>.instance.VerifyAllGOGAchievements();
		StartCoroutine(GenerateAchievementButtons());
		completionText.fontID = 3;
		// Creates the list if it is missing, so the counter reads a count of 0 instead of failing.
		if (PseudoSingleton<GlobalGameData>.instance.currentData.achievements == null)
		{
			PseudoSingleton<GlobalGameData>.instance.currentData.achievements = new System.Collections.Generic.List<string>();
		}
		// Shows the earned count as formatted by NumberWithZero, a slash, the database length and
		// the translated Completion term.
		completionText.text = PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<GlobalGameData>.instance.currentData.achievements.Count) + "/" + PseudoSingleton<Lists>.instance.achievementDatabase.achievementList.Length + " " + TranslationSystem.FindTerm("Terms", "Completion");
		completionText.ApplyText();
	}

	public IEnumerator GenerateAchievementButtons()
	{
		GameObject previousButton = null;
		int buttonIndex = 0;
		AchievementObject[] achievementList = PseudoSingleton<Lists>.instance.achievementDatabase.achievementList;
		foreach (AchievementObject achievementObject in achievementList)
		{
			// Clones the template under its own parent, so every button becomes a sibling of the
			// template.
			GameObject button = UnityEngine.Object.Instantiate(achievementButtonPrefab, achievementButtonPrefab.transform.parent);
			button.gameObject.name = achievementObject.achievementName;
			button.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
			button.transform.GetChild(0).GetComponent<FText>().text = TranslationSystem.FindTerm("AchievementNames", achievementObject.achievementName);
			// Title and description start inactive on each clone.
			button.transform.GetChild(0).gameObject.SetActive(value: false);
			button.transform.GetChild(1).gameObject.SetActive(value: false);
			// The greyed-out "not available" state applies only inside a level (a LevelController
			// exists), on Easy, to an unearned achievement flagged notAvailableOnEasy. Otherwise
			// the description goes through the secret and story checks.
			if (PseudoSingleton<LevelController>.instance && PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy && achievementObject.notAvailableOnEasy && !PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().color = Color.gray;
				button.transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().color = Color.gray;
				button.transform.GetChild(0).GetComponent<FText>().color = Color.gray;
				button.transform.GetChild(1).GetComponent<FText>().color = Color.gray;
				button.transform.GetChild(1).GetComponent<FText>().text = TranslationSystem.FindTerm("Terms", "AchievementNotAvailable");
			}
			else if (achievementObject.onlyShowIfYouGet && !PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				// Secret achievements show "???" until they are earned.
				button.transform.GetChild(1).GetComponent<FText>().text = "???";
			}
			else if (!achievementObject.onlyShowDescriptionIfGameBeaten || PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory || PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				// The real description shows unless it is gated on beating the main story, the
				// story is not complete, and the achievement is not earned.
				button.transform.GetChild(1).GetComponent<FText>().text = TranslationSystem.FindTerm("AchievementDescriptions", achievementObject.achievementName);
			}
			else
			{
				button.transform.GetChild(1).GetComponent<FText>().text = "???";
			}
			if (PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				button.transform.GetChild(3).GetComponent<UnityEngine.UI.Image>().color = Color.green;
				button.transform.GetChild(4).gameObject.SetActive(value: true);
			}
			button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().sprite = achievementObject.achievementIcon;
			button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().SetNativeSize();
			// Icon tint is applied in order: grey when unearned, then black when the story or
			// secret flag still hides it. This also replaces the gray set in the Easy branch.
			if (!PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().color = Color.grey;
			}
			if (achievementObject.onlyShowDescriptionIfGameBeaten && !PseudoSingleton<GlobalGameData>.instance.currentData.completedMainStory && !PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().color = Color.black;
			}
			if (achievementObject.onlyShowIfYouGet && !PseudoSingleton<Helpers>.instance.PlayerHaveAchievement(achievementObject.achievementName))
			{
				button.transform.GetChild(2).GetComponent<UnityEngine.UI.Image>().color = Color.black;
			}
			// The first button links up to the return button and becomes that button's right and
			// down target. Later buttons chain to the previous one.
			if (previousButton == null)
			{
				returnButton.GetComponent<TButtonNavigation>().onRight = button;
				returnButton.GetComponent<TButtonNavigation>().onDown = button;
				button.GetComponent<TButtonNavigation>().onUp = returnButton;
			}
			else
			{
				previousButton.GetComponent<TButtonNavigation>().onDown = button;
				button.GetComponent<TButtonNavigation>().onUp = previousButton;
			}
			// Every button's left move leads back to the return button.
			button.GetComponent<TButtonNavigation>().onLeft = returnButton;
			button.gameObject.SetActive(value: true);
			previousButton = button;
			// Buttons at index 0 to 4 are built with no pause. From index 5 on, each new button is
			// followed by a 0.2 s wait, so with 8 entries the waits come after buttons 5, 6 and 7.
			if (buttonIndex > 4)
			{
				yield return gameTime.IndependentWaitSeconds(0.2);
			}
			buttonIndex++;
		}
		yield return gameTime.IndependentWaitSeconds(0.05);
	}
}
