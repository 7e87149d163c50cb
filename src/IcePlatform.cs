/*
 * Spawns an ice platform (with a lava variant) on deep water, moves it into a valid spot, and
 * later cracks, breaks and either removes or respawns it. OnEnable starts CheckPosition, which
 * waits one frame and records the spawn point. It then rejects fully blocked spots and calls
 * AlignToLakeBounds, which may bind the platform to a TideEffect and then runs AlignDiagonals and
 * AlignToPlatforms. Platforms that still overlap ground are replaced or dropped. Every probe goes
 * through OverlappingPlatform, which also leaves the last ground it hit in lastAnalyzedPlatform
 * for AlignToPlatforms to snap against. Breaking runs CollisionWithPlayer,
 * DestroyPlatformCoroutine, DestroyPlatform and PlatformDisappear; scenario platforms end in
 * ResetPlatform and the rest in SafeDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IcePlatform : MonoBehaviour
{
	/// <summary>
	/// Besides the sprite, its reflex child is toggled here, and its parent carries the
	/// TweenPosition and SortingGroup used while breaking.
	/// </summary>
	public SpriteAnimator myAnimator;

	/// <summary>
	/// Scenario platforms skip the placement checks and the timed auto-break, and after breaking
	/// they wait and respawn in place through ResetPlatform instead of being destroyed.
	/// </summary>
	public bool scenario;

	/// <summary>
	/// Set to 0.3 s after each enable; DestroyPlatform plays its break sound only once Time.time
	/// has passed it, so a platform removed right after spawning breaks silently.
	/// </summary>
	public float birthTime;

	/// <summary>
	/// Lava shortens the auto-break and crack waits, adds half a second before removal, and picks
	/// the lava splash prefab.
	/// </summary>
	public bool lava;

	/// <summary>
	/// Small platforms halve most probe reaches and never call CheckOtherPlatform; when another
	/// platform breaks them, no sound plays.
	/// </summary>
	public bool small;

	/// <summary>
	/// Spawned at originalPosition when this platform still overlaps ground after alignment.
	/// </summary>
	public GameObject mySmallVersion;

	/// <summary>
	/// Position one frame after enable, taken before any alignment; used to undo moves longer than
	/// 4 units and to place the small replacement.
	/// </summary>
	private Vector3 originalPosition;

	/// <summary>
	/// Set on platforms broken by a non-scenario platform in CheckOtherPlatform; a scenario
	/// platform waits in PlatformDisappear until this compares equal to null, which for a Unity
	/// object includes being destroyed.
	/// </summary>
	private IcePlatform playerPlatformThatDestroyedMe;

	/// <summary>
	/// Shortens the second crack stage to 1 s and drops the 1.4 s wait in the third.
	/// </summary>
	public bool aquariumBossRoom;

	/// <summary>
	/// When set, other ice platforms do not block OverlappingPlatform, SplashEffect plays, and the
	/// small replacement plays its appear sound.
	/// </summary>
	public bool destroyOtherPlatforms;

	/// <summary>
	/// Tide this platform registered with in AlignToLakeBounds; SafeDestroy removes it from that
	/// tide's list.
	/// </summary>
	private TideEffect originalTide;

	/// <summary>
	/// Set when the platform is lifted onto the lake's bottom edge. It shows the reflex, skips the
	/// finer alignment for large platforms, and makes OverlappingPlatform ignore probes below the
	/// platform's centre.
	/// </summary>
	private bool downPlatform;

	/// <summary>
	/// Ground hit by the latest OverlappingPlatform call that returned true from a collider;
	/// AlignToPlatforms reads its collider bounds.
	/// </summary>
	private ElevatedGround lastAnalyzedPlatform;

	/// <summary>
	/// Public because IcePlatformMovement leaves the collider off while this is set; also keeps
	/// CollisionWithPlayer from starting a second break sequence.
	/// </summary>
	public bool beingDestroyed;

	public GameObject shadow;

	/// <summary>
	/// Makes DestroyPlatform run once per life; ResetPlatform clears it.
	/// </summary>
	private bool destroyed;

	public void AppearSound()
	{
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.icePlatformAppear);
	}

	/// <summary>
	/// Runs on first enable and again after ResetPlatform toggles the object, so each respawn
	/// repeats placement.
	/// </summary>
	public void OnEnable()
	{
		downPlatform = false;
		StartCoroutine("CheckPosition");
		birthTime = Time.time + 0.3f;
	}

	/// <summary>
	/// Removes this platform's movement component from the tide list and calls ClearChildObjects on
	/// its ElevatedGround before destroying the object.
	/// </summary>
	public void SafeDestroy()
	{
		if (originalTide != null)
		{
			originalTide.icePlatforms.Remove(GetComponent<IcePlatformMovement>());
		}
		GetComponent<ElevatedGround>().ClearChildObjects();
		Object.Destroy(base.gameObject);
	}

	public IEnumerator CheckPosition()
	{
		// One frame passes before the position is read, so the position recorded is the one after
		// changes made in the spawn frame.
		yield return null;
		originalPosition = base.transform.position;
		// If all eight probes are blocked, there is no water to sit on;
		// AllPointsCollideWithPlatforms splashes and the platform is removed.
		if (!scenario && AllPointsCollideWithPlatforms())
		{
			SafeDestroy();
			yield break;
		}
		AlignToLakeBounds();
		// Any probe still on ground after alignment means a full platform does not fit. It is
		// swapped for the small prefab at the pre-alignment spot, or splashes if there is none.
		if (!scenario && AnyPointOverlapPlatform())
		{
			if (mySmallVersion != null)
			{
				GameObject smallPlatform = (Object.Instantiate(mySmallVersion) as GameObject);
				smallPlatform.transform.position = originalPosition;
				if (destroyOtherPlatforms)
				{
					smallPlatform.GetComponent<IcePlatform>().AppearSound();
				}
			}
			else
			{
				SplashEffect();
			}
			SafeDestroy();
			yield break;
		}
		// Breaks overlapping ice platforms unless the tide forbids it; small platforms never do.
		if ((originalTide == null || !originalTide.dontDestroyOtherPlatforms) && !small)
		{
			CheckOtherPlatform();
		}
		// Rejects placements that alignment moved too far; e.g. from (10, 5) to (10, 0.5) is 4.5
		// units, so the platform returns to the original spot, splashes and is removed.
		if (Vector3.Distance(originalPosition, base.transform.position) > 4f && !scenario)
		{
			base.transform.position = originalPosition;
			SplashEffect();
			SafeDestroy();
		}
		else
		{
			// The collider turns on only once the placement is accepted.
			GetComponent<BoxCollider2D>().enabled = true;
			if (!scenario)
			{
				// Non-scenario platforms start breaking by themselves after 2.5 s on lava or 5 s
				// otherwise.
				if (lava)
				{
					yield return gameTime.WaitForSeconds(2.5);
				}
				else
				{
					yield return gameTime.WaitForSeconds(5.0);
				}
				CollisionWithPlayer();
			}
		}
	}

	/// <summary>
	/// Checks the colliders under the centre. Tide ground copies its bounds and speed into
	/// IcePlatformMovement and registers this platform; shallow deep-water ground has the platform
	/// clamped inside the lake sprite's bounds. The finer alignments run afterwards.
	/// </summary>
	public void AlignToLakeBounds()
	{
		// The reflex stays hidden unless the bottom-edge case below shows it again.
		myAnimator.myReflex.gameObject.SetActive(false);
		foreach (Collider2D collider2D in Physics2D.OverlapPointAll(base.transform.position, 256))
		{
			if (collider2D.gameObject == base.gameObject)
			{
				continue;
			}
			ElevatedGround ground = collider2D.transform.GetComponent<ElevatedGround>();
			if (ground != null && ground.GetComponent<TideEffect>() != null && GetComponent<IcePlatformMovement>() != null)
			{
				GetComponent<IcePlatformMovement>().enabled = true;
				GetComponent<IcePlatformMovement>().maxXPosition = ground.GetComponent<TideEffect>().maxXPosition;
				GetComponent<IcePlatformMovement>().minYPosition = ground.GetComponent<TideEffect>().minYPosition;
				GetComponent<IcePlatformMovement>().minXPosition = ground.GetComponent<TideEffect>().minXPosition;
				GetComponent<IcePlatformMovement>().maxYPosition = ground.GetComponent<TideEffect>().maxYPosition;
				GetComponent<IcePlatformMovement>().speed = ground.GetComponent<TideEffect>().speed;
				originalTide = ground.GetComponent<TideEffect>();
				// Takes the parent of the first registered platform, so IcePlatformMovement's
				// local-position bounds apply to all of a tide's platforms in the same space.
				if (originalTide.icePlatforms.Count > 0 && originalTide.icePlatforms[0] != null)
				{
					base.transform.parent = originalTide.icePlatforms[0].transform.parent;
				}
				originalTide.icePlatforms.Add(GetComponent<IcePlatformMovement>());
			}
			// Half extents are 1.85 by 2 for large platforms and 0.925 by 1 for small ones.
			float halfWidth = 1.85f;
			float halfHeight = 2f;
			if (small)
			{
				halfWidth *= 0.5f;
				halfHeight *= 0.5f;
			}
			// Only ground lower than 2 that is marked deepWater counts as a lake to clamp into.
			if (!(ground != null) || !(ground.height < 2f) || !ground.deepWater)
			{
				continue;
			}
			// The lake's bounds come from the second child of spritesParent.
			SpriteRenderer lakeSprite = ground.spritesParent.transform.GetChild(1).GetComponent<SpriteRenderer>();
			// An edge is pushed inward only when the edge point is off the lake and past the
			// sprite bounds; e.g. centre x 10, halfWidth 1.85 and min.x 9 give x 10.85.
			if (!PointInsideLake(base.transform.position - Vector3.right * halfWidth))
			{
				if (base.transform.position.x - halfWidth < lakeSprite.bounds.min.x)
				{
					UnityEngine.Debug.Log("colocando dentro do lago pela esquerda");
					base.transform.position = new Vector3(lakeSprite.bounds.min.x + halfWidth, base.transform.position.y, 0f);
				}
			}
			if (!PointInsideLake(base.transform.position + Vector3.right * halfWidth) && base.transform.position.x + halfWidth > lakeSprite.bounds.max.x)
			{
				UnityEngine.Debug.Log("colocando dentro do lago pela direita");
				base.transform.position = new Vector3(lakeSprite.bounds.max.x - halfWidth, base.transform.position.y, 0f);
			}
			if (!PointInsideLake(base.transform.position + Vector3.up * halfHeight) && base.transform.position.y + halfHeight > lakeSprite.bounds.max.y)
			{
				UnityEngine.Debug.Log("colocando dentro do lago por cima");
				// The top clamp uses 0.75 of halfHeight, so with max.y 20 a large platform ends at
				// y 18.5.
				base.transform.position = new Vector3(base.transform.position.x, lakeSprite.bounds.max.y - halfHeight * 0.75f, 0f);
			}
			// Bottom-edge case: the platform sits 1 unit above the lake's bottom with the reflex
			// shown. A large platform also gets a sliced 6 by 4.32 sprite moved down 0.87.
			if (base.transform.position.y - halfHeight < lakeSprite.bounds.min.y)
			{
				UnityEngine.Debug.Log("colocando dentro do lago por baixo");
				downPlatform = true;
				myAnimator.myReflex.gameObject.SetActive(true);
				base.transform.position = new Vector3(base.transform.position.x, lakeSprite.bounds.min.y + 1f, 0f);
				if (!small)
				{
					myAnimator.GetComponent<SpriteRenderer>().drawMode = SpriteDrawMode.Sliced;
					myAnimator.GetComponent<SpriteRenderer>().size = new Vector2(6f, 4.32f);
					myAnimator.transform.localPosition = Vector3.up * -0.87f;
					myAnimator.transform.localScale = Vector3.one;
				}
			}
			if (!(originalTide != null))
			{
				continue;
			}
			// Above the tide's spawn height, the platform drops to maxSpawnY when it is right of x
			// 55 on a leftward tide or left of x 49 on a rightward tide. Anything still above
			// maxSpawnY plus 0.75 of halfHeight (1.5 for large) is capped there.
			if (base.transform.position.y > originalTide.maxSpawnY)
			{
				if (base.transform.position.x > 55f && originalTide.speed.x < 0f)
				{
					base.transform.position = new Vector3(base.transform.position.x, originalTide.maxSpawnY, base.transform.position.z);
				}
				if (base.transform.position.x < 49f && originalTide.speed.x > 0f)
				{
					base.transform.position = new Vector3(base.transform.position.x, originalTide.maxSpawnY, base.transform.position.z);
				}
			}
			if (base.transform.position.y > originalTide.maxSpawnY + halfHeight * 0.75f)
			{
				base.transform.position = new Vector3(base.transform.position.x, originalTide.maxSpawnY + halfHeight * 0.75f, base.transform.position.z);
			}
		}
		// Bottom-edge platforms keep their forced y, so only small ones run the finer alignment
		// there.
		if (!scenario && (!downPlatform || small))
		{
			AlignDiagonals();
			AlignToPlatforms();
		}
	}

	/// <summary>
	/// Each check pairs a corner probe with an opposite one; when only the first hits ground, the
	/// platform shifts away by size times distanceMultiplier on each axis (0.9 by default, 0.135
	/// when small).
	/// </summary>
	public void AlignDiagonals(float size = 1.5f, float distanceMultiplier = 0.6f)
	{
		if (small)
		{
			size *= 0.5f;
			distanceMultiplier *= 0.3f;
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * size * 1.5f + Vector3.right * size) && !OverlappingPlatform(base.transform.position + Vector3.up * size * 1.5f - Vector3.right * size))
		{
			base.transform.position += Vector3.down * size * distanceMultiplier - Vector3.right * size * distanceMultiplier;
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * size * 1.5f - Vector3.right * size) && !OverlappingPlatform(base.transform.position + Vector3.up * size * 1.5f + Vector3.right * size))
		{
			base.transform.position += Vector3.down * size * distanceMultiplier + Vector3.right * size * distanceMultiplier;
		}
		if (OverlappingPlatform(base.transform.position - Vector3.up * size + Vector3.right * size) && !OverlappingPlatform(base.transform.position + Vector3.up * size - Vector3.right * size))
		{
			base.transform.position += Vector3.up * size * distanceMultiplier - Vector3.right * size * distanceMultiplier;
		}
		if (OverlappingPlatform(base.transform.position - Vector3.up * size - Vector3.right * size) && !OverlappingPlatform(base.transform.position + Vector3.up * size + Vector3.right * size))
		{
			base.transform.position += Vector3.up * size * distanceMultiplier + Vector3.right * size * distanceMultiplier;
		}
	}

	/// <summary>
	/// The eight calls cover only four distinct points. Large platforms probe ±1.5 in x at +2 and
	/// −1.5 in y; small ones probe ±0.4 in x at +1.25 and −0.4 in y. Scenario respawns also poll
	/// this until the spot is clear.
	/// </summary>
	public bool AnyPointOverlapPlatform()
	{
		float sideReach = 1.5f;
		if (small)
		{
			sideReach = 0.4f;
		}
		float topReach = 2f;
		if (small)
		{
			topReach = 1.25f;
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * topReach + Vector3.right * sideReach) || OverlappingPlatform(base.transform.position - Vector3.up * sideReach + Vector3.right * sideReach) || OverlappingPlatform(base.transform.position + Vector3.up * topReach - Vector3.right * sideReach) || OverlappingPlatform(base.transform.position - Vector3.up * sideReach - Vector3.right * sideReach) || OverlappingPlatform(base.transform.position + Vector3.right * sideReach - Vector3.up * sideReach) || OverlappingPlatform(base.transform.position - Vector3.right * sideReach - Vector3.up * sideReach) || OverlappingPlatform(base.transform.position + Vector3.right * sideReach + Vector3.up * topReach) || OverlappingPlatform(base.transform.position - Vector3.right * sideReach + Vector3.up * topReach))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Ground is skipped if it has no ElevatedGround, is deep water, has a height of 2 or more, or
	/// is an infinityWall lying below the platform. With downPlatform set, probes below the centre
	/// are skipped too.
	/// </summary>
	public bool OverlappingPlatform(Vector3 position)
	{
		Collider2D[] overlaps = Physics2D.OverlapPointAll(position, 256);
		// A point outside every collider on mask 256 counts as blocked.
		if (overlaps.Length == 0)
		{
			return true;
		}
		foreach (Collider2D collider2D in overlaps)
		{
			if (collider2D.gameObject != base.gameObject)
			{
				ElevatedGround ground = collider2D.transform.GetComponent<ElevatedGround>();
				if (!(ground != null) || ground.deepWater || !(ground.height < 2f) || (ground.infinityWall && base.transform.position.y > ground.transform.position.y) || (downPlatform && position.y < base.transform.position.y))
				{
					continue;
				}
				// With destroyOtherPlatforms, only ground without an IcePlatform blocks.
				if (destroyOtherPlatforms)
				{
					if (ground.GetComponent<IcePlatform>() == null)
					{
						lastAnalyzedPlatform = ground;
						return true;
					}
				}
				else
				{
					lastAnalyzedPlatform = ground;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true only when every probe is blocked; the lower pair sits 1.175 times reach down,
	/// which is 1.7625 for large and about 0.88 for small platforms. As a side effect it calls
	/// SplashEffect.
	/// </summary>
	public bool AllPointsCollideWithPlatforms()
	{
		float reach = 1.5f;
		if (small)
		{
			reach *= 0.5f;
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * reach + Vector3.right * reach) && OverlappingPlatform(base.transform.position - Vector3.up * reach + Vector3.right * reach) && OverlappingPlatform(base.transform.position + Vector3.up * reach - Vector3.right * reach) && OverlappingPlatform(base.transform.position - Vector3.up * reach - Vector3.right * reach) && OverlappingPlatform(base.transform.position + Vector3.right * reach - Vector3.up * reach * 1.175f) && OverlappingPlatform(base.transform.position - Vector3.right * reach - Vector3.up * reach * 1.175f) && OverlappingPlatform(base.transform.position + Vector3.right * reach + Vector3.up * reach) && OverlappingPlatform(base.transform.position - Vector3.right * reach + Vector3.up * reach))
		{
			SplashEffect();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does nothing unless destroyOtherPlatforms is set; the splash goes 1 unit below the platform
	/// at 0.75 scale.
	/// </summary>
	public void SplashEffect()
	{
		if (!destroyOtherPlatforms)
		{
			return;
		}
		UnityEngine.Debug.Log("Splosh");
		GameObject splash = null;
		if (lava)
		{
			splash = (Object.Instantiate(PseudoSingleton<Lists>.instance.lavaSplosh) as GameObject);
		}
		else
		{
			splash = (Object.Instantiate(PseudoSingleton<Lists>.instance.deepWaterSplosh) as GameObject);
		}
		if (splash != null)
		{
			splash.transform.position = base.transform.position - Vector3.up;
			splash.transform.localScale = Vector3.one * 0.75f;
		}
	}

	/// <summary>
	/// When both probes on one side hit ground, the platform snaps clear of the last-hit collider's
	/// bounds. For large platforms: min.x − 1.5375 for the right side, max.x + 1.5375 for the left,
	/// max.y + 1.8 below and min.y − 2.25 above. Later checks see earlier moves.
	/// </summary>
	public void AlignToPlatforms()
	{
		float reach = 1.5f;
		if (small)
		{
			reach *= 0.5f;
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * reach + Vector3.right * reach) && OverlappingPlatform(base.transform.position - Vector3.up * reach + Vector3.right * reach))
		{
			base.transform.position = new Vector3(lastAnalyzedPlatform.myCollider.bounds.min.x - reach * 1.025f, base.transform.position.y, 0f);
		}
		if (OverlappingPlatform(base.transform.position + Vector3.up * reach - Vector3.right * reach) && OverlappingPlatform(base.transform.position - Vector3.up * reach - Vector3.right * reach))
		{
			base.transform.position = new Vector3(lastAnalyzedPlatform.myCollider.bounds.max.x + reach * 1.025f, base.transform.position.y, 0f);
		}
		// Skipped for downPlatform, which keeps its lake-edge y.
		if (OverlappingPlatform(base.transform.position + Vector3.right * reach - Vector3.up * reach * 1.175f) && OverlappingPlatform(base.transform.position - Vector3.right * reach - Vector3.up * reach * 1.175f) && !downPlatform)
		{
			base.transform.position = new Vector3(base.transform.position.x, lastAnalyzedPlatform.myCollider.bounds.max.y + reach * 1.2f, 0f);
		}
		if (OverlappingPlatform(base.transform.position + Vector3.right * reach + Vector3.up * reach * 1.5f) && OverlappingPlatform(base.transform.position - Vector3.right * reach + Vector3.up * reach * 1.5f))
		{
			base.transform.position = new Vector3(base.transform.position.x, lastAnalyzedPlatform.myCollider.bounds.min.y - reach * 1.5f, 0f);
		}
	}

	/// <summary>
	/// True when any other collider at the point belongs to deep-water ground.
	/// </summary>
	public bool PointInsideLake(Vector3 point)
	{
		foreach (Collider2D collider2D in Physics2D.OverlapPointAll(point, 256))
		{
			if (collider2D.gameObject != base.gameObject)
			{
				ElevatedGround ground = collider2D.transform.GetComponent<ElevatedGround>();
				if (ground != null && ground.deepWater)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Probes at ±1.1 in x, 1.1 above and 1 below, and breaks every other IcePlatform found. Repeat
	/// hits on the same platform do nothing because DestroyPlatform checks destroyed.
	/// </summary>
	public void CheckOtherPlatform()
	{
		for (int i = 0; i < 4; i++)
		{
			Vector3 point = Vector3.zero;
			if (i == 0)
			{
				point = base.transform.position + Vector3.up * 1.1f + Vector3.right * 1.1f;
			}
			if (i == 1)
			{
				point = base.transform.position + Vector3.up * 1.1f + Vector3.right * -1.1f;
			}
			if (i == 2)
			{
				point = base.transform.position + Vector3.up * -1f + Vector3.right * 1.1f;
			}
			if (i == 3)
			{
				point = base.transform.position + Vector3.up * -1f + Vector3.right * -1.1f;
			}
			foreach (Collider2D collider2D in Physics2D.OverlapPointAll(point, 256))
			{
				if (collider2D.gameObject != base.gameObject)
				{
					IcePlatform platform = collider2D.transform.GetComponent<IcePlatform>();
					if (!(platform != null))
					{
						continue;
					}
					if (!scenario)
					{
						platform.playerPlatformThatDestroyedMe = this;
					}
					if (platform.small)
					{
						platform.DestroyPlatform(true);
					}
					else
					{
						platform.DestroyPlatform();
					}
				}
			}
		}
	}

	/// <summary>
	/// Also called by CheckPosition's auto-break timer.
	/// </summary>
	public void CollisionWithPlayer()
	{
		if (!destroyed && !beingDestroyed)
		{
			beingDestroyed = true;
			StartCoroutine("DestroyPlatformCoroutine");
		}
	}

	/// <summary>
	/// Total time from start to DestroyPlatform: 4 s normally, 2.7 s on lava, 2.35 s in the
	/// aquarium boss room; crack sounds play only while the sprite is visible.
	/// </summary>
	private IEnumerator DestroyPlatformCoroutine()
	{
		if (myAnimator.mySpriteRenderer.isVisible)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.icePlatformCrack1);
		}
		if (lava)
		{
			yield return gameTime.WaitForSeconds(0.7f);
		}
		else
		{
			yield return gameTime.WaitForSeconds(0.6f);
		}
		myAnimator.PlayAnimationLoop("Idle2");
		if (lava || aquariumBossRoom)
		{
			yield return gameTime.WaitForSeconds(1.0);
		}
		else
		{
			yield return gameTime.WaitForSeconds(1.25);
		}
		if (myAnimator.mySpriteRenderer.isVisible)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.icePlatformCrack2);
		}
		myAnimator.PlayAnimationLoop("Idle3");
		if (lava)
		{
			myAnimator.transform.parent.GetComponent<TweenPosition>().enabled = true;
			yield return gameTime.WaitForSeconds(1.0);
		}
		else
		{
			if (!aquariumBossRoom)
			{
				yield return gameTime.WaitForSeconds(1.4f);
			}
			myAnimator.transform.parent.GetComponent<TweenPosition>().enabled = true;
			yield return gameTime.WaitForSeconds(0.75);
		}
		DestroyPlatform();
	}

	/// <summary>
	/// Stops every coroutine on this component, including CheckPosition's timer and the crack
	/// sequence, before the Destroy animation. setOnGround moves the sorting group to Ground, and
	/// timeIndependent is passed to the animation.
	/// </summary>
	public void DestroyPlatform(bool dontPlaySound = false, bool setOnGround = false, bool timeIndependent = false)
	{
		if (!destroyed)
		{
			destroyed = true;
			if (!dontPlaySound && Time.time > birthTime && myAnimator.mySpriteRenderer.isVisible)
			{
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.icePlatformDestroy);
			}
			if (setOnGround)
			{
				myAnimator.transform.parent.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Ground";
			}
			myAnimator.myReflex.gameObject.SetActive(false);
			StopAllCoroutines();
			myAnimator.StopAllAnimations();
			myAnimator.transform.parent.GetComponent<TweenPosition>().enabled = false;
			shadow.gameObject.SetActive(false);
			myAnimator.PlayAnimationOnce("Destroy", timeIndependent);
			// The collider goes off at once, while PlatformDisappear keeps the object around a
			// little longer.
			GetComponent<BoxCollider2D>().enabled = false;
			// Started after StopAllCoroutines so it is not cancelled.
			StartCoroutine("PlatformDisappear");
		}
	}

	/// <summary>
	/// Clears child objects after 0.15 s and waits 0.5 s more (1 s on lava) plus a frame. Scenario
	/// platforms then poll every 0.5 s: first until their breaker is gone, then until their spot is
	/// clear, before resetting.
	/// </summary>
	private IEnumerator PlatformDisappear()
	{
		yield return gameTime.WaitForSeconds(0.15f);
		GetComponent<ElevatedGround>().ClearChildObjects();
		yield return gameTime.WaitForSeconds(0.5);
		if (lava)
		{
			yield return gameTime.WaitForSeconds(0.5);
		}
		yield return null;
		if (scenario)
		{
			do
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
			while (playerPlatformThatDestroyedMe != null);
			do
			{
				yield return gameTime.WaitForSeconds(0.5);
			}
			while (AnyPointOverlapPlatform());
			ResetPlatform();
		}
		else
		{
			SafeDestroy();
		}
	}

	public void ResetPlatform()
	{
		destroyed = false;
		beingDestroyed = false;
		GetComponent<BoxCollider2D>().enabled = true;
		// Restores the animator parent to 2 units up with its tween off, undoing the sink from the
		// crack sequence.
		myAnimator.transform.parent.localPosition = Vector3.up * 2f;
		myAnimator.transform.parent.GetComponent<TweenPosition>().enabled = false;
		// Disabling and re-enabling reruns OnEnable, so CheckPosition places the platform again.
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
	}
}
