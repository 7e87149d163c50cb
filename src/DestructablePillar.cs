/*
 * A destructible pillar that counts weighted hits from its EnemyHitBox, steps through damage
 * sprites, and breaks once the count reaches the number of sprites. GotHitBy is subscribed to the
 * hit box's hitDelegate only while this component is enabled. It filters and weights each hit,
 * then calls Destroyed or plays the hit sound and swaps the sprite. Destroyed turns off the
 * collider, moves sorting children up to the pillar's parent, plays the break animation and spawns
 * debris. Sound and debris appear only if a player has interacted with the scene.
 */
using UnityEngine;
using FMODUnity;

public class DestructablePillar : MonoBehaviour {
	public string debrisPool = "WallDebris";
	public EnemyHitBox myEnemyHitBox;
	public Atributes myAtributes;
	public Sprite[] pillarDamageLevels;
	public SpriteRenderer pillarRenderer;
	[EventRef]
	public string pillarHitSound;
	[EventRef]
	public string pillarDestroySound;

	[HideInInspector]
	public int hits;

	public GameObject shadow;
	public bool destroyed;

	public void OnEnable () {
		myEnemyHitBox.hitDelegate += GotHitBy;
	}
	
	public virtual void Start () {
		// The hit box's ElevatedGround takes the same height and Zsize as the pillar's
		// SortingObject after the sprites are placed at that height.
		myEnemyHitBox.platformDebrisPool = debrisPool;
		GetComponent<SortingObject>().SetSpritesAtHeight();
		myEnemyHitBox.GetComponent<ElevatedGround>().height = GetComponent<SortingObject>().height;
		myEnemyHitBox.GetComponent<ElevatedGround>().Zsize = GetComponent<SortingObject>().Zsize;
	}

	public void OnDisable () {
		myEnemyHitBox.hitDelegate -= GotHitBy;
	}

	public virtual void GotHitBy (Atributes hitObject) {
		// Forwards to the two-argument overload with no player.
		GotHitBy(hitObject, null);
	}

	public virtual void GotHitBy (Atributes hitObject, PlayerInfo currentPlayer = null) {
		if (destroyed) {
			return;
		}
		// Set before any filtering, so even a hit that is ignored lets Destroyed later play sound
		// and spawn debris.
		LevelController.playerInteractedWithScene = true;
		// An AcidTube ignores small bullets and explosions, and any other hit adds exactly one.
		if (GetComponent<AcidTube>() != null) {
			if (hitObject.myType == HitObjectType.SmallBullet || hitObject.myType == HitObjectType.Explosion) {
				return;
			}
		}
		if (GetComponent<AcidTube>() != null) {
			hits ++;
		} else if (hitObject == null) {
			// A null hitObject adds 999, enough to break any pillar with up to 999 damage sprites
			// in one call.
			hits += 999;
		} else {
			if (hitObject.myType == HitObjectType.SmallBullet) {
				return;
			}
			hits ++;
			// An explosion, an axe-class melee weapon or riding a spinner adds 99 on top of the
			// base hit; axe and spinner together add 198, so one such hit breaks a three-sprite
			// pillar.
			if (hitObject.myOwner.GetComponent<ExplosionController>() != null) {
				hits += 99;
			} else if (hitObject.myOwner.GetComponent<PlayerInfo>() != null) {
				currentPlayer = hitObject.myOwner.GetComponent<PlayerInfo>();
				if (Helpers.instance.GetWeaponObject(currentPlayer.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe) {
					hits += 99;
				}
				if (currentPlayer.myCharacter.ridingSpinner) {
					hits += 99;
				}
			} else if (hitObject.myOwner.GetComponent<ShurikenController>() != null) {
				hitObject.myOwner.GetComponent<ShurikenController>().throwTime = 0;
				hitObject.myOwner.GetComponent<ShurikenController>().myPhysics.delta *= -1;
			}
		}
		// With four damage sprites, plain hits 1 to 3 show sprites 1 to 3, and the fourth makes
		// hits 4 and destroys the pillar.
		if (hits >= pillarDamageLevels.Length) {
			Destroyed();
		} else {
			AudioController.Play(pillarHitSound, 1, 1);
			AssignCorrectPillarSprite();
		}
	}

	public void AssignCorrectPillarSprite () {
		// hits is an int, so CeilToInt leaves it unchanged, and the clamp keeps the index on the
		// last sprite.
		if (Mathf.CeilToInt(hits) >= pillarDamageLevels.Length) {
			pillarRenderer.sprite = pillarDamageLevels[pillarDamageLevels.Length - 1];
		} else {
			pillarRenderer.sprite = pillarDamageLevels[Mathf.CeilToInt(hits)];
		}
	}

	public virtual void Destroyed () {
		destroyed = true;
		if (LevelController.playerInteractedWithScene) {
			AudioController.Play(pillarDestroySound, 1, 1);
		}
		// Children of the hit box that carry a SortingObject are moved to the pillar's parent
		// before the hit box's collider is switched off.
		for (int i = 0; i < myEnemyHitBox.transform.childCount; i++) {
			if (myEnemyHitBox.transform.GetChild(i).GetComponent<SortingObject>() != null) {
				myEnemyHitBox.transform.GetChild(i).transform.parent = transform.parent;
			}
		}
		myEnemyHitBox.GetComponent<BoxCollider2D>().enabled = false;
		if (pillarRenderer.GetComponent<SpriteAnimator>() != null) {
			// Without player interaction the break animation gets 0.1 instead of 1 as its last
			// argument, and no sound or debris is produced.
			if (LevelController.playerInteractedWithScene) {
				StartCoroutine(pillarRenderer.GetComponent<SpriteAnimator>().PlayAnimation("PillarDestroy", 1, 0, 1f));
			} else {
				StartCoroutine(pillarRenderer.GetComponent<SpriteAnimator>().PlayAnimation("PillarDestroy", 1, 0, 0.1f));
			}
		}
		if (LevelController.playerInteractedWithScene) {
			ObjectPoolManager.instance.ActivateSortingObjectPool(debrisPool, false, myAtributes.myOwner).gameObject.SetActive(true);
		}
		if (shadow != null) {
			shadow.gameObject.SetActive(false);
		}
	}
}
