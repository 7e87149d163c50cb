/*
 * An NPC component that walks to points or along paths, faces the nearest player, animates its
 * sprite by name, and runs dialogue, item-gift and meteor-dust offers. It can also turn into an
 * enemy through a scripted cutscene. Several members share state: MoveTo writes myPhysics.delta
 * and pauses while duringInteraction is set, and BasicAnimations reads that delta to choose idle
 * or movement frames. currentSpriteIndex is advanced by BasicAnimations and wrapped in SetSprite.
 * OnEnable must run first, because it caches the transform, physics, trigger position and renderer
 * baseline that the movement and jump code read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(TopdownPhysics))]
public class NPCCharacter : MonoBehaviour
{
	[HideInInspector]
	public TopdownPhysics myPhysics;
	public BoxCollider2D myCollider;
	/// <summary>
	/// Working position for MoveTo: it is read from the transform, advanced by one frame of
	/// movement, then written back.
	/// </summary>
	[HideInInspector]
	public Vector3 myPosition;
	[HideInInspector]
	public Vector3 myScale;
	[HideInInspector]
	public Transform myTransform;
	public float speed = 10f;
	public GameObject questNotificationPrefab;
	/// <summary>
	/// Holds the last notification made by ShowQuestNotification, which DestroyQuestNotification
	/// removes.
	/// </summary>
	protected GameObject questNotificationInstance;
	public bool flipPortrait;
	/// <summary>
	/// When true, LookRight and LookLeft invert the flipX value they would otherwise set.
	/// </summary>
	public bool flippedSpriteOrientation;
	public GameObject interactionTrigger;
	public bool duringInteraction;
	/// <summary>
	/// Trigger's local position captured in OnEnable, restored by
	/// RestoreInteractionTriggerCoroutine.
	/// </summary>
	private Vector3 interactionTriggerOriginalPos;
	public float effectHeight = 1f;
	public GameObject myTargetEnemy;
	/// <summary>
	/// Renderer's local y at enable time; JumpTo resets the hop to this baseline and rises 4 units
	/// above it.
	/// </summary>
	private float originalRenderPos;
	public SpriteRenderer myRenderer;
	public SpriteAnimations myAnimations;
	public SpriteAnimator myAnimator;
	/// <summary>
	/// Frame counter, advanced once per BasicAnimations tick and wrapped to 0 in SetSprite once it
	/// reaches the current list's length.
	/// </summary>
	protected int currentSpriteIndex;
	protected int i;
	public float basicAnimationTime = 0.075f;
	public string movementString = "Walk";
	public string npcName = "TestNPC";
	/// <summary>
	/// Time.time when the NPC first showed zero delta, or 0 while it is moving; 0 doubles as the
	/// "not yet stopped" marker.
	/// </summary>
	private float zeroDeltaTime;
	public bool lookingRight;
	private bool meteorGiven;
	public GameObject portraitPrefab;

	/// <summary>
	/// The coroutine is started by its string name so that StopCoroutine(string) can find and
	/// cancel a running copy, keeping at most one restore in flight.
	/// </summary>
	public void RestoreInteractionTrigger()
	{
		StopCoroutine("RestoreInteractionTriggerCoroutine");
		StartCoroutine("RestoreInteractionTriggerCoroutine");
	}

	/// <summary>
	/// Shows the item message with a jingle, adds one of the item to the player, then waits one
	/// frame and keeps waiting until every popup is closed.
	/// </summary>
	public IEnumerator GiveItem(string itemName)
	{
		string debugText = PseudoSingleton<Helpers>.instance.GetNewItemText(itemName, true);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle, 1f, 1f);
		PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, debugText, false);
		PseudoSingleton<Helpers>.instance.AddPlayerItem(itemName, 1, false, false);
		yield return null;
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		yield break;
	}

	private IEnumerator RestoreInteractionTriggerCoroutine()
	{
		// The trigger is first returned to its original local spot, then shifted 10 units up in
		// world space for about a tenth of a second and brought back; duringInteraction is cleared
		// only after it returns.
		this.interactionTrigger.transform.localPosition = this.interactionTriggerOriginalPos;
		this.interactionTrigger.transform.position += Vector3.up * 10f;
		yield return gameTime.WaitForSeconds(0.100000001490116);
		this.interactionTrigger.transform.position -= Vector3.up * 10f;
		this.duringInteraction = false;
		yield break;
	}

	public void DestroyQuestNotification()
	{
		if (this.questNotificationInstance != null)
		{
			Destroy(this.questNotificationInstance);
		}
	}

	public void ShowQuestNotification(float height = 2.5f)
	{
		// Parented to the animator's transform so it moves with the sprite; height sets the local
		// y offset, 2.5 by default.
		this.questNotificationInstance = UnityEngine.Object.Instantiate<GameObject>(this.questNotificationPrefab, this.myAnimator.transform);
		this.questNotificationInstance.transform.localPosition = new Vector3(0f, height, 0f);
	}

	public virtual void OnEnable()
	{
		this.interactionTriggerOriginalPos = this.interactionTrigger.transform.localPosition;
		this.myPhysics = base.GetComponent<TopdownPhysics>();
		this.myTransform = base.transform;
		if (this.myCollider != null)
		{
			this.myCollider.enabled = true;
		}
		this.originalRenderPos = this.myRenderer.transform.localPosition.y;
	}

	/// <summary>
	/// Each unpaused frame sets delta to the unit direction times speed and moves by delta times
	/// gameTime.deltaTime, until it is within 0.1 units. For example, speed 10 with a 0.02 s frame
	/// moves 0.2 units per frame.
	/// </summary>
	public IEnumerator MoveTo(Vector3 destiny)
	{
		if (destiny.x > this.myTransform.position.x)
		{
			this.LookRight();
		}
		else
		{
			this.LookLeft();
		}
		while (Vector3.Distance(this.myTransform.position, destiny) > 0.1f)
		{
			// While an interaction is running, delta is zeroed so the animation falls back to
			// idle; the NPC turns to the player and checks again every 0.2 s without moving.
			if (this.duringInteraction)
			{
				this.myPhysics.delta = Vector3.zero;
				this.FacePlayer();
				yield return gameTime.WaitForSeconds(0.200000002980232);
			}
			else
			{
				this.myPosition = this.myTransform.position;
				if (destiny.x > this.myTransform.position.x && !this.lookingRight)
				{
					this.LookRight();
				}
				else if (destiny.x < this.myTransform.position.x && this.lookingRight)
				{
					this.LookLeft();
				}
				this.myPhysics.delta = Vector3.Normalize(destiny - this.myTransform.position) * this.speed;
				this.myPosition += this.myPhysics.delta * gameTime.deltaTime;
				this.myTransform.position = this.myPosition;
			}
			yield return null;
		}
		// Zero delta on arrival so BasicAnimations switches to Idle after its 0.2 s grace period.
		this.myPhysics.delta = Vector3.zero;
		yield break;
	}

	/// <summary>
	/// Each MoveTo finishes before the next starts; an empty path ends at once.
	/// </summary>
	public IEnumerator WalkPath(Transform[] path)
	{
		foreach (Transform destination in path)
		{
			yield return base.StartCoroutine(this.MoveTo(destination.position));
		}
		yield break;
	}

	public IEnumerator WaitForTransformation()
	{
		// If the player data already records "<npcName>unsighted", the enemy replaces the NPC at
		// once with no cutscene; otherwise the trigger is hidden and a check runs once a second
		// until no cutscene is active and the NPC is inside the camera view.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.npcName + "unsighted"))
		{
			this.myTargetEnemy.GetComponent<EnemyController>().npcUnsighted = true;
			this.myTargetEnemy.transform.position = this.transform.position;
			this.myTargetEnemy.gameObject.SetActive(true);
			this.gameObject.SetActive(false);
		}
		else
		{
			yield return null;
			this.interactionTrigger.gameObject.SetActive(false);
			while (PlayerInfo.cutscene || !PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(this.transform.position, 0f))
			{
				yield return gameTime.WaitForSeconds(1.0);
			}
			base.StartCoroutine("TransformationCutscene");
		}
		yield break;
	}

	/// <summary>
	/// Marks the NPC as met, waits for any running cutscene, then plays the transformation. The
	/// sequence is a camera pan, ten flashes of 0.1 s each, the effect, and 4.5 s later the enemy
	/// spawns in place. It ends by saving the flag that WaitForTransformation checks and restoring
	/// camera and cutscene mode.
	/// </summary>
	public IEnumerator TransformationCutscene()
	{
		PseudoSingleton<Helpers>.instance.GetNPCData(this.npcName).met = true;
		while (PlayerInfo.cutscene)
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		if (this.myCollider != null)
		{
			this.myCollider.enabled = false;
		}
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		Time.timeScale = 1f;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// The camera target is the NPC position pulled 15 units back on z and passed through
		// ClampPosition before the 1 s pan.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(this.transform.position + Vector3.forward * -15f), 1f, false).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(1.0);
		PseudoSingleton<FmodMusicController>.instance.currentMusicEvent.setParameterValue("unsighted", 1f);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.turnUnsightedAntecipation, 1f, 1f);
		int flashCount = 0;
		while (flashCount < 10)
		{
			this.myAnimator.mySpriteRenderer.material = PseudoSingleton<Lists>.instance.flashMaterial;
			yield return gameTime.WaitForSeconds(0.0500000007450581);
			this.myAnimator.mySpriteRenderer.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
			yield return gameTime.WaitForSeconds(0.0500000007450581);
			flashCount++;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.turnUnsighted, 1f, 1f);
		UnityEngine.Object.Instantiate<GameObject>(PseudoSingleton<Lists>.instance.unsightedTransformationEffect, null).transform.position = this.transform.position + Vector3.up * this.effectHeight;
		yield return gameTime.WaitForSeconds(4.5);
		this.myTargetEnemy.GetComponent<EnemyController>().npcUnsighted = true;
		this.myTargetEnemy.GetComponent<EnemyController>().playSpawnAnimation = true;
		this.myTargetEnemy.transform.position = this.transform.position;
		this.myTargetEnemy.gameObject.SetActive(true);
		this.DisableMyRenderer();
		yield return gameTime.WaitForSeconds(2.0);
		// The flag is written only after the enemy is active, so a reload before this point plays
		// the cutscene again.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(this.npcName + "unsighted");
		yield return gameTime.WaitForSeconds(1.0);
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		this.gameObject.SetActive(false);
		yield break;
	}

	public virtual void DisableMyRenderer()
	{
		this.myAnimator.mySpriteRenderer.enabled = false;
	}

	public virtual void DetectCollision(bool fast = false)
	{
		this.myPhysics.BasicCollision(this.myCollider, 8, true, false, false, false, false, false);
	}

	/// <summary>
	/// Duration is distance divided by desiredSpeed; 10 units at 20 gives 0.5 s. SetUpdate(true)
	/// makes both tweens ignore Time.timeScale, which matches the independent wait.
	/// </summary>
	public IEnumerator JumpTo(Vector3 jumpPosition, float desiredSpeed = 20f)
	{
		float jumpTime = Vector3.Distance(this.myTransform.position, jumpPosition) / desiredSpeed;
		this.myTransform.DOKill(false);
		this.myTransform.DOMove(jumpPosition, jumpTime, false).SetEase(Ease.Linear).SetUpdate(true);
		// Killing earlier tweens and resetting y to the baseline stops an interrupted hop from
		// stacking on a new one.
		this.myRenderer.transform.DOKill(false);
		this.myRenderer.transform.localPosition = new Vector3(this.myRenderer.transform.localPosition.x, this.originalRenderPos, this.myRenderer.transform.localPosition.z);
		// A rise of 4 units over half the time, yoyoed twice, lands the renderer back on the
		// baseline when the move ends.
		this.myRenderer.transform.DOLocalMoveY(this.originalRenderPos + 4f, jumpTime * 0.5f, false).SetEase(Ease.OutSine).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
		yield return this.StartCoroutine(gameTime.IndependentWaitSeconds(jumpTime));
		yield break;
	}

	public virtual IEnumerator BasicAnimations()
	{
		this.myAnimator.StopAllAnimations();
		while (true)
		{
			yield return gameTime.WaitForSeconds(this.basicAnimationTime);
			this.myAnimator.StopAllAnimations();
			if (this.myPhysics.delta.magnitude == 0f)
			{
				if (this.zeroDeltaTime == 0f)
				{
					this.zeroDeltaTime = Time.time;
				}
				// At 0.075 s ticks, the first zero-delta tick records the time; the ticks at +0,
				// +0.075 and +0.15 still show movement frames, and +0.225 shows Idle.
				if (Time.time - this.zeroDeltaTime > 0.2f)
				{
					this.ApplySprite("Idle");
				}
				else
				{
					this.ApplySprite(this.movementString);
				}
			}
			else
			{
				this.zeroDeltaTime = 0f;
				this.ApplySprite(this.movementString);
			}
			this.currentSpriteIndex++;
		}
	}

	public virtual void SetSprite(Sprite[] list)
	{
		// Switching to a shorter list restarts at frame 0 instead of indexing past its end.
		if (this.currentSpriteIndex >= list.Length)
		{
			this.currentSpriteIndex = 0;
		}
		this.myRenderer.sprite = list[this.currentSpriteIndex];
		if (this.myAnimator.myReflex != null)
		{
			this.myAnimator.myReflex.sprite = list[this.currentSpriteIndex];
		}
	}

	/// <summary>
	/// Linear search for the first animation with this name; if none matches, the sprite is left
	/// unchanged.
	/// </summary>
	public virtual void ApplySprite(string animationName)
	{
		for (this.i = 0; this.i < this.myAnimations.animationList.Length; this.i++)
		{
			if (this.myAnimations.animationList[this.i].animationName == animationName)
			{
				this.SetSprite(this.myAnimations.animationList[this.i].sprites);
				return;
			}
		}
	}

	public IEnumerator FollowPlayerWithEye()
	{
		yield return gameTime.WaitForSeconds(0.100000001490116);
		// Reparents to the LevelController's parent and resets scale to one, then turns toward the
		// player every 0.3 s without end.
		this.myTransform.parent = PseudoSingleton<LevelController>.instance.transform.parent;
		this.myTransform.localScale = Vector3.one;
		while (true)
		{
			this.FacePlayer();
			yield return gameTime.WaitForSeconds(0.300000011920929);
		}
	}

	public virtual void FacePlayer()
	{
		// With no nearest player, facing is unchanged; a player at exactly the same x makes the
		// NPC look left.
		PlayerInfo playerInfo = PseudoSingleton<PlayersManager>.instance.nearestPlayer(base.transform.position);
		if (playerInfo != null)
		{
			if (playerInfo.transform.position.x > base.transform.position.x)
			{
				this.LookRight();
			}
			else
			{
				this.LookLeft();
			}
		}
	}

	public virtual void LookRight()
	{
		this.lookingRight = true;
		this.myAnimator.mySpriteRenderer.flipX = false;
		if (this.flippedSpriteOrientation)
		{
			this.myAnimator.mySpriteRenderer.flipX = !this.myAnimator.mySpriteRenderer.flipX;
		}
	}

	public virtual void LookLeft()
	{
		this.lookingRight = false;
		this.myAnimator.mySpriteRenderer.flipX = true;
		if (this.flippedSpriteOrientation)
		{
			this.myAnimator.mySpriteRenderer.flipX = !this.myAnimator.mySpriteRenderer.flipX;
		}
	}

	public IEnumerator CloseDialogue()
	{
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		this.UnpauseGame();
		yield break;
	}

	/// <summary>
	/// Runs only when no popups remain. It unsubscribes itself from popupClosedDelegate, then
	/// unpauses, ends cutscene state and reactivates the input popup object.
	/// </summary>
	public virtual void UnpauseGame()
	{
		if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
		{
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
			PseudoSingleton<PopupManager>.instance.popupClosedDelegate = (PopupManager.VoidDelegate)Delegate.Remove(PseudoSingleton<PopupManager>.instance.popupClosedDelegate, new PopupManager.VoidDelegate(this.UnpauseGame));
			gameTime.unpauseGame();
			PlayerInfo.cutscene = false;
			IngameInputPopupManager.instance.activateObject(true);
		}
	}

	public void Goodbye()
	{
		base.StartCoroutine("CloseDialogue");
	}

	/// <summary>
	/// The confirmation popup names "MeteorDustGiven" as its callback on this GameObject, and the
	/// text shows the player's current MeteorDust count. After all popups close and a short wait,
	/// the game is unpaused here only if that callback did not run.
	/// </summary>
	public IEnumerator OfferMeteor()
	{
		// Reset so an acceptance from an earlier offer does not suppress the unpause.
		this.meteorGiven = false;
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		string debugText = TranslationSystem.FindTerm("Terms", "GiveMeteorDust", false);
		debugText = debugText + "\n" + TranslationSystem.FindTerm("Terms", "YouHave", false);
		debugText = debugText + " [meteorDustIcon] x" + PseudoSingleton<Helpers>.instance.NumberWithZero(PseudoSingleton<Helpers>.instance.PlayerHaveItem("MeteorDust"));
		PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "MeteorDustGiven", debugText, false, false, null, true, "");
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		yield return gameTime.WaitForSeconds(0.100000001490116);
		if (!this.meteorGiven)
		{
			this.UnpauseGame();
		}
		yield break;
	}

	public void MeteorDustGiven()
	{
		this.meteorGiven = true;
		base.StartCoroutine(this.MeteorDustGivenCoroutine());
	}

	/// <summary>
	/// The base version only waits one frame; subclasses override it to react to the gift.
	/// </summary>
	public virtual IEnumerator MeteorDustGivenCoroutine()
	{
		yield return null;
	}

	public virtual IEnumerator Dialogue(string dialogueID)
	{
		PlayerInfo.cutscene = true;
		// The portrait goes on the side opposite the facing: an NPC looking right gets
		// LeftPortrait.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (this.lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(this.transform.position));
		yield return base.StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(this.npcName, dialogueID, this.gameObject, currentPortraitDirection, this.portraitPrefab, "Idle", true, this.flipPortrait, false, "", 0));
		yield break;
	}
}
