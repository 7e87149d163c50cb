/*
 * Drives a shopkeeper NPC whose remaining time, read from Helpers by npcName, sets its behaviour
 * phase: it wanders between three idle points, lies at nearDeathPosition once fewer than 24 hours
 * remain, and runs a transformation cutscene once time reaches zero. OnEnable picks the starting
 * phase and launches NPCBehaviour, which checks nearDeath and timesUp again between moves and
 * waits. Interaction starts, by coroutine name, either the near-death line or ShopInteraction.
 * CopyChip charges 1000 money for a chip chosen in a CopyChipPopup and stages a cutscene with the
 * spiders array, and meteor dust adds hours and affinity. The shared duringInteraction flag is set
 * by Interaction and cleared by UnpauseGame only when no popup is open, and while it is set the
 * idle timer stops.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HarpieNPC : StoreNPC
{
	/// <summary>
	/// Wander targets picked in NPCBehaviour. At idlePosition1 the NPC faces left, at idlePosition2
	/// it faces right, and at idlePosition3 IdleCoroutine sets no facing.
	/// </summary>
	public Transform idlePosition1;

	public Transform idlePosition2;

	public Transform idlePosition3;

	/// <summary>
	/// Spot used while near death or out of time. ShopInteraction and NearDeathDialogue skip
	/// FacePlayer when the NPC is within 0.3 units of it.
	/// </summary>
	public Transform nearDeathPosition;

	/// <summary>
	/// Prefab handed to PopupManager.AddPopup by CopyChip. Its instance must carry a CopyChipPopup
	/// component, which CopyChip fetches right after adding it.
	/// </summary>
	public GameObject copyChipPopup;

	/// <summary>
	/// Played when the smoke starts, replayed twice during it and stopped when it ends.
	/// </summary>
	[FMODUnity.EventRef]
	public string goodCraftStart;

	[FMODUnity.EventRef]
	public string goodCraftEnding;

	[FMODUnity.EventRef]
	public string enemyAppearSound;

	/// <summary>
	/// Both start null. NPCBehaviour's do-while rerolls until nextPosition differs from
	/// lastPosition, so two walks in a row never target the same point.
	/// </summary>
	private Transform nextPosition;

	private Transform lastPosition;

	/// <summary>
	/// Facing to apply on arrival, set together with nextPosition.
	/// </summary>
	private bool lookRightNext;

	/// <summary>
	/// Set true by both no-chips branches of ShopInteraction.
	/// </summary>
	public bool angryAtAlma;

	/// <summary>
	/// Camera target while the spiders are called.
	/// </summary>
	public Transform spidersCameraPos;

	/// <summary>
	/// Held only on this component, not in player data. Once it is true, or once dataStrings holds
	/// AlreadyCopiedAChip, CopyChip skips the disclaimer lines.
	/// </summary>
	public bool seenDisclaimer;

	/// <summary>
	/// Helper NPCs that are deactivated or escape when time is up, and that act in the copy
	/// cutscene. Each needs a myAnimator with a SpriteRenderer and a myShadow, because CopyChip
	/// toggles both.
	/// </summary>
	public RandomNPCObject[] spiders;

	/// <summary>
	/// Shown while the spiders are hidden, for up to 2.5 seconds of crafting.
	/// </summary>
	public GameObject smokeAnimation;

	/// <summary>
	/// Shown after the smoke. Each child with a SpriteRenderer is repainted with the copied chip's
	/// icon and colour.
	/// </summary>
	public GameObject chipReward;

	[FMODUnity.EventRef]
	public string throwChipSound;

	/// <summary>
	/// Group thrown from one unit above the NPC to chipThrowPosition.
	/// </summary>
	public GameObject chipThrow;

	public Transform chipThrowPosition;

	/// <summary>
	/// Portrait used for the spiders' line, shown under the name "SpiderNPC".
	/// </summary>
	public GameObject spidersPortrait;

	/// <summary>
	/// Camera target and arrow, used only after the first copy ever, during the ComputerHint line.
	/// </summary>
	public GameObject chipScreenPos;

	public GameObject computerArrow;

	/// <summary>
	/// Picks the phase to resume from. When time is up, the spiders are deactivated, the NPC is
	/// placed at nearDeathPosition, and WaitForTransformation runs instead of NPCBehaviour.
	/// Otherwise NPCBehaviour runs, starting from the near-death pose if fewer than 24 hours
	/// remain. The string form of StopCoroutine only stops a coroutine that was started by that
	/// same name.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		StopCoroutine("FollowPlayerWithEye");
		// When timesUp returns true it also disables interactionTrigger, so the NPC cannot be
		// talked to in this branch.
		if (timesUp())
		{
			foreach (RandomNPCObject spider in spiders)
			{
				spider.gameObject.SetActive(false);
			}
			// The NPC ends up at nearDeathPosition whether or not dataStrings holds npcName +
			// "unsighted".
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(npcName + "unsighted"))
			{
				base.transform.position = nearDeathPosition.transform.position;
			}
			else
			{
				base.transform.position = nearDeathPosition.position;
			}
			myAnimator.PlayAnimationLoop("NearDeath");
			LookLeft();
			StartCoroutine(WaitForTransformation());
		}
		else
		{
			if (nearDeath())
			{
				myAnimator.PlayAnimationLoop("NearDeath");
				LookLeft();
				base.transform.position = nearDeathPosition.transform.position;
			}
			StartCoroutine(NPCBehaviour());
		}
	}

	/// <summary>
	/// A state loop for the life of the enabled object. The NPC wanders while 24 or more hours
	/// remain and waits in the near-death pose below that. It leaves the loop only when time
	/// reaches zero, then runs the spiders' escape and TransformationCutscene. Zero is below 24, so
	/// timesUp implies nearDeath, and each near-death check here also excludes timesUp. State is
	/// read again after every move and every one-second wait, so added hours take effect within
	/// about a second.
	/// </summary>
	private IEnumerator NPCBehaviour()
	{
		while (true)
        {
			if (!timesUp() && !nearDeath())
			{
				yield return null;
				while (!timesUp() && !nearDeath())
				{

					myAnimator.PlayAnimationLoop("Idle");
					// Random.Range with ints excludes the upper bound, so each round has 1 or 2
					// walks.
					int numberOfTimes = Random.Range(1, 3);
					for (int i = 0; i < numberOfTimes; i++)
					{
						// Each else-if draws a fresh number. The odds are 1/3 for idlePosition1,
						// 2/9 for idlePosition2, 4/27 for idlePosition3, and 8/27 that no branch
						// matches. With no match, nextPosition still equals lastPosition (both are
						// null on the very first pass), so the loop rolls again.
						do
						{
							if (Random.Range(0, 3) == 0)
							{
								nextPosition = idlePosition1;
								lookRightNext = false;
							}
							else if (Random.Range(0, 3) == 1)
							{
								nextPosition = idlePosition2;
								lookRightNext = true;
							}
							else if (Random.Range(0, 3) == 2)
							{
								nextPosition = idlePosition3;
								lookRightNext = true;
							}
						}
						while (nextPosition == lastPosition);
						lastPosition = nextPosition;
						yield return IdleCoroutine(nextPosition.position, lookRightNext);
						// Checked after each walk, so a drop into near death or zero time ends the
						// round early instead of starting another walk.
						if (timesUp() || nearDeath())
						{
							break;
						}
					}
					if (timesUp() || nearDeath())
					{
						break;
					}
				}
				// Returns to the outer loop, which routes to the near-death or time-up handling.
				continue;
			}
			if (nearDeath() && !timesUp())
			{
				// Walks back to the lying spot before changing pose, whereas OnEnable places the
				// NPC there at once.
				yield return MoveTo(nearDeathPosition.transform.position);
				LookLeft();
				myAnimator.PlayAnimationLoop("NearDeath");
				// Polls once per game second. Hours added by MeteorDustGivenCoroutine are one way
				// to leave this loop.
				while (nearDeath() && !timesUp())
				{
					yield return gameTime.WaitForSeconds(1.0);
				}
				// Once back at 24 hours or more, the NPC stands up and pauses a second before the
				// outer loop resumes wandering.
				if (!nearDeath() && !timesUp())
				{
					myAnimator.PlayAnimationLoop("Idle");
					yield return gameTime.WaitForSeconds(1.0);
				}
			}
			if (timesUp())
			{
				break;
			}
		}
		// Reached only through the break above, once remaining time is zero or less.
		foreach (RandomNPCObject spider in spiders)
		{
			spider.EscapeScene();
		}
		yield return TransformationCutscene();
	}

	/// <summary>
	/// Walks to one idle point and stays there. The integer Random.Range gives a stay of 2 or 3
	/// seconds, counted with Time.time and checked every 0.3 seconds. While duringInteraction is
	/// set the timer is suspended. Afterwards the facing is restored and the start time is moved
	/// back 2 seconds, so duration minus 2 remains: 0 seconds for a 2-second stay and 1 second for
	/// a 3-second stay.
	/// </summary>
	private IEnumerator IdleCoroutine(Vector3 position, bool lookRight)
	{
		float duration = Random.Range(2, 4);
		yield return MoveTo(position);
		// At idlePosition3 no facing is forced.
		if (position != idlePosition3.position)
		{
			if (lookRight)
			{
				LookRight();
			}
			else
			{
				LookLeft();
			}
		}
		float startingTime = Time.time;
		while (Time.time < startingTime + duration)
		{
			yield return gameTime.WaitForSeconds(0.3f);
			if (duringInteraction)
			{
				while (duringInteraction)
				{
					yield return gameTime.WaitForSeconds(0.3f);
				}
				if (lookRight)
				{
					LookRight();
				}
				else
				{
					LookLeft();
				}
				startingTime = Time.time - 2f;
			}
			// Leaves as soon as the phase changes, so NPCBehaviour can react without waiting out
			// the stay.
			if (timesUp() || nearDeath())
			{
				break;
			}
		}
	}

	/// <summary>
	/// True below 24 remaining hours, which includes every case where timesUp is true.
	/// </summary>
	public bool nearDeath()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) < 24)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Not a pure check. When remaining time is zero or less it also deactivates
	/// interactionTrigger. It is polled from several loops, so the trigger goes off as soon as any
	/// of them runs after time runs out.
	/// </summary>
	public bool timesUp()
	{
		if (PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(npcName) <= 0)
		{
			interactionTrigger.gameObject.SetActive(value: false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing while any popup is open, which leaves duringInteraction true so IdleCoroutine
	/// keeps waiting. CopyChip waits for all popups to close before it calls this.
	/// </summary>
	public override void UnpauseGame()
	{
		if (PseudoSingleton<PopupManager>.instance.currentPopups.Count == 0)
		{
			base.UnpauseGame();
			duringInteraction = false;
		}
	}

	/// <summary>
	/// Stores the interacting player's number in TButtonNavigation.myPlayer, which
	/// PressedSkipButton reads later. The NPC turns to the player only when not near death. Both
	/// coroutines are started by name, so StopCoroutine with the same string can end them.
	/// </summary>
	public override void Interaction(PlayerInfo currentChar)
	{
		TButtonNavigation.myPlayer = currentChar.playerNum;
		if (!nearDeath())
		{
			FacePlayer();
		}
		duringInteraction = true;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).met = true;
		if (nearDeath())
		{
			StartCoroutine("NearDeathDialogue");
		}
		else
		{
			StartCoroutine("ShopInteraction");
		}
	}

	/// <summary>
	/// Plays the greeting, then the "choices" line. The first full meeting is saved as the
	/// HarpieNPCExplanation string only at its end. A player with no chips leaves before that
	/// point, so once they have chips the angry branch is skipped and the next visit plays the
	/// whole first meeting. The no-chips exits close the box and unpause, but the normal path
	/// leaves the box open after "choices" and does not call UnpauseGame.
	/// </summary>
	public IEnumerator ShopInteraction()
	{
		duringInteraction = true;
		// Within 0.3 units of nearDeathPosition the NPC counts as lying there and does not turn.
		if (Vector3.Distance(nearDeathPosition.position, base.transform.position) > 0.3f)
		{
			FacePlayer();
		}
		// The NPC's portrait goes on the side opposite its facing, and Alma's goes on the other
		// side.
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		// Once a player without chips has been turned away, later visits replay the refusal while
		// the player still has no chips. The code shown never resets angryAtAlma.
		if (angryAtAlma && (PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips == null || PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips.Count == 0))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChips", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChipsAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChips2", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			angryAtAlma = true;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			UnpauseGame();
			yield break;
		}
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("HarpieNPCExplanation"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMet", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", animationLoop: true, flipPortrait));
			// A null list and an empty list both count as having no chips.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips == null || PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips.Count == 0)
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChips", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChipsAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised", animationLoop: true, flipPortrait));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetNoChips2", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
				angryAtAlma = true;
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
				UnpauseGame();
				yield break;
			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetSmellChips", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetSmellChips2", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			// Extra lines depend on whether the NPC data named ChipNPC is marked as met.
			if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").met)
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetSamuelAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", animationLoop: true, flipPortrait));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetSamuel", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetSamuel2", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			}
			else
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetAlmaChips", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Happy", animationLoop: true, flipPortrait));
			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetAlmaName", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetRafaelName", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").met)
			{
				yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainSamuel", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
			}
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain2", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain3", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain4", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainAlma2", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain5", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain6", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HarpieNPCExplanation");
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
	}

	/// <summary>
	/// Replays the explanation part of the first meeting, from firstMetExplain through
	/// firstMetExplain6, including the same ChipNPC-dependent line. It adds disclaimer4 once a chip
	/// has been copied, and ends on "choices" with the box still open.
	/// </summary>
	public IEnumerator AskAboutChipCopies()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
		if (PseudoSingleton<Helpers>.instance.GetNPCData("ChipNPC").met)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainSamuel", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain2", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain3", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "Idle", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain4", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplainAlma2", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain5", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "firstMetExplain6", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlreadyCopiedAChip"))
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "disclaimer4", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "choices", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
	}

	/// <summary>
	/// Charges 1000 money for one copy of a chip picked in the popup. The balance check lets
	/// exactly 1000 through, leaving 0. Money is taken only after the popup closes with a
	/// chipToCopy that is non-empty and resolves through GetChipObject, so cancelling costs
	/// nothing. The cutscene then calls the spiders, throws the chip to them, hides them in smoke
	/// and shows the copy. The item is added only after the new-item message closes.
	/// </summary>
	public IEnumerator CopyChip()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney < 1000)
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NotEnough", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			UnpauseGame();
			yield break;
		}
		// This branch opens and closes its own box for the disclaimer. The other branch calls
		// CloseDialogueBox without opening one first.
		if (!seenDisclaimer && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlreadyCopiedAChip"))
		{
			seenDisclaimer = true;
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "disclaimer", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "disclaimer2", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "disclaimer3", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		else
		{
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		}
		PseudoSingleton<PopupManager>.instance.AddPopup(copyChipPopup, base.gameObject);
		// The popup just added is taken as the last entry of currentPopups, and it receives the
		// NPC's portrait side and prefab.
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject.GetComponent<CopyChipPopup>().myPortraitDirection = currentPortraitDirection;
		PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].gameObject.GetComponent<CopyChipPopup>().myPortraitPrefab = portraitPrefab;
		// Blocks until every popup, not only this one, has closed.
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		// chipToCopy is a static field on CopyChipPopup.
		if (!(CopyChipPopup.chipToCopy != "") || PseudoSingleton<Helpers>.instance.GetChipObject(CopyChipPopup.chipToCopy) == null)
		{
			UnpauseGame();
			yield break;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost);
		PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney -= 1000;
		PseudoSingleton<PlayersManager>.instance.UpdateEveryPlayerInterface();
		// Time.timeScale is forced to 1 so that Time.time, used for the smoke timing below,
		// advances at normal speed.
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		Time.timeScale = 1f;
		// The camera's scripted movement is released for the callSpiders line and taken back
		// before the tween.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		LookRight();
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "callSpiders", base.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		LookRight();
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Vector3.forward * -15 moves the target 15 units back on z from spidersCameraPos, and the
		// tween lasts 0.75 seconds.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(spidersCameraPos.transform.position + Vector3.forward * -15f, 0.75f).SetEase(Ease.InOutSine);
		yield return gameTime.WaitForSeconds(0.5);
		foreach (RandomNPCObject spider in spiders)
		{
			spider.HarpieNPCFriendsSurprised();
		}
		yield return gameTime.WaitForSeconds(0.4f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		// The last argument is this NPC's remainingHours plus 24.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "spiders", base.gameObject, PortraitType.RightPortrait, spidersPortrait, "Idle", animationLoop: true, flipPortrait, terminalDialogue: false, "SpiderNPC", PseudoSingleton<Helpers>.instance.GetNPCData("HarpieNPC").remainingHours + 24));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		foreach (RandomNPCObject spider in spiders)
		{
			spider.HarpieNPCFriendsMoveToCenter();
		}
		yield return gameTime.WaitForSeconds(1.0);
		// Only children with a TweenPosition component get the chip's menu icon and colour.
		for (int i = 0; i < chipThrow.transform.childCount; i++)
		{
			if (chipThrow.transform.GetChild(i).GetComponent<TweenPosition>() != null)
			{
				chipThrow.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = PseudoSingleton<Helpers>.instance.GetChipObject(CopyChipPopup.chipToCopy).itemMenuIcon;
				chipThrow.transform.GetChild(i).GetComponent<SpriteRenderer>().color = PseudoSingleton<Helpers>.instance.GetChipObject(CopyChipPopup.chipToCopy).chipColor;
			}
		}
		LookRight();
		AudioController.Play(throwChipSound);
		// The throw takes 0.8 seconds. The 1.5-second wait leaves the group at chipThrowPosition
		// for 0.7 seconds before it is hidden.
		chipThrow.transform.position = base.transform.position + Vector3.up;
		chipThrow.transform.gameObject.SetActive(value: true);
		chipThrow.transform.DOMove(chipThrowPosition.position, 0.8f).SetEase(Ease.Linear);
		yield return gameTime.WaitForSeconds(1.5);
		chipThrow.transform.gameObject.SetActive(value: false);
		// Spider sprites and shadows are hidden for the smoke and shown again when the copy
		// appears.
		foreach (RandomNPCObject spider in spiders)
		{
			spider.myAnimator.GetComponent<SpriteRenderer>().enabled = false;
			spider.myShadow.enabled = false;
		}
		AudioController.Play(goodCraftStart);
		smokeAnimation.gameObject.SetActive(value: true);
		bool playedTransitionSound = false;
		bool playedTransitionSound2 = false;
		// The smoke lasts 2.5 seconds unless skipped. goodCraftStart is replayed with 1.1 as its
		// third argument 0.7 seconds in (timeToFinish - 1.8), and with 1.2 at 1.4 seconds
		// (timeToFinish - 1.1). Each flag lets its cue fire once, and skipping before a threshold
		// drops that cue.
		float timeToFinish = Time.time + 2.5f;
		while (Time.time < timeToFinish && !PressedSkipButton())
		{
			yield return null;
			if (Time.time > timeToFinish - 1.8f && !playedTransitionSound)
			{
				AudioController.Play(goodCraftStart, 1f, 1.1f);
				playedTransitionSound = true;
			}
			if (Time.time > timeToFinish - 1.1f && !playedTransitionSound2)
			{
				AudioController.Play(goodCraftStart, 1f, 1.2f);
				playedTransitionSound2 = true;
			}
		}
		AudioController.Stop(goodCraftStart);
		AudioController.Play(enemyAppearSound, 0.7f, 0.8f);
		AudioController.Play(goodCraftEnding);
		smokeAnimation.gameObject.SetActive(value: false);
		chipReward.gameObject.SetActive(value: true);
		for (int j = 0; j < chipReward.transform.childCount; j++)
		{
			if (chipReward.transform.GetChild(j).GetComponent<SpriteRenderer>() != null)
			{
				chipReward.transform.GetChild(j).GetComponent<SpriteRenderer>().sprite = PseudoSingleton<Helpers>.instance.GetChipObject(CopyChipPopup.chipToCopy).itemMenuIcon;
				chipReward.transform.GetChild(j).GetComponent<SpriteRenderer>().color = PseudoSingleton<Helpers>.instance.GetChipObject(CopyChipPopup.chipToCopy).chipColor;
			}
		}
		// cantInteract is raised while the spiders' coroutines and animations are reset to Idle,
		// then lowered again.
		foreach (RandomNPCObject spider in spiders)
		{
			spider.cantInteract = true;
		}
		foreach (RandomNPCObject spider in spiders)
		{
			spider.myAnimator.GetComponent<SpriteRenderer>().enabled = true;
			spider.myShadow.enabled = true;
		}
		yield return gameTime.WaitForSeconds(0.1f);
		foreach (RandomNPCObject spider in spiders)
		{
			spider.StopAllCoroutines();
			spider.myAnimator.StopAllAnimations();
			spider.myAnimator.PlayAnimationLoop("Idle");
		}
		foreach (RandomNPCObject spider in spiders)
		{
			spider.cantInteract = false;
		}
		yield return gameTime.WaitForSeconds(2.0);
		// The text is built with tellToEquipChipsInATerminal false. The chip itself is added only
		// after this message popup closes.
		string newItemText = PseudoSingleton<Helpers>.instance.GetNewItemText(CopyChipPopup.chipToCopy, tellToEquipChipsInATerminal: false);
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		PseudoSingleton<PopupManager>.instance.MessagePopup(base.gameObject, newItemText);
		yield return null;
		while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
		{
			yield return null;
		}
		PseudoSingleton<Helpers>.instance.AddPlayerItem(CopyChipPopup.chipToCopy, 1, fragile: false);
		chipReward.gameObject.SetActive(value: false);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "chipFinish", base.gameObject, currentPortraitDirection, portraitPrefab, "Idle", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		// First copy only. The flag saved here makes AskAboutChipCopies show disclaimer4 and makes
		// CopyChip skip the disclaimer from then on.
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AlreadyCopiedAChip"))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AlreadyCopiedAChip");
			yield return gameTime.IndependentWaitSeconds(0.25);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
			PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(chipScreenPos.transform.position + Vector3.forward * -15f, 1.25f).SetEase(Ease.InOutSine);
			computerArrow.gameObject.SetActive(value: true);
			yield return gameTime.IndependentWaitSeconds(1.25);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "ComputerHint", base.gameObject, PortraitType.LeftPortrait, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return gameTime.IndependentWaitSeconds(0.5);
			computerArrow.gameObject.SetActive(value: false);
			PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		}
		// Runs after every completed copy: cutscene mode ends, the time scale and camera are
		// restored, the spiders return, and UnpauseGame ends the interaction if no popup remains.
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = 1f;
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		foreach (RandomNPCObject spider in spiders)
		{
			spider.MoveBackToPosition();
		}
		UnpauseGame();
	}

	/// <summary>
	/// True on the frame Escape goes down or the skip button of the player stored by Interaction is
	/// pressed. The smoke loop polls it each frame.
	/// </summary>
	public bool PressedSkipButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).SkipCutsceneButtonDown())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the single NearDeath line. Like ShopInteraction, it leaves the dialogue box open and
	/// does not unpause.
	/// </summary>
	public IEnumerator NearDeathDialogue()
	{
		duringInteraction = true;
		if (Vector3.Distance(nearDeathPosition.position, base.transform.position) > 0.3f)
		{
			FacePlayer();
		}
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "NearDeath", base.gameObject, currentPortraitDirection, portraitPrefab, "SadTalk", animationLoop: true, flipPortrait));
	}

	/// <summary>
	/// Opens its own box, shows AskAbout, then closes the box and unpauses.
	/// </summary>
	public IEnumerator AskedAbout()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
		}
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "AskAbout", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		UnpauseGame();
	}

	/// <summary>
	/// Each gift consumes one MeteorDust and adds 25 remaining hours and one affinity point. For
	/// example, at 10 hours the NPC moves to 35, above the 24-hour near-death line, so
	/// NPCBehaviour's one-second poll stands it back up. The first time affinity reaches 4 or more,
	/// the MaxHearts flag is saved before the special lines, so GlitchChip is given only once even
	/// if affinity keeps rising.
	/// </summary>
	public override IEnumerator MeteorDustGivenCoroutine()
	{
		PortraitType currentPortraitDirection = PortraitType.RightPortrait;
		PortraitType almaPortraitDirection = PortraitType.LeftPortrait;
		if (lookingRight)
		{
			currentPortraitDirection = PortraitType.LeftPortrait;
			almaPortraitDirection = PortraitType.RightPortrait;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.itemCollectedJingle);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
		// Alma's line is shown without the flipPortrait argument that the NPC's own lines pass.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDustAlma", base.gameObject, almaPortraitDirection, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad", animationLoop: true));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "MeteorDust", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("GiveDust");
		PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorDust", 1);
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).remainingHours += 25;
		PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity++;
		if (PseudoSingleton<Helpers>.instance.GetNPCData(npcName).affinity >= 4 && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MaxHearts" + npcName))
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("MaxHearts" + npcName);
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(base.transform.position));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem2", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem3", base.gameObject, currentPortraitDirection, portraitPrefab, "SadTalk", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem4", base.gameObject, currentPortraitDirection, portraitPrefab, "Talk", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem5", base.gameObject, currentPortraitDirection, portraitPrefab, "Angry", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, "SpecialItem6", base.gameObject, currentPortraitDirection, portraitPrefab, "EyesSide", animationLoop: true, flipPortrait));
			yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
			yield return GiveItem("GlitchChip");
		}
		UnpauseGame();
	}
}
