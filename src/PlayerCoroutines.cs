/*
 * A per-player loop started on enable that rechecks the player's state about every 0.3 seconds.
 * Each pass runs three wall checks spaced 0.1 seconds apart, reapplies the reverse-controls chip,
 * adds auto-syringe charge, and pulls a stray second player back to player 1. It also records safe
 * ground and drives the low-life warning. When life is low, the warning adds five red-and-white
 * blinks, which stretch that pass by 0.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayerCoroutines : MonoBehaviour {

	public PlayerInfo myInfo;
	public SpriteRenderer[] myRenderers;

	public void OnEnable () {
        StartCoroutine("CheckAtributesCoroutine");
	}

    public void CheckReverseChip() {
        // Each pair of Glitch chips cancels out: for example, 1 or 3 equipped reverse the
        // controls, while 0 or 2 leave them normal.
        if (Helpers.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) % 2 == 1)
            LevelController.instance.reverseControls[myInfo.playerNum] = true;
        else
            LevelController.instance.reverseControls[myInfo.playerNum] = false;
    }

    public void CheckIfInsideWall() { 
        if (myInfo.myCharacter.SafePositionInsideWall())
            return;

        if (myInfo.myCharacter.ridingMecha)
            return;

        // The character is sent back to its last safe position only when it is not below ground,
        // its centre is inside a wall and it is not in hookshot movement.
        if (myInfo.myCharacter.myPhysics.globalHeight >= 0 &&  myInfo.myCharacter.CenterPointInsideWall() && !myInfo.myCharacter.hookshotMovement) {
            myInfo.myCharacter.myTransform.position = myInfo.myCharacter.safePosition;
        }
    }
    
	/// <summary>
	/// The single frame wait at the start gives the colliders time to set up before the first chip
	/// check.
	/// </summary>
	IEnumerator CheckAtributesCoroutine () {

        //Wait for colliders to setup properly
		yield return null;

        CheckReverseChip();

        int coroutineTimes = 0;

		while (true) {

            yield return gameTime.WaitForSeconds(0.1f);
            // The wall checks are skipped for the first 4 seconds after a scene loads.
            if (gameTime.timeSinceSceneLoad > 4f)
                CheckIfInsideWall();

            yield return gameTime.WaitForSeconds(0.1f);
            if (gameTime.timeSinceSceneLoad > 4f)
                CheckIfInsideWall();

            yield return gameTime.WaitForSeconds(0.1f);
            if (gameTime.timeSinceSceneLoad > 4f)
                CheckIfInsideWall();

            CheckReverseChip();

			if (Helpers.instance.NumberOfChipsEquipped("AutoSyringeChip",myInfo.playerNum)>0) {
				// The charge grows with the chip count: 2 chips add 0.005 × 2 = 0.01 on each pass.
				LifeBarsManager.instance.syringeList[myInfo.playerNum].AddSyringeValue(0.005f*Helpers.instance.NumberOfChipsEquipped("AutoSyringeChip",myInfo.playerNum),false);

			}



            // Only players other than player 1 are teleported, and only when more than one is
            // alive, no cutscene is playing and the player's animator sits outside the camera.
            if (myInfo.playerNum != 0 && PlayerInfo.NumberOfAlivePlayers() > 1 && !PlayerInfo.cutscene && !CameraSystem.instance.PositionInsideCamera(myInfo.myCharacter.myAnimations.myAnimator.myTransform.position)) {
				myInfo.myCharacter.TeleportToPlayer1();
			}

			// A spot is stored as safe ground only when the character stands at height 0 on no
			// elevated ground or on ground that is neither movable nor a hole, and is not
			// overlapping a wall.
			if (myInfo.myCharacter.myPhysics.height == 0) {
				if (myInfo.myCharacter.myPhysics.currentElevatedGround == null || (!myInfo.myCharacter.myPhysics.currentElevatedGround.movableGround && !myInfo.myCharacter.myPhysics.currentElevatedGround.hole )) {
					if (myInfo.myCharacter.myPhysics.globalHeight >= 0 ) {
                        if (myInfo.myCharacter.PlayerColliderInsideWall() == Vector3.zero)
							myInfo.myCharacter.RegisterSafeGround(false);
					}
				}
			}


			if (myInfo.LowLife()) {
                // These settings swap the heal prompt between its regular and alternate font sizes
                // to suit the current language.
                if (Helpers.instance.UsingAsianLanguage()) {
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().dontUseRegularFont = false;
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().keepSizeLarge = false;
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().keepSizeSmall = true;
                }
                else {
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().dontUseRegularFont = true;
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().keepSizeLarge = true;
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().keepSizeSmall = false;
                }

                // The heal prompt appears only if the player can heal, either from a full syringe
                // charge or a disposable syringe item.
                if (myInfo.currentSyringe >= 1 || Helpers.instance.PlayerHaveItem("DisposableSyringe") > 0) {


                    // When button prompts are hidden, the translated prompt is switched off and
                    // replaced with plain text.
                    if (HideHUDCheat.buttonPromptsHidden && LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial != null) {
                        LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<UITranslateText>().enabled = false;
                        LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().text = "Heal!";
                        LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.transform.GetChild(0).GetComponent<FText>().originalText = "";
                    }

                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.SetActive(true);
				} else {
                    LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.SetActive(false);
				}

                LifeBarsManager.instance.lifeBarList[myInfo.playerNum].FlashBar();



				for (int i = 0;i<5;i++) {
					Helpers.instance.SetSpriteListColor(myRenderers,Color.red);
					yield return gameTime.WaitForSeconds(0.05f);
					Helpers.instance.SetSpriteListColor(myRenderers,Color.white);
					yield return gameTime.WaitForSeconds(0.05f);

					// The sound and vibration fire on blinks 0 and 3, twice per warning, and are
					// left out during cutscenes.
					if (i == 0 || i == 3) {
						if (!PlayerInfo.cutscene) {
							AudioController.Play(GlobalGameManager.instance.gameSounds.playerNearDeathSound);
							GlobalInputManager.instance.WeakVibration(myInfo.playerNum,0.05f);
						}
					}
				}

			} else if (!myInfo.LowLife() && LifeBarsManager.instance != null && LifeBarsManager.instance.syringeList !=null && LifeBarsManager.instance.syringeList.Length>0 && LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.activeSelf) {
                LifeBarsManager.instance.syringeList[myInfo.playerNum].healTutorial.SetActive(false);
            }

            if (coroutineTimes == 2)
                coroutineTimes = 0;
            else
                coroutineTimes++;

		}

	}


}
