/*
 * Runs the title screen. Start plays the logo intro only while the static logoShown flag is false.
 * Both paths then show the logo at its final frame, move it upward, start the title music and show
 * the version label, the dravaVexText panel and the menu. LoadGame plays a negative sound when the
 * save has nothing to resume. Otherwise LoadGameCoroutine hides the UI, blocks input through a
 * screen transition and loads the chosen room's scene. OnEnable and Start share seenIntroOnce, so
 * a screen that is enabled again keeps its logo instead of resetting it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BetaTitleScreen : PseudoSingleton<BetaTitleScreen>
{
    public RectTransform logo;
    public GameObject menu;
    public GameObject demoText;
    public GameObject dravaVexText;
    public Image overlay;
    /// <summary>
    /// Static, so it keeps its value when the scene is loaded again. Once Start sets it, later
    /// title screens skip the fade-in and only activate logoEffect.
    /// </summary>
    public static bool logoShown;
    [EventRef] public string titleScreenMusicEvent;
    [EventRef] public string logoSound1;
    [EventRef] public string logoSound2;
    public GameObject logoEffect;
    /// <summary>
    /// Set when Start finishes its intro phase. After that, OnEnable only re-enables the popup face
    /// and leaves the logo as it is.
    /// </summary>
    public bool seenIntroOnce;
    [HideInInspector] public GameObject xboxUserNameField;
    /// <summary>
    /// Start resets this to 1, and PlayLogoAudio2 shrinks it on each call.
    /// </summary>
    private float logo2Volume;
    public GameObject chapterText;
    public bool adjustedDravaVexLogo;

    public void OnEnable()
    {
        // Returning early keeps the finished logo; hiding it here would leave it invisible,
        // because Start does not run again.
        if (this.seenIntroOnce)
        {
            PseudoSingleton<PopupManager>.instance.EnableAyceeFace();
            return;
        }

        // Puts the logo at zero alpha on the first frame of its first animation, so Start can fade
        // it in from there.
        this.logo.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.0f);
        this.logo.GetComponent<Image>().sprite = this.logo.GetComponent<SpriteAnimations>().animationList[0].sprites[0];
    }

    private IEnumerator Start()
    {
        PseudoSingleton<MouseController>.instance.MakeMouseInvisible();
        this.logo2Volume = 1f;
        if (!BetaTitleScreen.logoShown)
        {
            yield return gameTime.IndependentWaitSeconds(0.5f);
            // Checks in 0.5-second steps until the time scale is no longer zero, so the logo sound
            // waits until the game is unpaused.
            while (Time.timeScale == 0f)
            {
                yield return gameTime.IndependentWaitSeconds(0.5f);
            }
            AudioController.Play(this.logoSound1, 1f, 1f);
            yield return gameTime.IndependentWaitSeconds(0.4f);
            this.logo.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.0f);
            this.logo.GetComponent<RectTransform>().anchoredPosition = new Vector2(4f, 18f);
            // SetUpdate(true) makes the DOTween fade ignore Time.timeScale, like the other title
            // tweens here.
            this.logo.GetComponent<Image>().DOColor(Color.white, 1f).SetUpdate(true);
            yield return gameTime.IndependentWaitSeconds(1.5f);
            yield return this.logo.GetComponent<SpriteAnimator>().PlayAnimation("Logo1");
            yield return gameTime.WaitForSeconds(1f);
            this.overlay.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.75f).SetUpdate(true);
            yield return gameTime.IndependentWaitSeconds(2f);
        }
        else
        {
            this.logoEffect.gameObject.SetActive(true);
        }

        // Both branches meet here. Overlay, logo colour and sprite are set directly, so the
        // skipped intro ends in the same state as the played one.
        BetaTitleScreen.logoShown = true;
        this.seenIntroOnce = true;
        this.overlay.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        this.logo.GetComponent<Image>().color = Color.white;
        // Picks the last sprite of the first animation; with 12 sprites that is index 11.
        this.logo.GetComponent<Image>().sprite = this.logo.GetComponent<SpriteAnimations>().animationList[0].sprites[this.logo.GetComponent<SpriteAnimations>().animationList[0].sprites.Length - 1];
        // Moves to y = 72 and keeps the current x, so after the intro's (4, 18) the logo ends at
        // (4, 72).
        this.logo.GetComponent<RectTransform>().DOAnchorPos(Vector2.up * 72f + Vector2.right * this.logo.GetComponent<RectTransform>().anchoredPosition.x, 1f, false).SetUpdate(true);
        PseudoSingleton<PopupManager>.instance.EnableAyceeFace();
        // Waits one frame after enabling the popup face before the music starts.
        yield return null;
        PseudoSingleton<FmodMusicController>.instance.PlayMusic(titleScreenMusicEvent);
        yield return gameTime.IndependentWaitSeconds(1f);
        PseudoSingleton<MouseController>.instance.MakeMouseVisible();
        this.demoText.GetComponent<FText>().text = "1.0.6.6";
        this.demoText.SetActive(true);
        this.dravaVexText.SetActive(true);
        // Checks achievements each time the menu is about to appear.
        PseudoSingleton<Helpers>.instance.VerifyAllSteamAchievements();
        PseudoSingleton<Helpers>.instance.VerifyAllGOGAchievements();
        this.menu.SetActive(true);
        yield break;
    }

    public void AddXboxSwitchProfileButton()
    {
        // Clones the menu's last child before reparenting. Once the clone is appended, childCount
        // - 1 is the clone, childCount - 2 is the old last button and childCount - 3 is the button
        // above it.
        var switchProfileButton = Instantiate(menu.transform.GetChild(menu.transform.childCount - 1).gameObject);
        switchProfileButton.transform.parent = menu.transform;
        switchProfileButton.transform.position = menu.transform.GetChild(menu.transform.childCount - 1).transform.position;
        switchProfileButton.transform.GetChild(0).GetComponent<UITranslateText>().enabled = false;
        // Worked example with children [A, B, Q]: after the clone is added, the count is 4. The
        // clone goes 19 units below B, and Q moves 38 units below B, so the clone sits between
        // them.
        switchProfileButton.transform.position = menu.transform.GetChild(menu.transform.childCount - 3).transform.position;
        switchProfileButton.GetComponent<RectTransform>().anchoredPosition -= Vector2.up * 19;
        menu.transform.GetChild(menu.transform.childCount - 2).transform.position = menu.transform.GetChild(menu.transform.childCount - 3).transform.position;
        menu.transform.GetChild(menu.transform.childCount - 2).GetComponent<RectTransform>().anchoredPosition -= Vector2.up * 38;
        menu.GetComponent<RectTransform>().anchoredPosition += Vector2.up * 2;
        // Splices the clone into the up/down navigation: B ↔ clone ↔ Q. Without this, pad
        // navigation would jump from B straight to Q.
        menu.transform.GetChild(menu.transform.childCount - 3).GetComponent<TButtonNavigation>().onDown = switchProfileButton;
        switchProfileButton.GetComponent<TButtonNavigation>().onUp = menu.transform.GetChild(menu.transform.childCount - 3).gameObject;
        switchProfileButton.GetComponent<TButtonNavigation>().onDown = menu.transform.GetChild(menu.transform.childCount - 2).gameObject;
        menu.transform.GetChild(menu.transform.childCount - 2).GetComponent<TButtonNavigation>().onUp = switchProfileButton;
        // The clone starts with the quit behaviour of the button it was copied from. That
        // behaviour is removed and replaced with SwitchProfileButton before the clone is shown.
        switchProfileButton.GetComponent<DisableIfSwitch>().enabled = false;
        Destroy(switchProfileButton.GetComponent<QuitGameButton>());
        switchProfileButton.AddComponent<SwitchProfileButton>();
        switchProfileButton.gameObject.SetActive(true);
    }

    public void PlayLogoAudio2()
    {
        Debug.Log("Playing audio 2");
        // Plays at 0.75 times the current factor, and the factor decays only while it is above
        // 0.65. Successive calls play at 0.75, 0.5625, then 0.421875, which stays fixed from then
        // on.
        AudioController.Play(logoSound2, 0.75f * logo2Volume, 1);
        if (logo2Volume > 0.65f)
        {
            logo2Volume *= 0.75f;
        }
    }

    /// <summary>
    /// With neither a terminal save that names a scene nor a checkpoint save, there is nothing to
    /// load, so the negative sound plays instead.
    /// </summary>
    public void LoadGame()
    {
        if ((PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData == null || string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName)) && PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint == null)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.negativeSound);
            return;
        }
        // Started by name, so it can only be stopped by that string.
        StartCoroutine("LoadGameCoroutine");
    }

    private IEnumerator LoadGameCoroutine()
    {
        this.menu.GetComponent<RectTransform>().DOAnchorPos(this.menu.GetComponent<RectTransform>().anchoredPosition - Vector2.right * 200f, 1f);
        this.menu.gameObject.SetActive(false);
        this.dravaVexText.GetComponent<RectTransform>().DOAnchorPos(this.dravaVexText.GetComponent<RectTransform>().anchoredPosition - Vector2.up * 100f, 1f);
        this.dravaVexText.gameObject.SetActive(false);
        this.logo.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetUpdate(true);
        this.logo.gameObject.SetActive(false);
        this.demoText.gameObject.SetActive(false);
        PseudoSingleton<PopupManager>.instance.DisableAyceeFace();
        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);
        // Input stays ignored until the transition below has finished, and is turned back on
        // before the scene load.
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = true;
        yield return gameTime.IndependentWaitSeconds(1f);
        // Waits for the full transition-in before any save state is applied.
        yield return StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn(AxisDirections.MIDDLE));
        PlayersManager.refillPlayerLife = true;
        PseudoSingleton<PopupManager>.instance.ResetPopupList();
        PseudoSingleton<TEventSystem>.instance.ignoreInputs = false;
        PseudoSingleton<TutorialController>.instance.HideTutorial(false);
        // A terminal save that names a scene takes precedence; otherwise the room comes from the
        // last checkpoint's scene name.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].lastTerminalData == null || string.IsNullOrEmpty(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName))
        {
            PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastCheckpoint.sceneName);
        }
        else
        {
            PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription(PseudoSingleton<Helpers>.instance.GetPlayerData().lastTerminalData.sceneName);
        }
        // These flags and the memory cleanup come before LoadScene, so the new scene starts with
        // them already set.
        LevelController.restartingPlayer = true;
        PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
        SceneManager.LoadScene(PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        yield break;
    }

    public void AdjustDravaVexTextToTheMiddle()
    {
        // The flag makes repeat calls do nothing, so the layout changes are applied once.
        if (this.adjustedDravaVexLogo)
        {
            return;
        }
        this.adjustedDravaVexLogo = true;
        this.dravaVexText.GetComponent<RectTransform>().pivot = Vector3.one * 0.5f;
        this.dravaVexText.GetComponent<RectTransform>().anchorMax = Vector3.one * 0.5f;
        this.dravaVexText.GetComponent<RectTransform>().anchorMin = Vector3.one * 0.5f;
        // With pivot and anchors at the centre (0.5), this places the panel 94 units below the
        // middle of its parent.
        this.dravaVexText.GetComponent<RectTransform>().anchoredPosition = Vector3.up * -94f;
        this.dravaVexText.transform.GetChild(0).GetComponent<HorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
        this.dravaVexText.transform.GetChild(0).GetComponent<RectTransform>().pivot = Vector3.one * 0.5f;
        // Child 0's horizontal layout and child 1's grid are both set to centre alignment, so
        // their contents line up with the new centred pivot.
        this.dravaVexText.transform.GetChild(1).GetComponent<GridLayoutGroup>().startCorner = GridLayoutGroup.Corner.UpperLeft;
        this.dravaVexText.transform.GetChild(1).GetComponent<GridLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
        this.dravaVexText.transform.GetChild(1).GetComponent<RectTransform>().pivot = Vector3.one * 0.5f;
    }
}
