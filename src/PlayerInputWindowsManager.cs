/*
 * Runs the controls-settings screen. On start it shows the two player buttons and a sliding
 * selection icon only in two-player mode. ChangeToPlayer then points every input, device and
 * default-settings button at the chosen player and slides the icon to that player's button.
 * AdjustToDevice shows or hides the controller-only buttons (inputButtons[10], auto-aim, analog
 * movement) for that player's input type and rewires TButtonNavigation links so directional
 * navigation does not land on a hidden button.
 */
using UnityEngine;
using DG.Tweening;

public class PlayerInputWindowsManager : PseudoSingleton<PlayerInputWindowsManager>
{
	//Connected stuff
	public GameObject player1Button;
	public GameObject player2Button;
	public GameObject[] inputButtons;
	public GameObject deviceButton;

	public GameObject defaultButton;
	public GameObject autoAimButton;
	public GameObject analogMovementButton;

	private Color originalColor;

	public Transform selectionIcon;

	public RunToggleButton runToggleButton;

	public void Start()
	{
		originalColor = player1Button.GetComponent<TButtonNavigation>().normalColor;
		if(GlobalInputManager.instance.inputData.numberOfPlayers == 2)
		{
			player2Button.gameObject.SetActive(true);
			player1Button.gameObject.SetActive(true);
			selectionIcon.gameObject.SetActive(true);
			selectionIcon.transform.DOMoveX(player1Button.transform.position.x, 0.2F);
			// A TButtonNavigation.myPlayer of 1 opens on the second player; any other value opens
			// on the first.
			if (TButtonNavigation.myPlayer == 1)
			{
				ChangeToPlayer(1);
			}
			else
			{
				ChangeToPlayer(0);
			}
		}
		else
		{
			player2Button.gameObject.SetActive(false);
			player1Button.gameObject.SetActive(false);
			selectionIcon.gameObject.SetActive(false);
			// With one player the player buttons stay hidden and the settings always target player
			// 0.
			ChangeToPlayer(0);
		}
	}

	public void ChangeToPlayer(int playerNum)
	{
		foreach (GameObject button in inputButtons)
		{
			button.GetComponent<ChangeInputButton>().playerNum = playerNum;
			// Toggling each button off and on makes its OnDisable/OnEnable run again, so it
			// refreshes for the newly assigned playerNum.
			button.gameObject.SetActive(false);
			button.gameObject.SetActive(true);
		}

		deviceButton.GetComponent<ChangeInputDeviceButton>().playerNum = playerNum;
		deviceButton.gameObject.SetActive(false);
		deviceButton.gameObject.SetActive(true);

		defaultButton.GetComponent<DefaultControllerSettingsButton>().myPlayer = playerNum;
		defaultButton.gameObject.SetActive(false);
		defaultButton.gameObject.SetActive(true);
		
		if(playerNum == 0)
		{
			// DOKill stops any running tween on the icon, such as the one started in Start, before
			// the new move begins.
			selectionIcon.transform.DOKill();
			selectionIcon.transform.DOMoveX(player1Button.transform.position.x, 0.2F);
		}
		else
		{
			selectionIcon.transform.DOKill();
			selectionIcon.transform.DOMoveX(player2Button.transform.position.x, 0.2F);
		}

		runToggleButton.UpdateLabel();

		PlayerInputWindowsManager.instance.AdjustToDevice(playerNum);
	}

	public void AdjustToDevice(int playerNum)
	{
		autoAimButton.GetComponent<AutoAimButton>().UpdateLabel();
		runToggleButton.UpdateLabel();
		analogMovementButton.GetComponent<AnalogMovementButton>().UpdateLabel();

		//First update to default mouse and keyboard
		inputButtons[10].gameObject.SetActive(false);
		autoAimButton.gameObject.SetActive(false);
		analogMovementButton.gameObject.SetActive(false);

		//Turn off appropriate items
		if (GlobalInputManager.instance.inputData.GetInputProfile(playerNum).myInputType == InputType.Keyboard)
		{
			// In keyboard mode the links skip the hidden buttons: inputButtons[4] and [3] point
			// right to [9] instead of auto-aim or [10], [9] goes down to the run toggle, and the
			// run toggle goes down to inputButtons[14]. The array therefore needs at least 15
			// entries.
			autoAimButton.gameObject.SetActive(false);
			analogMovementButton.gameObject.SetActive(false);
			inputButtons[10].gameObject.SetActive(false);

			runToggleButton.GetComponent<TButtonNavigation>().onDown = inputButtons[14];
			inputButtons[14].GetComponent<TButtonNavigation>().onUp = runToggleButton.gameObject;

			inputButtons[4].GetComponent<TButtonNavigation>().onRight = inputButtons[9];
			inputButtons[9].GetComponent<TButtonNavigation>().onLeft = inputButtons[4];

			inputButtons[5].GetComponent<TButtonNavigation>().onRight = runToggleButton.gameObject;
			runToggleButton.GetComponent<TButtonNavigation>().onLeft = inputButtons[6];

			inputButtons[9].GetComponent<TButtonNavigation>().onDown = runToggleButton.gameObject;
			runToggleButton.GetComponent<TButtonNavigation>().onUp = inputButtons[9];

			inputButtons[3].GetComponent<TButtonNavigation>().onRight = inputButtons[9];
			inputButtons[6].GetComponent<TButtonNavigation>().onDown = inputButtons[11];
			inputButtons[11].GetComponent<TButtonNavigation>().onUp = inputButtons[6];
		}
		else
		{
			// Any other input type shows the three buttons and links them in: [4] right to
			// auto-aim, [5] right to analog movement, [3] right and [9] down to [10], and the run
			// toggle up to analog movement and down to the default button.
			inputButtons[10].gameObject.SetActive(true);
			autoAimButton.gameObject.SetActive(true);
			analogMovementButton.gameObject.SetActive(true);

			runToggleButton.GetComponent<TButtonNavigation>().onDown = defaultButton;
			inputButtons[6].GetComponent<TButtonNavigation>().onDown = defaultButton;
			defaultButton.GetComponent<TButtonNavigation>().onUp = inputButtons[6];

			inputButtons[4].GetComponent<TButtonNavigation>().onRight = autoAimButton;
			autoAimButton.GetComponent<TButtonNavigation>().onLeft = inputButtons[4];

			inputButtons[5].GetComponent<TButtonNavigation>().onRight = analogMovementButton;
			analogMovementButton.GetComponent<TButtonNavigation>().onLeft = inputButtons[5];

			inputButtons[9].GetComponent<TButtonNavigation>().onDown = inputButtons[10];
			inputButtons[10].GetComponent<TButtonNavigation>().onUp = inputButtons[9];

			inputButtons[3].GetComponent<TButtonNavigation>().onRight = inputButtons[10];
			inputButtons[10].GetComponent<TButtonNavigation>().onLeft = inputButtons[3];

			runToggleButton.GetComponent<TButtonNavigation>().onLeft = inputButtons[6];
			runToggleButton.GetComponent<TButtonNavigation>().onUp = analogMovementButton.gameObject;
			inputButtons[6].GetComponent<TButtonNavigation>().onRight = runToggleButton.gameObject;
		}

		//Device Kind
		if (GlobalInputManager.instance.inputData.numberOfPlayers == 2)
		{
			// The player buttons are only shown in two-player mode, so otherwise the device button
			// has no right neighbour.
			deviceButton.GetComponent<TButtonNavigation>().onRight = player1Button.gameObject;
		}
		else
		{
			deviceButton.GetComponent<TButtonNavigation>().onRight = null;
		}
	}
}
