/*
 * Reacts to collisions by hiding this object's collider and sprite and playing a hit effect. The
 * collisions that count are an attacking enemy hitbox, a large creature, a player melee collider,
 * or anything on layer 21. The GameObject itself stays active, so only its collider and sprite are
 * switched off. Turning off the collider also stops any later collision from running the effects
 * again.
 */
using System;
using DG.Tweening;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using XInputDotNetPure;
using UnityEngine.Events;
using UnityEngine.UI;

public class DestroyedByAttacks : MonoBehaviour
{
	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Any one of the three checks is enough to trigger the hit.
		if (this.IsEnemy(collision) || this.IsPlayer(collision) || this.IsRobot(collision))
		{
			this.myBoxCollider.enabled = false;
			this.mySpriteRenderer.enabled = false;
			// The debris effect is pulled from the pool under the parent's SortingObject, so that
			// component must exist on the parent.
			Component effect = ObjectPoolManager.instance.ActivateSortingObjectPool("CrateDestroyEffect", false, this.transform.parent.GetComponent<SortingObject>(), false);
			// The integer overload of Random.Range excludes its upper bound, so each axis shifts
			// by a whole number from -2 to 2.
			effect.transform.position += Vector3.up * UnityEngine.Random.Range(-2, 3);
			effect.transform.position += Vector3.right * UnityEngine.Random.Range(-2, 3);
			effect.gameObject.SetActive(true);
			AudioController.Play(this.hitSound, 1f, 1f);
			// The particle spawns at scale 0.6, half a unit up, plus the sorting object's
			// globalHeight. This puts it at the crate's drawn height rather than its ground
			// position.
			ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = this.transform.position + Vector3.up * 0.5f + Vector3.up * this.mySortingObject.globalHeight;
		}
	}

	public bool IsRobot(Collision2D hit)
	{
		return hit.gameObject.layer == 21;
	}

	public bool IsPlayer(Collision2D collision)
	{
		return collision.transform.GetComponent<PlayerMeleeAttackCollider>() != null;
	}

	public bool IsEnemy(Collision2D collision)
	{
		// There are two routes, each null-checked link by link: the hitbox's controller is
		// currently attacking, or the hitbox's owner is flagged largeCreature.
		return (collision.transform.GetComponent<EnemyHitBox>() != null && collision.transform.GetComponent<EnemyHitBox>().myController != null && collision.transform.GetComponent<EnemyHitBox>().myController.attacking) || (collision.transform.GetComponent<EnemyHitBox>() != null && collision.transform.GetComponent<EnemyHitBox>().myAtributes != null && collision.transform.GetComponent<EnemyHitBox>().myAtributes.myOwner != null && collision.transform.GetComponent<EnemyHitBox>().myAtributes.myOwner.largeCreature);
	}

	public BoxCollider2D myBoxCollider;

	public SpriteRenderer mySpriteRenderer;

	public SortingObject mySortingObject;

	[EventRef]
	public string hitSound;
}
