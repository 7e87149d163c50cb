/*
 * Serializable quest progress with a list of step flags plus completed and failed states;
 * CompleteQuest marks the quest done and pays its reward.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerQuestData
{
    public string questName;
    public List<bool> playerProgress;
    public bool completed;
    public bool failed;

    public PlayerQuestData(string newQuestName, List<bool> currentPlayerProgress = null)
    {
        questName = newQuestName;
        // A list passed in is stored by reference, so later changes to it show up here; null gets
        // a new empty list.
        if(currentPlayerProgress != null)
        {
            playerProgress = currentPlayerProgress;
        }
        else
        {
            playerProgress = new List<bool>();
        }
            
    }

    /// <summary>
    /// The bolt reward goes to the first alive player and the bolt HUD is refreshed; each reward
    /// item is then added through Helpers.AddPlayerItem.
    /// </summary>
    public void CompleteQuest()
    {
        completed = true;

        PlayerInfo targetPlayer = PlayersManager.instance.GetFirstAlivePlayer();

        int rewardedPlayer = targetPlayer.playerNum;
        int targetMoney = Helpers.instance.GetQuestObject(questName).questReward.bolts;
        targetPlayer.currentPlayerStats.playerMoney += targetMoney;
        BoltHUDController.instance.UpdateBar();

        List<MaterialQuantyObject> targetItems = Helpers.instance.GetQuestObject(questName).questReward.items;

        foreach (MaterialQuantyObject itemObject in targetItems)
        {
            Helpers.instance.AddPlayerItem(itemObject.itemName, itemObject.quanty, false, false);
        }
    }
}
