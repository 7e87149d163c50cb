/*
 * Plays a one-time welcome dialogue for an NPC and runs a chip-equipping menu. ChipNPCWelcome
 * checks a flag string saved in player data before it plays. It sets that flag before starting the
 * dialogue, so the welcome is not offered again. ChipPopup lists the player's owned chips as a
 * two-column grid of buttons and shows the equipped chips on a board. Each click edits the
 * player's equip list, rebuilds the board and refreshes the player's stats. ChipPopupChipInstance
 * ties each board chip back to its button, so selecting or unequipping a button can find its chip
 * on the board.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChipNPCWelcome : SkippableCutsceneBase {
	public ChipNPC myNPC;

	IEnumerator Start () {

		// The flag key is "NPCWelcome" plus the NPC name, so an NPC named "Dock" uses
		// "NPCWelcomeDock"; once present, the welcome never starts.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("NPCWelcome"+myNPC.npcName) == true){
			yield break;}

		// With less than 24 remaining NPC time the flag is written without playing, so the welcome
		// is skipped for good rather than postponed.
		if(PseudoSingleton<Helpers>.instance.GetRemainingNPCTime(myNPC.npcName) < 24){
			PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome"+myNPC.npcName);
			yield break;}

		yield return gameTime.WaitForSeconds(0.5f);
		// Polls every half second so the welcome never starts on top of a running cutscene.
		while(PlayerInfo.cutscene == true){
			yield return gameTime.WaitForSeconds(0.5f);
		}

		// The flag is written before the dialogue starts, so it is recorded whether or not the
		// dialogue plays to its end.
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("NPCWelcome"+myNPC.npcName);
		StartCoroutine("NPCWelcome");
	}

	IEnumerator NPCWelcome () {
		PseudoSingleton<CutsceneController>.instance.EnterCutsceneMode();
		PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
		// Resets the time scale to the default so the dialogue runs at normal speed even if the
		// game was slowed or paused when it started.
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		PseudoSingleton<Helpers>.instance.GetNPCData (myNPC.npcName).met = true;
		myNPC.duringInteraction = true;
		myNPC.FacePlayer();

		// The NPC's portrait sits on the right and Alma's on the left, and both swap when the NPC
		// faces right.
		PortraitType portraitSide = PortraitType.RightPortrait;
		PortraitType portraitSide2 = PortraitType.LeftPortrait;
		if(myNPC.lookingRight == true){
			portraitSide = PortraitType.LeftPortrait;
			portraitSide2 = PortraitType.RightPortrait;}

		PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
		// Moves the camera over the NPC, 15 units back on z and clamped to the camera bounds, over
		// one second; the one-second wait below lets this move finish before the dialogue box
		// opens.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.ClampPosition(myNPC.transform.position+(Vector3.forward*-15)),1f).SetEase(Ease.InOutSine);

		// The skip listener runs alongside the dialogue and is stopped only after the box closes.
		StartCoroutine("SkipCutsceneInput");
		yield return gameTime.WaitForSeconds(1f);
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));

		// Each line is awaited in turn, so the lines play in this order: NPC lines use the NPC
		// portrait with its flip setting, and Alma lines use the shared Alma portrait on the
		// opposite side.
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome", gameObject, portraitSide, myNPC.portraitPrefab, "Laugh", true, myNPC.flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma", gameObject, portraitSide2, PseudoSingleton<Lists>.instance.almaPortrait, "Surprised"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma2", gameObject, portraitSide2, PseudoSingleton<Lists>.instance.almaPortrait, "EyesSide"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome2", gameObject, portraitSide, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome25", gameObject, portraitSide, myNPC.portraitPrefab, "Laugh", true, myNPC.flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome26", gameObject, portraitSide, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma3", gameObject, portraitSide2, PseudoSingleton<Lists>.instance.almaPortrait, "HappySad"));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "Welcome3", gameObject, portraitSide, myNPC.portraitPrefab, "Idle", true, myNPC.flipPortrait));
		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(myNPC.npcName, "WelcomeAlma4", gameObject, portraitSide2, PseudoSingleton<Lists>.instance.almaPortrait, "Happy"));

		yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
		
		StopCoroutine("SkipCutsceneInput");
		// Undoes the cutscene setup from the start of NPCWelcome: camera control, cutscene mode,
		// time scale and the NPC's interaction state.
		PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
		PseudoSingleton<CutsceneController>.instance.ExitCutsceneMode();
		Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
		myNPC.duringInteraction = false;
		yield break;
	}

	/// <summary>
	/// Besides the base behaviour, clears the NPC's interaction state, matching what the end of
	/// NPCWelcome does.
	/// </summary>
	public override void ActivateBools(){
		base.ActivateBools();
		myNPC.duringInteraction = false;
		return;
	}
}
public partial class ChipPopup : MonoBehaviour {
	/// <summary>
	/// In a two-player game this is taken from TButtonNavigation.myPlayer when the menu opens;
	/// otherwise it is 0.
	/// </summary>
	public int playerNum = 0;
	public GameObject itemButtonPrefab, emptyText, returnButton;
	/// <summary>
	/// Working copy of the player's equipped chip names. SetEquippedChipsIcon removes entries from
	/// it, so it has to be rebuilt before the board is drawn.
	/// </summary>
	List<string> alreadyEquippedChips = new List<string>();
	public FText description, impossibleToEquipText;
	/// <summary>
	/// One entry per owned, non-lost chip, with duplicates kept and copies of the same chip next to
	/// each other.
	/// </summary>
	public List<string> currentChips;
	List<GameObject> generatedbuttons = new List<GameObject>();
	/// <summary>
	/// Name of the last described button, so re-selecting the same button skips rebuilding the
	/// description.
	/// </summary>
	string lastItemName;
	public bool impossibleToEquip = false;
	/// <summary>
	/// The ghost chip is created on first use and then reused; chipBeingRemoved holds a board chip
	/// until its shrink tween ends.
	/// </summary>
	GameObject ghostChipInstance = null,chipBeingRemoved=null;
	public Transform chipSlotsParent;
	/// <summary>
	/// Board chips currently drawn; ShowChipBoard destroys and recreates all of them.
	/// </summary>
	List<GameObject> spawnedChips = new List<GameObject>();
	public GameObject chipPrefab;

	/// <summary>
	/// Order matters here. Chips are gathered first, and an empty pouch ends setup early with only
	/// the board and the return button. The equipped list is read twice because
	/// SetEquippedChipsIcon empties it while lighting markers.
	/// </summary>
	public void OnEnable(){
		if(PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers == 2){
			playerNum = TButtonNavigation.myPlayer;
		}else{playerNum = 0;}
		GetOrderedPlayerChips();
		if(PouchIsEmpty() == true){ShowChipBoard(); PseudoSingleton<TEventSystem>.instance.SelectObject(returnButton); return;}
		GenerateChipButtons ();
		GetAlreadyEquippedChips();
		SetEquippedChipsIcon();
		GetAlreadyEquippedChips();
		ShowChipBoard();
		// In hard mode, without a ChipBoard item, away from a terminal and without the cheat, the
		// menu can be browsed but clicks change nothing.
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.HardMode && PseudoSingleton<Helpers>.instance.PlayerHaveItem("ChipBoard") == 0
		&& Terminal.interactingWithTerminal == false && ChangeChipsCheat.changeChipsAnytime == false){
			SetImpossibleToEquip();
		}
	}

	public void SetImpossibleToEquip(){
		impossibleToEquip = true;
		impossibleToEquipText.gameObject.SetActive(true);
	}

	/// <summary>
	/// Walks the entries in order. For each name seen for the first time, it adds that name once
	/// per non-lost entry with that name. For example, A, B, A(lost), A gives A, A, B.
	/// </summary>
	public void GetOrderedPlayerChips(){
		int i= 0;
		List<PlayerChipData> playerChips = PseudoSingleton<Helpers>.instance.GetPlayerData().playerChips;
		List<string> alreadyFound = new List<string>();
		for(; i < playerChips.Count; i++){
			if(alreadyFound.Contains(playerChips[i].chipName) == false){
				foreach(PlayerChipData chip in playerChips){
					if(chip.lost==false && chip.chipName == playerChips[i].chipName){
						currentChips.Add(playerChips[i].chipName);
					}
				}
			}
			alreadyFound.Add(playerChips[i].chipName);
		}
	}

	public void GetAlreadyEquippedChips(){
		alreadyEquippedChips = new List<string>();
		foreach(string chip in PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[playerNum].chips){
			alreadyEquippedChips.Add(chip);
		}
	}

	/// <summary>
	/// Clones the button prefab once per chip under the prefab's own parent. The clone's name is
	/// the chip name, and later lookups use it as the key. Child 0 is the equipped marker, child 1
	/// the label and child 2 the icon.
	/// </summary>
	public void GenerateChipButtons () {
		GameObject lastButton = null,lastEvenButton=null,lastOddButton=null;
		int i = 0;
		foreach(string chip in currentChips){
			GameObject spawnedButton = Instantiate(itemButtonPrefab,itemButtonPrefab.transform.parent);
			generatedbuttons.Add(spawnedButton);
			spawnedButton.gameObject.name = chip;
			spawnedButton.transform.GetChild(1).GetComponent<FText>().regularTextCantBeBig = true;
			spawnedButton.transform.GetChild(1).GetComponent<FText>().fontID = 3;
			spawnedButton.transform.GetChild(1).GetComponent<FText>().text = TranslationSystem.FindTerm("ItemNames",chip.Replace(" ",""));
			Vector3 pos = spawnedButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition;
			int chipSize = PseudoSingleton<Helpers>.instance.GetChipObject(chip).chipSize;

			// Moves the label right for wider chip icons; sizes other than 1 to 3 keep the
			// prefab's x.
			switch(chipSize){
				case 1:
					pos.x = 20;
					break;
				case 2:
					pos.x = 27;
					break;
				case 3:
					pos.x = 32;
					break;
			}

			spawnedButton.transform.GetChild(1).GetComponent<RectTransform>().anchoredPosition = pos;
			
			spawnedButton.transform.GetChild(2).GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetChipObject(chip).itemMenuIcon;
			spawnedButton.transform.GetChild(2).GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(chip).chipColor;
			spawnedButton.transform.GetChild(2).GetComponent<Image>().SetNativeSize();
			// Chips limited to one copy get a glow matching their size, tinted with the chip
			// colour times 1.5.
			if(PseudoSingleton<Helpers>.instance.GetChipObject(chip).canOnlyHaveOne == true){
				GameObject glow = PseudoSingleton<Lists>.instance.singleChipGlow;
				if(PseudoSingleton<Helpers>.instance.GetChipObject(chip).chipSize == 2)
					glow = PseudoSingleton<Lists>.instance.doubleChipGlow;
				if(PseudoSingleton<Helpers>.instance.GetChipObject(chip).chipSize == 3)
					glow = PseudoSingleton<Lists>.instance.tripleChipGlow;
				GameObject glowInstance = Instantiate(glow,spawnedButton.transform.GetChild(2).GetComponent<Image>().transform);
				glowInstance.transform.localScale = Vector3.one;
				glowInstance.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				glowInstance.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(chip).chipColor * 1.5f;
			}

			//assign navigation neighboors
			spawnedButton.GetComponent<TButtonNavigation>().reafirmNeighboors = true;
			// Builds a two-column grid. Even indices go in the left column, linked left to the
			// return button and up or down to the previous even button. Odd indices go in the
			// right column, linked sideways to the button just before them and vertically to the
			// previous odd button.
			if(i%2==0){
				//it is an even number
				spawnedButton.GetComponent<TButtonNavigation>().onLeft = returnButton;
				if(lastEvenButton!=null){
					lastEvenButton.GetComponent<TButtonNavigation>().onDown = spawnedButton;
					spawnedButton.GetComponent<TButtonNavigation>().onUp = lastEvenButton;
				}
				lastEvenButton = spawnedButton;
				// When the list ends on a left-column button (odd count), it has no right
				// neighbour. The last right-column button points down to it, it points right back,
				// and both stop re-affirming their neighbours so these links stay. For 5 chips,
				// button 3 goes down to 4 and 4 goes right to 3.
				if(i==currentChips.Count-1 && lastOddButton!=null){
					lastOddButton.GetComponent<TButtonNavigation>().onDown = spawnedButton;
					lastEvenButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
					lastOddButton.GetComponent<TButtonNavigation>().reafirmNeighboors = false;
					lastEvenButton.GetComponent<TButtonNavigation>().onRight = lastOddButton;}
				if(i==0){
					lastEvenButton.GetComponent<TButtonNavigation>().onUp = returnButton;
					returnButton.GetComponent<TButtonNavigation>().onDown = lastEvenButton;
				}
			}else{
				//it is an odd number
				spawnedButton.GetComponent<TButtonNavigation>().onLeft = lastButton;
				// lastButton is set here because an odd index is at least 1.
				lastButton.GetComponent<TButtonNavigation>().onRight = spawnedButton;

				if(lastOddButton!=null){
					lastOddButton.GetComponent<TButtonNavigation>().onDown = spawnedButton;
					spawnedButton.GetComponent<TButtonNavigation>().onUp = lastOddButton;
				}
				lastOddButton = spawnedButton;
			}

			spawnedButton.gameObject.SetActive(true);
			lastButton = spawnedButton;
			if(i==0)returnButton.GetComponent<TButtonNavigation>().onRight = spawnedButton;
			i++;}
	}

	/// <summary>
	/// Also shows the empty-pouch text when there are no chips.
	/// </summary>
	public bool PouchIsEmpty(){
		if(currentChips.Count == 0){
			emptyText.SetActive(true);
			return true;
		}
		return false;
	}

	public void SelectedItem(GameObject itemButton){
		SelectedEquippedChip(itemButton);
		// The ghost preview appears only for buttons whose equipped marker is off.
		if(!itemButton.transform.GetChild(0).gameObject.activeInHierarchy)
			ShowGhostChip(itemButton);
		else{HideGhostChip();}
		if(lastItemName == itemButton.gameObject.name)return;
		lastItemName = itemButton.gameObject.name;
		description.originalText = TranslationSystem.FindTerm("ItemNames",itemButton.name.Replace(" ",""));
		// Translation keys drop spaces from the chip name, and the chip's addedDescription is
		// appended after a space.
		description.text = TranslationSystem.FindTerm("ItemDescriptions",itemButton.name.Replace(" ","")) + " " + PseudoSingleton<Helpers>.instance.GetChipObject(itemButton.name).addedDescription;
		description.ApplyText();
	}

	/// <summary>
	/// Shows a see-through copy of the button's chip where it would be placed on the board.
	/// </summary>
	public void ShowGhostChip(GameObject itemButton){
		if(ghostChipInstance == null){ghostChipInstance = Instantiate(chipPrefab,chipPrefab.transform.parent);}
		ChipObject chip = PseudoSingleton<Helpers>.instance.GetChipObject(itemButton.name);
		// The board's used length is the sum of equipped chip sizes. For example, sizes 1 and 2
		// give 3, so a size-2 ghost lands at (19,11.5)+16 = (35,11.5), mirrored on x, at half
		// alpha.
		int usedChipBoardLength = 0;
		foreach(string equippedChip in alreadyEquippedChips){
			usedChipBoardLength += PseudoSingleton<Helpers>.instance.GetChipObject(equippedChip).chipSize;}
		ghostChipInstance.GetComponent<Image>().sprite = chip.itemMenuIcon;
		ghostChipInstance.GetComponent<Image>().SetNativeSize();
		ghostChipInstance.GetComponent<Image>().color = new Color(chip.chipColor.r,chip.chipColor.g,chip.chipColor.b,0.5f);
		ghostChipInstance.GetComponent<RectTransform>().anchoredPosition = GetNextChipPosition(usedChipBoardLength,chip.chipSize);
		ghostChipInstance.transform.localScale = GetNextChipScale(usedChipBoardLength,chip.chipSize);
		ghostChipInstance.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shrinks the board chip linked to the button away, then destroys it.
	/// </summary>
	public void RemoveChipAnimation(GameObject itemButton){
		foreach(GameObject chip in spawnedChips){
			if(chip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton == itemButton){
				chipBeingRemoved = chip;
			}
		}
		// The chip is taken out of spawnedChips before shrinking, so the ShowChipBoard redraw that
		// follows does not destroy it mid-tween.
		if(chipBeingRemoved == null)return;
		spawnedChips.Remove(chipBeingRemoved);
		chipBeingRemoved.transform.DOKill();
		// SetUpdate(true) makes the tween ignore timeScale; DOKill first stops any selection pulse
		// on this chip.
		chipBeingRemoved.transform.DOScale(Vector3.zero,0.2f).SetUpdate(true).OnComplete(DestroyChipBeingRemoved);
	}

	public void HideGhostChip(){
		if(ghostChipInstance != null){
			ghostChipInstance.gameObject.SetActive(false);
			ghostChipInstance.GetComponent<Image>().DOKill();
		}
	}

	public void ScaleGhostChip(){
		if(ghostChipInstance != null){
			ghostChipInstance.transform.DOKill();
			// Resets to the sign of the current scale so a mirrored ghost stays mirrored. It then
			// pulses to 1.4x in six 0.05s yoyo loops, 0.3s in total, ending back at its base
			// scale.
			Vector3 originalScale = new Vector3 (Mathf.Sign (ghostChipInstance.transform.localScale.x), Mathf.Sign (ghostChipInstance.transform.localScale.y), 1);
			ghostChipInstance.transform.localScale = originalScale;
			ghostChipInstance.transform.DOScale(originalScale*1.4f,0.05f).SetUpdate(true).SetLoops(6,LoopType.Yoyo);}
	}

	public void SelectedEquippedChip(GameObject interfaceButton){
		// Only one board chip pulses at a time. A scale of (-1,1,1) becomes (-1.2,1.2,1) and then
		// loops between that and 1.44x, in unscaled time.
		RestoreEveryChipScale();
		GameObject selectedChip = null;
		foreach(GameObject chip in spawnedChips){
			if(chip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton == interfaceButton){
				selectedChip = chip;
			}
		}
		if(selectedChip==null)return;
		selectedChip.transform.localScale *= 1.2f;
		Vector3 targetScale = selectedChip.transform.localScale;
		selectedChip.transform.DOScale(targetScale*1.2f, 0.3f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo).SetUpdate(true);
		return;
	}

	public void RestoreEveryChipScale(){
		foreach(GameObject chip in spawnedChips){
			chip.transform.DOKill();
			// The sign keeps the flip set by GetNextChipScale while resetting the size.
			chip.transform.localScale = new Vector3(Mathf.Sign(chip.transform.localScale.x),Mathf.Sign(chip.transform.localScale.y),1);
		}
	}

	public void DestroyChipBeingRemoved(){
		Destroy(chipBeingRemoved);
	}

	public void ClickedOnItem(GameObject itemButton){
		// There are three outcomes. Unequip happens if the marker is on and the name is in the
		// equip list. Equip happens if a slot fits. Otherwise a rejection sound plays and the
		// ghost pulses, with no redraw or stat update.
		if(impossibleToEquip == true)return;
		bool animateLastChip = false;
		if(itemButton.transform.GetChild(0).gameObject.activeInHierarchy == true && PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[playerNum].chips.Contains(itemButton.name)){
			itemButton.transform.GetChild(0).gameObject.SetActive(false);
			// List.Remove drops only the first matching name, so one copy of a duplicated chip
			// stays equipped.
			PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[playerNum].chips.Remove(itemButton.name);
			RemoveChipAnimation(itemButton);
			alreadyEquippedChips.Remove(itemButton.name);
			ShowGhostChip(itemButton);
			// Unequipping CogChip restores cog durability, and equipping it increases durability,
			// so these two calls stay paired.
			if(itemButton.name=="CogChip"){
				PseudoSingleton<Helpers>.instance.RestoreCogsDurability(playerNum);
			}
		}else if(PseudoSingleton<Helpers>.instance.HaveChipSlotFor(itemButton.name,playerNum))
		{
			itemButton.transform.GetChild(0).gameObject.SetActive(true);
			PseudoSingleton<Helpers>.instance.GetPlayerData().playersEquipData[playerNum].chips.Add(itemButton.name);
			alreadyEquippedChips.Add(itemButton.name);
			HideGhostChip();
			animateLastChip = true;
			if(itemButton.name=="CogChip"){
				PseudoSingleton<Helpers>.instance.IncreasesCogsDurability(playerNum);
			}
		}else{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);
			ScaleGhostChip();
			return;
		}

		// After an equip or unequip, the board is redrawn and the player's palette, stats and
		// interface are refreshed.
		ShowChipBoard(animateLastChip,itemButton);
		PseudoSingleton<PlayersManager>.instance.UpdatePlayerPalette(playerNum);
		PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].LoadPlayerStats();
		PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].UpdatePlayerInterface();
	}

	public void ShowChipBoard(bool animateLastChip = false, GameObject newButtonInterfaceReference = null){
		//show all existing chip slots
		int i = 0;
		// Turns on the first chipSlots slot children of chipSlotsParent.
		for(; i < PseudoSingleton<Helpers>.instance.GetPlayerData().chipSlots; i++){
			chipSlotsParent.GetChild(i).gameObject.SetActive(true);
		}
		//clear previous chips
		while(spawnedChips.Count > 0){
			GameObject targetToDestroy = spawnedChips[0];
			spawnedChips.Remove(targetToDestroy);
			Destroy(targetToDestroy);
		}
		spawnedChips = new List<GameObject>();
		//show the newest chip board
		i = 0;
		int usedChipBoardLength = 0;
		// Chips are laid out in equip order, each one placed after the running total of earlier
		// sizes. spawnedChips is filled as it goes, so GetNonUsedInterfaceReferenceFor sees the
		// buttons already claimed.
		for(; i < alreadyEquippedChips.Count; i++){
			GameObject spawnedChip = Instantiate(chipPrefab,chipPrefab.transform.parent);
			spawnedChips.Add(spawnedChip);
			spawnedChip.GetComponent<Image>().sprite = PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).itemMenuIcon;
			spawnedChip.GetComponent<Image>().SetNativeSize();
			spawnedChip.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).chipColor;
			
			if(PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).canOnlyHaveOne == true){
				GameObject glow = PseudoSingleton<Lists>.instance.singleChipGlow;
				if(PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).chipSize == 2)
					glow = PseudoSingleton<Lists>.instance.doubleChipGlow;
				if(PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).chipSize == 3)
					glow = PseudoSingleton<Lists>.instance.tripleChipGlow;
				GameObject glowInstance = Instantiate(glow,spawnedChip.transform.GetComponent<Image>().transform);
				glowInstance.transform.localScale = Vector3.one;
				glowInstance.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				glowInstance.GetComponent<Image>().color = PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).chipColor * 1.5f;
			}

			int chipSize = PseudoSingleton<Helpers>.instance.GetChipObject(alreadyEquippedChips[i]).chipSize;
			Vector3 nextChipPos = GetNextChipPosition(usedChipBoardLength,chipSize);
			Vector3 nextChipScale = GetNextChipScale(usedChipBoardLength,chipSize);

			spawnedChip.GetComponent<RectTransform>().anchoredPosition = nextChipPos;
			spawnedChip.transform.localScale = nextChipScale;
			spawnedChip.gameObject.SetActive(true);
			usedChipBoardLength += chipSize;

			// The newly equipped chip pops from 1.75x to its normal scale with a 0.5s bounce and
			// is linked to the clicked button. Every other chip gets the first free equipped
			// button with its name.
			if(i == alreadyEquippedChips.Count - 1 &&animateLastChip == true){
				spawnedChip.transform.localScale = nextChipScale * 1.75f;
				spawnedChip.transform.DOScale(nextChipScale,0.5f).SetEase(Ease.OutBounce).SetUpdate(true);
				spawnedChip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton = newButtonInterfaceReference;
			}else{
				spawnedChip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton = GetNonUsedInterfaceReferenceFor(alreadyEquippedChips[i],newButtonInterfaceReference);
			}

			spawnedChip.gameObject.name = alreadyEquippedChips[i];
		}
	}

	/// <summary>
	/// Returns the first generated button that has this name, has its marker on, is not linked to
	/// by any current board chip and is not newButtonInterfaceReference. This gives duplicate chips
	/// distinct buttons; if none qualifies it returns null.
	/// </summary>
	public GameObject GetNonUsedInterfaceReferenceFor(string name,GameObject newButtonInterfaceReference = null){
		foreach(GameObject interfaceButton in generatedbuttons){
			if(interfaceButton.name == name){
				bool alreadyBeingUsed = false;
				foreach(GameObject chip in spawnedChips){
					if(chip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton == interfaceButton ||
					(chip.GetComponent<ChipPopupChipInstance>().myTargetInterfaceButton == newButtonInterfaceReference && newButtonInterfaceReference != null)){
						alreadyBeingUsed = true;
					}
				}
				if(alreadyBeingUsed == false && interfaceButton.transform.GetChild(0).gameObject.activeInHierarchy==true && interfaceButton != newButtonInterfaceReference){
					return interfaceButton;}
			}
		}
		return null;
	}

	public Vector3 GetNextChipPosition(int usedChipBoardLength, int chipSize){
		Vector3 pos = Vector3.zero;

		// The board is in 16-unit columns that each hold two size units. An odd used length means
		// the chip starts halfway through a column, so it uses its own offsets. Used 4 with size 1
		// gives (8,7.5)+32 = (40,7.5), and used 5 with size 1 gives (16,15.5)+32 = (48,15.5).
		if(usedChipBoardLength % 2 == 0){
			//is even or 0, no issues here
			switch(chipSize){
				case 1:
					pos = new Vector3(8,7.5f);
					break;
				case 2:
					pos = new Vector3(12,11.5f);
					break;
				case 3:
					pos = new Vector3(15.5f,12);
					break;
			}
			pos+= Vector3.right*16*Mathf.FloorToInt(usedChipBoardLength/2);
		}else{
			//is odd, so must flip
			switch(chipSize){
				case 1:
					pos = new Vector3(16,15.5f);
					break;
				case 2:
					pos = new Vector3(19,11.5f);
					break;
				case 3:
					pos = new Vector3(23.5f,12);
					break;
			}
			pos+= Vector3.right*16*Mathf.FloorToInt(usedChipBoardLength/2);
		}

		return pos;
	}
	/// <summary>
	/// A chip starting at an odd position is mirrored: size 2 on x and size 3 on y. Size 1, and any
	/// chip starting at an even position, keeps scale one.
	/// </summary>
	public Vector3 GetNextChipScale(int usedChipBoardLength, int chipSize){
		Vector3 scale = Vector3.one;

		if(usedChipBoardLength % 2 == 0){
			//is even or 0, no issues here
		}else{
			//is odd, so must flip
			if(chipSize == 2){
				scale = new Vector3(-1,1,1);
			}else if(chipSize == 3){
				scale = new Vector3(1,-1,1);
			}
		}

		return scale;
	}

	/// <summary>
	/// Checks every child of the buttons' parent and lights the marker of each button whose name is
	/// still in the list, removing one name per match. With two equipped X chips and three X
	/// buttons, only the first two are lit.
	/// </summary>
	public void SetEquippedChipsIcon(){
		for(int i = 0; i < itemButtonPrefab.transform.parent.childCount; i++){
			itemButtonPrefab.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(false);
			if(alreadyEquippedChips.Contains(itemButtonPrefab.transform.parent.GetChild(i).name)){
				itemButtonPrefab.transform.parent.GetChild(i).GetChild(0).gameObject.SetActive(true);
				alreadyEquippedChips.Remove(itemButtonPrefab.transform.parent.GetChild(i).name);
			}
		}
	}
}

/// <summary>
/// Links a board chip to the menu button it belongs to, so selecting or removing that button can
/// find the chip.
/// </summary>
public class ChipPopupChipInstance:MonoBehaviour{
	public GameObject myTargetInterfaceButton;
}
