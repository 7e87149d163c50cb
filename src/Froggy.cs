/*
 * Drives a small animal that idles, sometimes plays a tongue animation, and hops between the
 * children of waypointsParent by tweening froggyTransform. Contact with layer 10 or 12 makes it
 * flee at fastSpeed to the waypoint farthest from the contact point and then return to Behaviour.
 * A hit from an Atributes object that is not a SmallBullet knocks it back and kills it through
 * GotHit. Coroutines are started by name so that StopCoroutine("SmokeCoroutine") can find the
 * smoke loop.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class Froggy : MonoBehaviour {
	public SpriteAnimator myAnimator;
	public Transform waypointsParent;
	public Transform froggyTransform;
	private int lastChosenWaypoint;
	private int nextWaypoint;
	public float speed = 1.25f;
	public float fastSpeed = 5f;
	public bool flipOnExtraAnimation = true;
	/// <summary>
	/// Static, so every instance toggles one shared facing value. Each extra animation or death
	/// flips it for whichever frog uses it next.
	/// </summary>
	private static bool flipStatus;
	private bool killed;
	private Vector3 farthestPoint;
	public VisibilityTrigger spriteVisibilityTrigger;
	public bool smokeWhenRunning;

	public void OnEnable() {
		StartCoroutine("Behaviour");
	}

	public void OnDisable() {
		myAnimator.StopAllAnimations();
	}

	private IEnumerator Behaviour() {
		// Ends the smoke trail left over from a flee, since MoveToFarthestPointCoroutine restarts
		// this coroutine on arrival.
		StopCoroutine("SmokeCoroutine");
		yield return gameTime.WaitForSeconds(0.25f);
		// Detaches the waypoints and the frog's root and resets the root's scale, so waypoint
		// positions and tween targets no longer follow the former parent.
		waypointsParent.transform.parent = null;
		transform.parent.parent = null;
		transform.parent.localScale = Vector3.one;
		froggyTransform.DOKill();
		myAnimator.StopAllAnimations();
		bool alreadyExtraAnimation = false;
		while (true) {
			myAnimator.PlayAnimationLoop("Idle");
			// With integer arguments Random.Range leaves out the upper bound, so this waits 1 or 2
			// seconds; the later wait at the matching line is 0.5 or 1 second.
			yield return gameTime.WaitForSeconds(Random.Range(1, 3));
			alreadyExtraAnimation = false;
			// There is a 50% chance of playing the tongue animation before the hop. The flag then
			// skips the one after it, so each cycle plays exactly one.
			if (Random.Range(0, 2) == 0) {
				yield return StartCoroutine(ExtraAnimation());
				alreadyExtraAnimation = true;
			}
			// Rerolls up to 25 times to avoid choosing the same waypoint again. Both indices start
			// at 0, so the first pick is rerolled too. With a single waypoint the frog hops in
			// place.
			for (int i = 0; nextWaypoint == lastChosenWaypoint && i < 25; i++) {
				nextWaypoint = Random.Range(0, waypointsParent.transform.childCount);
			}
			lastChosenWaypoint = nextWaypoint;
			yield return StartCoroutine(MoveToPosition(waypointsParent.GetChild(nextWaypoint).position, speed));
			myAnimator.StopAllAnimations();
			myAnimator.PlayAnimationLoop("Idle");
			yield return gameTime.WaitForSeconds(Random.Range(1, 3) * 0.5f);
			if (!alreadyExtraAnimation) {
				yield return StartCoroutine(ExtraAnimation());
			}
		}
	}

	private IEnumerator MoveToPosition(Vector3 nextPos, float movementSpeed, bool fast = false) {
		myAnimator.StopAllAnimations();
		if (fast)
			myAnimator.PlayAnimationLoop("JumpingFast");
		else
			myAnimator.PlayAnimationLoop("Jumping");
		// Duration is distance divided by speed; for example, 5 units at 1.25 takes 4 seconds. The
		// coroutine waits that long so the next step begins when the tween ends.
		float time = Vector3.Distance(froggyTransform.position, nextPos) / movementSpeed;
		froggyTransform.DOKill();
		froggyTransform.DOMove(nextPos, time).SetEase(Ease.Linear);
		if (nextPos.x > froggyTransform.position.x)
			myAnimator.SetFlipX(false);
		else
			myAnimator.SetFlipX(true);
		yield return gameTime.WaitForSeconds(time);
		yield break;
	}

	private IEnumerator ExtraAnimation() {
		if (flipOnExtraAnimation) {
			myAnimator.SetFlipX(flipStatus);
			flipStatus = !flipStatus;
		}
		myAnimator.StopAllAnimations();
		yield return myAnimator.PlayAnimation("TongueAttack", 1, 0, 1f, false, false);
	}

	public void OnCollisionEnter2D(Collision2D hit) {
		// The killed flag keeps a dead frog from fleeing.
		if ((hit.gameObject.layer == 10 || hit.gameObject.layer == 12) && !killed) {
			MoveToFarthestPoint(hit.gameObject.transform.position);
		}
		else if (hit.transform.GetComponent<Atributes>() != null && hit.transform.GetComponent<Atributes>().myType != HitObjectType.SmallBullet) {
			Transform attackOwner = hit.transform.GetComponent<Atributes>().transform;
			if (hit.transform.GetComponent<Atributes>().myOwner != null) {
				attackOwner = hit.transform.GetComponent<Atributes>().myOwner.transform;
			}
			// Attacks whose owning enemy is not in its attacking state are ignored.
			if (attackOwner.GetComponent<EnemyController>() != null && !attackOwner.GetComponent<EnemyController>().attacking) {
				return;
			}
			BloodFXPool.instance.ApplyBlood(froggyTransform, Lists.instance.playerBloodColor);
			if (hit.transform.GetComponent<Atributes>().meleeWeaponClass == MeleeWeaponClass.Axe)
				CameraSystem.instance.startShake(8, 8);
			else
				CameraSystem.instance.startShake(5, 5);
			// Knocks the frog 2 units straight away from the attacker over 0.2 seconds (2 / 10),
			// with an ease-out.
			Vector3 direction = (froggyTransform.position - attackOwner.position).normalized;
			Vector3 point = froggyTransform.position + direction * 2f;
			float time = (Vector3.Distance(froggyTransform.position, point) / 10);
			froggyTransform.DOKill();
			froggyTransform.DOMove(point, time).SetEase(Ease.OutCubic);
			GameObject hitParticle = ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true);
			hitParticle.transform.position = froggyTransform.position + Vector3.up * 0.125f;
			GotHit();
		}
	}

	private IEnumerator SmokeCoroutine() {
		while (true) {
			SortingObject smoke = ObjectPoolManager.instance.smallSmokePool1.activateSortingObject();
			smoke.height = 0f;
			smoke.currentElevatedGround = null;
			smoke.SetSpritesAtHeight();
			smoke.gameObject.SetActive(true);
			smoke.transform.position = froggyTransform.position + Vector3.up * .01f + Vector3.forward * 2f;
			yield return gameTime.WaitForSeconds(0.225f);
		}
	}

	/// <summary>
	/// The search starts from child 0 and replaces the candidate only when a point is strictly
	/// farther, so on a tie the earlier child wins. StopAllCoroutines halts Behaviour and any hop
	/// in progress.
	/// </summary>
	public void MoveToFarthestPoint(Vector3 playerPos) {
		farthestPoint = waypointsParent.transform.GetChild(0).transform.position;
		for (int i = 0; i < waypointsParent.childCount; i++) {
			if (Vector3.Distance(waypointsParent.GetChild(i).position, playerPos) > Vector3.Distance(farthestPoint, playerPos)) {
				farthestPoint = waypointsParent.GetChild(i).position;
			}
		}
		StopAllCoroutines();
		StartCoroutine("MoveToFarthestPointCoroutine");
	}

	/// <summary>
	/// Once the frog arrives, Behaviour starts again and its first step stops the smoke started
	/// here.
	/// </summary>
	private IEnumerator MoveToFarthestPointCoroutine() {
		if(smokeWhenRunning)
			StartCoroutine("SmokeCoroutine");
		froggyTransform.DOKill();
		yield return StartCoroutine(MoveToPosition(farthestPoint, fastSpeed, true));
		StartCoroutine("Behaviour");
		yield break;
	}

	/// <summary>
	/// Stops every coroutine and sets killed. It then invokes the visibility trigger's invisible
	/// event and destroys that trigger so it cannot fire again, plays Death once and briefly stops
	/// time for 0.075.
	/// </summary>
	public void GotHit() {
		killed = true;
		StopAllCoroutines();
		myAnimator.SetFlipX(flipStatus);
		flipStatus = !flipStatus;
		myAnimator.StopAllAnimations();
		AudioController.Play(GlobalGameManager.instance.gameSounds.enemyHitByBullet, 0.4f);
		AudioController.Play(GlobalGameManager.instance.gameSounds.cuteAnimalDead, 1.2f);
		spriteVisibilityTrigger.onInvisibleEvent.Invoke();
		Destroy(spriteVisibilityTrigger);
		myAnimator.PlayAnimationOnce("Death");
		gameTime.instance.TimeStop(.075f);
	}
}
