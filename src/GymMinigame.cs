/*
 * Runs a gym parry-training sequence and an open-ended endurance parry challenge as Unity
 * coroutines. TrainingCoroutine chains three rounds (spiders, slugs, sharks). Each round sets
 * per-type spawn caps and a parry target, then WaitForMinigameToEnd starts EnemySpawnCycle and
 * polls PlayerInfo.cutscene until the round is over. UpdateText and PlayerGotHit are the shown
 * places that enter cutscene mode. The hit callbacks raise numberOfParries only for their matching
 * minigame type and refresh the on-screen counter. SpawnEnemy raises the per-type spawn counters
 * and CheckForDeadEnemies lowers them, so the caps bound how many of each type are in play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;

/// <summary>
/// The value picks which hit callback counts toward numberOfParries and how EnemySpawnCycle fills
/// the arena. BulletParry is the slug round.
/// </summary>
public enum GymMinigameType { SpiderParry, BulletParry, SharkParry, Endurance }

public class GymMinigame : PseudoSingleton<GymMinigame>
{
    /// <summary>
    /// Set true when training starts and again at the start of every round.
    /// </summary>
    public bool duringMinigame;
    public GymMinigameType currentMinigameType;
    /// <summary>
    /// Candidate spawn spots. GetPositionAwayFromPlayer picks the one farthest from the player.
    /// </summary>
    public Transform[] originPoints;
    public GameObject spiderPrefab;
    public GameObject slugPrefab;
    public GameObject sharkPrefab;
    /// <summary>
    /// Per-type caps. Each round overwrites them, and in Endurance EnemySpawnCycle rewrites them on
    /// every tick.
    /// </summary>
    public int maxSpiders;
    public int maxSlugs;
    public int maxSharks;
    /// <summary>
    /// In the training rounds, the round ends once numberOfParries equals maxNumberOfParries. In
    /// Endurance the target is only stored.
    /// </summary>
    public int numberOfParries;
    public int maxNumberOfParries;
    /// <summary>
    /// Spawned enemies of each type not yet seen dead by CheckForDeadEnemies. EnemySpawnCycle
    /// resets them to zero.
    /// </summary>
    public int spawnedSpiders;
    public int spawnedSharks;
    public int spawnedSlugs;
    public ShowInGameText inGameText;
    /// <summary>
    /// Grows by one per spawn so every clone gets a distinct name.
    /// </summary>
    int spawnedEnemyIndex;
    [EventRef]
    public string challengeMusic;
    [EventRef]
    public string boxingBell;
    public AvatarNPC myNPC;
    /// <summary>
    /// Item id handed out by GivePlayerEnduranceReward. It must be set before that coroutine runs.
    /// </summary>
    public string rewardName;
    /// <summary>
    /// Replaced by a new list at the start of each spawn cycle and rebuilt by CheckForDeadEnemies.
    /// </summary>
    public List<EnemyController> spawnedEnemies = new List<EnemyController>();
    
    /// <summary>
    /// Music starts once for the whole sequence. The "parrychallenge" parameter is raised after the
    /// first and second rounds. Each round exits cutscene mode itself before the next one starts.
    /// </summary>
    public IEnumerator TrainingCoroutine()
    {
        duringMinigame = true;
        
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(challengeMusic);
        
        yield return SpidersMinigame();
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",1);
        yield return SlugsMinigame();
        PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",2);
        yield return SharksMinigame();
    }

    /// <summary>
    /// First round: three counted spider critical hits with one spider in play. DisableAllEnemies
    /// comes before WaitForMinigameToEnd so any leftover enemies and spawn cycle are gone before
    /// the new cycle starts.
    /// </summary>
    public IEnumerator SpidersMinigame()
    {
        currentMinigameType = GymMinigameType.SpiderParry;
        numberOfParries = 0;
        
        maxNumberOfParries = 3;
        maxSpiders = 1;
        maxSlugs = 0;
        maxSharks = 0;
        ClearText();
        DisableAllEnemies();
        
        yield return WaitForMinigameToEnd();
        
        // A short pause after the round's closing bell and enemy cleanup, before the trainer
        // speaks.
        yield return gameTime.WaitForSeconds(0.5);
        
        myNPC.duringInteraction = true;
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "train2", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        myNPC.duringInteraction = false;
        
        // Returns control to the player, which was taken away when the round ended in cutscene
        // mode.
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

    /// <summary>
    /// Pins the counter text 7 units above and 15 units in front of the camera every frame, so it
    /// stays in view while the camera moves.
    /// </summary>
    public void Update()
    {
        inGameText.transform.position=PseudoSingleton<CameraSystem>.instance.transform.position+Vector3.up*7+Vector3.forward*15;
    }
    
    /// <summary>
    /// Second round: six deflected slug projectiles, counted by BulletDeflected, with one slug in
    /// play.
    /// </summary>
    public IEnumerator SlugsMinigame()
    {
        currentMinigameType = GymMinigameType.BulletParry;
        numberOfParries = 0;
        
        maxNumberOfParries = 6;
        maxSpiders = 0;
        maxSlugs = 1;
        maxSharks = 0;
        ClearText();
        DisableAllEnemies();
        
        yield return WaitForMinigameToEnd();

        yield return gameTime.WaitForSeconds(0.5);
        
        myNPC.duringInteraction = true;
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "train3", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        myNPC.duringInteraction = false;

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }
    
    /// <summary>
    /// Final round: three shark critical hits with one shark in play. The first completion also
    /// grants an item. Afterwards the music stops and the player is moved out of the arena.
    /// </summary>
    public IEnumerator SharksMinigame()
    {
        currentMinigameType = GymMinigameType.SharkParry;
        numberOfParries = 0;
        
        maxNumberOfParries = 3;
        maxSpiders = 0;
        maxSlugs = 0;
        maxSharks = 1;
        ClearText();

        DisableAllEnemies();
        
        yield return WaitForMinigameToEnd();

        yield return gameTime.WaitForSeconds(0.5);
        
        myNPC.duringInteraction = true;
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "trainFinish", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));


        // The "FinishedParryTraining" flag makes the extra dialogue and the Bolts3 reward happen
        // only the first time training is finished.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedParryTraining"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FinishedParryTraining");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "trainFinish2", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
            
            // The box is closed for the item popup and reopened at the end of this block, so
            // "trainFinish3" shows in an open box on both paths.
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            
            var itemText = PseudoSingleton<Helpers>.instance.GetNewItemText("Bolts3");
            TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, itemText);
            // Waits one frame, then waits until every popup is dismissed before adding the item.
            yield return null;
            while(PseudoSingleton<PopupManager>.instance.currentPopups.Count>0)
            {
                yield return null;
            }
            // The navigation player is set again after the popup because the first alive player
            // may have changed meanwhile.
            TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
            PseudoSingleton<Helpers>.instance.AddPlayerItem("Bolts3");
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        }
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "trainFinish3", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        myNPC.duringInteraction = false;
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        yield return myNPC.PositionPlayerOutOfArena();
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
    }

    /// <summary>
    /// Starts its own music because it runs from Challenge, outside TrainingCoroutine. The 100
    /// target does not end this round; it runs until the player is hit.
    /// </summary>
    public IEnumerator EnduranceMinigame()
    {
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(challengeMusic);
        currentMinigameType = GymMinigameType.Endurance;
        numberOfParries = 0;
        
        maxNumberOfParries = 100;
        maxSpiders = 1;
        maxSlugs = 0;
        maxSharks = 0;
        ClearText();
        DisableAllEnemies();
        // Emptying previousText makes the first UpdateText call count as a change, so the counter
        // object is toggled and shown.
        previousText = "";
        UpdateText();
        yield return WaitForMinigameToEnd();
        // The score message is built after the round. A new record adds a second line and stores
        // the score in player data.
        var statsText = TranslationSystem.FindTerm("Terms","EnduranceTrainingMessage")+" "+numberOfParries;
        if(numberOfParries>PseudoSingleton<Helpers>.instance.GetPlayerData().parryChallengeRecord)
        {
            statsText+="\n";
            statsText+=TranslationSystem.FindTerm("Terms","NewRecord");
            PseudoSingleton<Helpers>.instance.GetPlayerData().parryChallengeRecord = numberOfParries;
        }
        PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, statsText);
        
        // Waits until the score popup is closed before the trainer's verdict.
        yield return null;
        while(PseudoSingleton<PopupManager>.instance.currentPopups.Count>0)
        {
            yield return null;
        }
        // Score bands: below 15 gives Results1, 15–34 Results2, 35–79 Results3 plus a reward, and
        // 80 or more Results4 plus a reward. For example, 40 parries fails the first two tests and
        // lands in the Results3 branch.
        if(numberOfParries<15)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Results1", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }

        else if (numberOfParries<35)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Results2", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        }
        
        else if(numberOfParries<80)
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Results3", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // The medium tier pays Bolts4 the first time, when its flag is added, and Bolts3 on
            // every later run.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MediumEnduranceReward"))
            {
                rewardName = "Bolts3";
            }
            else
            {
                
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MediumEnduranceReward");
                rewardName = "Bolts4";
            }
            
            yield return GivePlayerEnduranceReward();
        }
        
        
        else
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Results4", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
            
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // Both sides give Bolts4. The branch only decides whether the "HighEnduranceReward"
            // flag gets added.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HighEnduranceReward"))
            {
                rewardName = "Bolts4";
            }
            else
            {
                
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HighEnduranceReward");
                rewardName = "Bolts4";
            }

            
            yield return GivePlayerEnduranceReward();
            

        }
        // The box is left open after "ChallengeTryAgain". Challenge and Quit both start by closing
        // the dialogue box.
        myNPC.duringInteraction = true;
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "ChallengeTryAgain", gameObject, PortraitType.LeftPortrait, myNPC.portraitPrefab, "Idle",true));
    }

    /// <summary>
    /// Shows the new-item popup for rewardName and plays the jingle. It waits one frame, then until
    /// all popups close, then adds the item. rewardName is read again at the end, so it must not
    /// change while the popup is up.
    /// </summary>
    public IEnumerator GivePlayerEnduranceReward()
    {
            var itemText = PseudoSingleton<Helpers>.instance.GetNewItemText(rewardName);
            TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
            PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, itemText);
            yield return null;
            while(PseudoSingleton<PopupManager>.instance.currentPopups.Count>0)
            {
                yield return null;
            }
            TButtonNavigation.myPlayer = PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().playerNum;
            PseudoSingleton<Helpers>.instance.AddPlayerItem(rewardName);
    }

    /// <summary>
    /// Closes the dialogue, gives control back, then starts EnduranceMinigame by name without
    /// waiting for it, so this coroutine ends at once.
    /// </summary>
    public IEnumerator Challenge()
    {
        
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        myNPC.duringInteraction = false;
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
        StartCoroutine("EnduranceMinigame");
        
        
    }
    /// <summary>
    /// Leaves the endurance loop. It closes dialogue, stops the music and moves the player out of
    /// the arena before giving control back.
    /// </summary>
    public IEnumerator Quit()
    {
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        
        myNPC.duringInteraction = false;
        
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        
        yield return myNPC.PositionPlayerOutOfArena();
        
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        
    }
    /// <summary>
    /// Starts the spawn cycle by name, because DisableAllEnemies stops it with
    /// StopCoroutine("EnemySpawnCycle"), which only affects coroutines started with a string. It
    /// then checks once per second whether cutscene mode is on.
    /// </summary>
    IEnumerator WaitForMinigameToEnd()
    {
        duringMinigame = true;
        StartCoroutine("EnemySpawnCycle");
        while(!PlayerInfo.cutscene)
        {
            yield return gameTime.WaitForSeconds(1d);
        }
        // Endurance always stops the music and resets the parameter to 0. The shark round stops
        // the music because it is the last training round.
        ClearText();
        if(currentMinigameType == GymMinigameType.Endurance)
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
            PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",0);
        }
        
        if(currentMinigameType == GymMinigameType.SharkParry)
        {
            PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        }
        AudioController.Play(boxingBell);
        // SpawnEnemy does nothing while PlayerInfo.cutscene is set, so no new enemies appear
        // during this 1.5 s wait. DisableAllEnemies then removes the rest and stops the cycle.
        yield return gameTime.WaitForSeconds(1.5);
        DisableAllEnemies();
        
    }
    
    

    /// <summary>
    /// Resets the spawn bookkeeping, then waits before the first spawn. Training rounds show a
    /// tutorial and wait 2 s before the counter appears and 2 s after. Endurance skips the tutorial
    /// and waits 0.5 s. After that it loops every 3 s until stopped.
    /// </summary>
    IEnumerator EnemySpawnCycle()
    {
        spawnedEnemies = new List<EnemyController>();
        spawnedSharks = 0;
        spawnedSpiders = 0;
        spawnedSlugs = 0;
        if(currentMinigameType!=GymMinigameType.Endurance)
        {
            if(currentMinigameType==GymMinigameType.BulletParry)
            {
                PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms","ProjectileParryTutorial",12,false);
            }
            else
            {
                PseudoSingleton<TutorialController>.instance.ShowTutorial("Terms","GuardTutorial",12,false);
            }
            
        }
        if(currentMinigameType!=GymMinigameType.Endurance)
        {
            yield return gameTime.WaitForSeconds(2d);
        }
        UpdateText();
        if(currentMinigameType!=GymMinigameType.Endurance)
        {
            yield return gameTime.WaitForSeconds(2d);
        }
        else
        {
            yield return gameTime.WaitForSeconds(0.5);
        }
        
        while(true)
        {
            // The threshold checks run in order and each one overwrites the caps, so the highest
            // threshold passed wins. For example, 30 parries passes >25 but not >35, which leaves
            // two sharks and nothing else.
            if(currentMinigameType==GymMinigameType.Endurance)
            {
                if(numberOfParries>=0)
                {
                    maxSpiders=2;
                    maxSharks = 0;
                    maxSlugs = 0;
                }
                if(numberOfParries>5)
                {
                    maxSpiders=0;
                    maxSharks = 0;
                    maxSlugs = 2;
                }
                if(numberOfParries>15)
                {
                    maxSpiders=0;
                    maxSharks = 1;
                    maxSlugs = 0;
                }
                if(numberOfParries>25)
                {
                    maxSpiders=0;
                    maxSharks = 2;
                    maxSlugs = 0;
                }
                if(numberOfParries>35)
                {
                    maxSpiders=1;
                    maxSharks = 1;
                    maxSlugs = 1;
                }
                if(numberOfParries>50)
                {
                    maxSpiders=1;
                    maxSharks = 2;
                    maxSlugs = 1;
                }
                if(numberOfParries>100)
                {
                    maxSpiders=2;
                    maxSharks = 2;
                    maxSlugs = 2;
                }
                
                // Endurance spawns at most one enemy per tick, in priority order shark, slug,
                // spider, so a mixed roster fills up over several ticks.
                if(spawnedSharks<maxSharks)
                {
                    SpawnEnemy(sharkPrefab);
                }
                else if(spawnedSlugs<maxSlugs)
                {
                    SpawnEnemy(slugPrefab);
                }
                else if(spawnedSpiders<maxSpiders)
                {
                    SpawnEnemy(spiderPrefab);
                }
            }
            else
            {
                // Training rounds test each type separately and could spawn one of each per tick.
                // Only one type has a nonzero cap in each round.
                if(spawnedSpiders<maxSpiders)
                {
                    SpawnEnemy(spiderPrefab);   
                }

                if(spawnedSlugs<maxSlugs)
                {
                    SpawnEnemy(slugPrefab);
                }

                if(spawnedSharks<maxSharks)
                {
                    SpawnEnemy(sharkPrefab);
                }
            }
            yield return gameTime.WaitForSeconds(3d);
            // Dead enemies are counted out after the wait, which frees their slots for the next
            // tick's spawn checks.
            CheckForDeadEnemies();
        }
    }
    

    /// <summary>
    /// Counts only in Endurance. Each threshold passed sets the "parrychallenge" music parameter
    /// again, so the last one passed wins. For example, 30 parries sets 1, then 2, then 3, and ends
    /// at 3.
    /// </summary>
    public void EnemyParry()
    {
        if(currentMinigameType!=GymMinigameType.Endurance)
        {
            return;
        }
        numberOfParries ++;
        if(currentMinigameType==GymMinigameType.Endurance)
        {
            if(numberOfParries>5)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",1);
            }
            if(numberOfParries>10)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",2);
            }
            if(numberOfParries>25)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",3);
            }
            if(numberOfParries>40)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",4);
            }
            if(numberOfParries>60)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",5);
            }
            if(numberOfParries>80)
            {
                PseudoSingleton<FmodMusicController>.instance.SetMusicParameter("parrychallenge",6);
            }
            
            
        }
        UpdateText();
    }
    
    /// <summary>
    /// Counts only during the spider round. Spider crits in other modes add nothing.
    /// </summary>
    public void EnemyCriticalHit()
    {
        if(currentMinigameType!=GymMinigameType.SpiderParry)
        {
            return;
        }
        numberOfParries ++;
        UpdateText();
    }
    /// <summary>
    /// Counts only during the shark round.
    /// </summary>
    public void SharkCriticalHit()
    {
        if(currentMinigameType!=GymMinigameType.SharkParry)
        {
            return;
        }
        numberOfParries ++;
        UpdateText();
    }
    /// <summary>
    /// Counts in both the slug round and Endurance, so the endurance score adds deflections to
    /// parries.
    /// </summary>
    public void BulletDeflected()
    {
        if(currentMinigameType!=GymMinigameType.BulletParry && currentMinigameType!=GymMinigameType.Endurance)
        {
            return;
        }
        numberOfParries ++;
        UpdateText();
    }
    
    /// <summary>
    /// If myNPC.timesUp() is true, it only hides the text. In training rounds a hit changes
    /// nothing. In Endurance a hit enters cutscene mode and resets the time scale to 1.
    /// </summary>
    public void PlayerGotHit()
    {
        if(myNPC.timesUp())
        {
            ClearText();
            return;
        }
        if(currentMinigameType!=GymMinigameType.Endurance)
        {
            return;
        }
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        Time.timeScale=1;
    }
    
    /// <summary>
    /// Last text shown by UpdateText. It is compared against the new text to decide whether to
    /// toggle the text object.
    /// </summary>
    string previousText;
    /// <summary>
    /// Builds "message\ncount". Training rounds show the count over the target, so 4 deflections in
    /// the slug round read "…\n4/6", while Endurance shows only the count. Reaching the target in a
    /// training round enters cutscene mode.
    /// </summary>
    public void UpdateText()
    {
        if(myNPC.timesUp())
        {
            ClearText();
            return;
        }


        if(currentMinigameType==GymMinigameType.SpiderParry)
        {
            inGameText.text=TranslationSystem.FindTerm("Terms","SpiderTrainingMessage");
        }
        if(currentMinigameType==GymMinigameType.BulletParry)
        {
            inGameText.text=TranslationSystem.FindTerm("Terms","ProjectileTrainingMessage");
        }
        if(currentMinigameType==GymMinigameType.SharkParry)
        {
            inGameText.text=TranslationSystem.FindTerm("Terms","SharkTrainingMessage");
        }
        if(currentMinigameType==GymMinigameType.Endurance)
        {
            inGameText.text=TranslationSystem.FindTerm("Terms","EnduranceTrainingMessage");
        }
        // Grants the achievement only when the endurance count is exactly 100 at the time of this
        // call.
        if(currentMinigameType==GymMinigameType.Endurance && numberOfParries == 100)
        {
            PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("ParryGod");
        }

        inGameText.text+="\n";
        if(currentMinigameType==GymMinigameType.Endurance)
        {
            inGameText.text+=numberOfParries;
        }
        else
        {
            inGameText.text+=numberOfParries+"/"+maxNumberOfParries;
        }
        // The text object is switched off and on only when the text actually changed.
        if(inGameText.text!=previousText)
        {

            inGameText.gameObject.SetActive(false);
            inGameText.gameObject.SetActive(true);
        }
        previousText=inGameText.text;
        
        // Uses equality, so the round ends on the exact call that brings the count to the target.
        if(currentMinigameType!=GymMinigameType.Endurance && numberOfParries==maxNumberOfParries)
        {
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            Time.timeScale=1;
        }
    }

    /// <summary>
    /// Destroys every tracked enemy that still exists and is not marked dead, then stops the spawn
    /// cycle. The list and counters are left as they are; EnemySpawnCycle resets them the next time
    /// it starts.
    /// </summary>
    public void DisableAllEnemies()
    {
        foreach(EnemyController thisEnemy in spawnedEnemies)
        {
            if(thisEnemy!=null && thisEnemy.gameObject!=null && !thisEnemy.dead)
            {
                Destroy(thisEnemy.gameObject);
            }

        }
        StopCoroutine("EnemySpawnCycle");
    }
    
    /// <summary>
    /// Hides the tutorial and the counter text together.
    /// </summary>
    public void ClearText()
    {
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);
        inGameText.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Keeps only live enemies. Each dead one lowers the counter for every enemy component it
    /// carries. Null entries are dropped without changing any counter.
    /// </summary>
    public void CheckForDeadEnemies()
    {
        List<EnemyController> newEnemyList = new List<EnemyController>();
        foreach(EnemyController thisEnemy in spawnedEnemies)
        {
            if(thisEnemy!=null)
            {
                if(!thisEnemy.dead)
                {
                    newEnemyList.Add(thisEnemy);
                }
                else
                {
                    if(thisEnemy.GetComponent<SpiderEnemy>()!=null)
                    {
                        spawnedSpiders--;
                    }
                    if(thisEnemy.GetComponent<SharkEnemyController>()!=null)
                    {
                        spawnedSharks--;
                    }
                    if(thisEnemy.GetComponent<SlugEnemy>()!=null)
                    {
                        spawnedSlugs--;
                    }
                }
            }
        }
        spawnedEnemies = newEnemyList;
    }

    /// <summary>
    /// Does nothing in cutscene mode. The prefab's spawner flag and name are changed just before
    /// Instantiate so the clone inherits them, then restored. With spawnedEnemyIndex 4, for
    /// example, the clone is named "Enemy4(Clone)".
    /// </summary>
    public void SpawnEnemy(GameObject enemyPrefab)
    {
        if(PlayerInfo.cutscene)
        {
            return;
        }
        // A fresh, empty deceasedEnemiesInfo list is assigned before every spawn.
        LevelController.deceasedEnemiesInfo = new List<DeceasedEnemyInfo>();
        var prefabName = enemyPrefab.name;
        enemyPrefab.GetComponent<EnemyController>().mySpawner.dontDespawn = true;
        enemyPrefab.GetComponent<EnemyController>().playSpawnAnimation = false;
        enemyPrefab.name = "Enemy"+spawnedEnemyIndex;
        GameObject newEnemy=Instantiate(enemyPrefab);
        enemyPrefab.GetComponent<EnemyController>().mySpawner.dontDespawn = false;
        enemyPrefab.GetComponent<EnemyController>().playSpawnAnimation = false;
        enemyPrefab.name = prefabName;
        newEnemy.transform.position=GetPositionAwayFromPlayer();
        spawnedEnemies.Add(newEnemy.GetComponent<EnemyController>());
        spawnedEnemyIndex++;
        // Counters are matched by prefab reference, so only the three configured prefabs are
        // counted.
        if(enemyPrefab==sharkPrefab)
        {
            spawnedSharks++;
        }
        if(enemyPrefab==spiderPrefab)
        {
            spawnedSpiders++;
        }
        if(enemyPrefab==slugPrefab)
        {
            spawnedSlugs++;
        }
    }
    /// <summary>
    /// Picks whichever originPoints entry lies farthest from the first alive player.
    /// </summary>
    public Vector3 GetPositionAwayFromPlayer()
    {
        return PseudoSingleton<Helpers>.instance.GetFarthestPointFrom(originPoints, PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position, Vector3.up*9999);
    }
    
}
