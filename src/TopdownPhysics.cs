/*
 * Moves a sorting object over a top-down map of stacked elevated grounds, holes and pushable
 * blocks. SetHeightDelta integrates height under gravity each frame and fires landing callbacks.
 * BasicCollision casts rays from the collider along the movement delta, snaps the position against
 * what it hits, and zeroes or reverses the blocked delta components. GroundIsPassable decides for
 * each hit whether a ground is a wall, something to step onto, or a block to push; when it pushes
 * a block it may copy that block's motion. BasicCollision leaves normal, currentWall and
 * currentPushableObject set for the frame.
 */
using UnityEngine;

public class TopdownPhysics : SortingObject
{
	protected Ray ray;

	/// <summary>
	/// Buffer for the non-allocating raycasts. ClearHitList allocates it with 40 slots when it is
	/// missing or shorter than 19.
	/// </summary>
	protected RaycastHit2D[] hitList;

	/// <summary>
	/// Length of the current ray: half the collider's extent on that axis, plus this frame's travel
	/// when the ray points the way the object moves.
	/// </summary>
	protected float raySize;

	/// <summary>
	/// Delta as it arrived at BasicCollision, before the ray loops overwrite its components; ray
	/// lengths and the hole-bounce return value use it.
	/// </summary>
	protected Vector3 originalDelta;

	[HideInInspector]
	public bool canPushOtherObjects;

	[HideInInspector]
	public bool iAmPushable;

	[HideInInspector]
	public Transform ceilingObject;

	public InsideHoleDelegate myHoleDelegate;

	[HideInInspector]
	public Vector3 normal;

	[HideInInspector]
	public Vector3 tempPosition;

	[HideInInspector]
	public bool grounded;

	public Landed landedDelegate;

	private bool collidedWithHole;

	public bool iAmMecha;

	/// <summary>
	/// Copied from BasicCollision's argument on each call. When true, GroundIsPassable records a
	/// wall only if the hit normal opposes a nonzero delta component.
	/// </summary>
	public bool onlyDetectWallInSameDelta;

	/// <summary>
	/// Time.time of the last BasicCollision call with no pushable in contact, so Time.time minus
	/// this value is how long a push has lasted. Ice blocks only move after 0.33 s of pushing.
	/// </summary>
	private float walkingTime;

	[HideInInspector]
	public ElevatedGround currentWall;

	[HideInInspector]
	public Vector3 currentWallNormal;

	[HideInInspector]
	public ElevatedGround currentPushableObject;

	/// <summary>
	/// Delta the pushed block ended with this frame; zero means it could not move and still blocks.
	/// </summary>
	private Vector3 currentPushableObjectDelta;

	[HideInInspector]
	public Vector3 shadowOriginalScale;

	public delegate void InsideHoleDelegate(RaycastHit2D holeHit);

	public delegate void Landed(float heightDelta);

	private int hitListIndex;

	private int numberOfHits;

	private RaycastHit2D currentHit;

	public float gravity = 9f;

