/*
 * Titles the popup by the current game type and, on Continue, opens the options popup for Boss
 * Rush or Dungeon Raid; other game types keep the existing title, and Continue does nothing for
 * them.
 */
using UnityEngine;

public class SpoilerPopup : MonoBehaviour
{
	public FText gameName;

	public GameObject dungeonRaidOptions;

	public GameObject bossRushOptions;

	private void Start()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
		{
			gameName.text = TranslationSystem.FindTerm("Terms", "BossRush");
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
		{
			gameName.text = TranslationSystem.FindTerm("Terms", "DungeonRaidMode");
		}
		// originalText is cleared before ApplyText, and only text holds the chosen title.
		gameName.originalText = "";
		gameName.ApplyText();
	}

	public void Continue()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
		{
			PseudoSingleton<PopupManager>.instance.AddPopup(bossRushOptions, base.gameObject);
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
		{
			PseudoSingleton<PopupManager>.instance.AddPopup(dungeonRaidOptions, base.gameObject);
		}
	}
}
