/*
 * Fires volleys of pooled bullets on a timer. With playOnEnable set, TurretCycle waits
 * initialDelay and then runs BulletArray forever. Each pass walks bulletPatterns in order: it
 * waits timeBeforeBullet, plays the Fire animation, spawns a bullet and waits timeAfterBullet.
 * SpawnBullet takes a bullet from the pattern's pool or the named pool, aims it, turns its sprite
 * and adds muzzle smoke.
 */
using System.Collections;
using UnityEngine;

public class Turret : MonoBehaviour
{
	public BulletPattern[] bulletPatterns;

	public float initialDelay;

	private Transform myTransform;

	public bool playOnEnable = true;

	public Transform overallTarget;

	private SortingObject mySortingObject;

	public bool nullifyZAxis = true;

	public SpriteAnimator myAnimator;

	/// <summary>
	/// Caches the components SpawnBullet reads; this is the only place they are set.
	/// </summary>
	private void OnEnable()
	{
		mySortingObject = GetComponent<SortingObject>();
		myTransform = transform;
		if (playOnEnable)
		{
			StartCoroutine("TurretCycle");
		}
	}

	private IEnumerator TurretCycle()
	{
		yield return gameTime.WaitForSeconds(initialDelay);
		while (true)
		{
			yield return StartCoroutine(BulletArray());
		}
	}

	/// <summary>
	/// Runs one extra pass of the patterns in its own coroutine, alongside any running cycle.
	/// </summary>
	public void PlayBulletArray()
	{
		StartCoroutine(BulletArray());
	}

	public IEnumerator BulletArray()
	{
		foreach (BulletPattern currentBulletPattern in bulletPatterns)
		{
			yield return gameTime.WaitForSeconds(currentBulletPattern.timeBeforeBullet);
			if (myAnimator != null)
			{
				myAnimator.PlayAnimationOnce("Fire");
			}
			SpawnBullet(currentBulletPattern);
			yield return gameTime.WaitForSeconds(currentBulletPattern.timeAfterBullet);
		}
	}

	public void SpawnBullet(BulletPattern currentBulletPattern)
	{
		SortingObject sortingObject = null;
		if (currentBulletPattern.specificPool != null)
		{
			sortingObject = currentBulletPattern.specificPool.activateSortingObject(true, mySortingObject, false, false);
		}
		else
		{
			sortingObject = ObjectPoolManager.instance.ActivateSortingObjectPool(currentBulletPattern.bulletName, true, mySortingObject, false);
		}
		sortingObject.height += currentBulletPattern.addedBulletHeight;
		// A custom origin places the bullet there, lowered on Y by the turret's globalHeight.
		// Without one, the pattern stores this turret's transform as its origin, so later spawns
		// from that pattern take the first branch.
		if (currentBulletPattern.customOriginPosition != null)
		{
			sortingObject.transform.position = currentBulletPattern.customOriginPosition.position - Vector3.up * mySortingObject.globalHeight;
		}
		else
		{
			currentBulletPattern.customOriginPosition = base.transform;
		}
		Vector3 bulletDirection = Vector3.zero;
		// Direction priority is overallTarget, then the first player when followPlayer is set,
		// then the pattern's target, each at the pattern's speed. Otherwise bulletMovement is used
		// as the velocity itself. With a pattern target, Z is zeroed whatever nullifyZAxis says.
		if (overallTarget != null)
		{
			bulletDirection = (overallTarget.position - myTransform.position).normalized;
			sortingObject.GetComponent<Move>().movement = bulletDirection * currentBulletPattern.speed;
			if (nullifyZAxis)
			{
				sortingObject.GetComponent<Move>().movement.z = 0f;
			}
		}
		else if (currentBulletPattern.followPlayer)
		{
			bulletDirection = (PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPosition - myTransform.position).normalized;
			sortingObject.GetComponent<Move>().movement = bulletDirection * currentBulletPattern.speed;
			if (nullifyZAxis)
			{
				sortingObject.GetComponent<Move>().movement.z = 0f;
			}
		}
		else if (currentBulletPattern.target != null)
		{
			if (nullifyZAxis)
			{
				bulletDirection = (PseudoSingleton<Helpers>.instance.NullifyZVector3(currentBulletPattern.target.position) - PseudoSingleton<Helpers>.instance.NullifyZVector3(myTransform.position)).normalized;
			}
			else
			{
				bulletDirection = (currentBulletPattern.target.position - myTransform.position).normalized;
			}
			sortingObject.GetComponent<Move>().movement = bulletDirection * currentBulletPattern.speed;
			sortingObject.GetComponent<Move>().movement.z = 0f;
		}
		else
		{
			sortingObject.GetComponent<Move>().movement = currentBulletPattern.bulletMovement;
			bulletDirection = currentBulletPattern.bulletMovement.normalized;
		}
		// Moves the bullet forward along its direction. With the default bulletMovement (-5, 0, 0)
		// the direction is (-1, 0, 0), so the bullet shifts 0.5 left and its sprite turns 180
		// degrees.
		sortingObject.myTransform.position += bulletDirection * currentBulletPattern.addedBulletForwardPosition;
		// Turns the bullet sprite to face its direction.
		sortingObject.objectSprite.GetChild(0).eulerAngles = Mathf.Atan2(bulletDirection.y, bulletDirection.x) * Mathf.Rad2Deg * Vector3.forward;
		sortingObject.SetSpritesAtHeight();
		sortingObject.myTransform.parent = null;
		sortingObject.GetComponent<Move>().enabled = true;
		// No smoke is spawned for the pool named LaserShot.
		if (currentBulletPattern.bulletName != "LaserShot")
		{
			SpawnSmokes(bulletDirection, sortingObject.transform.position, sortingObject.GetComponent<SortingObject>().globalHeight);
		}
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(sortingObject);
	}

	/// <summary>
	/// Places pooled smoke under the turret's parent at the bullet's position and lifts its first
	/// child by the bullet's height. That child turns about X by Mathf.Atan2(normal.x, normal.y)
	/// minus 90 degrees, plus a 90-degree Y turn, so direction (-1, 0) gives -180 on X. Of that
	/// child's first four children, the second and fourth are shown and the others hidden.
	/// </summary>
	public void SpawnSmokes(Vector3 normal, Vector3 originPos, float height)
	{
		GameObject smokes = ObjectPoolManager.instance.ActivatePoolObject("GunFireSmokes", Vector3.zero, false);
		smokes.transform.parent = base.transform.parent;
		smokes.transform.position = originPos;
		smokes.transform.GetChild(0).transform.localPosition = Vector3.up * height;
		smokes.transform.GetChild(0).eulerAngles = (Mathf.Atan2(normal.x, normal.y) * Mathf.Rad2Deg - 90f) * Vector3.right;
		smokes.transform.GetChild(0).eulerAngles += Vector3.up * 90f;
		smokes.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
		smokes.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
		smokes.transform.GetChild(0).transform.GetChild(2).gameObject.SetActive(false);
		smokes.transform.GetChild(0).transform.GetChild(3).gameObject.SetActive(true);
		smokes.gameObject.SetActive(true);
	}
}
