/*
 * Spawns a collectable bolt that flies to the nearest player. Enabling it picks that player,
 * starts the flight and turns the collider on after 0.3 s. The flight pushes the bolt away first
 * and then pulls it in, while a tween swings the sprite to one side. ItemCollected ends the flight
 * on arrival or after 3 s. Static fields shared by every bolt space launches apart, alternate
 * their swing side and raise the pickup pitch for quick runs.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class ParafusoCollectable : SmallCollectableItem
{
	public static ObjectPool parafusoPool;

	public float value;

	[FMODUnity.EventRef]
	public string collectionSound;

	[FMODUnity.EventRef]
	public string wooshSound;

	private static float lastCollectableTime;

	private static float globalPitch;

	[HideInInspector]
	public PlayerInfo currentPlayer;

	private Transform myTransform;

	public Transform spritePivot;

	public BoxCollider2D myCollider;

	private int currentTweenDirection;

	private static int lastBoltDirection;

	private float speed;

	private float distance;

	private float duration;

	private Vector3 curveDirection;

	private static float lastBoltTime;

	public TrailController currentTrail;

	public virtual void OnEnable()
	{
		if (myCollectionEffect == null)
		{
			myCollectionEffect = ObjectPoolManager.instance.GetPoolByName("ParafusoCollected");
		}
		myCollider.enabled = false;
		myTransform = base.transform;
		GetCurrentPlayer();
		StartCoroutine("MoveToPlayer");
		StartCoroutine("ActivateColliderDelay");
	}

	public virtual void GetCurrentPlayer()
	{
		currentPlayer = Helpers.instance.GetNearestPlayer(base.transform.position);
	}

	private IEnumerator ActivateColliderDelay()
	{
		yield return new WaitForSeconds(0.3f);
		myCollider.enabled = true;
	}

	public virtual void CallTrail()
	{
		currentTrail = TrailController.trailPool.activateObject(enable: true).GetComponent<TrailController>().Play(spritePivot.transform, 0.1f, Color.blue * 0.75f, 0.25f, 0f, null, 15);
	}

	public IEnumerator MoveToPlayer()
	{
		// Because lastBoltTime is shared, bolts enabled together leave one at a time, at least 0.1
		// s apart.
		while (Time.time < lastBoltTime + 0.1f)
		{
			yield return new WaitForSeconds(0.1f);
		}
		lastBoltTime = Time.time;
		if (lastBoltDirection == 1)
		{
			lastBoltDirection = -1;
		}
		else
		{
			lastBoltDirection = 1;
		}
		Vector3 target = currentPlayer.myCharacter.myAnimations.myAnimator.transform.position + Vector3.up;
		currentTweenDirection = lastBoltDirection;
		AudioController.Play(wooshSound, 1f, 0.8f + globalPitch);
		// The int overload of Random.Range excludes 20, so speed is a whole number from 14 to 19.
		// Duration is the time to cover the starting distance at that speed.
		speed = Random.Range(14, 20);
		distance = Vector3.Distance(target, myTransform.position);
		duration = distance / speed;
		curveDirection = Helpers.instance.PerpendicularVector(base.transform.position, target);
		float acc = 80f;
		float lastDirectionTime = Time.time;
		spritePivot.DOKill();
		spritePivot.localPosition = Vector3.zero;
		// Over the whole duration, the sprite swings out a third of the distance to the side of
		// the straight path and back.
		spritePivot.DOLocalMove(curveDirection * currentTweenDirection * (distance * 0.33f), duration * 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine);
		CallTrail();
		while (true)
		{
			target = currentPlayer.myCharacter.myAnimations.myAnimator.transform.position + Vector3.up;
			if (speed > -25f)
			{
				// Speed starts positive, so the bolt first moves away from the player. At 80 per
				// second, a start speed of 16 reaches zero after 0.2 s and the -25 cap about 0.31
				// s later.
				speed -= acc * gameTime.deltaTime;
			}
			myTransform.position += (myTransform.position - target).normalized * speed * gameTime.deltaTime;
			yield return null;
			if (Time.time - lastDirectionTime > 3f || Vector3.Distance(myTransform.position, target) < 0.2f)
			{
				ItemCollected(currentPlayer);
			}
		}
	}

	public void PlayReverseDirectionTween()
	{
		currentTweenDirection *= -1;
		// Flips the side and swings an eighth of the distance, then re-runs from OnComplete until
		// the pivot's tweens are killed.
		spritePivot.DOLocalMove(curveDirection * currentTweenDirection * (distance * 0.125f), duration * 0.5f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutSine)
			.OnComplete(PlayReverseDirectionTween);
	}

	public virtual void ShowText()
	{
		InGameTextController.instance.ShowGain(value, currentPlayer.playerNum);
	}

	public override void ItemCollected(PlayerInfo myPlayer)
	{
		myCollider.enabled = false;
		spritePivot.DOKill();
		if (!myPlayer.myCharacter.dead)
		{
			StopAllCoroutines();
			base.ItemCollected(myPlayer);
			if (currentTrail != null)
			{
				currentTrail.Stop(myPhysics);
			}
			// Pickups less than 2 s apart raise the pitch by 0.05 each, up to about 1 above the
			// 0.8 base. A longer gap resets it to 0.
			if (Time.time - lastCollectableTime < 2f && globalPitch < 1f)
			{
				globalPitch += 0.05f;
			}
			else
			{
				globalPitch = 0f;
			}
			lastCollectableTime = Time.time;
			AudioController.Play(collectionSound, 1f, 0.8f + globalPitch);
			AddItemValueToPlayerData();
		}
	}

	public virtual void AddItemValueToPlayerData()
	{
		currentPlayer.currentPlayerStats.playerMoney += (int)value;
		BoltHUDController.instance.UpdateBar();
		ShowText();
	}
}
