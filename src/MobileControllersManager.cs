/*
 * Moves the mobile on-screen controls in and out of view rather than toggling them, and switches
 * the robot exit button. The rest positions of the stick group, side characters and top HUD are
 * read once, on the first enable; Show puts each back there and Hide pushes each 500 units off
 * screen. The controls start hidden in the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class MobileControllersManager : PseudoSingleton<MobileControllersManager>
{
	[System.Serializable]
	public class MobileCanvasButton
	{
		public RectTransform myTransform;
		[HideInInspector]
		public Vector2 originalPos;
	}

	public MobileCanvasButton analogParent;
	public VirtualAnalogStick walkingAnalog;
	public GenericAnalogStick fireAnalogStick;
	public MobileCanvasButton sideCharactersParent;
	public MobileCanvasButton gameHUDTop;

	public GameObject exitRobotButton;

	public GameObject companionScreenInput;

	bool alreadyEnabled;
	void OnEnable()
	{
		// OnEnable runs on every activation; reading positions again after a hide would store
		// offset ones as rest positions.
		if (alreadyEnabled)
			return;

		alreadyEnabled = true;
		analogParent.originalPos = analogParent.myTransform.anchoredPosition;
		sideCharactersParent.originalPos = sideCharactersParent.myTransform.anchoredPosition;
		gameHUDTop.originalPos = gameHUDTop.myTransform.anchoredPosition;

		exitRobotButton.SetActive(false);
	}

	void Start()
	{
		// The menu scene starts with the controls out of view.
		if (SceneManager.GetActiveScene().name == "FrameworkMenuScene")
		{
			HideMobileControllers();
		}
	}

	public void ActivateMobileControllers()
	{
		// Showing after activation restores positions a previous hide may have left off screen.
		gameObject.SetActive(true);
		ShowMobileControllers();
	}

	/// <summary>
	/// Moves the on-screen controls back to the rest positions read in OnEnable.
	/// </summary>
	public void ShowMobileControllers()
	{
		analogParent.myTransform.anchoredPosition = analogParent.originalPos;
		sideCharactersParent.myTransform.anchoredPosition = sideCharactersParent.originalPos;
		gameHUDTop.myTransform.anchoredPosition = gameHUDTop.originalPos;
	}

	/// <summary>
	/// Moves the on-screen controls off the screen: the sticks and side buttons down, the top HUD
	/// up.
	/// </summary>
	public void HideMobileControllers()
	{
		analogParent.myTransform.anchoredPosition = analogParent.originalPos + Vector2.down * 500f;
		sideCharactersParent.myTransform.anchoredPosition = sideCharactersParent.originalPos + Vector2.down * 500f;
		gameHUDTop.myTransform.anchoredPosition = gameHUDTop.originalPos + Vector2.up * 500f;
	}

	public void DeactivateMobileControllers()
	{
		gameObject.SetActive(false);
	}

	public void ActivateRobotHUD()
	{
		exitRobotButton.SetActive(true);
	}

	public void DeactivateRobotHUD()
	{
		exitRobotButton.SetActive(false);
	}
}
