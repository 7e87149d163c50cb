/*
 * Places one player's aim cursor, plus a smaller direction marker between the cursor and the
 * player, each time UpdateAimPosition is called. For keyboard players the cursor sits at the
 * mouse. For other inputs, UpdateAxis turns the side stick, move stick or facing into a normalized
 * aim axis, and the cursor eases toward a point 4 units along it. lastChangeTime is refreshed by
 * aim input and decides when the canvas group fades. A faded-out group makes the next showing
 * restart the cursor from the player.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAimInterface : MonoBehaviour
{
	public int playerNum;

	[HideInInspector]
	public GameObject myGameObject;

	public RectTransform mouseCursor;

	public RectTransform directionCursor;

	private CanvasGroup myGroup;

	public bool active;

	public Vector3 screenPlayerPosition;

	public Vector3 currentSideAxis;

	private Vector3 cursorRegistredPosition;

	public Vector3 registredSideAxis;

	private float lastChangeTime;

	public void OnEnable()
	{
		myGroup = GetComponent<CanvasGroup>();
		myGameObject = base.gameObject;
		// Zero vectors are treated as unset and given defaults, so the cursor never starts without
		// an aim axis.
		if (currentSideAxis == Vector3.zero)
		{
			currentSideAxis = Vector3.up;
		}
		if (registredSideAxis == Vector3.zero)
		{
			registredSideAxis = Vector3.right;
		}
	}

	public void UpdateAimPosition()
	{
		// Players are indexed by playerNum, so a slot with no player hides the aim and stops here.
		if (playerNum >= PlayersManager.instance.players.Count)
		{
			DeactivateAim();
			return;
		}
		screenPlayerPosition = PlayersManager.instance.players[playerNum].myCharacter.GetCharacterFootPosition();
		screenPlayerPosition.z = 0f;
		if (GlobalInputManager.instance.inputData.playersInputList[playerNum].currentInputType == InputType.Keyboard)
		{
			if (myGroup.alpha != 1f)
			{
				myGroup.alpha = 1f;
			}
			// The forward offset of 10 moves the cursor along the view axis. The direction marker
			// sits midway between the cursor and the feet, 0.5 higher.
			mouseCursor.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward * 10f;
			directionCursor.position = (mouseCursor.position + screenPlayerPosition) * 0.5f + Vector3.up * 0.5f;
		}
		else
		{
			UpdateAxis();
			if (GlobalInputManager.instance.inputData.GetInputProfile(playerNum).swordDirection == SwordDirection.Auto)
			{
				if (PlayersManager.instance.players[playerNum].GetCurrentWeaponClass() == EquipmentClass.Gun && PlayersManager.instance.players[playerNum].myCharacter.attacking)
				{
					if (!PlayersManager.instance.players[playerNum].myCharacter.attacking)
					{
						if (active)
						{
							active = false;
						}
						if (Time.time > lastChangeTime + 2f)
						{
							myGroup.alpha -= Time.deltaTime * 2f;
						}
						else
						{
							myGroup.alpha = 1f;
						}
					}
					else
					{
						if (!active)
						{
							if (myGroup.alpha == 0f)
							{
								cursorRegistredPosition = Vector3.zero;
							}
							active = true;
						}
						myGroup.alpha = 1f;
					}
				}
				else if (myGroup.alpha <= 0f)
				{
					active = false;
				}
				else
				{
					// After 1 s without aim input, the group fades at 2 per second and reaches
					// zero in 0.5 s. The branch above then marks the aim inactive.
					if (Time.time > lastChangeTime + 1f)
					{
						myGroup.alpha -= Time.deltaTime * 2f;
					}
					else
					{
						myGroup.alpha = 1f;
					}
					if (!active)
					{
						if (myGroup.alpha == 0f)
						{
							cursorRegistredPosition = Vector3.zero;
						}
						active = true;
					}
				}
			}
			else if (GlobalInputManager.instance.inputData.GetInputProfile(playerNum).swordDirection == SwordDirection.Aim && !active)
			{
				if (myGroup.alpha == 0f)
				{
					cursorRegistredPosition = Vector3.zero;
				}
				active = true;
				myGroup.alpha = 1f;
			}
			if (PlayersManager.instance.players[playerNum].myCharacter.autoAimLockedTarget != null)
			{
				// A locked auto-aim target overrides the stick and points the cursor straight at
				// that target.
				registredSideAxis = PlayersManager.instance.players[playerNum].myCharacter.autoAimLockedTarget.GetCharacterFootPosition() - PlayersManager.instance.players[playerNum].myCharacter.GetCharacterFootPosition();
				registredSideAxis = registredSideAxis.normalized;
			}
			// Easing by deltaTime times 7 covers about 12% of the remaining gap per frame at 60
			// fps. The cursor sits 4 units along this axis from a point one unit above the feet.
			cursorRegistredPosition = Vector3.Lerp(cursorRegistredPosition, registredSideAxis, gameTime.deltaTime * 7f);
			mouseCursor.position = screenPlayerPosition + Vector3.up + cursorRegistredPosition * 4f;
			directionCursor.position = (mouseCursor.position + (screenPlayerPosition + Vector3.up)) * 0.5f;
		}
		// Cursor size is three per unit of distance from the feet, clamped to 15..45. The marker
		// is about half that, clamped to 7..14, so a 45 cursor gives a 14 marker.
		mouseCursor.sizeDelta = Vector2.one * Mathf.Clamp(Vector3.Distance(mouseCursor.position, screenPlayerPosition) * 3f, 15f, 45f);
		directionCursor.sizeDelta = Vector2.one * Mathf.Clamp((mouseCursor.sizeDelta.x - 1f) * 0.5f, 7f, 14f);
	}

	public void DeactivateAim()
	{
		if (myGameObject == null)
		{
			myGameObject = base.gameObject;
		}
		if (myGameObject.activeSelf)
		{
			myGameObject.SetActive(value: false);
		}
	}

	public void ActivateAim()
	{
		if (myGameObject == null)
		{
			myGameObject = base.gameObject;
		}
		if (!myGameObject.activeSelf)
		{
			myGameObject.SetActive(value: true);
		}
	}

	public void UpdateAxis()
	{
		currentSideAxis = GlobalInputManager.instance.inputData.GetInputProfile(playerNum).GetSideAxis();
		// A side stick at half magnitude or less counts as idle. The aim then falls back to the
		// facing direction for IceGranade, or to the move stick otherwise.
		if (Mathf.Abs(currentSideAxis.magnitude) <= 0.5f)
		{
			if (PlayersManager.instance.players[playerNum].GetCurrentEquippedWeapon() == "IceGranade")
			{
				currentSideAxis = PlayersManager.instance.players[playerNum].myCharacter.myDirection;
			}
			else
			{
				currentSideAxis = GlobalInputManager.instance.inputData.GetInputProfile(playerNum).GetAxis();
			}
			// If there is still no usable stick input but the character is moving, the aim follows
			// its facing.
			if (Mathf.Abs(currentSideAxis.magnitude) <= 0.29f && PlayersManager.instance.players[playerNum].myCharacter.myPhysics.delta != Vector3.zero)
			{
				currentSideAxis = PlayersManager.instance.players[playerNum].myCharacter.myDirection;
				registredSideAxis = currentSideAxis.normalized;
			}
			if (PlayersManager.instance.players[playerNum].GetCurrentWeaponClass() == EquipmentClass.Gun && PlayersManager.instance.players[playerNum].myCharacter.attacking)
			{
				lastChangeTime = Time.time;
			}
			if (Mathf.Abs(currentSideAxis.magnitude) > 0.29f)
			{
				registredSideAxis = currentSideAxis.normalized;
			}
		}
		else
		{
			registredSideAxis = currentSideAxis.normalized;
			lastChangeTime = Time.time;
			// Side aiming turns the character to face the aim only while it has no move input.
			if (PlayersManager.instance.players[playerNum].myCharacter.axis == Vector3.zero)
			{
				PlayersManager.instance.players[playerNum].myCharacter.myDirection = registredSideAxis;
			}
			if (GlobalInputManager.instance.inputData.GetInputProfile(playerNum).swordDirection == SwordDirection.Auto && !active)
			{
				if (myGroup.alpha == 0f)
				{
					cursorRegistredPosition = Vector3.zero;
				}
				active = true;
				myGroup.alpha = 1f;
			}
		}
	}

	public void AnimateCursor()
	{
		mouseCursor.DOKill();
		mouseCursor.localScale = Vector3.one;
		// Independent update lets the pulse play even when the time scale is zero. Killing the old
		// tween and resetting the scale first keeps repeated calls from stacking.
		mouseCursor.DOScale(1.2f, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine)
			.SetUpdate(isIndependentUpdate: true);
	}
}
