/*
 * Builds a short-lived area label for the current game type, shows it for up to three seconds,
 * then destroys itself. Main-story rooms use the translated room name, while boss-rush and dungeon
 * runs show progress. Non-dungeon text is wrapped in dashes. The label is destroyed early if a
 * popup opens, no player is alive or the HUD is hidden, and destroyed at once if there is nothing
 * to show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LocationNamePopup : MonoBehaviour
{
    public FText myText;

    IEnumerator Start()
    {
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            myText.text = TranslationSystem.FindTerm("RoomNames", PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
            // A room name with no translation is shown as "?".
            if (myText.text.Contains("text not found"))
            {
                myText.text = "?";
            }
        }

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
        {
            if (SceneManager.GetActiveScene().name == "BossRushHub")
            {
                myText.text = TranslationSystem.FindTerm("Terms", "BossRushProgress") + " " + PseudoSingleton<Helpers>.instance.GetPlayerData().bossRushProgress;
            }
        }

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon)
        {
            if (SceneManager.GetActiveScene().name != "DungeonRaidIntroRoom" && SceneManager.GetActiveScene().name != "DungeonRaidShop" && SceneManager.GetActiveScene().name != "FinalBoss2Room")
            {
                myText.text = TranslationSystem.FindTerm("Terms", "DungeonRaidProgress") + " " + PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonArea + "-" + PseudoSingleton<Helpers>.instance.GetPlayerData().currentDungeonRoom;
            }
        }

        // Wrapping happens even when the text is empty, giving "--", which the next check treats
        // as empty.
        if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.Dungeon)
        {
            myText.text = "-" + myText.text + "-";
        }

        if(myText.text == "--" || myText.text == "" || string.IsNullOrEmpty(myText.text))
        {
            Destroy(gameObject);
            yield break;
        }

        // In the main story, a second line with the player's time is added when time passes, the
        // area is not CraterTower and time assist is off.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory && PseudoSingleton<Helpers>.instance.GetPlayerData().timeOfDayPasses == true
            && PseudoSingleton<MapManager>.instance.playerRoom.areaName != "CraterTower" && PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist == false)
        {
            myText.text += "\n";
            myText.text += PseudoSingleton<Helpers>.instance.GetNPCTimeString("player");
        }

        myText.ApplyText(true, true);

        float startingTime = Time.time;
        // Uses Time.time, so the 3 s limit is measured in scaled time and stretches when time is
        // slowed.
        while(Time.time - startingTime < 3  
            && PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0 
            && PlayerInfo.AtLeastOnePlayerAlive() 
            && PseudoSingleton<GlobalGameManager>.instance.inGameHUD.activeInHierarchy)
        {
            yield return null;
        }

        Destroy(gameObject);
    }
}
