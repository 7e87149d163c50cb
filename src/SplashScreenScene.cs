/*
 * Runs the startup screen. It fits the screen resolution, keeps a spinning wheel and a percentage
 * label updated, and polls for the S key through XboxSignIn while the managers' scene loads.
 * LoadingTextUpdate reads loadingPercentage, which Start writes each frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenScene : MonoBehaviour
{
	public TextMeshPro loadingText;

	private float loadingPercentage;

	public GameObject loadingAssets;

	public Transform loadingWheel;

	public float wheelSpeed;

	public Transform logo;

	public Transform background;

	public Transform background2;

	public Transform background3;

	public IndependentSpriteAnimator humbleLogo;

	public SpriteRenderer backgroundColor;

	public SpriteRenderer humbleLogoGif;

	public SpriteRenderer fmodLogo;

	public SpriteRenderer unityLogo;

	private AsyncOperation sceneLoadingObject;

	public GameObject dravaVexLogo;

	public TweenPosition leftDravaVexLogoArm;

	public TweenPosition rightDravaVexLogoArm;

	private bool xboxSignedInAndLoaded;

	/// <summary>
	/// The first scene: fits the resolution, loads the global managers' scene while the loading
	/// text shows its progress, then moves on to the studio logo scene.
	/// </summary>
	public IEnumerator Start()
	{
		CheckBestResolution();
		StartCoroutine(LoadingTextUpdate());
		StartCoroutine(XboxSignIn());
		sceneLoadingObject = SceneManager.LoadSceneAsync("GlobalGameManagerScene", LoadSceneMode.Additive);
		while (!sceneLoadingObject.isDone)
		{
			// progress runs from 0 to 1, so for example 0.456 becomes 45.6 and rounds to 46%.
			loadingPercentage = Mathf.Round(sceneLoadingObject.progress * 100f);
			yield return null;
		}
		SceneManager.LoadScene("DravaVexLogo");
	}

	/// <summary>
	/// Steps the saved width down one tier at a time while the display is narrower than that tier,
	/// then applies the matching 16:9 size. displayWidth ends as the width of the last entry in
	/// Screen.resolutions. Example: a display of 1024 with a saved 1920 becomes 1280, then 800, and
	/// since 1024 is not below 780, 800x450 is set. A saved width not in the list, such as 1600,
	/// changes nothing.
	/// </summary>
	public void CheckBestResolution()
	{
		float savedWidth = 0f;
		savedWidth = PlayerPrefs.GetInt("Resolution", 1920);
		Resolution[] resolutions = Screen.resolutions;
		float displayWidth = 0f;
		foreach (Resolution resolution in resolutions)
		{
			displayWidth = resolution.width;
		}
		if (displayWidth < 1870f && savedWidth == 1920f)
		{
			savedWidth = 1280f;
		}
		if (displayWidth < 1240f && savedWidth == 1280f)
		{
			savedWidth = 800f;
		}
		if (displayWidth < 780f && savedWidth == 800f)
		{
			savedWidth = 400f;
		}
		if (savedWidth == 400f)
		{
			Screen.SetResolution(400, 225, fullscreen: true);
		}
		if (savedWidth == 800f)
		{
			Screen.SetResolution(800, 450, fullscreen: true);
		}
		if (savedWidth == 1280f)
		{
			Screen.SetResolution(1280, 720, fullscreen: true);
		}
		if (savedWidth == 1920f)
		{
			Screen.SetResolution(1920, 1080, fullscreen: true);
		}
		if (savedWidth == 2560f)
		{
			Screen.SetResolution(2560, 1440, fullscreen: true);
		}
	}

	public void Update()
	{
		// Rotates around z by wheelSpeed degrees per second of scaled time.
		loadingWheel.transform.eulerAngles += Vector3.forward * Time.deltaTime * wheelSpeed;
	}

	/// <summary>
	/// Counts unscaled time, so the label keeps updating whatever Time.timeScale is.
	/// </summary>
	public IEnumerator WaitForSeconds(double time)
	{
		for (double counter = 0.0; counter < time; counter += Time.unscaledDeltaTime)
		{
			yield return null;
		}
	}

	public IEnumerator XboxSignIn()
	{
		while (true)
		{
			if (Input.GetKeyDown(KeyCode.S))
			{
				Debug.Log("Xbox data loaded!");
				xboxSignedInAndLoaded = true;
				break;
			}
			yield return 0;
		}
	}

	/// <summary>
	/// Reloading this scene restarts the whole startup sequence from Start.
	/// </summary>
	public static void SplashScreenReset()
	{
		SceneManager.LoadScene("SplashScreenScene");
	}

	private IEnumerator LoadingTextUpdate()
	{
		loadingPercentage = 0f;
		while (true)
		{
			yield return WaitForSeconds(0.1f);
			loadingText.text = "Loading - " + loadingPercentage + "%";
		}
	}
}
