/*
 * NPC that hands out the "DeityStatue" quest. It stays active only while that quest is absent from
 * the player's quest data; StartQuest adds the quest, so the NPC hides itself the next time it is
 * enabled.
 */
using DG.Tweening;
using UnityEngine;

public class BountyHunterNPC : NPCCharacter
{
    public override void OnEnable()
    {
        base.OnEnable();
        // Deactivating the object in the else branch also stops this coroutine.
        StartCoroutine("FollowPlayerWithEye");

        if (Helpers.instance.GetQuestData("DeityStatue") == null)
        {
            ShowQuestNotification(2.5f);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Interaction()
    {
        if (Helpers.instance.GetQuestData("DeityStatue") == null)
        {
            StartCoroutine("Dialogue", "questBegin");
        }
        else
        {
            StartCoroutine("Dialogue", "whatBounty2");
        }
    }

    public void StartQuest()
    {
        StartCoroutine("CloseDialogue");

        if (questNotificationInstance != null)
        {
            GameObject.Destroy(questNotificationInstance);
        }

        NewQuestPopupManager.instance.questPopupRow.Add(new NewQuestPopupRowItem("DeityStatue", QuestPopupType.NewQuest, 0));
        Helpers.instance.GetPlayerData().playerQuestData.Add(new PlayerQuestData("DeityStatue", null));
    }
}
