/*
 * A breakable pillar whose acid level drops as it takes hits. Its hit count is kept per room in
 * LevelController.acidTubesInfo, keyed by scene name and object name. Start restores that count
 * and shows the tube already broken at 4 or more hits, and the object is deactivated on Hard.
 * GotHitBy only accepts hits traced to a player, either directly or through a shuriken. For those
 * it spawns two health pickups, passes the hit to the base class, then refreshes the labels and
 * saves. Destroyed moves the tube onto ground sorting and saves.
 */
using UnityEngine;

public class AcidTube : DestructablePillar
{
	public Transform acidTop;

	public SpriteRenderer acidBody;

	public SpriteRenderer acidBubble;

	public GameObject text200;

	public GameObject text150;

	public GameObject text100;

	public GameObject text50;

	private Vector3 originalAcidTopPosition;

	public override void Start()
	{
		originalAcidTopPosition = acidTop.transform.localPosition;
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
		{
			base.gameObject.SetActive(value: false);
		}
		if (GetAcidTubeStatus() != null)
		{
			// A saved count of 4 or more restores the broken state directly. Destroyed also calls
			// SaveStatus, which rewrites the same count.
			if (GetAcidTubeStatus().numberOfHits >= 4)
			{
				hits = GetAcidTubeStatus().numberOfHits;
				Destroyed();
				acidBody.gameObject.SetActive(value: false);
				shadow.gameObject.SetActive(value: false);
				return;
			}
			// The acid is placed using one fewer hit than saved. hits is then set back to the
			// saved count before the pillar sprite is chosen.
			hits = GetAcidTubeStatus().numberOfHits - 1;
			PositionAcidTop();
			hits = GetAcidTubeStatus().numberOfHits;
			AssignCorrectPillarSprite();
		}
		base.Start();
		CheckHits();
	}

	public void PositionAcidTop()
	{
		float acidStep;
		int levelSteps = pillarDamageLevels.Length - 1;
		// Example: with 5 damage levels and an original top y of 2, each step is 2 / 4 = 0.5. At
		// hits 1 the value is 5 - 2 - 1 = 2, giving y 1.0. The result is clamped between 0 and the
		// original y.
		acidStep = originalAcidTopPosition.y / levelSteps;
		float value = pillarDamageLevels.Length - 2 - hits;
		acidTop.transform.localPosition = new Vector3(originalAcidTopPosition.x, Mathf.Clamp(value * acidStep, 0f, originalAcidTopPosition.y), originalAcidTopPosition.z);
		// The body height follows the acid top plus 0.2, and the bubble sprite matches the body.
		acidBody.size = new Vector2(acidBody.size.x, acidTop.transform.localPosition.y + 0.2f);
		acidBubble.size = new Vector2(acidBubble.size.x, acidBody.size.y);
	}

