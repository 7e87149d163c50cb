/*
 * Catches rolling balls and relaunches them along one of a list of axis directions, with optional
 * doors that shut the pad. Start waits briefly, mirrors LEFT and RIGHT entries for flipped rooms,
 * pins the sprites to ground height, then applies the door and direction visuals. For toggle-door
 * pads it then polls forever, keeping a spotlight on only while the museum lights are off and the
 * doors are open. A collision from a "Rolling" owner at a similar height starts WaitForBall, which
 * centers the ball and launches it. EyeButtonHit cycles the direction, toggles the doors and
 * refreshes both visuals.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BallDirectionPad : MonoBehaviour
{
	public bool toggleDoor;
	/// <summary>
	/// Directions the pad cycles through; directionIndex selects the active one. CheckDirection and
	/// WaitForBall index this array directly.
	/// </summary>
	public AxisDirections[] directionList;
	public int directionIndex;
	public BoxCollider2D myCollider;

	/// <summary>
	/// Ball being handled by WaitForBall; a repeat collision from the same ball is ignored until
	/// 0.4 s after its relaunch.
	/// </summary>
	private RollingBall currentBall;

	public SpriteAnimator contornoAnimator;

	public Transform door1;
	public Transform door2;

	public bool doorsClosed;

	public Transform esteiraTransform;


	public IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(0.1f);
		// In flipped rooms, LEFT and RIGHT are swapped in place so launches follow the mirrored
		// layout; UP and DOWN stay as they are.
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			for (int i = 0; i < directionList.Length; i++)
			{
				if (directionList[i] == AxisDirections.LEFT)
				{
					directionList[i] = AxisDirections.RIGHT;
				}
				else if (directionList[i] == AxisDirections.RIGHT)
				{
					directionList[i] = AxisDirections.LEFT;
				}
			}
		}
		GetComponent<SortingObject>().stickToGround = true;
		GetComponent<SortingObject>().CheckCurrentGround(true, true, true, false, false);
		GetComponent<SortingObject>().SetSpritesAtHeight();

		CheckDoorStatus();
		CheckDirection();

		// The second operand already covers the first, so only toggleDoor decides whether the
		// spotlight loop runs.
		if ((PseudoSingleton<MapManager>.instance.playerRoom.areaName.Contains("Museum") && toggleDoor) ||
		toggleDoor)
		{
			SpotlightObject currentSpotlight = null;
			while (true)
			{
				yield return gameTime.WaitForSeconds(0.2f);
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn || doorsClosed)
				{
					if (currentSpotlight != null)
					{
						currentSpotlight.DeactivateSpotlight();
						currentSpotlight = null;
					}
				}
				else
				{
					if (currentSpotlight == null)
					{
						currentSpotlight = SpotlightController.ActivateSpotlight(GetComponent<SortingObject>().objectSprite, 1f, false, true, 1f);
					}
				}
				// With the lights on, an extra 3 s wait makes the checks about 3.2 s apart instead
				// of 0.2 s.
				if (PseudoSingleton<Helpers>.instance.GetPlayerData().museumLightsOn)
				{
					yield return gameTime.WaitForSeconds(3);
				}
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D hit)
	{
		if (hit.transform.parent != null && myCollider.enabled)
		{
			if (hit.transform.GetComponent<Atributes>() == null || hit.transform.GetComponent<Atributes>().myOwner == null)
			{
				return;
			}
			// Only owners named "Rolling" whose height differs by less than 0.5 either way count,
			// so -0.3 passes and 0.6 does not.
			if (hit.transform.GetComponent<Atributes>().myOwner.gameObject.name.Contains("Rolling") && Mathf.Abs(PseudoSingleton<Helpers>.instance.HeightDistance(hit.transform.GetComponent<Atributes>().myOwner, GetComponent<SortingObject>())) < 0.5f)
			{
				if (currentBall == hit.transform.GetComponent<Atributes>().myOwner.gameObject.GetComponent<RollingBall>())
				{
					return;
				}
				// Any earlier WaitForBall is stopped by name so that only one ball is steered at a
				// time.
				StopCoroutine("WaitForBall");
				StartCoroutine("WaitForBall", hit.transform.GetComponent<Atributes>().myOwner.gameObject.GetComponent<RollingBall>());
			}
		}
	}

	public void EyeButtonHit()
	{
		contornoAnimator.PlayAnimationOnce("Flash");
		directionIndex++;
		// Wraps around: with three directions the index runs 0, 1, 2, 0.
		if (directionIndex >= directionList.Length)
		{
			directionIndex = 0;
		}
		if (toggleDoor)
		{
			doorsClosed = !doorsClosed;
		}
		CheckDoorStatus();
		CheckDirection();
	}

	/// <summary>
	/// Closed doors scale to 1 and disable the catch collider; open doors scale to 0 and re-enable
	/// it. Both use a 0.5 s bounce.
	/// </summary>
	public void CheckDoorStatus()
	{
		if (doorsClosed)
		{
			myCollider.enabled = false;
			door1.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBounce);
			door2.transform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBounce);
		}
		else
		{
			myCollider.enabled = true;
			door1.transform.DOScaleX(0f, 0.5f).SetEase(Ease.OutBounce);
			door2.transform.DOScaleX(0f, 0.5f).SetEase(Ease.OutBounce);
		}
	}

	public void CheckDirection()
	{
		// Arrow rotations about z: UP 0, LEFT 90, DOWN 180, RIGHT 270 degrees. Vertical directions
		// widen x to 1.5 and horizontal ones widen y.
		AxisDirections axisDirections = directionList[directionIndex];
		switch (axisDirections)
		{
		case AxisDirections.UP:
			esteiraTransform.DOScale(new Vector3(1.5f, 1f), 0.4f);
			esteiraTransform.DORotate(Vector3.forward * 0f, 0.4f);
			break;
		}
		if (axisDirections == AxisDirections.DOWN)
		{
			esteiraTransform.DOScale(new Vector3(1.5f, 1f), 0.4f);
			esteiraTransform.DORotate(Vector3.forward * 180f, 0.4f);
		}
		if (axisDirections == AxisDirections.LEFT)
		{
			esteiraTransform.DOScale(new Vector3(1f, 1.5f), 0.4f);
			esteiraTransform.DORotate(Vector3.forward * 90f, 0.4f);
		}
		if (axisDirections == AxisDirections.RIGHT)
		{
			esteiraTransform.DOScale(new Vector3(1f, 1.5f), 0.4f);
			esteiraTransform.DORotate(Vector3.forward * 270f, 0.4f);
		}
	}

	private IEnumerator WaitForBall(RollingBall ballObject)
	{
		// A ball already past the pad center in the direction it moves is leaving, so it is
		// ignored. For example, delta.x = 2 with the ball right of the pad exits here.
		if ((ballObject.myPhysics.delta.x > 0f && ballObject.transform.position.x > base.transform.position.x)
		|| (ballObject.myPhysics.delta.x < 0f && ballObject.transform.position.x < base.transform.position.x)
		|| (ballObject.myPhysics.delta.y > 0f && ballObject.transform.position.y > base.transform.position.y)
		|| (ballObject.myPhysics.delta.y < 0f && ballObject.transform.position.y < base.transform.position.y))
		{
            yield break;
		}

        contornoAnimator.PlayAnimationOnce("Flash");

        currentBall = ballObject;
		ballObject.ApplyMovement(Helpers.AxisDirectionToVector3(directionList[directionIndex]));
		ballObject.direction = Vector3.zero;
		ballObject.GetComponent<TopdownPhysics>().heightDelta = 0f;
		// The collider stays off while the ball tweens to the center over 0.4 s, so the ball
		// cannot trigger the pad again during that time.
		myCollider.enabled = false;
		ballObject.transform.DOMove(base.transform.position, 0.4f);
		yield return gameTime.WaitForSeconds(0.4f);
		ballObject.ApplyMovement(Helpers.AxisDirectionToVector3(directionList[directionIndex]));
		ballObject.BoostBallMovement();
		// The collider is re-enabled only if the doors are still open, since EyeButtonHit may have
		// closed them during the wait.
		if (!doorsClosed)
		{
			myCollider.enabled = true;
		}
		yield return gameTime.WaitForSeconds(0.4f);
		currentBall = null;
	}
}