	/// <summary>
	/// Snaps the object to the ground beneath it, places its sprites and prepares the ray buffer as
	/// soon as it becomes active.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();
		CheckCurrentGround(false, false, false, false, false);
		SetSpritesAtHeight();
		ClearHitList();
	}

	/// <summary>
	/// Euler step of the vertical motion: with gravity 9 and a 0.02 s frame, a resting heightDelta
	/// becomes -0.18 and height falls by 0.0036. Reaching height 0 while falling lands the object,
	/// and the grounded flag limits the landing callbacks to one per landing; impactSpeed is the
	/// negative vertical speed at impact.
	/// </summary>
	public void SetHeightDelta(bool forcePointGroundCollision = false)
	{
		heightDelta -= gravity * gameTime.deltaTime;
		height += heightDelta * gameTime.deltaTime;
		if (currentElevatedGround != null && currentElevatedGround.slope && height < 0f)
		{
			height = 0f;
		}
		if (height <= 0f && heightDelta <= 0f)
		{
			float impactSpeed = heightDelta;
			heightDelta = 0f;
			height = 0f;
			if (!grounded)
			{
				grounded = true;
				if (landedDelegate != null)
				{
					landedDelegate(impactSpeed);
				}
				if (currentElevatedGround != null && currentElevatedGround.landedOnMeDelegate != null)
				{
					currentElevatedGround.landedOnMeDelegate(this);
				}
			}
		}
		// Any leftover height means the object is airborne. Height is relative to the ground
		// below, so leaving an elevated ground turns it into a world height by adding that
		// ground's height, and the object is unparented. On a slope the net gain is
		// groundObject.localPosition.y instead: 0.3 over a slope point at 1.2 gives 1.5.
		if (height != 0f)
		{
			grounded = false;
			if (currentElevatedGround != null)
			{
				height += currentGroundHeight;
				if (currentElevatedGround.slope)
				{
					height += groundObject.localPosition.y - currentGroundHeight;
					if (height < 0f)
					{
						height = 0f;
					}
				}
				currentElevatedGround = null;
				myTransform.parent = null;
			}
		}
		CheckCurrentGround(false, false, false, forcePointGroundCollision, false);
		SetSpritesAtHeight();
	}

	/// <summary>
	/// Resolves one frame of movement against the given layer and returns the normal of the last
	/// resolved hit, or zero if nothing was hit. Only snapping corrections are written to the
	/// transform; the possibly changed delta is not applied here.
	/// </summary>
	public virtual Vector3 BasicCollision(BoxCollider2D myCollider, int layerMask, bool fast = true, bool ricochetWalls = false, bool collideWithHole = false, bool collideWithHoleEvenWhenNotGrounded = false, bool playerCollision = false, bool onlyDetectWallInDeltaDirection = false)
	{
		onlyDetectWallInSameDelta = onlyDetectWallInDeltaDirection;
		if (currentElevatedGround == null || !currentElevatedGround.slope)
		{
			shadowSprite.localPosition = Vector3.zero;
			shadowSprite.eulerAngles = Vector3.zero;
		}
		myPosition = myTransform.position;
		normal = Vector3.zero;
		if (this.myCollider == null)
		{
			this.myCollider = myCollider;
		}
		originalDelta = delta;
		currentPushableObject = null;
		currentWall = null;
		currentPushableObjectDelta = Vector3.zero;
		// Hole check ahead of the mover. It tests a point 0.66 collider diagonals along the
		// movement, about 0.93 units for a 1x1 collider, and the ground with the highest top there
		// decides. A hole, deep water or spikes reverses the delta when ricocheting and stops it
		// otherwise; the method then returns the direction opposite the movement without casting
		// rays.
		if (collideWithHole && currentElevatedGround != null && (height == 0f || collideWithHoleEvenWhenNotGrounded))
		{
			ResetGroundsList();
			Physics2D.OverlapPointNonAlloc(myTransform.position + delta.normalized * (myCollider.size.magnitude * 0.66f), currentGroundsList, 256);
			groundWithBiggestHeightThisFrame = null;
			for (int i = 0; i < currentGroundsList.Length; i++)
			{
				if (!(currentGroundsList[i] != null))
				{
					continue;
				}
				currentAnalysedGround = currentGroundsList[i].transform.GetComponent<ElevatedGround>();
				// A ground replaces the current pick only when its top (height plus Zsize) is
				// strictly higher, so on a tie the first one found wins. Large creatures skip
				// grounds flagged for them.
				if (!(currentAnalysedGround != null) || (!(groundWithBiggestHeightThisFrame == null) && !(currentAnalysedGround.height + currentAnalysedGround.Zsize > groundWithBiggestHeightThisFrame.height + groundWithBiggestHeightThisFrame.Zsize)) || (largeCreature && currentAnalysedGround.ignoredByLargeMonsters))
				{
					continue;
				}
				groundWithBiggestHeightThisFrame = currentAnalysedGround;
			}
			if (groundWithBiggestHeightThisFrame != null && (groundWithBiggestHeightThisFrame.hole || groundWithBiggestHeightThisFrame.deepWater || groundWithBiggestHeightThisFrame.spikes))
			{
				if (ricochetWalls)
				{
					delta *= -1f;
				}
				else
				{
					delta = Vector3.zero;
				}
				return -originalDelta.normalized;
			}
		}
		// j takes -1 and then 1, so each axis is probed in its negative direction first and then
		// its positive one.
		for (int j = -1; j <= 2; j += 2)
		{
			float spreadX = -1f;
			// Rays are cast only along this axis's direction of travel, unless a slow non-pushable
			// object checks both sides. That also snaps it away from walls it is not moving into.
			while (spreadX <= 1f && ((Mathf.Sign(j) == Mathf.Sign(delta.y) && delta.y != 0f) || (!fast && !iAmPushable)))
			{
				// Rays start at the collider centre and are spread across its width by spreadX in
				// [-1,1]; 0.49 keeps the outer rays just inside the edges so they do not graze
				// side walls.
				ray = new Ray(myPosition + Vector3.right * (myCollider.offset.x + myCollider.size.x * 0.49f * spreadX) + Vector3.up * myCollider.offset.y, Vector3.up * j);
				// Only the leading ray reaches past the collider by this frame's travel. A
				// collider 1 high moving 4 units/s over a 0.02 s frame casts 0.58.
				if (j == Mathf.Sign(delta.y))
				{
					raySize = myCollider.size.y / 2f + Mathf.Abs(originalDelta.y) * gameTime.deltaTime;
				}
				else
				{
					raySize = myCollider.size.y / 2f;
				}
				ClearHitList();
				// Mechas and pushables add fixed extra layers to the mask, so they also hit those
				// objects.
				if (iAmMecha)
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, (1 << layerMask) | 0x20000);
				}
				else if (iAmPushable)
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, (1 << layerMask) | 0x20000 | 0x200000);
				}
				else
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, 1 << layerMask);
				}
				for (hitListIndex = 0; hitListIndex < numberOfHits; hitListIndex++)
				{
					currentHit = hitList[hitListIndex];
					// Pushables, and mechas hitting a box collider, treat layer 17 as a solid
					// block. The position moves just outside the surface, with the 0.50005 factor
					// leaving a tiny gap, but only if that spot is less than 1 unit away. Motion
					// on this axis then stops, though a mecha keeps it when the block is behind
					// it.
					if ((iAmPushable || (iAmMecha && currentHit.transform.GetComponent<BoxCollider2D>() != null)) && currentHit.transform.gameObject.layer == 17)
					{
						normal = currentHit.normal;
						tempPosition.y = currentHit.point.y + Mathf.Sign(normal.y) * (myCollider.size.y * 0.50005f) - myCollider.offset.y;
						if (Mathf.Abs(tempPosition.y - myTransform.position.y) < 1f)
						{
							myPosition.y = tempPosition.y;
						}
						if (j == Mathf.Sign(delta.y) || !iAmMecha)
						{
							delta.y = 0f;
						}
					}
					else
					{
						// A hole hit is never skipped. Other hits are ignored when they are this
						// collider, a ground GroundIsPassable lets through (which may push it), or
						// a fire wall or collider-less object for a mecha.
						collidedWithHole = CheckCollisionWithHole(currentHit, collideWithHole, collideWithHoleEvenWhenNotGrounded);
						if (!collidedWithHole && (HittingItself(currentHit) || GroundIsPassable(currentHit) || CanGoThroughFireWall(currentHit)))
						{
							continue;
						}
						// A fraction of 0 means the ray started inside the hit collider, so such
						// hits are not resolved.
						if (currentHit.collider != null && currentHit.fraction != 0f)
						{
							normal = currentHit.normal;
							// Ordinary movers snap flush against any wall; pushables and mechas
							// snap only to layer 8 hits.
							if ((!iAmPushable && !iAmMecha) || currentHit.transform.gameObject.layer == 8)
							{
								myPosition.y = currentHit.point.y + Mathf.Sign(normal.y) * (myCollider.size.y * 0.5f) - myCollider.offset.y;
							}
							// Only a hit ahead of the motion changes velocity, reversing it for
							// ricochets and zeroing it otherwise.
							if (j == Mathf.Sign(delta.y))
							{
								if (ricochetWalls)
								{
									delta.y *= -1f;
								}
								else
								{
									delta.y = 0f;
								}
							}
						}
					}
				}
				// Ray spacing across the collider: a step of 0.25 gives 9 rays, 1 gives 3 rays (at
				// -1, 0 and 1), and 2 gives the two edge rays. The finer steps are used for player
				// collision and for slow objects whose collider exceeds 1.25 along the ray axis.
				if (playerCollision)
				{
					spreadX += 0.25f;
				}
				else if (!fast && !(myCollider.size.y <= 1.25f))
				{
					if (iAmPushable || iAmMecha)
					{
						spreadX += 0.25f;
					}
					else
					{
						spreadX += 1f;
					}
				}
				else
				{
					spreadX += 2f;
				}
			}
			// Same probing for the horizontal axis, with the rays spread over the collider's
			// height.
			float spreadY = -1f;
			while (spreadY <= 1f && ((Mathf.Sign(j) == Mathf.Sign(delta.x) && delta.x != 0f) || (!fast && !iAmPushable)))
			{
				ray = new Ray(myPosition + new Vector3(myCollider.offset.x, myCollider.offset.y, 0f) + new Vector3(0f, myCollider.size.y * 0.49f * spreadY, 0f), new Vector3(j, 0f, 0f));
				if (j == Mathf.Sign(delta.x))
				{
					raySize = myCollider.size.x / 2f + Mathf.Abs(originalDelta.x) * gameTime.deltaTime;
				}
				else
				{
					raySize = myCollider.size.x / 2f;
				}
				ClearHitList();
				if (iAmMecha)
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, (1 << layerMask) | 0x20000);
				}
				else if (iAmPushable)
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, (1 << layerMask) | 0x20000 | 0x200000);
				}
				else
				{
					numberOfHits = Physics2D.RaycastNonAlloc(ray.origin, ray.direction, hitList, raySize, 1 << layerMask);
				}
				for (hitListIndex = 0; hitListIndex < numberOfHits; hitListIndex++)
				{
					currentHit = hitList[hitListIndex];
					if ((iAmPushable || (iAmMecha && currentHit.transform.GetComponent<BoxCollider2D>() != null)) && currentHit.transform.gameObject.layer == 17)
					{
						normal = currentHit.normal;
						tempPosition.x = currentHit.point.x + Mathf.Sign(normal.x) * (myCollider.size.x * 0.500005f) - myCollider.offset.x;
						if (Mathf.Abs(tempPosition.x - myTransform.position.x) < 1f)
						{
							myPosition.x = tempPosition.x;
						}
						if (j == Mathf.Sign(delta.x) || !iAmMecha)
						{
							delta.x = 0f;
						}
					}
					else
					{
						collidedWithHole = CheckCollisionWithHole(currentHit, collideWithHole, collideWithHoleEvenWhenNotGrounded);
						if (!collidedWithHole && (HittingItself(currentHit) || GroundIsPassable(currentHit) || CanGoThroughFireWall(currentHit)))
						{
							continue;
						}
						if (currentHit.collider != null && currentHit.fraction != 0f)
						{
							normal = currentHit.normal;
							if ((!iAmPushable && !iAmMecha) || currentHit.transform.gameObject.layer == 8)
							{
								myPosition.x = currentHit.point.x + Mathf.Sign(normal.x) * (myCollider.size.x * 0.5f) - myCollider.offset.x;
							}
							if (j == Mathf.Sign(delta.x))
							{
								if (ricochetWalls)
								{
									delta.x *= -1f;
								}
								else
								{
									delta.x = 0f;
								}
							}
						}
					}
				}
				if (playerCollision)
				{
					spreadY += 0.25f;
				}
				else if (!fast && !(myCollider.size.x <= 1.25f))
				{
					if (iAmPushable || iAmMecha)
					{
						spreadY += 0.25f;
					}
					else
					{
						spreadY += 1f;
					}
				}
				else
				{
					spreadY += 2f;
				}
			}
		}
		// While nothing is being pushed the push timer restarts, so it only accumulates over
		// consecutive pushing frames.
		if (currentPushableObject == null)
		{
			walkingTime = Time.time;
		}
		myTransform.position = myPosition;
		return normal;
	}

	/// <summary>
	/// Only mechas can pass here: through grounds flagged as fire walls and through objects without
	/// a BoxCollider2D. Every other mover gets false.
	/// </summary>
	public bool CanGoThroughFireWall(RaycastHit2D currentHit)
	{
		if (iAmMecha && currentHit.transform.GetComponent<ElevatedGround>() != null && iAmMecha && currentHit.transform.GetComponent<ElevatedGround>().fireWall)
		{
			return true;
		}
		if (iAmMecha && currentHit.transform.GetComponent<BoxCollider2D>() == null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only when hole collision is requested, the ray did not start inside the hit, the hit
	/// has an ElevatedGroundGenerator marked hole or deep water, the mover is not on an elevated
	/// ground, and it is at height 0 or the last flag is set.
	/// </summary>
	public bool CheckCollisionWithHole(RaycastHit2D currentHit, bool collideWithHole, bool collideWithHoleEvenWhenGrounded)
	{
		if (!collideWithHole)
		{
			return false;
		}
		if (currentHit.fraction == 0f)
		{
			return false;
		}
		ElevatedGroundGenerator groundGenerator = currentHit.transform.GetComponent<ElevatedGroundGenerator>();
		if (groundGenerator == null)
		{
			return false;
		}
		if (currentElevatedGround != null)
		{
			return false;
		}
		if (groundGenerator.hole || groundGenerator.deepWater)
		{
			if (height == 0f || collideWithHoleEvenWhenGrounded)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when the ray loop should ignore a ground hit and false when the hit blocks.
	/// Along the way it may snap the object onto steps, flag stair climbing, record currentWall,
	/// and push a pushable block.
	/// </summary>
	public bool GroundIsPassable(RaycastHit2D currentHit)
	{
		currentAnalysedGround = currentHit.transform.GetComponent<ElevatedGround>();
		if (largeCreature && currentAnalysedGround != null && currentAnalysedGround.ignoredByLargeMonsters)
		{
			return true;
		}
		if (currentAnalysedGround != null)
		{
			// On a slope, walking up it on the ground raises the step allowance by 0.75, so the
			// slope's top edge is not taken as a wall.
			currentGroundHeightForChecking = currentGroundHeight;
			if (currentElevatedGround != null && currentElevatedGround.slope)
			{
				SetInclinedShadows();
				if (PseudoSingleton<Helpers>.instance.Get4AxisDirection(delta) == currentElevatedGround.slopeDirection && heightDelta == 0f && grounded)
				{
					currentGroundHeightForChecking += 0.75f;
					if (currentAnalysedGround.myCollider != null && currentAnalysedGround.GetMyHeightAt(myTransform.position) < currentAnalysedGround.GetGlobalGroundPosition() + currentAnalysedGround.myCollider.size.x)
					{
						climbingStairs = true;
					}
				}
				if (PseudoSingleton<Helpers>.instance.Get4AxisDirection(-delta) == currentElevatedGround.slopeDirection)
				{
					climbingDownStairs = true;
				}
			}
			// Steps less than 1 unit above the object are mounted at once by zeroing its vertical
			// state.
			if (currentAnalysedGround.steps && globalHeight - currentAnalysedGround.GetGlobalGroundPosition() < 1f && grounded)
			{
				height = 0f;
				heightDelta = 0f;
				return true;
			}
			// Passable when the ground's base is above the object's head, or its top at this
			// position is at or below the object's feet. At ground 0 and height 0 with Zsize 2, a
			// block based at 3 passes overhead, while a block whose top is 0.5 blocks.
			if (currentAnalysedGround.height > currentGroundHeight + height + Zsize || currentAnalysedGround.GetMyHeightAt(myTransform.position) <= currentGroundHeightForChecking + height)
			{
				return true;
			}
			// Anything left is a wall. With onlyDetectWallInSameDelta it is recorded only when its
			// normal opposes a nonzero delta component.
			if (!onlyDetectWallInSameDelta || (Mathf.Sign(currentHit.normal.x) == (0f - Mathf.Sign(delta.x)) && delta.x != 0f) || (Mathf.Sign(currentHit.normal.y) == (0f - Mathf.Sign(delta.y)) && delta.y != 0f))
			{
				currentWall = currentAnalysedGround;
				currentWallNormal = currentHit.normal;
			}
			// Pushing needs both objects vertically at rest, this object allowed to push, and any
			// ice block already still.
			if (currentAnalysedGround.pushable && heightDelta == 0f && canPushOtherObjects && currentAnalysedGround.myPushablePhysics.heightDelta == 0f && currentAnalysedGround.GetComponent<PushableObject>() != null && (!currentAnalysedGround.GetComponent<PushableObject>().ice || currentAnalysedGround.GetComponent<PushableObject>().delta == Vector3.zero))
			{
				if (currentAnalysedGround.GetComponent<PushableObject>().onlyPushableByMecha && !iAmMecha)
				{
					return false;
				}
				// A block already pushed this frame by another ray is not pushed twice; it stays
				// passable only if it moved.
				if (currentPushableObject == currentAnalysedGround)
				{
					if (currentPushableObjectDelta == Vector3.zero)
					{
						return false;
					}
					return true;
				}
				if (IsMyChild(currentAnalysedGround, false) || IsMyself(currentAnalysedGround))
				{
					return true;
				}
				// Caps this object's speed at 3 per axis while it pushes.
				ClampDelta(3f);
				currentPushableObject = currentAnalysedGround;
				// An ice block moves only after 0.33 s of continuous pushing. Before that the
				// pusher stops and the block only gains force.
				if (currentPushableObject.GetComponent<PushableObject>() != null && currentPushableObject.GetComponent<PushableObject>().ice && Time.time < walkingTime + 0.33f)
				{
					delta = Vector3.zero;
					currentAnalysedGround.pushForce += (Vector3)(-currentHit.normal * 2f);
					currentAnalysedGround.myPushablePhysics.lastPushDirection = currentAnalysedGround.pushForce;
					return true;
				}
				// Adds force along the push direction (2 for ice, 3 otherwise), moves the block at
				// once, and resolves it against layers 10 and 8, plus 12 while
				// enemiesActivatingMusic is non-empty.
				if (currentAnalysedGround.myPushablePhysics.ice)
				{
					currentAnalysedGround.pushForce += (Vector3)(-currentHit.normal * 2f);
				}
				else
				{
					currentAnalysedGround.pushForce += (Vector3)(-currentHit.normal * 3f);
				}
				currentAnalysedGround.myPushablePhysics.ApplyDelta();
				currentAnalysedGround.myPushablePhysics.DetectCollision(10);
				if (PseudoSingleton<LevelController>.instance.enemiesActivatingMusic.Count > 0)
				{
					currentAnalysedGround.myPushablePhysics.DetectCollision(12);
				}
				currentAnalysedGround.myPushablePhysics.DetectCollision(8);
				currentPushableObjectDelta = currentAnalysedGround.myPushablePhysics.delta;
				// A block that could not move blocks the pusher; otherwise a non-mecha pusher
				// moves with it.
				if (currentPushableObjectDelta == Vector3.zero)
				{
					return false;
				}
				if (!iAmMecha)
				{
					delta = currentPushableObjectDelta;
				}
				return true;
			}
			if (currentAnalysedGround.pushable && (IsMyChild(currentAnalysedGround, false) || IsMyself(currentAnalysedGround)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clamps each delta component to [-maxValue, maxValue] separately, so the direction can
	/// change: (5, 1) with 3 becomes (3, 1).
	/// </summary>
	public void ClampDelta(float maxValue)
	{
		if (delta.x > maxValue)
		{
			delta.x = maxValue;
		}
		if (delta.y > maxValue)
		{
			delta.y = maxValue;
		}
		if (delta.x < 0f - maxValue)
		{
			delta.x = 0f - maxValue;
		}
		if (delta.y < 0f - maxValue)
		{
			delta.y = 0f - maxValue;
		}
	}

	/// <summary>
	/// Shrinks the shadow as the object rises, then places the sprites. While shadowOriginalScale
	/// is zero, a call only records the shadow's scale. Later calls scale it by 1 - 0.25 × height
	/// clamped to [0.5, 1], so height 1 gives 0.75 and height 2 or more gives 0.5. A shadow with an
	/// x scale of 0 or less is left alone.
	/// </summary>
	public override void SetSpritesAtHeight()
	{
		if (shadowSprite != null && shadowSprite.localScale.x > 0f)
		{
			if (shadowOriginalScale != Vector3.zero)
			{
				if (height != 0f)
				{
					shadowSprite.localScale = shadowOriginalScale * Mathf.Clamp(1f - height * 0.25f, 0.5f, 1f);
				}
				else
				{
					shadowSprite.localScale = shadowOriginalScale;
				}
			}
			else
			{
				shadowOriginalScale = shadowSprite.localScale;
			}
		}
		base.SetSpritesAtHeight();
	}

	/// <summary>
	/// Tilts the shadow to the slope the object stands on, so currentElevatedGround must be set, as
	/// GroundIsPassable checks before calling. Right- and left-facing slopes rotate it 45 and -45
	/// degrees about Z, and moving along the slope's x direction shifts it 0.1 that way.
	/// </summary>
	public void SetInclinedShadows()
	{
		shadowSprite.localPosition = Vector3.zero;
		if (delta != Vector3.zero && Mathf.Sign(delta.x) == Helpers.AxisDirectionToVector3(currentElevatedGround.slopeDirection).x)
		{
			shadowSprite.localPosition += Helpers.AxisDirectionToVector3(currentElevatedGround.slopeDirection) * 0.1f;
		}
		if (currentElevatedGround.slopeDirection == AxisDirections.RIGHT)
		{
			shadowSprite.eulerAngles = Vector3.forward * 45f;
		}
		if (currentElevatedGround.slopeDirection == AxisDirections.LEFT)
		{
			shadowSprite.eulerAngles = Vector3.forward * -45f;
		}
	}

	public bool HittingItself(RaycastHit2D currentHit)
	{
		if (currentHit.collider == myCollider)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets the hit count before each cast and allocates the 40-slot buffer when it is missing or
	/// shorter than 19; a large enough buffer is kept.
	/// </summary>
	public void ClearHitList()
	{
		if (hitList == null || hitList.Length < 19)
		{
			hitList = new RaycastHit2D[40];
		}
		numberOfHits = 0;
	}
}