	public override void Destroyed()
	{
		base.Destroyed();
		// Particles, shake, sounds and the 0.05 s time stop only play once the player has
		// interacted with the scene.
		if (LevelController.playerInteractedWithScene)
		{
			ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 1f).transform.position = acidBody.transform.position + Vector3.up * 1.5f;
			PseudoSingleton<CameraSystem>.instance.startShake(10, 8);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyDeathHit);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerMassiveHit);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathHit);
			PseudoSingleton<gameTime>.instance.TimeStop(0.05f);
		}
		// Once broken, the tube sorts on the Ground layer and re-snaps to the ground beneath it.
		GetComponent<SortingObject>().mySortingGroup.sortingLayerName = "Ground";
		GetComponent<SortingObject>().stickToGround = true;
		GetComponent<SortingObject>().CheckCurrentGround(forceOnBiggestGround: false, deepSearch: false, reassignGround: false, forcePointCollision: false, ignoreHoles: false);
		text200.gameObject.SetActive(value: false);
		text100.gameObject.SetActive(value: false);
		text150.gameObject.SetActive(value: false);
		text50.gameObject.SetActive(value: false);
		SaveStatus();
	}

	/// <summary>
	/// Creates a record for this scene and object on the first save, and updates the existing
	/// record after that.
	/// </summary>
	public void SaveStatus()
	{
		if (GetAcidTubeStatus() == null)
		{
			LevelController.acidTubesInfo.Add(new AcidTubeInfo(PseudoSingleton<MapManager>.instance.playerRoom.sceneName, base.gameObject.name, hits));
		}
		else
		{
			GetAcidTubeStatus().numberOfHits = hits;
		}
	}

	/// <summary>
	/// Linear search by current room scene name and object name. Returns null when the list is null
	/// or no entry matches. Objects with the same name in one room share a single record.
	/// </summary>
	public AcidTubeInfo GetAcidTubeStatus()
	{
		if (LevelController.acidTubesInfo != null)
		{
			foreach (AcidTubeInfo acidTubesInfo in LevelController.acidTubesInfo)
			{
				if (acidTubesInfo.sceneName == PseudoSingleton<MapManager>.instance.playerRoom.sceneName && acidTubesInfo.objectName == base.gameObject.name)
				{
					return acidTubesInfo;
				}
			}
		}
		return null;
	}

	public override void GotHitBy(Atributes hitObject, PlayerInfo currentPlayer = null)
	{
		// The acid is repositioned on every call, including hits rejected below, using the count
		// from before this hit.
		PositionAcidTop();
		// Small bullets never damage the tube.
		if (hitObject.myType == HitObjectType.SmallBullet)
		{
			return;
		}
		if (hitObject != null && hitObject.myOwner != null)
		{
			// Hits owned by an explosion are ignored.
			if (hitObject.myOwner.GetComponent<ExplosionController>())
			{
				return;
			}
			if (hitObject.myOwner.GetComponent<PlayerInfo>())
			{
				currentPlayer = hitObject.myOwner.GetComponent<PlayerInfo>();
			}
			else
			{
				// Besides a player, only a shuriken owner counts. Its playerNum picks the player
				// who gets credit for the hit.
				if (!hitObject.myOwner.GetComponent<ShurikenController>())
				{
					return;
				}
				currentPlayer = PseudoSingleton<PlayersManager>.instance.playerObjects[hitObject.myOwner.GetComponent<ShurikenController>().playerNum];
			}
		}
		// With no owner on the hit, a player passed in by the caller still lets the hit count.
		if (currentPlayer != null)
		{
			ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.5f).transform.position = acidBody.transform.position + Vector3.up * 1.5f;
			PseudoSingleton<CameraSystem>.instance.startShake(6, 5);
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet);
			PseudoSingleton<gameTime>.instance.TimeStop(0.05f);
			// Each counted hit spawns two health pickups bound to the hitting player, placed at
			// the sprite of this object's owner.
			for (int i = 0; i < 2; i++)
			{
				HealthCollectable healthPickup = HealthCollectable.healthCollectablePool.activateObject(enable: false).GetComponent<HealthCollectable>();
				healthPickup.currentPlayer = currentPlayer;
				healthPickup.transform.position = myAtributes.myOwner.objectSprite.transform.position;
				healthPickup.gameObject.SetActive(value: true);
			}
			// The base class handles the hit itself. The labels and the saved count are refreshed
			// afterwards.
			base.GotHitBy(hitObject, currentPlayer);
			CheckHits();
			SaveStatus();
		}
	}

	/// <summary>
	/// Shows one label per hit count: 0 gives 200, 1 gives 150, 2 gives 100 and 3 gives 50. At 4 or
	/// more, all labels stay hidden.
	/// </summary>
	public void CheckHits()
	{
		text200.gameObject.SetActive(value: false);
		text100.gameObject.SetActive(value: false);
		text150.gameObject.SetActive(value: false);
		text50.gameObject.SetActive(value: false);
		if (hits == 0)
		{
			text200.gameObject.SetActive(value: true);
		}
		if (hits == 1)
		{
			text150.gameObject.SetActive(value: true);
		}
		if (hits == 2)
		{
			text100.gameObject.SetActive(value: true);
		}
		if (hits == 3)
		{
			text50.gameObject.SetActive(value: true);
		}
	}
}
