/*
 * Wall turret that fires only when lava is on in player data. After an initial delay it loops
 * forever: idle for interval, a pre-fire warning with a short sound burst, open, a volley, then
 * close. Each round of a volley sends a pair of pooled enemy projectiles straight down, half a
 * unit either side, with muzzle smoke. Projectiles and sounds are produced only while the sprite
 * is visible to a camera.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class WallMachinegun : MonoBehaviour
{
	public SpriteAnimator myAnimator;
	
	public float interval;
	
	public float preFireDuration;
	
	public float intervalBetweenFire;
	
	public int numberOfBullets;
	
	public float delay;
	
	[EventRef]
	public string preFireSound;
	
	private IEnumerator PreFireSound()
	{
		int i = 0;
		// Five plays 0.075 s apart, about 0.375 s of ticking.
		while (i < 5)
		{
			if (this.myAnimator.mySpriteRenderer.isVisible)
			{
				AudioController.Play(this.preFireSound, 1f, 1f);
			}
			yield return gameTime.WaitForSeconds(0.075f);
			i++;
		}
		yield break;
	}
	
	private IEnumerator Start()
	{
		if (!PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn)
		{
			// The gray tint marks the turret as inactive; the coroutine ends without ever firing.
			this.myAnimator.mySpriteRenderer.color = Color.gray;
			yield break;
		}
		yield return gameTime.WaitForSeconds(this.delay);
		for (;;)
		{
			this.myAnimator.PlayAnimationOnce("Idle");
			yield return gameTime.WaitForSeconds(this.interval);
			base.StartCoroutine("PreFireSound");
			this.myAnimator.PlayAnimationLoop("PreFire");
			float startingTime = Time.time;
			// Pre-fire time is measured with Time.time, polled each frame, rather than with
			// gameTime.
			while (Time.time - startingTime < this.preFireDuration)
			{
				yield return null;
			}
			this.myAnimator.StopAllAnimations();
			yield return this.myAnimator.PlayAnimation("Open", 1, 0, 1f, false, false);
			int i = 0;
			while (i < this.numberOfBullets)
			{
				this.myAnimator.StopAllAnimations();
				this.myAnimator.PlayAnimationOnce("Fire");
				if (this.myAnimator.mySpriteRenderer.isVisible)
				{
					// Two shots per round, so numberOfBullets 3 gives six projectiles per volley.
					this.FireProjectiles(Vector3.right * -0.5f);
					this.FireProjectiles(Vector3.right * 0.5f);
				}
				yield return gameTime.WaitForSeconds(this.intervalBetweenFire);
				i++;
			}
			// One extra interval passes after the last shot before the turret closes.
			yield return gameTime.WaitForSeconds(this.intervalBetweenFire);
			this.myAnimator.StopAllAnimations();
			yield return this.myAnimator.PlayAnimation("Close", 1, 0, 1f, false, false);
		}
	}
	
	public void FireProjectiles(Vector3 offset)
	{
		SortingObject sortingObject = ObjectPoolManager.instance.ActivateSortingObjectPool("EnemyProjectile", false, base.GetComponent<SortingObject>(), false);
		// The projectile is raised 0.8 in sorting height, and its sprites are refreshed to match.
		sortingObject.height += 0.8f;
		sortingObject.GetComponent<SortingObject>().SetSpritesAtHeight();
		// The total shift is 0.5 down (0.3, then 0.2 along dir) plus the side offset.
		sortingObject.transform.position += Vector3.down * 0.3f;
		Vector3 dir = Vector3.down;
		sortingObject.transform.position += dir * 0.2f + offset;
		// Speed is 20 units along the firing direction.
		sortingObject.GetComponent<Move>().movement = dir.normalized * 20f;
		PlayerMeleeAttackCollider.RemoveFromRicochetLists(sortingObject);
		sortingObject.GetComponent<Move>().enabled = true;
		// Straight down gives -90°.
		sortingObject.objectSprite.GetChild(0).eulerAngles = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg * Vector3.forward;
		sortingObject.gameObject.SetActive(true);
		// Smoke spawns at the gun's position plus the same side offset, 1.5 units up.
		this.SpawnBulletSmokes(dir, base.transform.position + offset, 1.5f);
	}
	
	public void SpawnBulletSmokes(Vector3 fireDir, Vector3 originPos, float addedHeight)
	{
		fireDir = fireDir.normalized;
		GameObject smokes = ObjectPoolManager.instance.ActivatePoolObject("GunFireSmokes", Vector3.zero, false);
		// Smoke is parented to the turret's parent rather than the turret itself.
		smokes.transform.parent = base.transform.parent;
		smokes.transform.position = originPos;
		smokes.transform.GetChild(0).transform.localPosition = Vector3.up * addedHeight;
		// For a downward fireDir, Atan2(0, -1) is 180 degrees, so the x rotation is 90, and then y
		// is turned 90.
		smokes.transform.GetChild(0).eulerAngles = (Mathf.Atan2(fireDir.x, fireDir.y) * Mathf.Rad2Deg - 90f) * Vector3.right;
		smokes.transform.GetChild(0).eulerAngles += Vector3.up * 90f;
		// Of the four smoke children, only the second and fourth are shown.
		smokes.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
		smokes.transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
		smokes.transform.GetChild(0).transform.GetChild(2).gameObject.SetActive(false);
		smokes.transform.GetChild(0).transform.GetChild(3).gameObject.SetActive(true);
		smokes.gameObject.SetActive(true);
	}
}
