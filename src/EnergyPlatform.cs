/*
 * Lights a floor pad when a ball lands on it and tells receiver objects through SendMessage with
 * "PlatformEnergized" or "PlatformDenergized". A ball counts when its collider's parent name
 * contains "Energy". The collision starts EnergyBallCheck, which waits for the ball to land, then
 * either tweens it to the pad's centre or snaps it there. Every enabled pad sits in a shared
 * static list, and after each energizing the list is scanned so the room puzzle controller hears
 * once all pads are active. With saveStatus set, the on state is stored as a player-data string,
 * and Start uses it to put a ball back on the pad when the room loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;

public class EnergyPlatform : MonoBehaviour
{
	public void OnEnable()
	{
		// Adding here and removing in OnDisable keeps the static list to enabled pads only, which
		// is the set the all-energized check scans.
		EnergyPlatform.energyPlatformList.Add(this);
	}

	public void OnDisable()
	{
		EnergyPlatform.energyPlatformList.Remove(this);
	}

	private void Start()
	{
		base.GetComponent<SortingObject>().CheckCurrentGround(true, true, false, false, false);
		base.GetComponent<SortingObject>().SetSpritesAtHeight();
		base.GetComponent<SortingObject>().CopyOtherObject(base.GetComponent<SortingObject>(), true);
		if (this.saveStatus)
		{
			// If targetBall is unset or already used, the first possibleTargetBalls entry that is
			// not used is taken. If none qualifies, targetBall keeps its old value.
			if (this.targetBall == null || this.targetBall.GetComponent<HoldableObject>().isUsed)
			{
				for (int i = 0; i < this.possibleTargetBalls.Length; i++)
				{
					if (!this.possibleTargetBalls[i].GetComponent<HoldableObject>().isUsed)
					{
						this.targetBall = this.possibleTargetBalls[i];
						break;
					}
				}
			}
			// The saved string means this pad was on before. The ball is marked used so another
			// pad's fallback search above skips it, and it is placed on the pad at the pad's
			// height.
			if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.GetDataString()) && this.targetBall != null)
			{
				this.targetBall.gameObject.SetActive(true);
				this.targetBall.GetComponent<HoldableObject>().isUsed = true;
				this.targetBall.transform.position = base.transform.position;
				this.targetBall.GetComponent<SortingObject>().height = base.GetComponent<SortingObject>().height;
				this.targetBall.GetComponent<SortingObject>().CheckCurrentGround(true, false, false, false, false);
				this.currentBall = this.targetBall.GetComponent<HoldableObject>();
				this.currentBall.myTrigger.gameObject.SetActive(false);
				// Stopping first keeps a single EnergyBallCheck running per pad.
				base.StopAllCoroutines();
				base.StartCoroutine("EnergyBallCheck");
			}
		}
	}

	public IEnumerator EnergyBallCheck()
	{
		if (this.currentBall.myTrigger != null)
		{
			PseudoSingleton<TutorialController>.instance.HideTutorial(true);
		}
		this.currentBall.myTrigger.gameObject.SetActive(false);
		// Polls about every 1/60 s until the ball's physics height reaches zero, meaning it has
		// landed.
		while (this.currentBall.myPhysics.height > 0f)
		{
			yield return new WaitForSeconds(0.0166f);
		}
		if (this.currentBall == null)
		{
			yield break;
		}
		yield return null;
		this.mySpriteAnimator.PlayAnimationLoop("Light");
		this.particleEffect.gameObject.SetActive(true);
		// More than 3 s after scene load, the ball is tweened to the centre in 0.3 s with a sound,
		// and FinishBallTween turns the pad on. Earlier, as when Start restores a saved ball, it
		// is placed at once with no sound and SendOnMessage is called directly.
		if (gameTime.timeSinceSceneLoad > 3f)
		{
			this.currentBall.myTrigger.gameObject.SetActive(false);
			this.currentBall.playingTween = true;
			this.currentBall.myPhysics.myTransform.DOMove(base.transform.position, 0.3f, false).SetEase(Ease.OutSine).OnComplete(this.FinishBallTween);
			AudioController.Play(this.energizedSound, 1f, 1f);
			while (this.currentBall.playingTween && !this.currentBall.lifted)
			{
				yield return null;
			}
		}
		else
		{
			this.currentBall.gameObject.SetActive(true);
			this.currentBall.playingTween = false;
			this.currentBall.transform.position = base.transform.position;
			this.currentBall.myTrigger.gameObject.SetActive(true);
			this.currentBall.myPlatform.SetDependencies();
			// The ball's platform collider stays off for two frames, while ground and height are
			// copied from this pad, and is turned back on afterwards.
			this.currentBall.myPlatform.myCollider.enabled = false;
			yield return null;
			this.currentBall.myPhysics.currentElevatedGround = base.GetComponent<SortingObject>().currentElevatedGround;
			this.currentBall.myPhysics.height = base.GetComponent<SortingObject>().height;
			this.currentBall.myPhysics.CheckCurrentGround(false, false, false, false, false);
			yield return null;
			this.currentBall.myPlatform.myCollider.enabled = true;
			this.currentBall.ApplyMyPlatform(true);
			this.SendOnMessage();
		}
		// One inactive pad in the static list is enough to withhold EveryPlatformEnergized. This
		// runs on every energizing, so re-energizing the last pad calls the controller again.
		bool allEnergized = true;
		foreach (EnergyPlatform energyPlatform in EnergyPlatform.energyPlatformList)
		{
			if (!energyPlatform.active)
			{
				allEnergized = false;
			}
		}
		if (allEnergized && PseudoSingleton<RoomPuzzleController>.instance != null)
		{
			PseudoSingleton<RoomPuzzleController>.instance.EveryPlatformEnergized();
		}
		// The pad stays on until the ball is picked up.
		while (!this.currentBall.lifted)
		{
			yield return null;
		}
		this.SendOffMessage();
		yield break;
	}

	public void FinishBallTween()
	{
		this.currentBall.playingTween = false;
		this.SendOnMessage();
		this.currentBall.ApplyMyPlatform(true);
		this.currentBall.myTrigger.gameObject.SetActive(true);
	}

	public void SendOnMessage()
	{
		// This guard means receivers hear once per off-to-on change.
		if (this.active)
		{
			return;
		}
		this.active = true;
		foreach (GameObject receiver in this.messageRecievers)
		{
			if (receiver != null)
			{
				receiver.SendMessage("PlatformEnergized", SendMessageOptions.DontRequireReceiver);
				// The save string is added inside the receiver loop, so it is written only when at
				// least one receiver is non-null. The Contains check keeps it from being added
				// twice.
				if (this.saveStatus && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.GetDataString()))
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(this.GetDataString());
				}
			}
		}
	}

	public void SendOffMessage()
	{
		if (!this.active)
		{
			return;
		}
		if (this.currentBall != null)
		{
			this.currentBall.myTrigger.enabled = true;
		}
		this.active = false;
		// Clearing the ball lets OnCollisionEnter2D accept a new one.
		this.currentBall = null;
		this.mySpriteAnimator.PlayAnimationLoop("Off");
		foreach (GameObject receiver in this.messageRecievers)
		{
			if (receiver != null)
			{
				receiver.SendMessage("PlatformDenergized", SendMessageOptions.DontRequireReceiver);
				// The saved string is removed only with unsaveStatus set, and only when a receiver
				// is non-null.
				if (this.unsaveStatus && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.GetDataString()))
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove(this.GetDataString());
				}
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D hit)
	{
		// A pad holds one ball at a time, so further collisions are ignored.
		if (this.currentBall != null)
		{
			return;
		}
		if (hit.transform.parent != null && hit.transform.parent.name.Contains("Energy"))
		{
			this.currentBall = hit.transform.parent.GetComponent<HoldableObject>();
			this.currentBall.myTrigger.gameObject.SetActive(false);
			base.StopAllCoroutines();
			base.StartCoroutine("EnergyBallCheck");
		}
	}

	public string GetDataString()
	{
		// The key joins the object name to the current room's scene name, e.g. "Pad1" in "RoomA"
		// gives "Pad1RoomA".
		return base.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
	}

	public void OnCollisionExit2D(Collision2D hit)
	{
		if (this.currentBall == null)
		{
			return;
		}
		// Only the ball this pad holds counts. The coroutine is stopped so it cannot send a second
		// off message once the ball is lifted.
		if (hit.transform.parent != null && hit.transform.parent.name.Contains("Energy") && hit.transform.parent.GetComponent<HoldableObject>() == this.currentBall)
		{
			base.StopAllCoroutines();
			this.SendOffMessage();
		}
	}

	public static List<EnergyPlatform> energyPlatformList = new List<EnergyPlatform>();

	public bool active;

	[EventRef]
	public string energizedSound;

	public SpriteAnimator mySpriteAnimator;

	public GameObject particleEffect;

	public GameObject[] messageRecievers;

	public bool saveStatus;

	public bool unsaveStatus;

	public GameObject targetBall;

	public GameObject[] possibleTargetBalls;

	private HoldableObject currentBall;
}
