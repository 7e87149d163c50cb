/*
 * Runs the one-time meteor weapon crafting sequence at a furnace. An interaction starts a
 * coroutine that shows a popup, plays a cutscene and announces the blade or axe. It then records
 * the crafting in the player's data strings and plays dialogue that depends on whether the Olga
 * NPC is active and whether "Iris" is among those strings. Two map-popup coroutines are awaited
 * along the way, each adding a map popup and waiting until the popup list is empty. OnEnable hides
 * the furnace once "CraftedMeteorWeapon" is recorded, and the sequence ends with an equip tutorial
 * that stays up until a meteor weapon is equipped.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Furnace : MonoBehaviour
{
    /// <summary>
    /// Popup added at the very start of the sequence; the coroutine only continues once the popup
    /// manager holds no popups at all.
    /// </summary>
    public GameObject meteorWeaponPopup;
    /// <summary>
    /// Its GameObject is deactivated after the final map cutscene, so the furnace cannot be
    /// interacted with again while this object stays active.
    /// </summary>
    public InteractionTrigger myInteractionTrigger;
    public GameObject swordCutscene;
    /// <summary>
    /// Must have an OlgaNPC component; whether it is active in the hierarchy decides which dialogue
    /// branch plays.
    /// </summary>
    public GameObject olgaNPC;

    /// <summary>
    /// Starts the coroutine by its string name, so renaming FurnaceCoroutine breaks this lookup
    /// without a compile error.
    /// </summary>
    public void Interaction(PlayerInfo targetPlayer)
    {
        this.StartCoroutine("FurnaceCoroutine");
    }

    public void OnEnable()
    {
        // Checked on every enable, so once the coroutine has added the flag, the furnace disables
        // itself the next time it is enabled.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("CraftedMeteorWeapon"))
        {
            this.gameObject.SetActive(false);
        }
    }

    public IEnumerator FurnaceCoroutine()
    {
        // Cutscene mode, stopped players and a time scale of 1 are applied here and again after
        // each popup wait, so every following step starts from that state.
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1f;
        PseudoSingleton<PopupManager>.instance.AddPopup(this.meteorWeaponPopup, this.gameObject);
        // Waits for every popup to close, not only the one just added.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }
        // Music and ambiance stop before the cutscene; room music is resumed only after the
        // announcement popup is dismissed.
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1f;
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(this.swordCutscene, false, true, false, false, true, false);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
        // A count of one or more picks the blade message; any other count, for example 0, shows
        // the axe message.
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorBlade") >= 1)
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "GotCorruptedBlade", false) + "\n" + TranslationSystem.FindTerm("Terms", "DefeatDarkCreatures", false), false);
        }
        else
        {
            PseudoSingleton<PopupManager>.instance.MessagePopup(this.gameObject, TranslationSystem.FindTerm("Terms", "GotCorruptedAxe", false) + "\n" + TranslationSystem.FindTerm("Terms", "DefeatDarkCreatures", false), false);
        }
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return null;
        }
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        Time.timeScale = 1f;
        // The flag is written before the dialogue and map cutscenes, so it is already saved in the
        // player data even if the sequence is cut short after this point.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraftedMeteorWeapon");
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("OlgaForgeIconActivated");
        yield return gameTime.WaitForSeconds(0.5f);
        // Olga's branch moves the camera to her and plays her dialogue; the other branch uses Alma
        // or Iris alone without moving the camera.
        if (this.olgaNPC.gameObject.activeInHierarchy)
        {
            // Scripted camera movement stays on through all dialogue and both map cutscenes and is
            // only cleared just before cutscene mode ends.
            PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
            // Saved so the Iris sub-branch can move the camera back; the other sub-branch leaves
            // it on Olga.
            Vector3 oldPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
            // Target is Olga's position shifted 15 units along negative z, passed through
            // ClampPosition; the 0.5 second tween matches the wait that follows.
            PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(this.olgaNPC.transform.position + Vector3.forward * -15f), 0.5f, false).SetEase(Ease.OutQuad);
            yield return gameTime.WaitForSeconds(0.5f);
            // Marks Olga as busy for the whole dialogue and faces her toward the player; it is
            // reset only after the last dialogue block of this branch.
            this.olgaNPC.GetComponent<OlgaNPC>().duringInteraction = true;
            this.olgaNPC.GetComponent<OlgaNPC>().FacePlayer();

            // Each dialogue block opens the box at the furnace's position, shows its lines in
            // order and closes the box before any map cutscene runs.
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Olga", this.gameObject, PortraitType.LeftPortrait, this.olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Surprised", true, false, false, "", 0));
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Olga2", this.gameObject, PortraitType.LeftPortrait, this.olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Idle", true, false, false, "", 0));
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // The dark monster map is shown between Olga's first and second dialogue blocks.
            yield return this.DarkMonsterMapCutscene();

            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
            
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Olga3", this.gameObject, PortraitType.LeftPortrait, this.olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Idle", true, false, false, "", 0));
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Alma", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
            yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());

            // With Iris present the camera returns to its saved position before Iris and Alma
            // speak; otherwise Olga speaks again and Alma replies.
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(oldPosition), 0.5f, false).SetEase(Ease.OutQuad);
                
                yield return gameTime.WaitForSeconds(0.5f);
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Iris", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Alma2", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            else
            {
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Olga4", this.gameObject, PortraitType.LeftPortrait, this.olgaNPC.GetComponent<OlgaNPC>().portraitPrefab, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeOlga", "Alma2", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            this.olgaNPC.GetComponent<OlgaNPC>().duringInteraction = false;
        }
        else
        {
            // Without Olga and without Iris, the dark monster map comes first and Alma speaks
            // afterwards; with Iris, her dialogue is split around the map.
            if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
            {
                yield return this.DarkMonsterMapCutscene();

                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeAlma", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
            else
            {
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris2", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "DoubtFlip", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Alma", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris3", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Alma2", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris4", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
                
                yield return this.DarkMonsterMapCutscene();
                
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris5", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Alma3", this.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CorruptedBladeIris", "Iris6", this.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
                yield return this.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
            }
        }
        // Every branch ends with the crater tower map cutscene before control is restored.
        yield return this.MapCutscene();

        // Camera control and normal play return only after all dialogue and maps have finished.
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        Time.timeScale = 1f;
        this.myInteractionTrigger.gameObject.SetActive(false);
        // The tutorial is shown with 12f as its second argument and is hidden explicitly once a
        // weapon is equipped.
        PseudoSingleton<TutorialController>.instance.ShowTutorial("EquipWeaponTutorial", 12f, false);

        // Polls every 0.2 seconds through gameTime until either MeteorBlade or MeteorAxe is
        // equipped; if neither ever is, the coroutine keeps waiting and the tutorial stays.
        while (!PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("MeteorBlade") && !PseudoSingleton<Helpers>.instance.PlayerHaveWeaponEquipped("MeteorAxe"))
        {
            yield return gameTime.WaitForSeconds(0.2f);
        }

        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        yield break;
    }

    /// <summary>
    /// Opens the map popup in its dark monster mode and returns once every popup has closed,
    /// waiting through gameTime.IndependentWaitSeconds instead of WaitForSeconds.
    /// </summary>
    IEnumerator DarkMonsterMapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        // Treats the last entry of currentPopups as the map just added and gets its
        // MapPopupController from it.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().DarkMonsterCutscene();
        //Goes to Dark Monster Pin
        yield return gameTime.IndependentWaitSeconds(0.2f);
        // Polls every 0.1 seconds and finishes only when no popups remain, including any opened by
        // the map itself.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }

    /// <summary>
    /// Same pattern as the dark monster map, but the map enters cutscene mode with the single pin
    /// "CraterTowerPin".
    /// </summary>
    public IEnumerator MapCutscene()
    {
        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.mapPopup, gameObject);
        // The pin list holds one id; the map controller receives it as a string array.
        PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<MapPopupController>().EnterCutsceneMode(new string[] { "CraterTowerPin" });
        yield return gameTime.IndependentWaitSeconds(0.2f);
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.1f);
        }
    }
}
