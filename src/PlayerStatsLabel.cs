/*
 * A UI label that polls the saved player stats and shows one chosen value, such as a skill's level
 * value, cogs, money, or overall level. Every 0.4 seconds it looks the value up, usually in the
 * LevelDatabase tables, and rewrites the text only when the number has changed. It can append the
 * next level's value.
 */
using System.Collections;
using UnityEngine;

public class PlayerStatsLabel : MonoBehaviour {

	public PlayerSkillType mySkill;

	float currentStats;
	float nextLevelStats;
	public bool showNextLevel;

	/// <summary>
	/// The -1 start forces the first poll to write the text unless the stat is itself -1. OnEnable
	/// does not reset it, so a re-enabled label is rewritten only after a change.
	/// </summary>
	float lastRegistredStats = -1;
    
	public void OnEnable () {
        
        // Font 0 is used with the regular font and font 3 otherwise. Turning the component off and
        // on again makes it pick up the new font at once.
        FText myText = GetComponent<FText>();
        if (Helpers.instance.UsingRegularFont())
            myText.fontID = 0;
        else
            myText.fontID = 3;

        myText.enabled = false;
        myText.enabled = true;
        StartCoroutine ("ShowStatsCoroutine");
    }

	IEnumerator ShowStatsCoroutine(){

        // The stats are read once from the loaded slot when the coroutine starts and reused on
        // every poll.
        PlayerStats currentPlayerStats = GlobalGameData.instance.currentData.playerDataSlots[GlobalGameData.instance.loadedSlot].currentStats;

		while(true){
            yield return gameTime.IndependentWaitSeconds(0.1f);
			if (mySkill == PlayerSkillType.Life) {
				currentStats = LevelDatabase.instance.lifeLevels[currentPlayerStats.lifeLevel];
				// Reading index level+1 needs the table to hold one more entry than the current
				// level.
				nextLevelStats = LevelDatabase.instance.lifeLevels[currentPlayerStats.lifeLevel+1];
			}

			if (mySkill == PlayerSkillType.Stamina) {
				currentStats = LevelDatabase.instance.staminaLevels[currentPlayerStats.staminaLevel];
				nextLevelStats = LevelDatabase.instance.staminaLevels[currentPlayerStats.staminaLevel+1];
			}

			if (mySkill == PlayerSkillType.Strength) {
				currentStats = LevelDatabase.instance.strengthLevels[currentPlayerStats.strengthLevel];
				nextLevelStats = LevelDatabase.instance.strengthLevels[currentPlayerStats.strengthLevel+1];
			}

			if (mySkill == PlayerSkillType.Gun) {
				currentStats = LevelDatabase.instance.gunLevels[currentPlayerStats.gunLevel];
				nextLevelStats = LevelDatabase.instance.gunLevels[currentPlayerStats.gunLevel+1];
			}
				
			if (mySkill == PlayerSkillType.Acid) {
				currentStats = LevelDatabase.instance.acidVesselLevels[currentPlayerStats.acidVesselLevel];
				nextLevelStats = LevelDatabase.instance.acidVesselLevels[currentPlayerStats.acidVesselLevel+1];
			}

			if (mySkill == PlayerSkillType.Cog) {
				currentStats = Helpers.instance.PlayerHaveItem("MetalCog");
			}

			if (mySkill == PlayerSkillType.Money) {
				currentStats = currentPlayerStats.playerMoney;
			}

			if(mySkill == PlayerSkillType.NextLevelCost){
				// Changes are tracked through the level-up cost, but the text below shows the
				// player's money.
				currentStats = LevelDatabase.instance.levelUpCost[currentPlayerStats.playerOverallLevel];
			}

			if (mySkill == PlayerSkillType.PlayerLevel) {
				currentStats = currentPlayerStats.playerOverallLevel;
				nextLevelStats = currentPlayerStats.playerOverallLevel+1;
			}

			if (lastRegistredStats != currentStats) {
				lastRegistredStats = currentStats;

                FText myText = GetComponent<FText>();
                if (Helpers.instance.UsingRegularFont())
                    myText.fontID = 0;
                else
                    myText.fontID = 3;

                if (myText != null) {
					
					myText.text = currentStats.ToString ();
					// For example, with showNextLevel on, a Life label at a table value of 5 with
					// a next value of 6 reads "5 > 6".
					if (showNextLevel && mySkill != PlayerSkillType.Money && mySkill != PlayerSkillType.NextLevelCost)
						myText.text = myText.text + " > " + nextLevelStats.ToString ();

					if (mySkill == PlayerSkillType.Money || mySkill == PlayerSkillType.NextLevelCost)
						myText.text = "[bolt] " +currentPlayerStats.playerMoney;
				
					if (mySkill == PlayerSkillType.Cog) {
						// The "*" prefix is put in front of the cog count.
						myText.text = myText.text.Insert(0,"*");
					}
                    myText.originalText = "";

					myText.ApplyText ();
				}
			}
            yield return gameTime.IndependentWaitSeconds(0.3f);
        }
	}
}
