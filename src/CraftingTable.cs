/*
 * Lets a player open the crafting popup from a table in the world. Start adds the table's
 * transform once to the level controller's shared craftingTables list. Interaction pauses the
 * game, opens the popup, links it back to this table and subscribes EndInteraction to the
 * popup-closed delegate. EndInteraction undoes all of that only after the last popup has closed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class CraftingTable : MonoBehaviour {
    public GameObject itemRewardParent;
    public GameObject craftingExplosion;
    public SpriteRenderer itemRewardSprite;
    public InteractionTrigger myInteractionTrigger;

    public GameObject craftingTablePopup;
    public GameObject fairyPortrait;
    // Use this for initialization
    public void Start()
    {
        // Scenes without a level controller skip registration. The list is created on first use,
        // and the Contains check stops the table being added twice if Start runs again.
        if (LevelController.instance != null)
        {
            if (LevelController.instance.craftingTables == null)
            {
                LevelController.instance.craftingTables = new System.Collections.Generic.List<Transform>();
            }
            if (!LevelController.instance.craftingTables.Contains(transform))
            {
                LevelController.instance.craftingTables.Add(transform);
            }
        }
    }

    public void Interaction(PlayerInfo currentChar) {
		TButtonNavigation.myPlayer = currentChar.playerNum;
		// Only in the hookshot factory room, and only while the player lacks Hookshot2 but holds
		// its blueprint, are the hookshot materials topped up before crafting.
		if (MapManager.instance.playerRoom.sceneName == "FactoryHookshotRoom") {
			if (Helpers.instance.PlayerHaveItem ("Hookshot2") == 0)
			{
				if (Helpers.instance.PlayerHaveItem("Hookshot1Blueprint") > 0)
				{
					bool missingMaterial = false;
					// Each material held fewer than two times gets two more added, so one MetalCog
					// becomes three. missingMaterial records that any top-up happened.
					if (Helpers.instance.PlayerHaveItem ("MetalCog") < 2) {
						missingMaterial = true;
						Helpers.instance.AddPlayerItem ("MetalCog", 2);
					}
					if (Helpers.instance.PlayerHaveItem ("MetalScrap") < 2) {
						missingMaterial = true;
						Helpers.instance.AddPlayerItem ("MetalScrap", 2);
					}
					if (Helpers.instance.PlayerHaveItem ("EletricCoil") < 2) {
						missingMaterial = true;
						Helpers.instance.AddPlayerItem ("EletricCoil", 2);
					}
					if (Helpers.instance.PlayerHaveItem ("Wires") < 2) {
						missingMaterial = true;
						Helpers.instance.AddPlayerItem ("Wires", 2);
					}
					// The Iris dialogue path runs only when something was topped up and Iris is in
					// the player data. In every other case the materials are added silently and
					// the popup opens below.
					if (missingMaterial && Helpers.instance.GetPlayerData().dataStrings.Contains("Iris")) {
						PlayersManager.instance.StopAllPlayers ();
						StartCoroutine ("IrisGivingMaterials");
						// Returning here leaves opening the popup to IrisGivingMaterials, so it is
						// not opened twice.
						return;
					}
				}
			}
		}
		
		PlayersManager.instance.StopAllPlayers ();
				
		PopupManager.instance.AddPopup (craftingTablePopup, gameObject);

		// The delegate fires on each popup close, and EndInteraction unsubscribes itself only once
		// no popups remain.
		PopupManager.instance.popupClosedDelegate += EndInteraction;
		// Index 0 must be the crafting popup just added, so that it can call back to this table.
		PopupManager.instance.currentPopups [0].GetComponent<CraftingPopup> ().myCraftingTable = this;
		gameTime.pauseGame ();
		PlayerInfo.cutscene = true;
    }

    IEnumerator IrisGivingMaterials() {
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "LackingMaterials", gameObject, PortraitType.LeftPortrait, fairyPortrait, "Unhappy", true));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("IrisTutorials", "LackingMaterials2", gameObject, PortraitType.LeftPortrait, fairyPortrait, "Idle", true));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());
        PopupManager.instance.MessagePopup(gameObject, TranslationSystem.FindTerm("Terms", "GotMaterials"), true);
        yield return gameTime.WaitForSeconds(0.2f);
        // Waits until the message popup and any others have closed, so the crafting popup lands at
        // index 0 below.
        while (PopupManager.instance.currentPopups.Count > 0) {
            yield return null;
        }
        PopupManager.instance.AddPopup(craftingTablePopup, gameObject);

        PopupManager.instance.popupClosedDelegate += EndInteraction;
        PopupManager.instance.currentPopups[0].GetComponent<CraftingPopup>().myCraftingTable = this;
        gameTime.pauseGame();
        PlayerInfo.cutscene = true;
    }

    public void EndInteraction() {
        // The delegate can fire while other popups are still open. This count check keeps the game
        // paused and the cutscene flag set until the last popup closes.
        if (PopupManager.instance.currentPopups.Count == 0) {
            PopupManager.instance.popupClosedDelegate -= EndInteraction;
            gameTime.unpauseGame();
            PlayerInfo.cutscene = false;
            IngameInputPopupManager.instance.activateObject(true);
            myInteractionTrigger.RestoreTrigger();
        }
    }
}
