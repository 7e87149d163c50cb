/*
 * Runs the popup menu for the current dog: it shows the berry count and love hearts and offers
 * feeding, sleeping, petting and sending the dog to the village. Each action checks the stats on
 * inGameEmotionController. It either refuses with a negative sound and a reaction on
 * myEmotionController, or it changes hunger, sleep or happiness and saves them. Petting and
 * sending to the village open a further popup with this object passed along and set a flag. When
 * this object is enabled again, OnEnable sees the flag and completes the action.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using DG.Tweening;

public class PetPopup : MonoBehaviour 
{
	public DogEmotionController myEmotionController;
	public DogEmotionController inGameEmotionController;

	public GameObject petShibaPopup;
	public GameObject petStBernardPopup;
	public GameObject petDobermanPopup;
	public GameObject petPoodlePopup;
	public GameObject petCatPopup;

	public GameObject shibaSprite;
	public GameObject stBernardSprite;
	public GameObject dobermanSprite;
	public GameObject poodleSprite;
	public GameObject catSprite;

	public FText berryQuanty;
	public FText hoursText;
	public FText dogName;

	/// <summary>
	/// Static, so the count is shared by every PetPopup and kept between openings.
	/// </summary>
	public static int numberOfTimesPetted = 0;

	public UnityEngine.UI.Image fadeImage;
	[EventRef]
	public string sleepJingle;
	public bool sleepAnimationStarted;

	public Sprite fullHeart;
	public Sprite emptyHeart;

	public Transform heartsParent;

	/// <summary>
	/// petting and sendingDogToVillage mark an action that is waiting on a sub-popup; OnEnable
	/// finishes it when this popup is shown again.
	/// </summary>
	bool petting;

	bool sendingDogToVillage;

	public void OnEnable()
	{
		PetStatsPopup.currentStatsDogID = PseudoSingleton<Helpers>.instance.GetCurrentDog().dogID;
		PetStatsPopup.takeDogVersion = false;

		// A pending send-to-village ends here without refreshing the menu, since
		// FinishSendingDogsToVillage closes the popup.
		if(sendingDogToVillage)
		{
			FinishSendingDogsToVillage();
			return;
		}
		
		if(petting)
		{
			FinishPet();
		}
			
		if(PseudoSingleton<Helpers>.instance.UsingRegularFont(null))
		{
			berryQuanty.fontID = 0;
			hoursText.fontID = 0;
		}

		else
		{
			berryQuanty.fontID = 3;
			hoursText.fontID = 3;
		}

		// Pads the count to two digits: 7 berries shows "x07" and 12 shows "x12".
		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry") < 10)
		{
			berryQuanty.text = "x0" + PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry").ToString();
		}

		else
		{
			berryQuanty.text = "x" + PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry").ToString();
		}

		berryQuanty.gameObject.SetActive(true);
		hoursText.gameObject.SetActive(true);

		FillHearts();
	}

	public void FillHearts()
	{
		// Heart i is full when i is below the dog's love. Example: love 3 with 5 hearts fills
		// hearts 0 to 2, leaves hearts 3 and 4 empty, and pulses heart 2.
		for(int i = 0; i < heartsParent.childCount; i++)
		{
			if(i < PseudoSingleton<Helpers>.instance.GetCurrentDog().love)
			{
				heartsParent.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite = fullHeart;
				heartsParent.GetChild(i).GetComponent<UnityEngine.UI.Image>().SetNativeSize();

				// The pulsing heart is the last full one, or the last child when love exceeds the
				// number of hearts.
				if(i == PseudoSingleton<Helpers>.instance.GetCurrentDog().love - 1 || i == heartsParent.childCount - 1)
				{
					if(PseudoSingleton<Helpers>.instance.GetCurrentDog().love > 0)
					{	
						heartsParent.GetChild(i).transform.localScale = Vector3.one * 0.9f;
						// Killing old tweens first keeps repeated openings from stacking loops,
						// and SetUpdate(true) lets the pulse run regardless of time scale.
						heartsParent.GetChild(i).transform.DOKill();
						heartsParent.GetChild(i).DOScale(1.1f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
					}
				}
			}

			else
			{
				heartsParent.GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite = emptyHeart;
				heartsParent.GetChild(i).GetComponent<UnityEngine.UI.Image>().SetNativeSize();
			}
		}
	}

	public void SetDogID(int dogID)
	{
		myEmotionController.dogID = dogID;
		myEmotionController.hudVersion = true;
		myEmotionController.enabled = true;
		myEmotionController.gameObject.SetActive(true);

		// Only the matching sprite is switched on, and ids outside 0 to 4 show none.
		if(dogID == 0){shibaSprite.gameObject.SetActive(true);}
		if(dogID == 1){stBernardSprite.gameObject.SetActive(true);}
		if(dogID == 2){dobermanSprite.gameObject.SetActive(true);}
		if(dogID == 3){poodleSprite.gameObject.SetActive(true);}
		if(dogID == 4){catSprite.gameObject.SetActive(true);}

		dogName.text = PseudoSingleton<Helpers>.instance.GetDogData(dogID).dogName;
		dogName.gameObject.SetActive(true);
	}
		
	public void Feed()
	{
		// Refused when no berries are held or when hunger is above 800.
		if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("PetBerry") == 0)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
		}

		else if(inGameEmotionController.hunger > 800)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			myEmotionController.NegativeEmotion();
		}

		else
		{
			PseudoSingleton<Helpers>.instance.ConsumeItem("PetBerry", 1);

			// Happiness only rises when hunger is below 650 and sleep is above 0, judged before
			// the berry is applied.
			if(inGameEmotionController.hunger < 650 && inGameEmotionController.sleep > 0)
			{
				inGameEmotionController.happiness++;
			}
			// Each berry adds 300 hunger, capped at 1000; for example, 750 becomes 1050 and is
			// clamped to 1000.
			inGameEmotionController.hunger += 300;
			if(inGameEmotionController.hunger > 1000)
			{
				inGameEmotionController.hunger = 1000;
			}

			inGameEmotionController.SaveDogStats();
			inGameEmotionController.ResetBalloonAnimation();
			inGameEmotionController.CheckIfHappy();

			inGameEmotionController.myCompanionController.Eat();

			PseudoSingleton<PopupManager>.instance.ClosePopup();
		}
	}

	public void Sleep()
	{
		// Refused when sleep is above 500, enemies are nearby, or an escape cutscene is running.
		if(inGameEmotionController.sleep > 500 || PseudoSingleton<LevelController>.instance.EnemiesNearby() || RaquelBody.escapeCutscene)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			myEmotionController.NegativeEmotion();
		}

		else
		{
			StartCoroutine("SleepAnimation");
		}
	}

	public IEnumerator SleepAnimation()
	{
		sleepAnimationStarted = true;

		// Hides every child of this popup, the shared overlay and the dog's sprite, so only the
		// fade image shows.
		for(int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}

		PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);
		inGameEmotionController.myAnimator.mySpriteRenderer.sprite = null;

		fadeImage.gameObject.SetActive(true);
		// SetUpdate(true) lets the fade run regardless of time scale.
		fadeImage.DOColor(Color.black, 0.75f).SetUpdate(true);

		yield return gameTime.IndependentWaitSeconds(0.75); // Wait for the screen to turn black

		// Increase game timer
		int hours = 3;
		// Adds one in-game second per call, for 60 × hours = 180 calls.
		for(int i = 0; i < 60 * hours; i++)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentGameplayTime.AddInGameSeconds(1, true);
		}

		// Stop the music
		AudioController.PausePausableSounds();
		PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
		PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);

		yield return gameTime.IndependentWaitSeconds(1); // Wait so theres silence

		// Play the jingle
		AudioController.Play(sleepJingle, 1, 1);

		yield return gameTime.IndependentWaitSeconds(6); // Wait for end of jingle

		fadeImage.DOColor(new Color(0,0,0,0), 0.75f).SetUpdate(true);

		yield return gameTime.IndependentWaitSeconds(0.75); // Wait for screen to turn transparent

		PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();

		// Happiness rises only if sleep had run below zero while hunger was still above zero;
		// sleep then gains a fixed 1260.
		if(inGameEmotionController.sleep < 0 && inGameEmotionController.hunger > 0)
		{
			inGameEmotionController.happiness++;
		}
		inGameEmotionController.sleep += 1260;

		inGameEmotionController.SaveDogStats();
		inGameEmotionController.ResetBalloonAnimation();
		inGameEmotionController.CheckIfHappy();

		AudioController.UnpausePausableSounds();

		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	public void Pet()
	{
		// Petting is refused while hunger or sleep is negative.
		if(inGameEmotionController.hunger < 0 || inGameEmotionController.sleep < 0)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			myEmotionController.NegativeEmotion();
		}

		else
		{
			numberOfTimesPetted++;
			// From the fifth pet onward, the achievement request repeats on every pet.
			if(numberOfTimesPetted >= 5)
			{
				PseudoSingleton<AchievementUnlockedPopup>.instance.AddAchievement("PetDog");
			}

			petting = true;

			// Opens the petting popup for this dog's id with this object passed in; the petting
			// flag makes OnEnable call FinishPet when the popup returns.
			if(inGameEmotionController.dogID == 0)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petShibaPopup, gameObject);
			}

			if(inGameEmotionController.dogID == 1)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petStBernardPopup, gameObject);
			}

			if(inGameEmotionController.dogID == 2)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petDobermanPopup, gameObject);
			}

			if(inGameEmotionController.dogID == 3)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petPoodlePopup, gameObject);
			}

			if(inGameEmotionController.dogID == 4)
			{
				PseudoSingleton<PopupManager>.instance.AddPopup(petCatPopup, gameObject);
			}
		}
	}

	public void FinishPet()
	{
		// Happiness and the Love animation only come once the cooldown has fallen below zero, and
		// adding Love resets it to 600. Happiness can still rise when Love is already queued.
		if(inGameEmotionController.petCoolDown < 0)
		{
			inGameEmotionController.happiness++;
		}

		inGameEmotionController.ResetBalloonAnimation();

		if(inGameEmotionController.petCoolDown < 0 && !inGameEmotionController.animationList.Contains("Love"))
		{
			inGameEmotionController.animationList.Add("Love");
			inGameEmotionController.petCoolDown = 600;
		}

		inGameEmotionController.CheckIfHappy();

		PseudoSingleton<PopupManager>.instance.ClosePopup();
	}

	public void SendToVillage()
	{
		// Requires the FinishedFirstPart string in the save data and no escape cutscene.
		if(!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") || RaquelBody.escapeCutscene)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative, 1f, 1f);
			myEmotionController.NegativeEmotion();
		}

		else
		{
			// Outside the DogShop scene, a confirmation is shown first, passing the name
			// SendToVillageConfirm with this object; inside the DogShop, the send goes ahead
			// directly.
			if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "DogShop")
			{
				PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "SendToVillageConfirm", TranslationSystem.FindTerm("DogMenu", "SendToVillageConfirm", false), false, false, null, true, "");
			}

			else
			{
				SendToVillageConfirm();
			}
		}
	}

	public void SendToVillageConfirm()
	{
		sendingDogToVillage = true;

		// Stores the current dog's name in DogRescue.previousDog before the dogs are removed.
		DogRescue.previousDog = PseudoSingleton<Helpers>.instance.GetCurrentDog().dogName;

		if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "DogShop")
		{
			// Outside the DogShop a message is shown, and the send finishes in OnEnable because
			// sendingDogToVillage is now set.
			PseudoSingleton<PopupManager>.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("DogMenu", "TakeBackAtPetHouse", false), true);
		}

		else
		{
			FinishSendingDogsToVillage();
		}
	}

	public void FinishSendingDogsToVillage()
	{
		// A dog sent from outside the DogShop gets fixed stats of hunger 60 and sleep 1300, saved
		// before the dogs are removed.
		if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName != "DogShop")
		{
			inGameEmotionController.hunger = 60;
			inGameEmotionController.sleep = 1300;
			inGameEmotionController.SaveDogStats();
		}

		PseudoSingleton<Helpers>.instance.RemoveAllDogs();
		PseudoSingleton<LevelController>.instance.SpawnDogs();
		PseudoSingleton<PopupManager>.instance.ClosePopup();

		// Spawn dogs that are escaping
		if(TakeDogsList.instance != null)
		{
			foreach(TakeDogController takeMeDog in TakeDogsList.instance.dogs)
			{
				takeMeDog.VerifyIfAlive();
			}
		}
	}
}
