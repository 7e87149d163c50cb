/*
 * Builds a level-up prompt for one skill, checks cogs and money, and then opens a confirmation
 * popup. OnEnable restores the selection to the button used last time.
 */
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
		// On non-mobile platforms, focus returns to this button only if the popup records it as
		// the button last used.
		if (target.GetComponent<UpgradePopup>().lastUsedButton != null && target.GetComponent<UpgradePopup>().lastUsedButton == base.gameObject && !PseudoSingleton<GlobalGameManager>.instance.mobile)
		{
			PseudoSingleton<TEventSystem>.instance.SelectObject(base.gameObject);
		}
	}

	public void OnClick()
	{
		// Stats of the loaded save slot, which decide the current level and the money check.
		PlayerStats slotStats = PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].currentStats;
		string skillName = "";
		if (mySkill == PlayerSkillType.Life)
		{
			skillName = TranslationSystem.FindTerm("Terms", "Life");
			// Reading the entry at level + 1 needs the table to go at least one level past the
			// current one.
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.lifeLevels[slotStats.lifeLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.lifeLevels[slotStats.lifeLevel + 1];
		}
		if (mySkill == PlayerSkillType.Stamina)
		{
			skillName = TranslationSystem.FindTerm("Terms", "Stamina");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.staminaLevels[slotStats.staminaLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.staminaLevels[slotStats.staminaLevel + 1];
		}
		if (mySkill == PlayerSkillType.Strength)
		{
			skillName = TranslationSystem.FindTerm("Terms", "Strength");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.strengthLevels[slotStats.strengthLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.strengthLevels[slotStats.strengthLevel + 1];
		}
		if (mySkill == PlayerSkillType.Gun)
		{
			skillName = TranslationSystem.FindTerm("Terms", "Gun");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.gunLevels[slotStats.gunLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.gunLevels[slotStats.gunLevel + 1];
		}
		if (mySkill == PlayerSkillType.Acid)
		{
			skillName = TranslationSystem.FindTerm("Terms", "Acid");
			this.currentStats = PseudoSingleton<LevelDatabase>.instance.acidVesselLevels[slotStats.acidVesselLevel];
			nextLevelStats = PseudoSingleton<LevelDatabase>.instance.acidVesselLevels[slotStats.acidVesselLevel + 1];
		}
		// Replaces the per-skill value set above: the price in the question is the overall
		// level-up cost.
		this.currentStats = PseudoSingleton<LevelDatabase>.instance.levelUpCost[slotStats.playerOverallLevel];
		string question = TranslationSystem.FindTerm("Terms", "UpgradeLevelQuestion");
		question += " ";
		question += skillName;
		question += " ";
		question += TranslationSystem.FindTerm("Terms", "For");
		question += " ";
		question += this.currentStats.ToString();
		question += " ";
		question += "$";
		// Only the Life prompt adds the extra "2 %" clause.
		if (mySkill == PlayerSkillType.Life)
		{
			question += " ";
			question += TranslationSystem.FindTerm("Terms", "And");
			question += " ";
			question += "2 %";
		}
		question += "?";
		// At least two MetalCog items are needed; with fewer, the cog dialogue shows and money is
		// not checked.
		if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MetalCog") < 2)
		{
			PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoCog");
			return;
		}
		// The cost is indexed by the first player's overall level, while the money comes from the
		// slot stats.
		int levelUpCost = PseudoSingleton<LevelDatabase>.instance.levelUpCost[PseudoSingleton<PlayersManager>.instance.players[0].currentPlayerStats.playerOverallLevel];
		if (slotStats.playerMoney < levelUpCost)
		{
			AudioController.Stop(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuClick);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
			PseudoSingleton<TerminalPopup>.instance.Dialogue("Unhappy", "IrisNoMoney");
		}
		else
		{
			// Recorded before the popup opens so OnEnable can select this button again when the
			// menu comes back.
			target.GetComponent<UpgradePopup>().lastUsedButton = base.gameObject;
			PseudoSingleton<PopupManager>.instance.ConfirmationPopup(target, message, question, false, false, target.transform.parent, true, parameter);
		}
	}
}
