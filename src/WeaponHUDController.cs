/*
 * Drives one player's ammo HUD: the gun icon, a grid of bullet images filled in proportion to the
 * ammo left and tinted by how low it is, and a reload bar with a moving cursor. ReloadBarAppear
 * shows the bar. ReloadBarPressed or ReloadBarFinished then runs ReloadBarPressedCoroutine, which
 * judges the timing and starts RefillBulletsDelay, which in turn starts RefillBullets to add ammo
 * in tenths. After a reload, AmmoFollowPlayer moves the grid next to the player for four seconds,
 * then ReturnAmmoHUD puts it back. Coroutines are started and stopped by string name, so those
 * strings must match the method names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class WeaponHUDController : MonoBehaviour
{
	public int playerNum;
	public Image weaponIcon;
	public FText reloadText;
	public Transform bulletParent;
	public Sprite emptyBullet, filledBullet;
	public Transform reloadBar;
	public RectTransform reloadBarCursor;
	public Image reloadBarWeaponIcon;
	public Color mediumColor, depletedColor;
	/// <summary>
	/// Set only while AmmoFollowPlayer runs; OnEnable uses it to restart the follow when the HUD is
	/// re-enabled partway through.
	/// </summary>
	[HideInInspector] public bool followingPlayer;
	/// <summary>
	/// Vector3.zero means the grid's resting position has not been captured yet, so checks against
	/// zero guard every restore.
	/// </summary>
	Vector3 originalBulletsPos;
	public GameObject [] p1Buffs;
	/// <summary>
	/// The last gun accepted by UpdatePlayerWeapon; the reload and refill paths read it, so it must
	/// be set before they run.
	/// </summary>
	WeaponObject lastWeapon = null;

	/// <summary>
	/// Set by the reload timing check or by automatic refill; it sets the refill step speed and
	/// whether the refill may stop early.
	/// </summary>
	public bool lastReloadWasPerfect;

	/// <summary>
	/// True while a refill is running; ReloadBarCancelled hides the bar only when this is false.
	/// </summary>
	bool reloadingAnimation = false;

	void OnEnable()
	{
		// This may deactivate the object, which is why the block below checks activeInHierarchy
		// again.
		VerifyBarExistance();

		if (originalBulletsPos == Vector3.zero)
		{
			originalBulletsPos = bulletParent.localPosition;
		}

		if (gameObject.activeInHierarchy && followingPlayer)
		{
			PingWeaponHUD();
			RefillBulletsAutomatically();
		}

		if (p1Buffs.Length > 0)
		{
			StartCoroutine("CheckHUDPosition");
		}
	}

	/// <summary>
	/// Repositions the HUD about every 0.5 s (0.1 plus 0.4). Player 0 sits at x = 50 when any buff
	/// object is visible and at x = 1 otherwise; other players sit at x = -80; y is always 25.
	/// </summary>
	IEnumerator CheckHUDPosition()
	{
		while (true)
		{
			yield return gameTime.IndependentWaitSeconds(0.1f);
			bool relocate = false;
			foreach (GameObject p1buff in p1Buffs)
			{
				if (p1buff.activeInHierarchy)
				{
					relocate = true;
				}
			}
			if (playerNum == 0)
			{
				if (relocate)
				{
					GetComponent<RectTransform>().anchoredPosition = Vector3.up*25 + Vector3.right*50;
				}
				else
				{
					GetComponent<RectTransform>().anchoredPosition = Vector3.up*25 + Vector3.right*1;
				}
			}
			else
			{
				GetComponent<RectTransform>().anchoredPosition = Vector3.up*25 + Vector3.right*-80;
			}
			yield return gameTime.IndependentWaitSeconds(0.4f);
		}
	}

	/// <summary>
	/// The HUD starts hidden and is shown by UpdatePlayerWeapon or VerifyBarExistance.
	/// </summary>
	void Awake()
	{
		gameObject.SetActive(false);
	}

	public void DropBolt()
	{
	}

	/// <summary>
	/// Hides the HUD for null, non-gun or zero-capacity weapons. Otherwise it stores the weapon,
	/// swaps the icon only when the sprite differs, and redraws the grid from the capacity at the
	/// current level and this player's current count.
	/// </summary>
	public void UpdatePlayerWeapon (WeaponObject currentWeapon)
	{
		if (currentWeapon == null || currentWeapon.itemType != ItemType.gun || currentWeapon.totalBullets == 0)
		{
			gameObject.SetActive(false);
			return;
		}

		lastWeapon = currentWeapon;
		gameObject.SetActive(true);

		if (weaponIcon.sprite != currentWeapon.gunSecondaryIcon)
		{
			weaponIcon.sprite = currentWeapon.gunSecondaryIcon;
			weaponIcon.SetNativeSize();
		}

		ApplyBulletCount(TotalBullets(currentWeapon.itemName, PseudoSingleton<Helpers>.instance.GetEquipmentData(currentWeapon.itemName).currentLevel), PseudoSingleton<Helpers>.instance.GetEquipmentData(currentWeapon.itemName).currentBullets[playerNum]);
	}

	public int TotalBullets (string itemName, int level)
	{
		return PseudoSingleton<Helpers>.instance.GetTotalBullets (itemName, level);
	}

	public void PingWeaponHUD ()
	{
		// With prompts hidden, translation is turned off and a fixed text is shown.
		if (HideHUDCheat.buttonPromptsHidden && reloadText != null)
		{
			reloadText.GetComponent<UITranslateText>().enabled = false;
			reloadText.GetComponent<FText>().text = "Reload!";
			reloadText.GetComponent<FText>().originalText = "";
		}
		
		reloadText.GetComponent<FollowUIElement>().offset = Vector2.up * -7f;
		weaponIcon.enabled = false;

		// Stopping first keeps a single follow running and restarts its 4 s window.
		StopCoroutine ("AmmoFollowPlayer");
		StartCoroutine ("AmmoFollowPlayer");
	}

	public void ReturnAmmoHUD ()
	{
		reloadText.gameObject.SetActive(false);
		// Puts the reload text at (-4, 14) relative to its target.
		reloadText.GetComponent<FollowUIElement>().offset = Vector2.up * 14f;
		reloadText.GetComponent<FollowUIElement>().offset += Vector2.left * 4f;
		weaponIcon.enabled = true;
		
		if (originalBulletsPos != Vector3.zero)
		{
			bulletParent.localPosition = originalBulletsPos;
		}

		StopCoroutine ("AmmoFollowPlayer");
	}

	public void BulletHUDInvisible()
	{
		
		reloadText.GetComponent<FollowUIElement>().offset = Vector2.up * -7f;
		weaponIcon.enabled = false;
		
		if (originalBulletsPos != Vector3.zero)
		{
			// The grid is moved 500 units up rather than disabled, so its layout stays intact.
			bulletParent.localPosition = originalBulletsPos + Vector3.up * 500;
		}
		
		StopCoroutine ("AmmoFollowPlayer");
	}

	IEnumerator AmmoFollowPlayer ()
	{
		reloadText.GetComponent<FollowUIElement>().offset = Vector2.up * -7f;
		weaponIcon.enabled = false;

		// Uses Time.time, so this window runs on scaled time.
		float endingTime = Time.time + 4f;
		
		followingPlayer = true;
		while (Time.time < endingTime)
		{
			bulletParent.position = PseudoSingleton<MouseController>.instance.playerAimInterface[playerNum].screenPlayerPosition - Vector3.up * 0.5f;
			// Keeps local x and y but zeroes local z, so the grid stays flat on the canvas plane.
			bulletParent.localPosition = Vector3.right * bulletParent.localPosition.x + Vector3.up * bulletParent.localPosition.y;
			yield return null;
		}
		followingPlayer = false;

		ReturnAmmoHUD ();
	}

	public void ReloadBarAppear()
	{
		reloadBarCursor.transform.parent.GetComponent<TweenColor>().enabled = false;
		reloadBarCursor.transform.parent.GetComponent<Image>().color = Color.white;

		BulletHUDInvisible();
		// This also stops refills, the follow and CheckHUDPosition, so the position poll is
		// restarted right after.
		StopAllCoroutines();
		StartCoroutine("CheckHUDPosition");
		reloadBarCursor.gameObject.SetActive(true);
		reloadBarWeaponIcon.sprite = weaponIcon.sprite;
		reloadBarWeaponIcon.SetNativeSize();
		reloadBar.transform.localScale = Vector3.one;
		// Turning the bar off and on again re-runs Unity's OnEnable on its components.
		reloadBar.gameObject.SetActive(false);
		reloadBar.gameObject.SetActive(true);
		UpdatePlayerWeapon(lastWeapon);

		// With a ReloadChip, the cursor is centred and pressed at once, and the timing check
		// counts that as perfect.
		if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("ReloadChip", playerNum) > 0)
		{
			reloadBarCursor.transform.DOKill();
			reloadBarCursor.anchoredPosition = Vector3.zero;

			ReloadBarPressed();
		}
	}

	public void ReloadBarPressed()
	{
		// With the HUD hidden there is no bar to time, so ammo is refilled directly.
		if (!gameObject.activeInHierarchy)
		{
			PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.reloadPressed = false;
			PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].RefillAllBullets();
			reloadBar.gameObject.SetActive(false);
		}
		else
		{
			StartCoroutine("ReloadBarPressedCoroutine");
		}
	}

	public void ReloadBarFinished()
	{
		// The cursor is hidden, but its position is still judged in the coroutine.
		reloadBarCursor.gameObject.SetActive(false);
		StartCoroutine("ReloadBarPressedCoroutine");
	}
	
	IEnumerator ReloadBarPressedCoroutine()
	{
		BasicCharacterController playerController = PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter;
		lastReloadWasPerfect = false;
		
		reloadingAnimation = true;

		// A press is perfect when |x| < 3.6: x = -2 passes, x = 5 misses. It is also perfect
		// during cutscenes or when timeScale is 0.
		if (Mathf.Abs(reloadBarCursor.anchoredPosition.x) < 3.6f || PlayerInfo.cutscene || Time.timeScale == 0)
		{
			reloadBarCursor.gameObject.SetActive(false);
			playerController.PerfectReloadAnimation();
			lastReloadWasPerfect = true;
			reloadBarCursor.transform.parent.GetComponent<TweenColor>().enabled = true;
		}
		else
		{
			AudioController.Play("EnemyNo");
			playerController.reloadPressed = false;
		}
			
		// The refill starts 0.3 s later whether the press hit or missed.
		StartCoroutine("RefillBulletsDelay");

		reloadBarCursor.GetComponent<TweenPosition>().myTween.Pause();
		reloadBar.transform.localScale = Vector3.one;
		// Pulses to 1.2 and back over two 0.15 s yoyo loops, matching the 0.3 s wait before the
		// bar hides.
		reloadBar.transform.DOScale(1.2f, 0.15f).SetLoops(2, LoopType.Yoyo);

		yield return gameTime.WaitForSeconds(0.3f);

		reloadBar.gameObject.SetActive(false);
		
		PingWeaponHUD();
	}

	public void CancelBulletRefill()
	{
		// RefillBullets then skips its per-step waits.
		reloadingAnimation = false;
	}

	public IEnumerator RefillBulletsDelay()
	{
		yield return gameTime.WaitForSeconds(0.3f);
		StartCoroutine("RefillBullets");
	}

	/// <summary>
	/// Runs only when below capacity, and marks the reload perfect so the refill is fast and runs
	/// to the end.
	/// </summary>
	public void RefillBulletsAutomatically()
	{
		if (PseudoSingleton<Helpers>.instance.GetEquipmentData(lastWeapon.itemName).currentBullets[playerNum] < TotalBullets(lastWeapon.itemName, PseudoSingleton<Helpers>.instance.GetEquipmentData(lastWeapon.itemName).currentLevel))
		{
			lastReloadWasPerfect = true;
			PingWeaponHUD();
			StartCoroutine("RefillBullets");
			Debug.Log("Refilling bullets");
		}
	}

	IEnumerator RefillBullets()
	{
		Debug.Log("Refilling bullets coroutine");

		// Ammo is emptied first, so the ten AddTenthOfBullets calls rebuild it from zero while the
		// grid redraws after each one.
		PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].EmptyAllBullets();
		reloadingAnimation = true;

		for(int i = 0; i < 10; i++)
		{
			PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].AddTenthOfBullets();
			UpdatePlayerWeapon(lastWeapon);

			if (reloadingAnimation)
			{
				// Perfect steps take 0.03 s (about 0.3 s in total), others take 0.14 s.
				if (lastReloadWasPerfect)
				{
					yield return gameTime.WaitForSeconds(0.03f);
				}
				else
				{
					yield return gameTime.WaitForSeconds(0.14f);
				}
			}

			// For an imperfect reload while the character isn't healing, this fires on the first
			// pass (i = 0). That leaves one tenth added and skips RefillAllBullets. While healing,
			// all ten steps run.
			if(!lastReloadWasPerfect && !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.healing && i<8){
				Debug.Log ("CANCELOU LEGAL");
				reloadingAnimation = false;
				yield break;
			}
		}

		reloadingAnimation = false;

		// The final full refill and redraw run only when the loop finishes.
		PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].RefillAllBullets();
		
		UpdatePlayerWeapon(lastWeapon);
	}

	public void ReloadBarCancelled()
	{
		// Once a refill is running, cancelling leaves the bar and coroutine alone.
		if (!reloadingAnimation)
		{
			reloadBar.gameObject.SetActive(false);
			StopCoroutine("ReloadBarPressedCoroutine");
		}

	}

	public void ApplyBulletCount (int totalBullets, int currentBullets)
	{
		// Every child is re-enabled, then those with index ≥ totalBullets are hidden.
		Helpers.EnableAllChild(bulletParent);

		for (int i = 0; i < bulletParent.childCount; i++)
		{
			if (i > totalBullets - 1)
			{
				bulletParent.GetChild(i).gameObject.SetActive(false);
			}
		}

		GridLayoutGroup g = bulletParent.GetComponent<GridLayoutGroup>();

		// Cell width shrinks as the count grows: >7 gives 8, 6–7 gives 9, 5 gives 10, 4 gives 11,
		// and ≤3 gives 13.
		if (totalBullets > 7)
		{
			g.cellSize = Vector2.right * 8 + Vector2.up * 5;
		}
		else if (totalBullets > 5)
		{
			g.cellSize = Vector2.right * 9 + Vector2.up * 5;
		}
		else if (totalBullets > 4)
		{
			g.cellSize = Vector2.right * 10 + Vector2.up * 5;
		}
		else if (totalBullets > 3)
		{
			g.cellSize = Vector2.right * 11 + Vector2.up * 5;
		}
		else
		{
			g.cellSize = Vector2.right * 13 + Vector2.up * 5;
		}

		//Empty all bullets
		for (int i = 0; i < bulletParent.childCount; i++)
		{
			bulletParent.GetChild(i).GetComponent<Image> ().sprite = emptyBullet;
		}

		if (currentBullets == 0)
		{
			SetBulletsColor(depletedColor);
			
			if (!reloadText.gameObject.activeInHierarchy)
			{
				// Non-Asian languages use font 3 at large size; Asian languages use font 0.
				if (!PseudoSingleton<Helpers>.instance.UsingAsianLanguage())
				{ 
					reloadText.dontUseRegularFont = true;
					reloadText.keepSizeLarge = true;
					reloadText.GetComponent<FText>().fontID = 3;
				}
				else
				{
					reloadText.dontUseRegularFont = false;
					reloadText.keepSizeLarge = false;
					reloadText.GetComponent<FText>().fontID = 0;
				}
				reloadText.gameObject.SetActive(true);
			}
		}
		else if (currentBullets < totalBullets * 0.51f)
		{
			SetBulletsColor(mediumColor);
			reloadText.gameObject.SetActive(false);
		}
		else
		{
			SetBulletsColor(Color.white);
			
			if (reloadText.gameObject.activeInHierarchy)
			{
				reloadText.gameObject.SetActive(false);
			}
		}

		if (totalBullets > 10 && currentBullets > 0)
		{
			// Above ten bullets the count is scaled to ten icons. Integer division runs before
			// CeilToInt: 7 of 30 gives 70/30 = 2 icons, and 1 of 30 gives 0, which is clamped up
			// to 1.
			currentBullets = Mathf.Clamp(Mathf.CeilToInt(currentBullets * 10 / totalBullets), 1, 999999);
		}

		for (int i = 0; i < currentBullets; i++)
		{
			// The bound check avoids indexing past the children when currentBullets exceeds the
			// child count.
			if (i < bulletParent.childCount)
				bulletParent.GetChild(i).GetComponent<Image> ().sprite = filledBullet;
		}
	}

	public void SetBulletsColor (Color targetColor)
	{
		for (int i = 0; i < bulletParent.childCount; i++)
		{
			bulletParent.GetChild(i).GetComponent<Image> ().color = targetColor;
		}
		
		weaponIcon.color = targetColor;
	}

	public void ShakeIcon ()
	{
		// Killing tweens and resetting the scale stops repeated shakes from compounding; each
		// shake scales to 1.1 and back over 0.15 s.
		weaponIcon.transform.DOKill();
		weaponIcon.transform.localScale = Vector3.one;

		weaponIcon.transform.DOScale(1.1f, 0.075f).SetEase(Ease.OutBounce).SetLoops(2, LoopType.Yoyo);
	}

	public void VerifyBarExistance ()
	{
		// Hides the HUD when playerNum is beyond the player count, PlayersManager is missing, or
		// the player has no gun. The null check comes before the player list is indexed.
		if (PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers - 1 < playerNum || PseudoSingleton<PlayersManager>.instance == null || !PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].PlayerHaveGunWeapon())
		{
			gameObject.SetActive(false);
			ReturnAmmoHUD();
		}
		else
		{
			gameObject.SetActive(true);
		}
	}

	public void CheckWeaponHUDForFirstTime ()
	{
		// Runs only while hidden, and shows the first gun-class weapon found in this player's
		// equipped list in the loaded save slot.
		if (!gameObject.activeInHierarchy)
		{
			for (int i = 0; i < PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].weapons.Length; i++)
			{
				if (PseudoSingleton<Helpers>.instance.GetWeaponObject(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].weapons[i]).weaponClass == EquipmentClass.Gun)
				{
					UpdatePlayerWeapon(PseudoSingleton<Helpers>.instance.GetWeaponObject(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].playersEquipData[playerNum].weapons[i]));
					return;
				}
			}
		}
	}
}
