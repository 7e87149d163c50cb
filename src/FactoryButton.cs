/*
 * Implements a pressure button that layer 10 bodies can only half-press and layer 21 bodies press
 * fully. Contact counters make the animations change only on the first entry and the last exit. A
 * full press on a non-temporary button is permanent: it sets pressedByMecha, disables the platform
 * collider and saves "Button" plus the object name and scene name. A temporary button only sets
 * temporaryPressed and releases when the last layer 21 body leaves. The first layer 10 contact can
 * also start a one-time dialogue tutorial.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class FactoryButton : MonoBehaviour
{
	public bool temporary;

	/// <summary>
	/// Counts layer 10 bodies currently touching the button.
	/// </summary>
	private int numberOfCollisions;

	public ElevatedGround myPlatform;

	public bool pressedByMecha;

	public GameObject fairyBotPortrait;

	/// <summary>
	/// Counts layer 21 contacts; it is decremented only on temporary buttons.
	/// </summary>
	public int numberOfBigCollisions;

	public bool temporaryPressed;

	public bool dontRegisterData;

	private bool startedButtonTutorial;

    /// <summary>
    /// A saved press is restored without animation or saving again. Unparenting keeps the
    /// platform's world position but stops it following this transform.
    /// </summary>
    public void Start()
    {
		if (DataRegistered())
		{
			ButtonPressed();
		}
        myPlatform.transform.parent = null;
    }

    public void ButtonPressed()
	{
		GetComponent<SpriteAnimator>().PlayAnimationLoop("PressIdle");
		pressedByMecha = true;
		myPlatform.GetComponent<ElevatedGround>().GetComponent<BoxCollider2D>().enabled = false;
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Once permanently pressed, the button ignores every contact, so both counters stop
		// changing.
		if (pressedByMecha)
		{
			return;
		}
		if (collision.gameObject.layer == 10)
		{
			numberOfCollisions++;
			// Only the first layer 10 body plays the half-press. Example: two bodies enter, so the
			// count goes 1 (animation and sound), then 2 (nothing).
			if (numberOfCollisions == 1 && !temporaryPressed)
			{
				SlightlyPressedAnimation();
				// The sound plays only while the button's renderer is visible to a camera; the
				// same check is used for each button sound below.
				if (GetComponent<SpriteAnimator>().mySpriteRenderer != null && GetComponent<SpriteAnimator>().mySpriteRenderer.isVisible)
				{
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.mechaButtonFailSound);
                }
			}
			// The tutorial starts only when enemiesActivatingMusic is empty and the button is not
			// held down temporarily; startedButtonTutorial limits it to once per instance.
			if (!startedButtonTutorial && PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count == 0 && !temporaryPressed)
			{
				startedButtonTutorial = true;
				StartCoroutine("ButtonTutorial");
			}
		}
		if (collision.gameObject.layer != 21)
		{
			return;
		}
		numberOfBigCollisions++;
		// The first layer 21 contact gives a full press; further ones only raise the count.
		if (numberOfBigCollisions == 1)
		{
			PressedByMecha();
			if (GetComponent<SpriteAnimator>().mySpriteRenderer != null && GetComponent<SpriteAnimator>().mySpriteRenderer.isVisible)
			{
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.mechaButtonPressSound);
            }
		}
	}

	private IEnumerator ButtonTutorial()
	{
		yield return gameTime.WaitForSeconds(0.5f);
		// The tutorial needs the Iris flag and plays once per save, because its own flag is added
		// before the dialogue starts.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Iris"))
		{
			yield break;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FactoryButtonTutorial"))
		{
			yield break;
		}
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("FactoryButtonTutorial");
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		// Sets timeScale to 1 directly, unlike the other cutscenes, which use gameTime's
		// defaultTimeScale.
		Time.timeScale = 1f;
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(base.transform.position + Vector3.forward * -15f, 0.5f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.5f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue("IrisTutorials", "FactoryButtonTutorial", base.gameObject, PortraitType.LeftPortrait, fairyBotPortrait, "Idle", true, flipPortrait: false, terminalDialogue: false, "", 0));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		yield return gameTime.WaitForSeconds(0.5f);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
	}

	public void PressedByMecha()
	{
		if (temporary)
		{
			temporaryPressed = true;
		}
		else
		{
			pressedByMecha = true;
			RegisterData();
		}
		// Both kinds of full press disable the platform collider; ReturnToDefaultPosition enables
		// it again.
		myPlatform.GetComponent<ElevatedGround>().GetComponent<BoxCollider2D>().enabled = false;
		GetComponent<SpriteAnimator>().PlayAnimationOnce("FullPress");
	}

	public void RegisterData()
	{
		if (!dontRegisterData)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("Button" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
		}
	}

	public bool DataRegistered()
	{
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("Button" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
		{
			return true;
		}
		return false;
	}

	public void OnCollisionExit2D(Collision2D collision)
	{
		if (pressedByMecha)
		{
			return;
		}
		if (collision.gameObject.layer == 10)
		{
            numberOfCollisions--;
            // The button resets only when the last layer 10 body leaves and it is not held down
            // temporarily.
            if (numberOfCollisions == 0 && !temporaryPressed)
            {
                ReturnToDefaultPosition();
                if (GetComponent<SpriteAnimator>().mySpriteRenderer != null && GetComponent<SpriteAnimator>().mySpriteRenderer.isVisible)
                {
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.mechaButtonFailSound);
                }
            }
        }
		// Only temporary buttons count layer 21 exits; a permanent press has already returned
		// early above.
		if (temporary && collision.gameObject.layer == 21)
		{
			numberOfBigCollisions--;
			// When the count reaches 0, the temporary hold is cleared, so a later layer 10 contact
			// can half-press the button again.
			if (numberOfBigCollisions == 0)
			{
				temporaryPressed = false;
				ReturnToDefaultPosition();
				if (GetComponent<SpriteAnimator>().mySpriteRenderer != null && GetComponent<SpriteAnimator>().mySpriteRenderer.isVisible)
				{
                    AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.mechaButtonFailSound);
                }
			}
		}
	}

	public void SlightlyPressedAnimation()
	{
		GetComponent<SpriteAnimator>().PlayAnimationOnce("SlightlyPressed");
	}

	public void ReturnToDefaultPosition()
	{
		myPlatform.GetComponent<ElevatedGround>().GetComponent<BoxCollider2D>().enabled = true;
		GetComponent<SpriteAnimator>().PlayAnimationOnce("ReturnToDefault");
	}
}
