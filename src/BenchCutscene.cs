/*
 * Plays a one-time bench cutscene once the player holds at least four MeteorShard items and has
 * not yet seen it. Start either hides the object or shows its effect, depending on the item count
 * and the saved "SeenBenchCutscene" string. Interaction starts MapTerminalCoroutine and lifts the
 * interaction trigger 355 units out of the way. The coroutine runs dialogue, fades, the
 * benchCutscene object and music changes in a fixed order. It then lowers the trigger back and
 * deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class BenchCutscene : MonoBehaviour
{
	public GameObject effect;
	public GameObject benchCutscene;
	public GameObject interactionTrigger;
    [EventRef]
    public string gardenDayAmbiance;
    [EventRef]
    public string dramaticMusic;
    public GameObject poste;
    public GameObject raquelPortrait;


    /// <summary>
    /// The two conditions are exact complements, so each Start runs exactly one branch. With 3
    /// shards or the seen flag present, the object is disabled. With 4 or more shards and no flag,
    /// only the effect is turned on.
    /// </summary>
    void Start()
    {
        if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") < 4 || PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenBenchCutscene"))
        {
            this.gameObject.SetActive(false);
        }
        if (PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorShard") >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("SeenBenchCutscene"))
        {
            effect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The 355-unit lift is undone at the end of MapTerminalCoroutine, so the trigger stays out of
    /// reach while the cutscene runs. The coroutine is started by its string name, so renaming the
    /// method breaks this call without a compile error.
    /// </summary>
    public void Interaction(PlayerInfo targetPlayer)
    {
        StartCoroutine("MapTerminalCoroutine");

        interactionTrigger.transform.position += Vector3.up * 355;
    }

    IEnumerator MapTerminalCoroutine()
    {
        // The seen flag is saved before anything else, so a later Start hides this object even if
        // this run is cut short.
        PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("SeenBenchCutscene");
        effect.gameObject.SetActive(false);
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        // The time scale is reset to its default so the gameTime waits below run at normal speed.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        yield return gameTime.WaitForSeconds(0.5f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Alma", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
        yield return PseudoSingleton<CutsceneController>.instance.FadeOut();
        yield return gameTime.WaitForSeconds(0.25f);
        // poste stays hidden from this fade-out until the fade-in below, so it is off screen for
        // the whole middle section of the scene.
        poste.gameObject.SetActive(false);
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(dramaticMusic);
        AudioController.Play(gardenDayAmbiance, 1, 1);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Alma2", gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return PseudoSingleton<CutsceneController>.instance.PlayCutscene(benchCutscene, false, false, false, false, false, false);
        // After the bench cutscene returns, the fade sprite is forced visible and solid black, so
        // the Raquel dialogue plays over a dark screen until FadeIn.
        PseudoSingleton<CutsceneController>.instance.fadeSprite.enabled = true;
        PseudoSingleton<CutsceneController>.instance.fadeSprite.color = Color.black;
        yield return gameTime.WaitForSeconds(0.25f);
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        // This is assigned before the Raquel line so that ShowDialogue, which gets a null portrait
        // here, can use raquelPortrait.
        PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = raquelPortrait;
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Raquel", gameObject, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        yield return gameTime.WaitForSeconds(0.5f);
        PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
        // gardenDayAmbiance is stopped here because it was started directly through
        // AudioController, not through the music controller.
        AudioController.Stop(gardenDayAmbiance);
        poste.gameObject.SetActive(true);
        yield return PseudoSingleton<CutsceneController>.instance.FadeIn();
        yield return gameTime.WaitForSeconds(0.5f);
        PseudoSingleton<FmodMusicController>.instance.PlayRoomAmbiance();
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

        // The Iris line plays only when the save data has the string "Iris"; the two Alma lines
        // after it always play.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
        {
            yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Iris", gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Unhappy", true, false, false, "", 0));
        }

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Alma3", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true, false, false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("BenchCutscene", "Alma4", gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Confused", true, false, false, "", 0));

        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
        yield return gameTime.WaitForSeconds(0.1f);
        // This undoes the +355 from Interaction, putting the trigger back where it started.
        interactionTrigger.transform.position -= Vector3.up * 355;
        this.gameObject.SetActive(false);
        // Deactivating the object ends this coroutine, but no yield follows, so this call still
        // runs in the same step.
        PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
    }
}
