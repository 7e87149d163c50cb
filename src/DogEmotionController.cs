/*
 * Tracks one dog's needs and mood counters, loaded from and saved to its save-data entry by dogID,
 * and shows emotion balloons above it. Two coroutines run side by side. CheckEmotionCoroutine
 * changes the counters on every tick and adds or removes emotion names in animationList.
 * BalloonAnimation plays a balloon for each name in that list. With hudVersion set, the counters
 * are not changed, the combat and target waits are skipped and waits use the independent timer.
 * NegativeEmotion and ResetBalloonAnimation stop every coroutine on this component and restart the
 * pair.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DogEmotionController : MonoBehaviour
{
	public int dogID;
	public int hunger;
	public int sleep;
	public int sadness;
	public int happiness;
	public int love;
	/// <summary>
	/// Drops by one on every non-HUD tick and is clamped at -10.
	/// </summary>
	public int petCoolDown;
	public bool hudVersion;
	/// <summary>
	/// Holds the emotion names still to show. "Happy" and "Love" are one-shot entries; "Sleep",
	/// "Hunger" and "Unhappy" stay while their condition holds.
	/// </summary>
	public List<string> animationList;
	public SpriteAnimator myAnimator;
	public CompanionController myCompanionController;
	
	public void OnEnable ()
	{
		LoadDogStats();
		StartCoroutine(CheckEmotionCoroutine());
		StartCoroutine(BalloonAnimation());
	}
	
	public void ResetBalloonAnimation ()
	{
		animationList = new List<string>();
		myAnimator.StopAllAnimations();
		
		if (myAnimator.mySpriteRenderer != null)
		{
			myAnimator.mySpriteRenderer.sprite = null;
		}
		
		
		// StopAllCoroutines also cancels a running NegativeBalloon, so the two main loops must be
		// started again afterwards.
		StopAllCoroutines();
		StartCoroutine(CheckEmotionCoroutine());
		StartCoroutine(BalloonAnimation());
	}
	
	public void NegativeEmotion ()
	{
		// GetDependencies runs first so the animator's transform and renderer are ready before the
		// shake uses them.
		myAnimator.GetDependencies();
		
		myAnimator.StopAllAnimations();
		
		if (myAnimator.mySpriteRenderer != null)
		{
			myAnimator.mySpriteRenderer.sprite = null;
		}

		StopAllCoroutines();
		StartCoroutine(NegativeBalloon());
	}

    private IEnumerator NegativeBalloon ()
	{
		myAnimator.myTransform.DOKill();
		myAnimator.myTransform.localPosition = new Vector3(0,myAnimator.myTransform.localPosition.y,0);
		// Shakes the balloon by 1 unit on x. Twenty yoyo loops of 0.05 seconds take one second,
		// and because the count is even the balloon ends back at x = 0.
		myAnimator.myTransform.DOLocalMoveX(1,0.05f).SetLoops(20,LoopType.Yoyo).SetUpdate(true);
		yield return StartCoroutine(EmotionBalloonAnimation("Negative"));
		// The main loops were stopped by NegativeEmotion, so they are restarted only after the
		// negative balloon finishes.
		StartCoroutine(CheckEmotionCoroutine());
		StartCoroutine(BalloonAnimation());
	}
	
	public void BarkSound ()
	{
		if (myCompanionController != null && myCompanionController.eating) return;
		// Passed as the second argument to AudioController.Play. For dogID 2 it becomes 1.7 × 1.2
		// = 2.04. A dogID outside 0 to 4 plays no bark.
		float cap = 1.7f;
		if (dogID == 0)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.shibaBark,cap,1f);
		}
		if (dogID == 1)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.stBernardBark,cap,1f);
		}
		if (dogID == 2)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dobermanBark,cap * 1.2f,1f);
		}
		if (dogID == 3)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.poodleBark,cap,1f);
		}
		if (dogID == 4)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catBark,cap,1f);
		}
	}
	
	public void SadSound ()
	{
		if (myCompanionController != null && myCompanionController.eating) return;
		float cap = 1.7f;
		if (dogID == 4)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.catBark,cap,1.35f);
			return;
		}
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.dogSad,2f,1f);
	}
	
	IEnumerator BalloonAnimation ()
	{
		while (true)
		{
			yield return null;
			
			// When the list is empty, the loop just yields and checks again: every frame for HUD
			// copies, every 0.5 seconds otherwise.
			if (!hudVersion) yield return WaitSeconds(0.5f);
			for (int i = 0; i < animationList.Count; i++)
			{
				if (!hudVersion)
				{
					// Balloons wait while the companion's target is on layer 12 and the companion
					// is not tired. The check repeats every second.
					while (myCompanionController.target != null && (myCompanionController.target.gameObject.layer == 12 && !myCompanionController.tired))
					{
						yield return gameTime.WaitForSeconds(1f);
					}
				}
				
				
				yield return EmotionBalloonAnimation(animationList[i]);
				// CheckEmotionCoroutine can shrink the list during the yield above, so the index
				// is checked again before it is read.
				if (i < animationList.Count)
				{
					if (animationList[i] == "Happy" || animationList[i] == "Love")
					{
						// Happy and Love play a second time and are then removed. The break
						// restarts the loop from the first entry.
						yield return EmotionBalloonAnimation(animationList[i]);
						if (animationList[i] == "Happy")
						{
							animationList.Remove("Happy");
						}
						else if (animationList[i] == "Love")
						{
							animationList.Remove("Love");
						}
						break;
					}
				}				
			}
		}
	}
	
	IEnumerator WaitSeconds (float time)
	{
		if (hudVersion)
		{
			yield return gameTime.IndependentWaitSeconds(time);
		}
		else
		{
			yield return gameTime.WaitForSeconds(time);
		}
	}
	
	IEnumerator EmotionBalloonAnimation (string targetEmotion)
	{
		myAnimator.StopAllAnimations();
		if (!hudVersion)
		{
			// Non-HUD balloons wait while a cutscene or the escape scene runs, or while the gym
			// minigame is active with enemies nearby.
			while (PlayerInfo.cutscene || RaquelBody.escapeCutscene || (PseudoSingleton<GymMinigame>.instance != null && (PseudoSingleton<GymMinigame>.instance.duringMinigame && PseudoSingleton<LevelController>.instance.EnemiesNearby())))
			{
				yield return gameTime.WaitForSeconds(0.3f);
			}
		}
		yield return myAnimator.PlayAnimation("Appear",1,0,1f,hudVersion,false);
		
		myAnimator.PlayAnimationLoop(targetEmotion,hudVersion);
		
		if (targetEmotion == "Unhappy")
		{
			SadSound();
		}
		else
		{
			BarkSound();
		}
		
		
		// Happy, Unhappy and Love balloons stay up for 1.6 seconds; other emotions stay for 1.2
		// seconds.
		if (targetEmotion == "Happy" || targetEmotion == "Unhappy" || targetEmotion == "Love")
		{
			yield return WaitSeconds(1.6f);
		}
		else
		{
			yield return WaitSeconds(1.2f);
		}
		
		myAnimator.StopAllAnimations();
		yield return myAnimator.PlayAnimation("Disappear",1,0,1f,hudVersion,false);
		
		while (PlayerInfo.cutscene)
		{
			yield return gameTime.WaitForSeconds(0.3f);
		}
		
		if (!hudVersion)
		{
			// When "Unhappy" is the only entry and enemies are near, the next balloon waits, so
			// the sad balloon does not repeat during combat.
			while (animationList.Count == 1 && animationList[0] == "Unhappy" && PseudoSingleton<LevelController>.instance.EnemiesNearby())
			{
				yield return gameTime.WaitForSeconds(0.3f);
			}
		}
	}
	
	IEnumerator CheckEmotionCoroutine ()
	{
		while (true)
		{
			
			if (!hudVersion)
			{
				// Each tick lowers hunger and sleep by one. For example, with dogID 0 and no
				// enemies near, a hunger of 10 becomes -31 after 41 ticks of about one second
				// each, and sadness then starts rising.
				hunger--;
				sleep--;
				petCoolDown--;
				if (hunger < -30 || sleep < -30)
				{
					// Sadness grows only while the companion has a target that is not on layer 12.
					if (myCompanionController.target != null && myCompanionController.target.gameObject.layer != 12)
					{
						sadness++;
					}
				}
				else if (hunger > 0 && sleep > 0)
				{
					// Once both needs are met again, a negative love value is raised to 0 and
					// sadness is cleared.
					if (love < 0)
					{
						love = 0;
					}
					myCompanionController.tired = false;
					sadness = 0;
				}
				
				
				if (happiness > 5)
				{
					// Happiness above 5 is turned into one love point and a Love balloon, and
					// happiness starts again from zero. The achievement is requested whenever love
					// reaches 4 or more.
					if (!animationList.Contains("Love"))
					{
						animationList.Add("Love");
					}
					love++;
					if (love >= 4)
					{
						PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("LoveDog");
					}
					happiness = 0;
				}
				
				if (sadness > 30)
				{
					happiness = 0;
				}
				if (sadness > 120)
				{
					// Long sadness costs one love point, and sadness drops back to 20. Starting
					// from 20, another 101 ticks of sadness bring it back past 120.
					love--;
					sadness = 20;
				}
				
				if (sleep < -100) sleep = -100;
				if (hunger < -100) hunger = -100;
				if (petCoolDown < -10) petCoolDown = -10;
				if (happiness < 0) happiness = 0;
				if (love < -4)
				{
					love = -4;
				}
			}
			
			// Sleep and Hunger are re-checked even for HUD copies, using the values loaded from
			// save data.
			if (sleep < 0 && !PseudoSingleton<LevelController>.instance.EnemiesNearby())
			{
				if (!animationList.Contains("Sleep"))
				{
					animationList.Add("Sleep");
				}
			}
			else if (animationList.Contains("Sleep"))
			{
				animationList.Remove("Sleep");
				// Clearing Sleep adds a Happy balloon only when no enemies are near. Clearing
				// Hunger does so at once.
				if (!PseudoSingleton<LevelController>.instance.EnemiesNearby())
				{
					CheckIfHappy();
				}
			}
			
			if (hunger < 0)
			{
				if (!animationList.Contains("Hunger"))
				{
					animationList.Add("Hunger");
				}
			}
			else if (animationList.Contains("Hunger"))
			{
				animationList.Remove("Hunger");
				CheckIfHappy();
			}
			
			if (sadness > 0)
			{
				if (!animationList.Contains("Unhappy"))
				{
					animationList.Add("Unhappy");
				}
			}
			else
			{
				animationList.Remove("Unhappy");
			}
			// Counters are written back to save data on every tick.
			SaveDogStats();
			
			// The tick length depends on the breed: 1, 1.2, 0.4, 2 and 3 seconds for dogIDs 0 to
			// 4.
			if (dogID == 0)
			{
				yield return WaitSeconds(1f);
			}
			if (dogID == 1)
			{
				yield return WaitSeconds(1.2f);
			}
			if (dogID == 2)
			{
				yield return WaitSeconds(0.4f);
			}
			if (dogID == 3)
			{
				yield return WaitSeconds(2f);
			}
			if (dogID == 4)
			{
				yield return WaitSeconds(3f);
			}
			if (!hudVersion)
			{
				if (PseudoSingleton<LevelController>.instance.EnemiesNearby())
				{
					// When enemies are near, non-HUD ticks wait an extra 4 seconds.
					yield return gameTime.WaitForSeconds(4f);
				}
				if (sadness > 20)
				{
					if (myCompanionController.target != null)
					{
						if (myCompanionController.target.gameObject.layer != 12)
						{
							if (!RaquelBody.escapeCutscene)
							{
								// Sadness above 20 marks the companion tired, but only if its
								// target is not on layer 12 and the escape scene is not running.
								myCompanionController.tired = true;
							}
						}
					}
				}
			}
		}
	}
	
	
	public void LoadDogStats ()
	{
		// GetDogData is called once for each field, and all six fields are read from the same
		// dogID entry.
		hunger = PseudoSingleton<Helpers>.instance.GetDogData(dogID).hunger;
		sleep = PseudoSingleton<Helpers>.instance.GetDogData(dogID).sleep;
		sadness = PseudoSingleton<Helpers>.instance.GetDogData(dogID).sadness;
		happiness = PseudoSingleton<Helpers>.instance.GetDogData(dogID).happiness;
		love = PseudoSingleton<Helpers>.instance.GetDogData(dogID).love;
		petCoolDown = PseudoSingleton<Helpers>.instance.GetDogData(dogID).petCoolDown;
	}
	
	public void SaveDogStats ()
	{
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).hunger = hunger;
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).sleep = sleep;
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).sadness = sadness;
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).happiness = happiness;
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).love = love;
		PseudoSingleton<Helpers>.instance.GetDogData(dogID).petCoolDown = petCoolDown;
	}
	
	public void CheckIfHappy ()
	{
		// Happy is added only when the list is empty, so it appears only after the last need or
		// mood entry has been cleared.
		if (animationList.Count == 0 && !animationList.Contains("Happy") && !animationList.Contains("Love"))
		{
			animationList.Add("Happy");
		}
	}
}
