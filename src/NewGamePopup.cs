/*
 * Starts a new game from this popup. It decides whether the player must first see the explorer
 * options popup, then rebuilds the loaded save slot while keeping the mode, type, difficulty and
 * assist settings chosen in the menu. OnEnable calls NewGame, which starts NewGameCoroutine, opens
 * the explorer options popup, or closes this popup. Once the options popup has been shown, the
 * next NewGame call checks ExplorerModeOptions.confirmedExplorerOptions instead of reopening it.
 * NewGameCoroutine saves New Game Plus progress into the previous* fields before the slot is
 * rebuilt, and GivePlayerNGPlusItems writes it back, so that method depends on the coroutine
 * having filled them first. Dungeon and boss rush runs load their intro scene, while main story
 * runs load a room picked by the string parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class NewGamePopup : MonoBehaviour 
{
	/// <summary>
	/// Popup prefab handed to PopupManager.AddPopup when Easy difficulty needs its assist options
	/// confirmed.
	/// </summary>
	public GameObject explorerModePopup;

	/// <summary>
	/// Chapter key passed to NewGame and read by NewGameCoroutine to pick the starting room and
	/// equipment; any value it does not match starts in the lab.
	/// </summary>
	string newGameParameter;
	/// <summary>
	/// Set once the explorer options popup has been opened, so the next NewGame call reads the
	/// player's confirmation instead of opening that popup again.
	/// </summary>
	bool alreadyShownExplorerOptions;

	/// <summary>
	/// New Game Plus progress saved before the save slot is rebuilt; it stays null or zero outside
	/// NGPlus and is consumed by GivePlayerNGPlusItems.
	/// </summary>
	List<EquipmentData> previousWeapons;
	List<PlayerChipData> previousChips;
	List<PlayerEquipData> previousEquipData;
	List<PlayerItemData> previousItemData;

	int previousMoney;
	int previousChipLevel;
	float[] previousSyringe;
		
	/// <summary>
	/// Enabling the popup starts a new game at once, except in debug mode for the main story, where
	/// nothing starts here and NewGame has to be called directly; that direct call is the only way
	/// a non-empty chapter parameter reaches the coroutine.
	/// </summary>
	public void OnEnable()
	{
		if(!DebugModeDetector.debugMode || PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
		{
			NewGame();
		}
	}

	/// <summary>
	/// For the main story below Hard, the first call clears every assist and starts on any
	/// difficulty but Easy, while Easy opens the explorer options first. A later call starts only
	/// if those options were confirmed, and otherwise closes this popup. Hard, and every game type
	/// other than the main story, start at once with their assists untouched.
	/// </summary>
	public void NewGame(string ngParam = "")
	{
		newGameParameter = ngParam;

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory && 
			PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard) 
		{
			if(alreadyShownExplorerOptions == false)
			{
				// Clearing all four assists here means NewGameCoroutine later settles any such
				// difficulty on Medium.
				if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Easy)
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = false;
					PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = false;
					PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = false;
					PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = false;

					StartCoroutine("NewGameCoroutine");
				}
				else
				{
					StartCoroutine("ExplorerModeOptionsPopup");
				}
			}
			else
			{
				// Second pass, after the explorer options popup: its static confirmation flag
				// decides between starting and cancelling.
				if(ExplorerModeOptions.confirmedExplorerOptions == true)
				{
					StartCoroutine("NewGameCoroutine");
				}
				else 
				{
					PseudoSingleton<PopupManager>.instance.ClosePopup();
				}
			}
		}
		else
		{	
			StartCoroutine("NewGameCoroutine");
		}
	}

	/// <summary>
	/// Presets the assists, hides this popup's children and marks the options as shown. One frame
	/// later it adds the explorer popup through PopupManager, passing this game object along.
	/// </summary>
	IEnumerator ExplorerModeOptionsPopup()
	{
		// Easy starts with combat and time assists on and stamina and invincibility assists off.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Easy)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = true;
			PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = true;

			PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = false;
			PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = false;
		}
		else
		{
			ExplorerModeOptions.showWarningScreen = true;

			PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = false;
			PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = false;
			PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = false;
			PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = false;
		}
		
		Helpers.DisableAllChild(transform);

		alreadyShownExplorerOptions = true;
		yield return null;
		PseudoSingleton<PopupManager>.instance.AddPopup(explorerModePopup, gameObject);
	}

	/// <summary>
	/// Rebuilds the loaded slot and sets up the run on top of it. Input stays blocked through the
	/// rebuild and the one-second wait. It is handed back at the end, or before the scene load for
	/// dungeon and boss rush.
	/// </summary>
	IEnumerator NewGameCoroutine()
	{
		Helpers.DisableAllChild(transform);
		PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);

		PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;

		// Every setting that must survive is read into locals before CreateDefaultDataSlot and
		// written back after the wait, so the choices made in the menu carry into the rebuilt
		// slot.
		GameType selectedGameType = PseudoSingleton<Helpers>.instance.GetPlayerData().gameType;
		GameMode selectedGameMode = PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode;
		bool permadeath = PseudoSingleton<Helpers>.instance.GetPlayerData().permaDeath;
		bool autoEquip = PseudoSingleton<Helpers>.instance.GetPlayerData().equipItemsAutomatically;
		Difficulty selectedDifficulty = PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty;
		bool previousCombatAssist = PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist;
		bool previousStamina = PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist;
		bool previousTimeAssist = PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist;
		bool previousInvencible = PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist;

		// The list fields are cleared on every run, so a start outside NGPlus never keeps lists
		// from an earlier run.
		previousWeapons = null;
		previousChips = null;
		previousEquipData = null;
		previousItemData = null;

		previousMoney = 0;
		previousChipLevel = 0;

		// Only NGPlus saves its progress; these assignments keep references to the old lists,
		// which stay in use while the slot is rebuilt.
		if(selectedGameMode == GameMode.NGPlus)
		{
			// Store current weapons and chips data to carry over to New Game Plus
			previousWeapons = PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons;
			previousChips = PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips;
			previousChipLevel = PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots;
			previousMoney = PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney;
			previousEquipData = PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData;
			previousItemData = PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems;

			// Carry over Syringe
			previousSyringe = PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe;
		}

		// Rebuilds the loaded slot, so every later GetPlayerData call reads the new data.
		PseudoSingleton<GlobalGameData>.instance.CreateDefaultDataSlot(PseudoSingleton<GlobalGameData>.instance.loadedSlot);

		yield return gameTime.IndependentWaitSeconds(1);

		PlayersManager.refillPlayerLife = true;

		PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode = selectedGameMode;
		PseudoSingleton<Helpers>.instance.GetPlayerData().gameType = selectedGameType;
		PseudoSingleton<Helpers>.instance.GetPlayerData().permaDeath = permadeath;
		PseudoSingleton<Helpers>.instance.GetPlayerData().equipItemsAutomatically = autoEquip;
		PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = selectedDifficulty;
		PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist = previousCombatAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist = previousTimeAssist;
		PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist = previousStamina;
		PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist = previousInvencible;

		// Any enabled assist forces Easy, and any other difficulty except Hard becomes Medium. For
		// example, Easy with all four assists off ends as Medium, and a dungeon run on Medium with
		// time assist on ends as Easy.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().combatAssist || PseudoSingleton<Helpers>.instance.GetPlayerData().timeAssist || 
			PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist || PseudoSingleton<Helpers>.instance.GetPlayerData().invencibilityAssist)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Easy;
		}
		else if(PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty != Difficulty.Hard)
		{
			PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty = Difficulty.Medium;
		}
		
		// The equipment reset comes after the difficulty is settled and before any chapter
		// equipment is applied.
		PseudoSingleton<Helpers>.instance.ResetPlayersEquipment();

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
		{
			// Dungeon and boss rush reset the permadeath file, play the transition and load their
			// intro scene. Because yield break skips the shared ending, input is handed back and
			// popups are reset here instead. Other game types outside the main story fall through
			// to the shared ending without loading a scene.
			if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.Dungeon || PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
			{
				PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;

				PseudoSingleton<Helpers>.instance.ResetPermadeathFile();

				StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));

				yield return gameTime.IndependentWaitSeconds(1);

				PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;

				PseudoSingleton<PopupManager>.instance.ResetPopupList();
				PseudoSingleton<GlobalGameManager>.instance.CleanMemory();

				if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.BossRush)
				{
					SceneManager.LoadScene("BossRushIntroRoom");
				}
				else
				{
					SceneManager.LoadScene("DungeonRaidIntroRoom");
				}

				yield break;
			}
		}
		else
		{
			// Main story: the parameter picks a chapter. Each chapter sets its equipment, calls
			// GivePlayerNGPlusItems and loads its room, and an unmatched value, including the one
			// OnEnable passes, starts in the lab.
			if(newGameParameter == "Factory")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToFactory();
				
				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("FactoryTerminal", true);
			}
			else if(newGameParameter == "Highways")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToHighways();

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("SuburbsTerminal", true);
			}
			else if(newGameParameter == "Museum")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToMuseum();

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("MuseumStreet", true);
			}
			else if(newGameParameter == "Caves")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToCaves();

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("CavesEntrance", true);
			}
			else if(newGameParameter == "Aquarium")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToAquarium();

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("AquariumEntrance", true);
			}
			else if(newGameParameter == "Village")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToVillage();

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("Blacksmith", true);
			}
			else if(newGameParameter == "CraterTower" || newGameParameter == "Escape")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToCraterTower();

				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("CraftedMeteorWeapon");
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DefeatedDarkMonsters");
				PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons.Add(new EquipmentData("MeteorBlade"));
				PseudoSingleton<Helpers>.instance.AddPlayerItem("DarkEssence", 9, false, false);
				// MeteorBlade's level becomes the DarkEssence count after the 9 just added, so
				// with none held beforehand it is 9.
				PseudoSingleton<Helpers>.instance.GetEquipmentData("MeteorBlade").currentLevel = PseudoSingleton<Helpers>.instance.PlayerHaveItem("DarkEssence");

				// Puts MeteorBlade and AutomaticBlaster in the two weapon slots of the first two
				// equip entries; playersEquipData needs at least two entries at this point.
				for(int i = 0; i < 2; i ++)
				{
					PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[i].weapons = new string[2];
					PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[i].weapons[0] = "MeteorBlade";
					PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[i].weapons[1] = "AutomaticBlaster";
				}

				// Records the Downtown gates as the loaded slot's last terminal.
				LastTerminalData terminalData = new LastTerminalData();
				terminalData.areaName = "Downtown";
				terminalData.sceneName = "DowntownCraterTowerGates";
		
				PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData = terminalData;

				// In NGPlus this call replaces currentWeapons and playersEquipData with the saved
				// lists and consumes DarkEssence, so the MeteorBlade setup above lasts only in
				// other modes; the added dataStrings flags remain either way.
				GivePlayerNGPlusItems();

				// Escape shares the crater tower setup but sets the static escape cutscene flag
				// and starts in FinalBossRoom.
				if(newGameParameter == "Escape")
				{
					RaquelBody.escapeCutscene = true;

					PseudoSingleton<MapManager>.instance.LoadRoom("FinalBossRoom", true);
				}
				else 
				{
					PseudoSingleton<MapManager>.instance.LoadRoom("DowntownCraterTowerGates", true);
				}
			}
			else if(newGameParameter == "MonsterHunt")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToCraterTower();

				// MonsterHunt reuses the crater tower equipment but only adds the HuntNewGame
				// flag, then starts at the Blacksmith.
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("HuntNewGame");

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("Blacksmith", true);
			}
			else if(newGameParameter == "Industries")
			{
				PseudoSingleton<Helpers>.instance.SetPlayerEquipmentToFactory();

				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FactoryNewGame");
				PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("FactoryPinIconActivated");

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("IndustriesCrashSite", true);
			}
			else
			{
				// Outside NGPlus the lab start consumes up to 99 syringes and resets
				// currentSyringe to two zeros; in NGPlus, GivePlayerNGPlusItems restores the saved
				// syringe data instead.
				if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode != GameMode.NGPlus)
				{
					PseudoSingleton<Helpers>.instance.ConsumeItem("Syringe", 99);
					PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe = new float [2];
				}

				GivePlayerNGPlusItems();

				PseudoSingleton<MapManager>.instance.LoadRoom("LabStartingRoom", true);
			}
		}
		
		// Shared ending for the main story and for game types that load no scene: clear the popup
		// list and hand input back.
		PseudoSingleton<PopupManager>.instance.ResetPopupList();

		PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
		yield break;
	}

	/// <summary>
	/// Adds the mode bonuses after a chapter setup: NGExtra receives seven blueprints, and NGPlus
	/// gets back the progress saved by NewGameCoroutine. For NGPlus, the previous* fields must
	/// already be filled by that coroutine in the same run, because constructing a List from a null
	/// collection throws.
	/// </summary>
	public void GivePlayerNGPlusItems()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode == GameMode.NGExtra)
		{
			PseudoSingleton<Helpers>.instance.AddPlayerItem("SpinnerBlueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("Hookshot1Blueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("BlasterBlueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("IceGranadeBlueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("IronStarBlueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("WarAxeBlueprint", 1, false, false);
			PseudoSingleton<Helpers>.instance.AddPlayerItem("DisposableSyringeBlueprint", 1, false, false);
		}

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameMode == GameMode.NGPlus)
		{
			// Meteor weapons are filtered out of a copy, because removing them from
			// previousWeapons while enumerating it would throw.
			List<EquipmentData> tempEquipmentData = new List<EquipmentData>(previousWeapons);
			foreach(EquipmentData currentWeapon in previousWeapons)
			{
				if(currentWeapon.equipmentName == "MeteorBlade" || currentWeapon.equipmentName == "MeteorAxe")
				{
					tempEquipmentData.Remove(currentWeapon);
				}
			}
			previousWeapons = tempEquipmentData;

			// playerItems is restored before the equip loop, so the PlayerHaveItem checks below
			// see the saved inventory.
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentWeapons = previousWeapons;
			PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips = previousChips;
			PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots = previousChipLevel;
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.playerMoney = previousMoney;
			PseudoSingleton<Helpers>.instance.GetPlayerData().playerItems = previousItemData;
			PseudoSingleton<Helpers>.instance.GetPlayerData().currentStats.currentSyringe = previousSyringe;

			// Equip slots that still name a removed meteor weapon are swapped in place:
			// MeteorBlade prefers IronEdge and then WarAxe, MeteorAxe prefers WarAxe and then
			// IronEdge, and with neither owned the slot gets the string "Null".
			foreach(PlayerEquipData playerEquipData in previousEquipData)
			{
				for(int i = 0; i < playerEquipData.weapons.Length; i++)
				{
					if(playerEquipData.weapons[i] == "MeteorBlade")
					{
						if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronEdge") > 0)
						{
							playerEquipData.weapons[i] = "IronEdge";
						}
						else if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("WarAxe") > 0)
						{
							playerEquipData.weapons[i] = "WarAxe";
						}
						else
						{
							playerEquipData.weapons[i] = "Null";
						}
					}
					if(playerEquipData.weapons[i] == "MeteorAxe")
					{
						if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("WarAxe") > 0)
						{
							playerEquipData.weapons[i] = "WarAxe";
						}
						else if(PseudoSingleton<Helpers>.instance.PlayerHaveItem("IronEdge") > 0)
						{
							playerEquipData.weapons[i] = "IronEdge";
						}
						else
						{
							playerEquipData.weapons[i] = "Null";
						}
					}
				}
			}

			PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData = previousEquipData;

			// Keys, meteor shards and dark essence do not carry over; the 9999 count consumes up
			// to that many of each.
			PseudoSingleton<Helpers>.instance.ConsumeItem("Key", 9999);

			PseudoSingleton<Helpers>.instance.ConsumeItem("MeteorShard", 9999);
			PseudoSingleton<Helpers>.instance.ConsumeItem("DarkEssence", 9999);
		}
	}
}
