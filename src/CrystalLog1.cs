/*
 * Runs a dialogue cutscene when the player interacts with a crystal object. Interaction moves the
 * trigger out of reach and starts MapTerminalCoroutine. That coroutine plays fixed "CrystalLog"
 * lines, and when player data holds "Iris" but not "ReadCrystalLog" it adds Iris and Alma lines,
 * with a darkened overlay and backstory music around the crystal's lines. FadeOut and FadeIn step
 * fadeSprite's alpha between 0 and 0.6 for that overlay. At the end it records "ReadCrystalLog",
 * so the Iris lines play only on the first reading with "Iris" present, then restores music,
 * camera and cutscene state and puts the trigger back.
 */
using System.Collections;
using UnityEngine;

public class CrystalLog1 : MonoBehaviour
{
	public void Interaction(PlayerInfo targetPlayer)
	{
		targetPlayer.myCharacter.nearNPC = false;
		// Lifts the trigger 355 units so it cannot fire again mid-cutscene; the final step of the
		// coroutine subtracts the same amount, so the two offsets must stay equal.
		this.interactionTrigger.transform.position += Vector3.up * 355f;
		// The coroutine is started by its string name, so the method must keep exactly this name.
		base.StartCoroutine("MapTerminalCoroutine");
	}

	private IEnumerator MapTerminalCoroutine()
	{
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Resets the time scale to the default so the dialogue plays at normal speed, whatever it
		// was before.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		// Decides whether the crystal's lines get the darkened overlay and box close/reopen around
		// them; set only by the Iris check below.
		bool showCrystalPortrait = false;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		// Crystal and Crystal2 pass a null portrait, so the voice-only portrait set here is used
		// for them.
		PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = this.crystalPortrait;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal", base.gameObject, PortraitType.LeftPortrait, null, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal2", base.gameObject, PortraitType.LeftPortrait, null, "Idle", true, false, false, "", 0));
		// The same check is repeated twice later; "ReadCrystalLog" is added only after the last
		// one, so all three agree within a single run.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
		{
			PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
			// If the backstory flag is already set, the plain lines play; otherwise the flag is
			// added first and the "Alt" lines play, so later readings take the plain lines.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("IrisToldBackstory"))
			{
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Alma", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
			}
			else
			{
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("IrisToldBackstory");
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "IrisAlt", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Surprised", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "AlmaAlt", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", true, false, false, "", 0));
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "IrisAlt2", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
			}
			showCrystalPortrait = true;
		}
		else
		{
			// Without the Iris branch the crystal's later lines, Crystal3 to Crystal9, receive a
			// null portrait.
			this.crystalPortrait = null;
			showCrystalPortrait = false;
		}
		// The box is closed before the fade and reopened after it, so the overlay changes with no
		// box on screen; music stopped above restarts here with the backstory event.
		if (showCrystalPortrait)
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return this.FadeOut();
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			PseudoSingleton<FmodMusicController>.instance.PlayMusic(this.irisBackstoryMusic);
		}
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal3", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Sad", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal4", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Annoyed", true, false, false, "", 0));
		// Clears the overlay again before the Iris lines, which happen only when the same flag was
		// true.
		if (showCrystalPortrait)
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return this.FadeIn();
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris3", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris4", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Cry", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Alma2", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Alma3", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris5", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Angry", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris6", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
		}
		// Darkens again for Crystal5 to Crystal9, mirroring the earlier fade-out.
		if (showCrystalPortrait)
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return this.FadeOut();
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		}
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal5", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Sad", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal6", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Idle", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal7", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Sad", true, false, false, "", 0));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal8", base.gameObject, PortraitType.RightPortrait, this.crystalPortrait, "Happy", true, false, false, "", 0));
		// Crystal9 passes a null portrait, so it relies on this voice-only portrait instead.
		PseudoSingleton<DialogueSystem>.instance.voiceOnlyPortrait = this.crystalPortrait;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Crystal9", base.gameObject, PortraitType.RightPortrait, null, "Happy", true, false, false, "", 0));
		if (showCrystalPortrait)
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return this.FadeIn();
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
		{
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris7", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Sad", true, false, false, "", 0));
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Alma4", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			// Alma5 plays only if neither room has been seen and "FactoryBossCrystalCollected" is
			// absent; any one of them skips it.
			if (!PseudoSingleton<Helpers>.instance.SeenRoom("ToyRoomEntrance") && !PseudoSingleton<Helpers>.instance.SeenRoom("IndustriesVillage") && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryBossCrystalCollected"))
			{
				yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Alma5", base.gameObject, PortraitType.RightPortrait, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", true, false, false, "", 0));
			}
			yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("CrystalLog", "Iris8", base.gameObject, PortraitType.LeftPortrait, PseudoSingleton<Lists>.instance.irisPortrait, "Idle", true, false, false, "", 0));
		}
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// Guarded so repeat readings do not add duplicate entries.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ReadCrystalLog"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ReadCrystalLog");
		}
		// Restores room music, hands the camera back and leaves cutscene mode before re-enabling
		// the trigger, the reverse of the setup order.
		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		this.interactionTrigger.transform.position -= Vector3.up * 355f;
		yield break;
	}

	/// <summary>
	/// Raises alpha by 0.05 per frame until it reaches 0.6, then snaps to exactly 0.6; from 0 that
	/// is about 12 frames. The step is per frame, not per second, so the fade lasts longer at lower
	/// frame rates.
	/// </summary>
	public IEnumerator FadeOut()
	{
		while (this.fadeSprite.color.a < 0.6f)
		{
			SpriteRenderer spriteRenderer = this.fadeSprite;
			spriteRenderer.color += new Color(0f, 0f, 0f, 0.05f);
			yield return null;
		}
		// Also forces the colour to black, so any tint on the sprite is replaced.
		this.fadeSprite.color = new Color(0f, 0f, 0f, 0.6f);
		yield break;
	}

	/// <summary>
	/// Lowers alpha by 0.05 per frame until it is 0 or below, then sets exact transparent black;
	/// from 0.6 about 12 frames. If alpha is already 0 it only sets the final colour.
	/// </summary>
	public IEnumerator FadeIn()
	{
		while (this.fadeSprite.color.a > 0f)
		{
			SpriteRenderer spriteRenderer = this.fadeSprite;
			spriteRenderer.color -= new Color(0f, 0f, 0f, 0.05f);
			yield return null;
		}
		this.fadeSprite.color = new Color(0f, 0f, 0f, 0f);
		yield break;
	}

	/// <summary>
	/// Moved up by 355 when the cutscene starts and back down when it ends.
	/// </summary>
	public GameObject interactionTrigger;

	/// <summary>
	/// Portrait for the crystal's lines; the coroutine can set this field to null.
	/// </summary>
	public GameObject crystalPortrait;

	/// <summary>
	/// Full-screen overlay whose alpha FadeOut and FadeIn change; it is assumed to start at alpha
	/// 0.
	/// </summary>
	public SpriteRenderer fadeSprite;

	/// <summary>
	/// FMOD event path passed to PlayMusic when the darkened backstory section starts.
	/// </summary>
	[FMODUnity.EventRef]
	public string irisBackstoryMusic;
}
