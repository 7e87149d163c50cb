/*
 * Hides the room once player data records the museum boss as defeated. BattleEnded records that,
 * grants the achievement and, two seconds later, lights the museum. It then spawns the crystal in
 * the main story, or otherwise just clears the level's boss flag.
 */
using System.Collections;
using UnityEngine;

public class MoonGoddessRoom : PseudoSingleton<MoonGoddessRoom>
{
    public CrystalAppear myCrystal;

    public void OnEnable()
    {
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
        {
            gameObject.SetActive(false);
        }
    }

    public void BattleEnded()
    {
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MuseumBossDefeated");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("MuseumPinIconActivated");
        // The flags are written before the coroutine's two-second wait, so they stay set even if
        // the room is disabled before the lights come on.
        StartCoroutine("BattleEndedCoroutine");
    }

    IEnumerator BattleEndedCoroutine()
    {
        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("MuseumBoss");
        yield return new WaitForSeconds(2);
        PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn = true;
        PseudoSingleton<WorldLightController>.instance.TweenLightColor(new Color32(255, 255, 255, 49), 2, false);
        PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("lightson", 1);

        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            myCrystal.SpawnCrystal();
        }
        else
        {
            PseudoSingleton<LevelController>.instance.duringBoss = false;
        }
    }
}
