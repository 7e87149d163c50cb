/*
 * Plays the game's ending and hands over to the credits. Start runs two coroutines side by side:
 * CutsceneCoroutine, the full sequence, and SkipCutsceneInput, which counts skip presses. The full
 * sequence fades in, plays the morning tweens and the hug animation with music, then shows the
 * characters picked by the static myLevel. It then fades out, disables the room and plays the
 * ending cutscene. After that it grants achievements from the player data, may play the bike
 * sound, fades to black, marks the game complete and loads CreditsScene. On the third skip press,
 * EndCutscene stops both coroutines and runs EndGameCoroutine, which goes straight to the ending
 * cutscene and the same closing steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using FMODUnity;
using FMOD.Studio;

public class CraterTowerExplosionCutscene : MonoBehaviour            
{    
    public SpriteAnimator craterTowerAnimator;
    public SpriteRenderer whiteOverlay;
    public SpriteRenderer blackOverlay;
    public GameObject craterIllumination;
    public GameObject meteor;
    public TweenColor[] dayTweens;
    public GameObject hugCutscene;
    public SpriteAnimator hugAnimator;
    /// <summary>
    /// Static, so one value is shared by every instance and persists across scene loads; this class
    /// only reads it, to choose which characters appear and whether the bike sound plays.
    /// </summary>
    public static FinalCutsceneLevel myLevel;
    public GameObject almaAndRaquel;
    public GameObject onlyAlma;
    public GameObject vana;
    public GameObject raquelEndingPortrait;
    public GameObject vanaPortrait;

    public GameObject irisPortrait;
    public Transform irisTransform;
    public GameObject irisObjectOnAlmaOnlyScene;

    public GameObject fadeOut;

    public GameObject endingCutscene;
    public GameObject roomController;    

    public GameObject olga;
    public GameObject ghoul;
    public GameObject archer;
    public GameObject grandmaNPC;
    public GameObject weaponShopNPC;
    public GameObject chipNPC;
    public GameObject claraNPC;
    public GameObject cyberWarriorNPC;
    public GameObject samuraiNPC;
    public GameObject chipNPCReplacement;
    public GameObject grandmaNPCReplacement;
    
    public GameObject olgaPortrait;
    public GameObject claraPortrait;
    public GameObject chipPortrait;
    public GameObject archerPortrait;
    public GameObject ghoulPortrait;

    [FMODUnity.EventRef]
    public string craterAmbiance;
    FMOD.Studio.EventInstance craterAmbianceInstance;

    public bool kissDebug = false;

    /// <summary>
    /// Counts skip presses over the component's lifetime; it is never reset here, so the count only
    /// grows.
    /// </summary>
    private int numberOfPresses;

    public void Start()
    {
        // Forced to false on start, whatever value the inspector holds.
        kissDebug = false;
        // Both coroutines run in parallel on this component, so EndCutscene's StopAllCoroutines
        // ends the main sequence and the skip listener together.
        StartCoroutine("CutsceneCoroutine");
        StartCoroutine("SkipCutsceneInput");
    }

    IEnumerator CutsceneCoroutine()
    {
        yield return gameTime.WaitForSeconds(1f);

        // The duration is set before the overlay is activated, so the value is in place when it
        // comes on; the end of the sequence sets 1 s before the second activation.
        blackOverlay.GetComponent<BaseTween>().duration = 0.5f;

        blackOverlay.gameObject.SetActive(true);
        
        //Cutscene de manhã
        for (int i = 0; i < dayTweens.Length; i++)
        {
            // All day tweens are started in the same frame, with no wait between them.
            dayTweens[i].PlayTween();
        }
        yield return gameTime.WaitForSeconds(1);
        hugCutscene.SetActive(true);
        PseudoSingleton<FmodMusicController>.instance.PlayMusic("event:/Music/CutsceneMusic/FinalCutscene/BoyAndGirl_Cutscene");
        hugAnimator.PlayAnimationLoop("Hug");
        // Holds the hug on screen for 4.857 s before it is hidden.
        yield return gameTime.WaitForSeconds(4.857f);
        
        hugCutscene.SetActive(false);

        // Picks the ending tableau; Nobody, or any value without a case, shows no characters, and
        // each case only activates objects, never deactivates earlier ones, except OnlyVana hiding
        // the Iris object.
        switch (myLevel)
        {
            case FinalCutsceneLevel.SavedRaquel:
            almaAndRaquel.SetActive(true);
            raquelEndingPortrait.SetActive(true);
            break;

            case FinalCutsceneLevel.OnlyAlma:
            onlyAlma.SetActive(true);
            break;

            case FinalCutsceneLevel.OnlyRaquel:
            vanaPortrait.SetActive(true);
            vana.SetActive(true);
            break;
            
            case FinalCutsceneLevel.IrisAndVana:
            vanaPortrait.SetActive(true);
            vana.SetActive(true);
            irisPortrait.SetActive(true);
            // The two-argument Vector3 constructor sets z to 0, so Iris is placed at (-1, -1, 0)
            // in world space.
            irisTransform.position = new Vector3(-1, -1);
            break;

            case FinalCutsceneLevel.OnlyVana:                    
            irisObjectOnAlmaOnlyScene.SetActive(false);          
            irisPortrait.SetActive(true);
            vana.SetActive(true);
            vanaPortrait.SetActive(true);
            break;
            
            case FinalCutsceneLevel.Nobody:
            break;
        }

        yield return gameTime.WaitForSeconds(0.5f);        

        fadeOut.SetActive(true);
        
        yield return gameTime.WaitForSeconds(1f);

        // The room is switched off before the ending cutscene so it is not active underneath it.
        roomController.gameObject.SetActive(false);

        // Yielding on PlayCutscene's result holds every step below until that result completes.
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(endingCutscene);

        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CompleteGame");

        Difficulty difficulty = PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty;
        GameMode gameMode = PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode;

        // Hard difficulty counts only outside NG+, so a Hard NG+ run earns CompleteGame but not
        // CompleteGameHard.
        if (difficulty == Difficulty.Hard && gameMode != GameMode.NGPlus) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CompleteGameHard");
        
        // All three must hold: at most 3 chip slots, no UpgradedWeaponOnce flag, and at most one
        // Syringe; for example 3 slots, no flag and 1 Syringe qualifies, while 4 slots fails.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots <= 3 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("UpgradedWeaponOnce") && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") <= 1)
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Minimalist");
        
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris")) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("NoIris");
        
        // Only the hours field is checked, so 0 h 59 min earns Speedrunner and 1 h 00 min does
        // not.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours < 1) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Speedrunner");

        // The bike sound sequence is skipped for the OnlyVana and Nobody endings; otherwise music
        // stops, 0.33 s pass, the bike sound plays and the sequence waits 4 s.
        if (myLevel != FinalCutsceneLevel.OnlyVana && myLevel != FinalCutsceneLevel.Nobody)
        {            
            PseudoSingleton<FmodMusicController>.instance.StopMusic();

            yield return gameTime.WaitForSeconds(0.33f);

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.bikeSound, 2, 1);

            yield return gameTime.WaitForSeconds(4f);
        }

        GameType gameType = PseudoSingleton<Helpers>.instance.GetPlayerData().gameType;

        if( gameType == GameType.Dungeon)
        {
            // Hours must be 0 as well as minutes under 20, because minutes alone would let 1 h 05
            // min pass; 0 h 19 min qualifies.
            if( PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.minutes < 20)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("DungeonRaidSpeed");
            
            if( PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths == 0)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("DungeonRaidDeath");
        }

        if (gameType == GameType.BossRush)
        {
            // Same pattern as the dungeon check, with a 10-minute limit: 0 h 09 min qualifies and
            // 0 h 10 min does not.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.minutes < 10)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("BossRushSpeed");
            
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths == 0)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("BossRushDeath");
        }

        blackOverlay.GetComponent<BaseTween>().duration = 1f;

        blackOverlay.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1f);

        // The completion flag is added only after the final fade, just before the scene change.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GameComplete");

        // Kills any DOTween running on the fade sprite so it cannot overwrite the solid black set
        // on the next line.
        fadeOut.GetComponent<SpriteRenderer>().DOKill();
        
        fadeOut.GetComponent<SpriteRenderer>().color = Color.black;

        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();

        // Loading a new scene by name ends this component and its coroutines.
        SceneManager.LoadScene("CreditsScene");
    }

    /// <summary>
    /// The skip path: it leaves out the morning, hug and tableau steps and then repeats the main
    /// sequence's achievement, bike-sound and credits steps.
    /// </summary>
    IEnumerator EndGameCoroutine()
    {
        // ALLOWFADEOUT lets the ambiance fade out instead of cutting off.
        craterAmbianceInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

        // Only the main story fades to black before the ending cutscene; other game types go
        // straight to it.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            // This path sets the duration on the TweenColor component, where the main sequence
            // uses BaseTween.
            blackOverlay.GetComponent<TweenColor>().duration = 1f;

            blackOverlay.gameObject.SetActive(true);

            yield return gameTime.WaitForSeconds(1f);
        }

        roomController.gameObject.SetActive(false);

        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(endingCutscene);

        PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CompleteGame");

        Difficulty difficulty = PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty;
        GameMode gameMode = PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode;

        if (difficulty == Difficulty.Hard && gameMode != GameMode.NGPlus) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("CompleteGameHard");
        
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots <= 3 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("UpgradedWeaponOnce") && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") <= 1)
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Minimalist");
        
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("RescuedIris")) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("NoIris");
        
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours < 1) PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("Speedrunner");

        if (myLevel != FinalCutsceneLevel.OnlyVana && myLevel != FinalCutsceneLevel.Nobody)
        {            
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

            yield return gameTime.WaitForSeconds(0.33f);

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.bikeSound, 2, 1);

            yield return gameTime.WaitForSeconds(4f);
        }

        GameType gameType = PseudoSingleton<Helpers>.instance.GetPlayerData().gameType;

        if( gameType == GameType.Dungeon)
        {
            if( PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.minutes < 20)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("DungeonRaidSpeed");
            
            if( PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths == 0)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("DungeonRaidDeath");
        }

        if (gameType == GameType.BossRush)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.hours == 0 && PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.minutes < 10)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("BossRushSpeed");
            
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().totalDeaths == 0)
                PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("BossRushDeath");
        }

        blackOverlay.GetComponent<TweenColor>().duration = 1f;

        blackOverlay.gameObject.SetActive(true);

        yield return gameTime.WaitForSeconds(1f);

        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GameComplete");

        fadeOut.GetComponent<SpriteRenderer>().DOKill();
        
        fadeOut.GetComponent<SpriteRenderer>().color = Color.black;

        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();

        SceneManager.LoadScene("CreditsScene");        
    }

    /// <summary>
    /// Also stops the ambiance when the object is disabled, again with a fade-out.
    /// </summary>
    public void OnDisable()
    {
        craterAmbianceInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    IEnumerator SkipCutsceneInput()
    {        

        // Presses in the first 0.3 s are ignored.
        yield return gameTime.WaitForSeconds(0.3f);

        while(true)
        {
            // Waiting a frame before each check keeps GetKeyDown to one reading per frame.
            yield return null;

            if (PressedButton())
            {
                numberOfPresses++;
                // The count is at least 1 after any press, so the first press already shows the
                // skip prompt; the third press skips.
                if (numberOfPresses >= 1) PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(true);
                // EndCutscene stops this coroutine too, so later presses are no longer counted.
                if (numberOfPresses >= 3) EndCutscene();
            }
        }        
    }

    public void EndCutscene()
    {
        // Stopping first keeps CutsceneCoroutine from going on to grant achievements or load the
        // credits alongside EndGameCoroutine.
        StopAllCoroutines();
        PseudoSingleton<Lists>.instance.skipCutsceneInputText.gameObject.SetActive(false);
        PseudoSingleton<DialogueSystem>.instance.CloseDialogueBoxCaller();
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        StartCoroutine("EndGameCoroutine");
    }

    public bool PressedButton()
    {
        // True on Escape or on the skip button of the input profile for
        // TButtonNavigation.myPlayer, in the frame it goes down.
        if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown()) return true;
        return false;
    }

}
