/*
 * Plays the scene that follows a crystal teleport. When the static flag usingCrystalTeleport is
 * set, the object shows a fade, hides the players, plays a teleport effect and places the players
 * and companions at its own position. It then shrinks itself and may pan the camera to a statue.
 * When collectedANewCrystal is also set, it picks Iris dialogue from the MeteorShard count, shows
 * a map popup pinned on the next goal through MapCutscene or NextMeteorShardWaypoint, and may play
 * one NPCVisit that adds shop stock. Start drives the normal run, and ActivateBools is the skip
 * path: it runs EndCutsceneCoroutine, which shows a waypoint map only if seenNextWaypoint is still
 * false. Both paths queue afterDungeonPopup for a new crystal, wait until PopupManager has no
 * popups, leave cutscene mode, clear both static flags and deactivate the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CrystalTeleportExit : SkippableCutsceneBase
{
    /// <summary>
    /// Static, so every instance shares it and scene loads do not reset it. OnEnable and Start read
    /// it to decide whether this object plays at all. Start and EndCutsceneCoroutine each set it
    /// back to false before they finish.
    /// </summary>
    public static bool usingCrystalTeleport = false;
    /// <summary>
    /// Also static. When true, the run adds crystal dialogue, a waypoint map, a possible NPC visit
    /// and afterDungeonPopup. Start clears it just after queuing that popup, and
    /// EndCutsceneCoroutine clears it only after the popup wait loop.
    /// </summary>
    public static bool collectedANewCrystal = false;
    public GameObject irisPortrait;
    public GameObject teleportEffect;
    public GameObject fadeOut;
    public GameObject statueCamera;

    /// <summary>
    /// Set to true before the OlgaForge map in Start and before each map in
    /// NextMeteorShardWaypoint. It stays false on the NPC visits' ElisaLab maps.
    /// EndCutsceneCoroutine reads it so a skip does not show a waypoint map a second time. Nothing
    /// in this class sets it back to false.
    /// </summary>
    public bool seenNextWaypoint = false;

    public GameObject afterDungeonPopup;

    public Transform vanaNPC;
    public Transform grandmaNPC;
    public Transform chipNPC;
    public Transform weaponShopNPC;
    public Transform olgaNPC;
    public Transform npcStartingPos;
    public Transform npcEndingPos;

    public GameObject olgaPortrait;
    public GameObject chipNPCPortrait;
    public GameObject vanaPortrait;
    public GameObject grandmaPortrait;
    public GameObject weaponShopNPCPortrait;

    /// <summary>
    /// Icon names that MapCutscene passes to MapPopupController.EnterCutsceneMode. Each caller
    /// replaces it with a one-element array just before calling MapCutscene, so it always holds the
    /// pins for the map about to open.
    /// </summary>
    public string[] iconList;

    /// <summary>
    /// Unity calls OnEnable before Start, so the fade object is already active before Start's
    /// coroutine has moved the camera or hidden the players.
    /// </summary>
    public void OnEnable()
    {
        if (usingCrystalTeleport == true)
        {
            fadeOut.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so each yield spreads the sequence over
    /// later frames. Either branch ends with the object deactivated.
    /// </summary>
    IEnumerator Start()
    {
        // With no crystal teleport pending, the object only deactivates itself and nothing else
        // runs.
        if (usingCrystalTeleport == false)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Enters cutscene mode, stops the players and resets the time scale to the game's
            // default. Setting scriptedMovement before placing the camera lets the code position
            // it by hand: 2 units above this object and 15 units toward negative z.
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();

            PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            PseudoSingleton<CameraSystem>.instance.myTransform.position = transform.position + (Vector3.up * 2f) + (Vector3.forward * -15f);

            // Both entries of playerObjects are sent 1000 units above this object, out of the
            // camera's frame, until PositionPlayersOnTeleport brings them back. Index 1 is moved
            // here even when numberOfPlayers is 1.
            PseudoSingleton<PlayersManager>.instance.playerObjects[0].transform.position = transform.position + (Vector3.up * 1000f);
            PseudoSingleton<PlayersManager>.instance.playerObjects[1].transform.position = transform.position + (Vector3.up * 1000f);
            // Started by name so the later StopCoroutine("SkipCutsceneInput") calls can end it.
            // The string form of StopCoroutine only stops coroutines that were started with the
            // string form.
            StartCoroutine("SkipCutsceneInput");
            // Timeline: wait 1.5 s, then play the teleport sound and effect. Wait 1 s, place the
            // players, and wait 1.5 s. Shrink this object to scale 0 over 1 s with an InBack ease,
            // then wait 1.5 s, which outlasts the tween.
            yield return gameTime.WaitForSeconds(1.5f);

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.flashbackTeleportOutLight, 1f, 1f);
            teleportEffect.gameObject.SetActive(true);
            yield return gameTime.WaitForSeconds(1f);
            // Players, Iris's bot and any dogs are placed on this object while the teleport effect
            // is still active.
            PositionPlayersOnTeleport();
            yield return gameTime.WaitForSeconds(1.5f);
            transform.DOScale(0, 1).SetEase(Ease.InBack);
            yield return gameTime.WaitForSeconds(1.5f);

            // Optional statue pan. It saves the camera position, then eases over 0.75 s to the
            // statue with the same 15-unit negative-z offset, passed through ClampPosition. The
            // 1.5 s wait covers that move plus 0.75 s of holding on the statue. The camera then
            // eases back over 0.75 s, and the wait matches that move exactly.
            if(statueCamera!= null)
            {
                PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                Vector3 cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(statueCamera.transform.position + (Vector3.forward * -15f)), 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.5f);
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(0.75f);
            }

            // Crystal dialogue needs both a new crystal and the FinishedFirstPart string. Without
            // that string the code still reaches the NPC visit check further down, which does not
            // test it. Every Iris line below plays only when Iris is in the player data, but the
            // map that follows does not depend on Iris.
            if(collectedANewCrystal == true && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
            {
                // Dialogue choice by MeteorShard count. Exactly 1 gives CollectedFirstCrystal. Any
                // other count under 5, including 0, gives CollectedAnotherCrystal. Example: with 3
                // shards the first test fails and 3 < 5 passes, so the "another" lines play.
                if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") == 1)
                {
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedFirstCrystal", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                }
                else if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") < 5)
                {
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedAnotherCrystal", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                }

                // A separate if rather than an else-if. With 5 or more shards neither dialogue
                // above ran, so this plays the final-crystal lines, with Alma in the right
                // portrait, then pins OlgaForge on the map. Every lower count takes the else
                // branch and shows the next shard's waypoint instead. Both branches stop the
                // skip-input coroutine before any map opens.
                if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5)
                {
                    if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                    {
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedFinalCrystal", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CollectedFinalCrystalAlma", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                    }
                    StopCoroutine("SkipCutsceneInput");
                    seenNextWaypoint = true;
                    iconList = new string[] { "OlgaForge"};
                    yield return MapCutscene();
                }
                else
                {
                    StopCoroutine("SkipCutsceneInput");
                    yield return StartCoroutine(NextMeteorShardWaypoint());
                }
            }

            yield return gameTime.WaitForSeconds(1f);

            // The NPC visit needs a new crystal, fewer than 5 shards, and a current room other
            // than FactoryGates or DowntownTerminal. Example: with 5 shards the OlgaForge map
            // above is the only extra scene, and with 2 shards in any other room NPCVisit runs
            // after the waypoint map.
            if (collectedANewCrystal == true && PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") < 5 && PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "FactoryGates" && PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "DowntownTerminal")
            {
                yield return StartCoroutine(NPCVisit());
            }

            usingCrystalTeleport = false;
            // The save runs only when gameType cast to int is 0. Other game types finish without
            // saving here.
            if ((int)PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == 0)
            {
                PseudoSingleton<GlobalGameData>.instance.SaveData();
            }
            // The popup is queued while collectedANewCrystal is still true, and the flag is
            // cleared right after, before the wait loop.
            if(collectedANewCrystal == true)
            {
                PseudoSingleton<PopupManager>.instance.AddPopup(afterDungeonPopup, gameObject);
            }
            
            collectedANewCrystal = false;
            // Polls every 0.1 s until no popups remain at all, afterDungeonPopup included. Only
            // then does it leave cutscene mode and deactivate the object.
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return gameTime.WaitForSeconds(0.1f);
            }
            PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Skip entry point. It saves the game with no gameType check, unlike Start, then continues in
    /// EndCutsceneCoroutine, which calls the base ActivateBools itself. It is started by name, like
    /// SkipCutsceneInput.
    /// </summary>
    public override void ActivateBools()
    {
        PseudoSingleton<GlobalGameData>.instance.SaveData();
        StartCoroutine("EndCutsceneCoroutine");
    }

    /// <summary>
    /// Brings the scene to the state a full run would reach. Players are placed, the effect and
    /// fade are turned off, the object shrinks over 0.2 s instead of 1 s, usingCrystalTeleport is
    /// cleared and the base ActivateBools is applied.
    /// </summary>
    IEnumerator EndCutsceneCoroutine()
    {
        PositionPlayersOnTeleport();
        teleportEffect.gameObject.SetActive(false);
        transform.DOScale(0, 0.2f).SetEase(Ease.InBack);
        fadeOut.gameObject.SetActive(false);

        usingCrystalTeleport = false;
        base.ActivateBools();

        // All five NPC objects are hidden, so none stays visible if NPCVisit had shown one before
        // this ran.
        vanaNPC.gameObject.SetActive(false);
        olgaNPC.gameObject.SetActive(false);
        grandmaNPC.gameObject.SetActive(false);
        chipNPC.gameObject.SetActive(false);
        weaponShopNPC.gameObject.SetActive(false);

        // For a new crystal this re-enters cutscene mode and resets the time scale. It then shows
        // a waypoint map only if seenNextWaypoint is false: OlgaForge at 5 or more shards,
        // otherwise NextMeteorShardWaypoint. This path has no FinishedFirstPart check, no crystal
        // count dialogue, no statue pan and no NPC visit.
        if (collectedANewCrystal == true)
        {
            PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            if (seenNextWaypoint == false)
            {
                if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 5)
                {
                    iconList = new string[] { "OlgaForge" };
                    yield return MapCutscene();
                }
                else
                {
                    yield return StartCoroutine(NextMeteorShardWaypoint());
                }
            }
        }

        // Every wait on this path uses IndependentWaitSeconds rather than the WaitForSeconds
        // helper used in Start. Cutscene mode is entered again whatever collectedANewCrystal is,
        // so the popup wait and ExitCutsceneMode run inside cutscene mode on both branches.
        yield return gameTime.IndependentWaitSeconds(0.1f);

        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        if (collectedANewCrystal == true)
        {
            PseudoSingleton<PopupManager>.instance.AddPopup(afterDungeonPopup, gameObject);
        }

        // Polls every 0.1 s until no popups remain. collectedANewCrystal is cleared only after
        // this loop, whereas Start clears it before its loop.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }

        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        collectedANewCrystal = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays at most one NPC visit, checked in this order: Elisa advice through Vana or Olga, then
    /// Grandma, ChipNPC and WeaponShopNPC. Each visit adds its data string before its first yield,
    /// so once that string is in the player data the visit does not repeat. Each visit ends in
    /// yield break, so the later checks are skipped. A visit also needs that NPC's
    /// GetRemainingNPCTime above 30. If no visit qualifies, only the setup and the skip-input start
    /// run.
    /// </summary>
    IEnumerator NPCVisit()
    {
        // Holds the camera position captured as a visit begins. Each visit tweens the camera back
        // to it while the NPC walks off.
        Vector3 cameraReset;
        // Detaches the parent of vanaNPC from its own parent, resets it to unit scale and moves it
        // onto this object. The NPCs then keep unit scale from it rather than following their
        // former parent's transform. Their walk positions are set in world space from
        // npcStartingPos and npcEndingPos.
        vanaNPC.transform.parent.parent = null;
        vanaNPC.transform.parent.localScale = Vector3.one;
        vanaNPC.transform.parent.position = transform.position;
        StartCoroutine("SkipCutsceneInput");

        // Elisa advice runs only while AfterDungeonElisaAdvice is absent, ElisaNPC has more than
        // 30 remaining time and the player holds at most one Syringe. Vana is chosen when her own
        // time is above 30, otherwise Olga with the same test. If neither passes, the code falls
        // through to the Grandma check with the advice string still unset.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterDungeonElisaAdvice") && PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ElisaNPC") > 30 && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Syringe") <= 1)
        {
            if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("VanaNPC") > 30)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AfterDungeonElisaAdvice");
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana1", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                // Walk-in: the NPC starts at npcStartingPos and tweens linearly to npcEndingPos
                // over 1.5 s. Meanwhile the camera eases over 0.75 s to the point halfway between
                // its current position and the end point shifted 15 units toward negative z.
                // Example: a camera at (0, 0, -15) and an end point at (4, 2, 0) sum to (4, 2,
                // -30), which halves to (2, 1, -15) before ClampPosition limits it. Every NPC
                // visit repeats this pattern.
                vanaNPC.gameObject.SetActive(true);
                vanaNPC.transform.position = npcStartingPos.position;
                vanaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                vanaNPC.transform.DOMove(npcEndingPos.position, 1.5f).SetEase(Ease.Linear);
                PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((cameraReset + npcEndingPos.position + (Vector3.forward * -15f))*0.5f), 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.5f);
                // The 1.5 s wait equals the walk tween's length, so Idle starts as the NPC
                // arrives.
                vanaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana2", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana3", gameObject, PortraitType.RightPortrait, vanaPortrait, "Surprised"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana4", gameObject, PortraitType.RightPortrait, vanaPortrait, "Laugh"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana5", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma4", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana6", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                // With MetElisa in the player data, Vana7, VanaAlma5 and Vana8 play. Otherwise
                // their alt versions play, in a different speaker order.
                if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma5", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana7", gameObject, PortraitType.RightPortrait, vanaPortrait, "Surprised"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana8", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                }
                else
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana7alt", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma5alt", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana8alt", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                }
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                // Skip input stops before the ElisaLab map, the same map the Olga visit shows.
                // After the map and all other popups close, the dialogue resumes and Vana walks
                // back.
                StopCoroutine("SkipCutsceneInput");
                iconList = new string[] { "ElisaLab" };
                yield return MapCutscene();

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana9", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Vana10", gameObject, PortraitType.RightPortrait, vanaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "VanaAlma6", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                vanaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                vanaNPC.transform.DOMove(npcStartingPos.position, 1.5f).SetEase(Ease.Linear);
                // Camera and NPC return together: the camera tween takes 0.75 s and the walk takes
                // 1.5 s, and the wait covers the longer one before Vana is hidden.
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.5f);
                vanaNPC.gameObject.SetActive(false);
                StopCoroutine("SkipCutsceneInput");
                yield break;
            }
            // Olga's visit repeats Vana's structure with her own lines, and it also records
            // AfterDungeonElisaAdvice first.
            if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("OlgaNPC") > 30)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AfterDungeonElisaAdvice");
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga1", gameObject, PortraitType.RightPortrait, olgaPortrait, "Happy"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                olgaNPC.gameObject.SetActive(true);
                olgaNPC.transform.position = npcStartingPos.position;
                olgaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                olgaNPC.transform.DOMove(npcEndingPos.position, 1.5f).SetEase(Ease.Linear);
                PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
                cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((cameraReset + npcEndingPos.position + (Vector3.forward * -15f)) * 0.5f), 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.5f);
                olgaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "OlgaAlma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga2", gameObject, PortraitType.RightPortrait, olgaPortrait, "Happy"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga3", gameObject, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                // Here the alt line OlgaAlma2alt is the MetElisa case, the opposite of the naming
                // in Vana's branch.
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MetElisa"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "OlgaAlma2alt", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                }
                else
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "OlgaAlma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                }
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga4", gameObject, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga5", gameObject, PortraitType.RightPortrait, olgaPortrait, "EyesSide"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "OlgaAlma3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga6", gameObject, PortraitType.RightPortrait, olgaPortrait, "Idle"));
                
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                StopCoroutine("SkipCutsceneInput");
                iconList = new string[] { "ElisaLab" };
                yield return MapCutscene();

                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Olga7", gameObject, PortraitType.RightPortrait, olgaPortrait, "Laugh"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "OlgaAlma4", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

                // Olga walks back to npcStartingPos and is hidden after 1.5 s. The visit then
                // ends, so the Grandma, Chip and weapon shop checks do not run this time.
                olgaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
                olgaNPC.transform.DOMove(npcStartingPos.position, 1.5f).SetEase(Ease.Linear);
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
                yield return gameTime.WaitForSeconds(1.5f);
                olgaNPC.gameObject.SetActive(false);
                yield break;
            }
        }

        // Grandma's visit needs her remaining time above 30 and no GrandmaAdvice string. After the
        // dialogue, ReloadCog and SpeedCog are appended to her itemsOnSale. Unlike the Vana and
        // Olga visits it has no map, and it pauses an extra 0.75 s after she arrives.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("GrandmaNPC") > 30 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GrandmaAdvice"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("GrandmaAdvice");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Grandma1", gameObject, PortraitType.RightPortrait, grandmaPortrait, "Idle", true, true));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            grandmaNPC.gameObject.SetActive(true);
            grandmaNPC.transform.position = npcStartingPos.position;
            grandmaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            grandmaNPC.transform.DOMove(npcEndingPos.position, 1.5f).SetEase(Ease.Linear);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((cameraReset + npcEndingPos.position + (Vector3.forward * -15f)) * 0.5f), 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            grandmaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            yield return gameTime.WaitForSeconds(0.75f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "GrandmaAlma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Grandma2", gameObject, PortraitType.RightPortrait, grandmaPortrait, "Idle",true,true));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "GrandmaAlma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Grandma3", gameObject, PortraitType.RightPortrait, grandmaPortrait, "Idle",true,true));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // The items are appended with no duplicate check. The GrandmaAdvice string added at
            // the start of the visit keeps this block from running again.
            PseudoSingleton<Helpers>.instance.GetNPCData("GrandmaNPC").itemsOnSale.Add("ReloadCog");
            PseudoSingleton<Helpers>.instance.GetNPCData("GrandmaNPC").itemsOnSale.Add("SpeedCog");

            grandmaNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            grandmaNPC.transform.DOMove(npcStartingPos.position, 1.5f).SetEase(Ease.Linear);
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            StopCoroutine("SkipCutsceneInput");
            grandmaNPC.gameObject.SetActive(false);
            yield break;

        }
        // ChipNPC's visit follows the Grandma pattern. It is guarded by ChipNPCAdvice and
        // ChipNPC's remaining time above 30, and it adds three chips to that shop.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("ChipNPC") > 30 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ChipNPCAdvice"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ChipNPCAdvice");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Chip1", gameObject, PortraitType.RightPortrait, chipNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            chipNPC.gameObject.SetActive(true);
            chipNPC.transform.position = npcStartingPos.position;
            chipNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            chipNPC.transform.DOMove(npcEndingPos.position, 1.5f).SetEase(Ease.Linear);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((cameraReset + npcEndingPos.position + (Vector3.forward * -15f)) * 0.5f), 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            chipNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            yield return gameTime.WaitForSeconds(0.75f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Chip2", gameObject, PortraitType.RightPortrait, chipNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "ChipAlma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Chip3", gameObject, PortraitType.RightPortrait, chipNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "ChipAlma2", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Chip4", gameObject, PortraitType.RightPortrait, chipNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            chipNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            chipNPC.transform.DOMove(npcStartingPos.position, 1.5f).SetEase(Ease.Linear);
            // The shop stock changes just after the walk-back tween starts, during the 1.5 s exit.
            PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").itemsOnSale.Add("BulletChip");
            PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").itemsOnSale.Add("AxeChip");
            PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").itemsOnSale.Add("SwordChip");
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            StopCoroutine("SkipCutsceneInput");
            chipNPC.gameObject.SetActive(false);
            yield break;

        }
        // The weapon shop visit is guarded by WeaponShopNPCAdvice and WeaponShopNPC's remaining
        // time above 30.
        if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime("WeaponShopNPC") > 30 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("WeaponShopNPCAdvice"))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("WeaponShopNPCAdvice");
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Weapons1", gameObject, PortraitType.RightPortrait, weaponShopNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            weaponShopNPC.gameObject.SetActive(true);
            weaponShopNPC.transform.position = npcStartingPos.position;
            weaponShopNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            weaponShopNPC.transform.DOMove(npcEndingPos.position, 1.5f).SetEase(Ease.Linear);
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            cameraReset = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition((cameraReset + npcEndingPos.position + (Vector3.forward * -15f)) * 0.5f), 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            weaponShopNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Idle");
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            yield return gameTime.WaitForSeconds(0.75f);
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Weapons2", gameObject, PortraitType.RightPortrait, weaponShopNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "WeaponsAlma1", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("AfterDungeonTutorial", "Weapons3", gameObject, PortraitType.RightPortrait, weaponShopNPCPortrait, "Idle"));
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            // FireStar goes on sale only if the player holds IronStar, and IceStar only with
            // IceGranade. IceAxe and Flamethrower are always added. Example: a player with
            // IronStar and no IceGranade gets FireStar, IceAxe and Flamethrower added.
            if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronStar")>0)
            {
                PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").itemsOnSale.Add("FireStar");
            }
            if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceGranade") > 0)
            {
                PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").itemsOnSale.Add("IceStar");
            }
            PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").itemsOnSale.Add("IceAxe");
            PseudoSingleton<Helpers>.instance.GetNPCData("WeaponShopNPC").itemsOnSale.Add("Flamethrower");

            weaponShopNPC.transform.GetChild(0).GetComponent<SpriteAnimator>().PlayAnimationLoop("Walk");
            weaponShopNPC.transform.DOMove(npcStartingPos.position, 1.5f).SetEase(Ease.Linear);
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraReset, 0.75f).SetEase(Ease.InOutSine);
            yield return gameTime.WaitForSeconds(1.5f);
            StopCoroutine("SkipCutsceneInput");
            weaponShopNPC.gameObject.SetActive(false);
            yield break;

        }
    }

    /// <summary>
    /// Picks the next goal from progress strings checked in order: GardenBossDefeated,
    /// MuseumBossDefeated, AquariumBossDefeated, AfterEagleBossCutscene, FactoryBossDefeated. The
    /// first missing string wins. It plays that goal's Iris line when Iris is present, sets
    /// seenNextWaypoint and shows the pin through MapCutscene. If all five are present nothing runs
    /// and seenNextWaypoint keeps its value.
    /// </summary>
    IEnumerator NextMeteorShardWaypoint()
    {
        // Before the garden boss there are three cases. InsertedJewel leads to GardenBossPin.
        // Otherwise, with no star item (HaveShuriken false) it leads to CavePin, and with a star
        // item to GardenPin.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("GardenBossDefeated"))
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("InsertedJewel"))
            {
                if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "GardenBossPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                // The jewel case removes the Garden and Cave PinIconActivated strings. The other
                // two cases remove those and the GardenBoss one.
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenPinIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
                seenNextWaypoint = true;
                iconList = new string[] { "GardenBossPin" };
                yield return MapCutscene();
            }
            else if (HaveShuriken() == false)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenBossPinIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenPinIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
                if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "CavePin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                seenNextWaypoint = true;
                iconList = new string[] { "CavePin"};
                yield return MapCutscene();
            }
            else if (HaveShuriken() == true)
            {
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenBossPinIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("GardenPinIconActivated");
                PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("CavePinIconActivated");
                if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
                {
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "GardenPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                    yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                }
                
                seenNextWaypoint = true;
                iconList = new string[] { "GardenPin" };
                yield return MapCutscene();
            }
        }
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "MuseumPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            seenNextWaypoint = true;
            iconList = new string[] { "MuseumPin"};
            yield return MapCutscene();
        }
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumBossDefeated"))
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "AquariumPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            seenNextWaypoint = true;
            iconList = new string[] { "AquariumPin"};
            yield return MapCutscene();
        }
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AfterEagleBossCutscene"))
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "HighwaysPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            seenNextWaypoint = true;
            iconList = new string[] { "HighwaysPin" };
            yield return MapCutscene();
        }
        else if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBossDefeated"))
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("Iris", "FactoryPin", gameObject, PortraitType.LeftPortrait, irisPortrait, "Idle", true));
                yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            seenNextWaypoint = true;
            iconList = new string[] { "FactoryPin" };
            yield return MapCutscene();
        }
    }

    /// <summary>
    /// Returns true when the player holds at least one IronStar, IceStar or FireStar, checked in
    /// that order with early return. A count of zero for all three gives false.
    /// </summary>
    public bool HaveShuriken()
    {
        if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronStar") > 0)
        {
            return true;
        }
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("IceStar") > 0)
        {
            return true;
        }
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("FireStar") > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Places players on this object by player count: one player exactly on it, or two players 0.5
    /// units right and left. Any other count moves no player. Example: with the object at (10, 0,
    /// 5), player 0 goes to (10.5, 0, 5) and player 1 to (9.5, 0, 5). Each moved player re-checks
    /// its ground with CheckCurrentGround(true) after the jump in position.
    /// </summary>
    public void PositionPlayersOnTeleport()
    {
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 1)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position;
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true);
        }
        else if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2)
        {
            PseudoSingleton<PlayersManager>.instance.players[0].transform.position = transform.position + (Vector3.right * 0.5f);
            PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.CheckCurrentGround(true);
            PseudoSingleton<PlayersManager>.instance.players[1].transform.position = transform.position - (Vector3.right * 0.5f);
            PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.CheckCurrentGround(true);
        }
        // When Iris is in the player data, her bot is deactivated, then enabled one unit above
        // this object.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            PseudoSingleton<LevelController>.instance.irisBot.gameObject.SetActive(false);
            PseudoSingleton<LevelController>.instance.EnableIrisBot(transform.position + Vector3.up);
        }
        // Dogs are skipped when currentDogs is null. Each dog copies the first alive player's
        // physics, then shifts one unit right so it does not sit on that player.
        if (PseudoSingleton<LevelController>.instance.currentDogs != null)
        {
            foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
                dog.transform.position += Vector3.right * 1f;
            }
        }
    }
    /// <summary>
    /// Adds the map popup and takes the last entry in currentPopups as the one just added. It
    /// starts that popup's cutscene mode with iconList, so callers must set iconList first. After
    /// 0.2 s it polls every 0.1 s until currentPopups is empty, so it also waits for any other
    /// popup still open. Callers yield on the enumerator directly, which runs it inside their own
    /// coroutine.
    /// </summary>
    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(iconList);

        yield return gameTime.IndependentWaitSeconds(0.2f);
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }
}
