using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BasicNPC : MonoBehaviour {

	//List of Players in the prompting Area
	public List<BasicCharacterController> collidedPlayers;
	//Collided Player
	public BasicCharacterController currentPlayer;
	//Position in which the Balloon appears
	public Transform balloonPosition;
	//Active Popup
	public GameObject myBalloon;
	//Player Order
	public SortingObject mySortingObject;
	//A little delay to avoid bugs
	public float lastTime;
	//Debug the Y position required to prompt
	public bool dontCheckHeight;

	//NPCs are enabled when they're on screen
	public virtual void OnEnable()
	{
		//Do nothing
	}

	//Constant Coroutine that checks if any Player pressed Interact
	//Opens Popup when a valid player pressed interact
	public virtual IEnumerator WaitForInput(){
		while (true) {
			// Input is read only while no cutscene is running and no popup is open, so one
			// interaction cannot start on top of another.
			if (!PlayerInfo.cutscene && PseudoSingleton<PopupManager>.instance.currentPopups.Count ==0) {
				foreach (BasicCharacterController thisPlayer in collidedPlayers) {
					// The cutscene flag is checked again because an earlier player in this same
					// loop may have started an interaction.
					if (ButtonSystem.GetKeyDown (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile (thisPlayer.myInfo.playerNum).interact) && !PlayerInfo.cutscene) {
						currentPlayer =thisPlayer;
						OnClick ();
						// The half-second unscaled wait keeps the same key press from reopening
						// the interaction; break then ends this frame's scan of players.
						yield return gameTime.IndependentWaitSeconds (0.5f);
						break;
					} else if (!PlayerInfo.cutscene && myBalloon != null && !myBalloon.gameObject.activeInHierarchy) {
						// Shows the prompt again after an interaction hid it, but only while no
						// cutscene is running.
						myBalloon.gameObject.SetActive (true);
					}
				}
			}
			yield return null;
		}
	}

	public void OnClick()
	{
		// OnClick is debounced: calls less than 0.5 seconds apart are dropped.
		if (Time.time - lastTime < 0.5f) {
			return;
		}
		lastTime = Time.time;
		// The cutscene flag blocks input on every NPC until EndInteraction clears it.
		PlayerInfo.cutscene = true;
		myBalloon.gameObject.SetActive(false);
		Interaction ();
	}

	public virtual void Interaction()
	{
		//Choose what will happen when you interact with the NPC
		EndInteraction();
	}

	//Invoke this function when your npc ends its dialogues or interactions
	public virtual void EndInteraction()
	{
		// Overrides that hand control to dialogue must call this when they finish, or the cutscene
		// flag stays set and every NPC ignores input.
		PlayerInfo.cutscene = false;
		myBalloon.gameObject.SetActive(true);
	}

	//Code that runs when a player enters the prompting area
	public virtual void PlayersEnteredMyTrigger() 
	{
		//Call " Talk button" object
		myBalloon = IngameInputPopupManager.instance.activateObject(true);
        //Check the currentPlayer to activate the correct Talk Button
        myBalloon.GetComponent<IngameInputPopup>().ShowButton(currentPlayer.myInfo.playerNum,"interact", balloonPosition);
        //Call the coroutine that waits for the player to press interact
        StopCoroutine("WaitForInput");
        // Stopping before starting keeps a single WaitForInput and a single CheckPlayer loop
        // running; these string-based calls only stop coroutines that were started by name.
        StartCoroutine("WaitForInput");
		StopCoroutine ("CheckPlayer");
		StartCoroutine ("CheckPlayer");
	}
    //If the NPC is disabled ignore all players
    public void OnDisable()
	{
		// Players are released before the list is replaced, so none stays marked as near an NPC
		// that has turned off.
		foreach (BasicCharacterController collidedPlayer in collidedPlayers) {
			collidedPlayer.nearNPC = false;
		}
		//Hides the Talk button
		PlayersLeftMyTrigger ();
		// The list is replaced rather than cleared, so the first player who returns triggers
		// PlayersEnteredMyTrigger again.
		collidedPlayers = new List<BasicCharacterController> ();
	}

	public virtual void PlayersLeftMyTrigger()
	{
		//Stops the coroutine that check the player pressing the Interact button
		StopCoroutine("CheckPlayer");
		StopCoroutine("WaitForInput");
		//If the player still has a balloon, deactivate it
		if (myBalloon != null) {
			myBalloon.GetComponent<IngameInputPopup> ().HideButton ();
		}
	}

	public void OnCollisionEnter2D(Collision2D hit) {
		//If the triggered object is a Character
		if (hit.gameObject.layer == 10) {

			// The height check is skipped when dontCheckHeight is set or there is no sorting
			// object; otherwise a player below the NPC must be within 1 unit of height, and a
			// player above it within 5.
			if (hit.transform.GetComponent<BasicCharacterCollider> () != null && mySortingObject != null && !dontCheckHeight) {
				//If this Npc is higher than the Player then the Player has to be on the ground to activate it
				if (mySortingObject.globalHeight > hit.transform.GetComponent<BasicCharacterCollider> ().myController.myPhysics.globalHeight) {
					if (Mathf.Abs (hit.transform.GetComponent<BasicCharacterCollider> ().myController.myPhysics.globalHeight - mySortingObject.globalHeight) > 1) {
						return;
					}
				}
				//If Player is higher than the NPC
				else {
					if (Mathf.Abs (hit.transform.GetComponent<BasicCharacterCollider>().myController.myPhysics.globalHeight - mySortingObject.globalHeight) > 5) {
						return;
					}
				}
			}

			// currentPlayer is set before the guard check, so PlayersEnteredMyTrigger shows the
			// button for this player's input profile.
			currentPlayer = hit.transform.GetComponent<BasicCharacterCollider>().myController;
			//If the player is guarding or parrying it won't count
			if (currentPlayer.beginGuarding || currentPlayer.guarding || currentPlayer.parryActive) {
				// A guarding or parrying player is not added, but currentPlayer has already been
				// overwritten at this point.
				return;
			}
			//If this is the first player
			if (collidedPlayers.Count == 0) {
				//Calls the enter function
				PlayersEnteredMyTrigger ();
			}
			//If Player isn't on the list yet
			if (currentPlayer != null && !collidedPlayers.Contains (currentPlayer)) {
				//Mark player as "nearNPC"
				hit.transform.GetComponent<BasicCharacterCollider>().myController.nearNPC = true;
				//Add player to list of collided players
				collidedPlayers.Add (hit.transform.GetComponent<BasicCharacterCollider>().myController);
			}
		}
	}

	public void OnCollisionExit2D(Collision2D hit) {
		if (hit.gameObject.layer == 10) {
			if (hit.transform.GetComponent<BasicCharacterCollider> () != null) {
				PlayerExit (hit.transform.GetComponent<BasicCharacterCollider> ().myController);
			}
		}
	}

	public void PlayerExit(BasicCharacterController targetPlayer) {
		// The prompt is hidden only when the last player leaves.
		collidedPlayers.Remove (targetPlayer);
		targetPlayer.nearNPC = false;
		if (collidedPlayers.Count == 0)
		{
			PlayersLeftMyTrigger ();
		}
	}

	public List<BasicCharacterController> playersToRemove;

	private IEnumerator CheckPlayer() {
		//Check if Player is still in prompting area (if it's behind a wall, for example)
		while (true) {
			// Exits are gathered first because PlayerExit removes from collidedPlayers, and
			// removing while enumerating it would throw.
			playersToRemove = new List<BasicCharacterController> ();
			foreach (BasicCharacterController thisPlayer in collidedPlayers) {
				// Deactivated players never raise OnCollisionExit2D, so this poll every 0.5
				// seconds removes them.
				if (!thisPlayer.gameObject.activeInHierarchy) {
					playersToRemove.Add (thisPlayer);
				}
			}
			foreach (BasicCharacterController thisPlayerToRemove in playersToRemove) {
				PlayerExit (thisPlayerToRemove);
			}
			yield return gameTime.WaitForSeconds (0.5f);
		}
	}
}
