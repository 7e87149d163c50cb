using UnityEngine;

public class LevelUpButton : MonoBehaviour
{
	public string parameter;

	public string message;

	public GameObject target;

	public PlayerSkillType mySkill;

	private float currentStats;

	private float nextLevelStats;

	public void OnEnable()
	{
		if (target.GetComponent<UpgradePopup>().lastUsedButton != null && target.GetComponent<UpgradePopup>().lastUsedButton == base.gameObject && !PseudoSingleton<GlobalGameManager>.instance.mobile)
		{
			PseudoSingleton<TEventSystem>.instance.SelectObject(base.gameObject);
		}
	}

	/// <summary>
	/// The text shows the overall level-up cost, the sum the money check below compares against.
	/// </summary>
	public void OnClick()
	{
		PlayerStats currentStats = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats;
		string text = "";
		if (mySkill == PlayerSkillType.Life)
		{
			text = TranslationSystem.FindTerm("Terms", "Life");
			// Index level + 1 needs a next entry; at the top level this throws IndexOutOfRange.
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.lifeLevels[currentStats.lifeLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.lifeLevels[currentStats.lifeLevel + 1];
		}
		if (mySkill == PlayerSkillType.Stamina)
		{
			text = TranslationSystem.FindTerm("Terms", "Stamina");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.staminaLevels[currentStats.staminaLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.staminaLevels[currentStats.staminaLevel + 1];
		}
		if (mySkill == PlayerSkillType.Strength)
		{
			text = TranslationSystem.FindTerm("Terms", "Strength");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.strengthLevels[currentStats.strengthLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.strengthLevels[currentStats.strengthLevel + 1];
		}
		if (mySkill == PlayerSkillType.Gun)
		{
			text = TranslationSystem.FindTerm("Terms", "Gun");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.gunLevels[currentStats.gunLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.gunLevels[currentStats.gunLevel + 1];
		}
		if (mySkill == PlayerSkillType.Acid)
		{
			text = TranslationSystem.FindTerm("Terms", "Acid");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.acidVesselLevels[currentStats.acidVesselLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.acidVesselLevels[currentStats.acidVesselLevel + 1];
		}
		// This overwrites the skill value read above, so the text shows the overall level-up cost,
		// not the skill stat.
		this.currentStats = PseudoSingleton<LevelDatabase>.instance.levelUpCost[currentStats.playerOverallLevel];
		string text2 = TranslationSystem.FindTerm("Terms", "UpgradeLevelQuestion");
		text2 += " ";
		text2 += text;
		text2 += " ";
		text2 += TranslationSystem.FindTerm("Terms", "For");
		text2 += " ";
		text2 += this.currentStats.ToString();
		text2 += " ";
		text2 += "$";
		if (mySkill == PlayerSkillType.Life)
		{
			text2 += " ";
			text2 += TranslationSystem.FindTerm("Terms", "And");
			text2 += " ";
			text2 += "2 %";
		}
		text2 += "?";
		// Two MetalCog items are required before any money check.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MetalCog") < 2)
		{
			PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoCog");
			return;
		}
		// The cost is read from player 0's live stats, but compared with the money in the loaded
		// save slot.
		int levelUpCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<PlayersManager>.instance.players[0].currentPlayerStats.playerOverallLevel];
		if (currentStats.playerMoney < levelUpCost)
		{
			AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
			PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
		}
		else
		{
			// Remembered so OnEnable can reselect this button when the popup opens again.
			target.GetComponent<UpgradePopup>().lastUsedButton = base.gameObject;
			PseudoSingleton<PopupManager>.instance.ConfirmationPopup(target, message, text2, false, false, target.transform.parent, true, parameter);
		}
	}
}
