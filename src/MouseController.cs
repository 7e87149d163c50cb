/*
 * Drives the mouse pointer each frame: the system cursor is hidden and a canvas cursor follows the
 * mouse in world space. In gameplay the canvas cursor is off and each living, active player's aim
 * interface is shown and moved; outside gameplay the canvas cursor shows only while someone uses a
 * keyboard. Other code can read pointer directions from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseController : PseudoSingleton<MouseController>
{
	public RectTransform globalMouse;
	GameObject globalMouseObject;
	public PlayerAimInterface[] playerAimInterface;

	public Sprite inGameCursor;
	public Sprite hudCursor;

	void OnEnable()
	{
		Cursor.visible = false;
		globalMouseObject = globalMouse.gameObject;
		transform.SetSiblingIndex(1);
	}

	public void UpdateMousePosition()
	{
		if (Camera.main == null)
			return;

		// The added 10 along z pushes the cursor in front of the camera instead of onto its plane.
		globalMouse.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward * 10;

		if (IsInGameplayMode())
		{
			DeactivateGlobalMouse();
			for (int i = 0; i < playerAimInterface.Length; i++)
			{
				// A player's aim shows only while its player object is active and its character is
				// alive.
				if (PlayersManager.instance.playerObjects[playerAimInterface[i].playerNum].gameObject.activeSelf && !PlayersManager.instance.playerObjects[playerAimInterface[i].playerNum].myCharacter.dead)
				{
					playerAimInterface[i].ActivateAim();
					playerAimInterface[i].UpdateAimPosition();
				}
				else
				{
					playerAimInterface[i].DeactivateAim();
				}
			}
		}
		else
		{
			if (GlobalInputManager.instance.isSomeoneUsingKeyboard)
			{
				ActivateGlobalMouse();
			}
			else
			{
				DeactivateGlobalMouse();
			}
			// Outside gameplay the first two aim interfaces are hidden, so at least two must be
			// assigned.
			playerAimInterface[0].DeactivateAim();
			playerAimInterface[1].DeactivateAim();
		}
	}

	public void ActivateGlobalMouse()
	{
		if (!globalMouseObject.activeSelf)
		{
			globalMouseObject.SetActive(true);
		}
	}

	public void DeactivateGlobalMouse()
	{
		if (globalMouseObject.activeSelf)
		{
			globalMouseObject.SetActive(false);
		}
	}


	public Vector3 GetMouseDirectionInRelationTo(Vector3 worldPosition)
	{
		// Matching z keeps the direction flat in the 2D plane.
		worldPosition.z = globalMouse.position.z;
		return (globalMouse.position - worldPosition).normalized;
	}

	public void MakeMouseVisible()
	{
		globalMouse.transform.GetChild(0).GetComponent<Image>().enabled = true;
	}

	public void MakeMouseInvisible()
	{
		globalMouse.transform.GetChild(0).GetComponent<Image>().enabled = false;
	}

	public void Update()
	{
		UpdateMousePosition();
	}

	public int playerUsingKeyboardId()
	{
		for (int i = 0; i < GlobalInputManager.instance.inputData.numberOfPlayers; i++)
		{
			if (GlobalInputManager.instance.inputData.playersInputList[i].currentInputType == InputType.Keyboard)
				return i;
		}

		// With no keyboard player this also returns 0, the same as player 0 using the keyboard.
		return 0;
	}

	public bool IsInGameplayMode()
	{
		// Gameplay means no popups, an existing PlayersManager, no dialogue and no cutscene.
		return (PopupManager.instance.currentPopups.Count == 0 && PlayersManager.instance != null && !DialogueSystem.instance.inDialogueMode && !CutsceneController.instance.cutscene);
	}
}
