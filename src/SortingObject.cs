/*
 * Keeps a 2D sprite object's simulated vertical height in step with the ElevatedGround it stands
 * on, and derives its parent, depth (z), sorting layer and shadow material from that ground.
 * CheckCurrentGround queries Physics2D for ground colliders under the object, picks the highest
 * one it can reach, reparents to it and rebases height so that globalHeight (ground surface plus
 * own height) stays the same. SetSpritesAtHeight then lifts the sprite and ground marker by those
 * heights and switches sorting for pits. Callers need myTransform filled by SetDependencies first,
 * which OnEnable and most entry points ensure. All overlap queries share one collider buffer and
 * scratch fields, so each query overwrites the previous one's results.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class SortingObject : MonoBehaviour
{
    [HideInInspector]
    public GameObject myGameObject;
    [HideInInspector]
    public Transform myTransform;
    /// <summary>
    /// Moved up by globalHeight in SetSpritesAtHeight, while groundObject is moved up by the ground
    /// surface height only.
    /// </summary>
    public Transform objectSprite;
    public SpriteRenderer mainSpriteRenderer;
    public Transform groundObject;
	/// <summary>
	/// Null means the object is on base level 0, and height is then absolute; otherwise height is
	/// measured from this ground's surface at the object's position.
	/// </summary>
	public ElevatedGround currentElevatedGround;
    public SortingGroup mySortingGroup;
    [HideInInspector]
    public Vector3 delta;

    /// <summary>
    /// The object's own vertical extent, added to its checking height when CheckCurrentGround
    /// decides whether a taller ground is within reach.
    /// </summary>
    public float Zsize = 0;
    /// <summary>
    /// Height above the current ground's surface, so it must be rebased whenever
    /// currentElevatedGround changes.
    /// </summary>
    public float height = 0;
    public bool largeCreature = false;

    /// <summary>
    /// Set in Start for breakable holdable objects; crates place their ground marker on the highest
    /// ground instead of the current one and keep their shadow material untouched.
    /// </summary>
    bool iAmCrate = false;
    public Transform shadowSprite;

    /// <summary>
    /// Recorded once in SetDependencies and restored by ResetSortingLayer when the underground
    /// marker order -5 is cleared.
    /// </summary>
    string originalSortingLayer;
    int originalSortingOrder;
    public bool silhouettedShadow = true;
    SpriteRenderer shadowRenderer;
    ElevatedGround crateGround;
    
    /// <summary>
    /// Surface height of the current ground at this object's position, or 0 with no ground; on
    /// sloped grounds this varies with position.
    /// </summary>
    public float currentGroundHeight
    {
        get
        {
            if(currentElevatedGround == null){
                return 0;
            }

            return currentElevatedGround.GetMyHeightAt(myTransform.position);
        }
    }

    /// <summary>
    /// Height above level 0, e.g. ground surface 2 and height 0.5 give 2.5.
    /// </summary>
    public float globalHeight
    {
        get
        {
            return currentGroundHeight + height;
        }
    }

    /// <summary>
    /// World point raised by globalHeight, e.g. position (3,4,0) with globalHeight 2.5 gives
    /// (3,6.5,0).
    /// </summary>
    public Vector3 GetCharacterFootPosition()
    {
        return myTransform.position + Vector3.up * (currentGroundHeight + height);
    }

    public Vector3 GetCharacterGroundPosition()
    {
        return myTransform.position + Vector3.up * currentGroundHeight;
    }
	

	// Use this for initialization
	public void Start () {

        // GetComponent is called twice; the first test short-circuits when the component is
        // absent.
        if (GetComponent<HoldableObject>() != null && GetComponent<HoldableObject>().breakable)
        {
            iAmCrate = true;
        }
    }
    protected Vector3 myPosition;
    protected Collider2D currentPlatformCollider;
    /// <summary>
    /// Reused result buffer for the non-allocating overlap queries; a query returns at most its
    /// length in colliders and drops the rest.
    /// </summary>
    public Collider2D[] currentGroundsList;
    [HideInInspector]
    public ElevatedGround groundWithBiggestHeightThisFrame;
    [HideInInspector]
    public bool climbingStairs;
    [HideInInspector]
    public bool climbingDownStairs;
    public BoxCollider2D myCollider;
    protected ElevatedGround currentAnalysedGround;
	/// <summary>
	/// Scratch threshold: the highest ground surface the object may step onto during the current
	/// scan.
	/// </summary>
	protected float currentGroundHeightForChecking = 0f;
    [HideInInspector]
    public float heightDelta;
    /// <summary>
    /// Shared loop index and scratch fields used by every overlap method, so none of these methods
    /// may be called from inside another's loop.
    /// </summary>
    protected int i;
    protected float i2;
    /// <summary>
    /// Caches whether a ScenarioDebris component exists, so GetComponent runs only once.
    /// </summary>
    bool checkedForScenarioDebris;
    bool isScenarioDebris;
    [HideInInspector]
    public bool stickToGround;

	public virtual void OnEnable()
    {
        // Same size rule as ResetGroundsList: a buffer shorter than 18 is replaced with 20 slots,
        // e.g. one assigned in the Inspector with 10.
        if (currentGroundsList == null || currentGroundsList.Length < 18)
        {
            currentGroundsList = new Collider2D[20];
        }
        SetDependencies();
    }


	public virtual void SetDependencies(){

        // Runs its body once; later calls do nothing because myTransform is already set.
        if (myTransform == null)
        {
            myTransform = this.transform;
            myGameObject = gameObject;

            if(objectSprite != null && objectSprite.GetComponent<SpriteRenderer>() != null)
            {
                mainSpriteRenderer = objectSprite.GetComponent<SpriteRenderer>();
            }
            // A SpriteRenderer on objectSprite's first child takes precedence over one on
            // objectSprite itself.
            if (objectSprite != null && objectSprite.transform.childCount > 0 && objectSprite.transform.GetChild(0).GetComponent<SpriteRenderer>() != null)
            {
                mainSpriteRenderer = objectSprite.transform.GetChild(0).GetComponent<SpriteRenderer>();
            }

            if (mySortingGroup == null)
            {
                mySortingGroup = GetComponent<SortingGroup>();
            }

            if (mySortingGroup != null)
            {
                // Captured before any sorting change so ResetSortingLayer can restore it.
                originalSortingLayer = mySortingGroup.sortingLayerName;
                originalSortingOrder = mySortingGroup.sortingOrder;
            }

            if (GetComponent<HoldableObject>() != null)
            {
                iAmHoldableObject = true;
            }
        }
    }



    public void SetEmptyParent()
    {
        // With a room controller the object joins the room geometry root instead of the scene
        // root.
        if (DungeonRoomController.instance != null)
        {
            myTransform.parent = DungeonRoomController.instance.roomGeometryParentParent;
        }
        else
        {
            myTransform.parent = null;
        }
    }
    
	/// <summary>
	/// Places this object where target is, on target's ground and height, and adopts its parent and
	/// sorting; stickToGround instead pins it flat onto the ground's sprite parent. Both objects
	/// are initialised first, because target's fields are read before anything else.
	/// </summary>
	public void CopyOtherObject(SortingObject target, bool stickToGround = false)
    {
        if (myTransform == null)
        {
            SetDependencies();
        }
        if (target.myTransform == null)
        {
            target.SetDependencies();
        }

		height = target.height;
        currentElevatedGround = target.currentElevatedGround;

        myTransform.position = target.myTransform.position;

        // The target's parent is kept only when the target stands on a ground; otherwise the
        // object goes to the room root or scene root.
        if (target.myTransform.parent != null){

            if (target.currentElevatedGround != null)
            {
                myTransform.parent = target.myTransform.parent;
            }
            else
            {
                SetEmptyParent();
            }
        } else{
            SetEmptyParent();

        }

		// Sorting is copied only when not sticking to the ground, because the stick branch sets
		// its own parent or layer.
		if (mySortingGroup != null && target.mySortingGroup != null && !stickToGround)
                                {
                                    mySortingGroup.sortingOrder = target.mySortingGroup.sortingOrder;
                                    mySortingGroup.sortingLayerName = target.mySortingGroup.sortingLayerName;
                                }

        // Unity's Vector3 equality is approximate, so a parent mirrored on x within float
        // tolerance makes the object mirrored locally too; any other parent scale gives scale one.
        if(myTransform.parent != null && myTransform.parent.lossyScale == new Vector3(-1f, 1f, 1f))
        {
            myTransform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            myTransform.localScale = Vector3.one;
        }

		// Sticking flattens the object: height 0 puts it on the ground's surface.
		if (stickToGround)
        {
            height = 0f;
			// Only solid ground can carry the object; a null ground, hole, deep water or spikes
			// leave the parent unchanged and only move the sorting group to the Ground layer.
			if (currentElevatedGround != null && !currentElevatedGround.hole && !currentElevatedGround.deepWater && !currentElevatedGround.spikes)
            {
                if (currentElevatedGround.GetComponent<GrandPlatform>() != null)
                {
                    myTransform.parent = currentElevatedGround.GetComponent<GrandPlatform>().topPlatform;
                }
                else



                    if (currentElevatedGround.spritesParent != null)
                {
					myTransform.parent = currentElevatedGround.spritesParent;
                }
			}
            else if (mySortingGroup != null)
            {
                mySortingGroup.sortingLayerName = "Ground";
            }
        }

		// Sprite offsets depend on the just-copied height and ground, so they are refreshed last.
		SetSpritesAtHeight();
    }

    public void ResetSortingLayer()
    {
        // Order -5 is the marker SetCharacterUnderground writes, so only an object in that state
        // is restored; any other sorting is left alone.
        if(mySortingGroup != null && mySortingGroup.sortingOrder == -5)
        {
            mySortingGroup.sortingLayerName = originalSortingLayer;
            mySortingGroup.sortingOrder = originalSortingOrder;
        }
    }

    public void SetCharacterUnderground(bool fallingIntoHole = false)
    {
        // Large creatures go underground only when falling into a hole.
        if (!fallingIntoHole && largeCreature)
        {
            return;
        }
        // Only order 0 is moved to the marker order -5, so a custom sorting order is never
        // overwritten and calling this twice changes nothing.
        if(mySortingGroup != null && mySortingGroup.sortingOrder == 0)
        {
            mySortingGroup.sortingLayerName = "Ground";
            mySortingGroup.sortingOrder = -5;
        }
    }

	public virtual void SetSpritesAtHeight()
    {

        if (shadowRenderer == null && shadowSprite != null)
        {
            shadowRenderer = shadowSprite.GetComponent<SpriteRenderer>();
        }

        // Sprite at ground surface plus height, marker at ground surface, e.g. ground 1 and height
        // 2 give offsets 3 and 1.
        objectSprite.localPosition = Vector3.up * (currentGroundHeight + height);
        groundObject.localPosition = Vector3.up * (currentGroundHeight);

        if (iAmCrate)
        {
            // Crates take the highest ground under them for the marker, or 0 when there is none.
            crateGround = Helpers.instance.HighestGround(transform.position);

			if (crateGround != null)
            {
				groundObject.localPosition = Vector3.up * crateGround.GetMyHeightAt(transform.position);
            }
            else
            {
                groundObject.localPosition = Vector3.up * 0f;
            }
        }


        // Negative Zsize marks a depression; only then can the object be sorted underground.
        if (currentElevatedGround != null && currentElevatedGround.Zsize < 0f)
        {
            // True when either the whole chain holds (below level 0, a generator with a hole
            // collider, and sprite under that collider's top plus 1) or BelowPlatform reports a
            // platform overhead.
            if (globalHeight < 0f && currentElevatedGround.myGroundGenerator != null && currentElevatedGround.myGroundGenerator.holeAddedGround != null && objectSprite.position.y < currentElevatedGround.myGroundGenerator.holeAddedGround.bounds.max.y + 1 || BelowPlatform())
            {
                // Falling into a hole passes true so large creatures are also sent underground; a
                // platform overhead uses the default, which large creatures ignore.
                if (!BelowPlatform())
                {
                    SetCharacterUnderground(true);

                }
                else
                {
                    SetCharacterUnderground();
                }

            }
            else
            {
                ResetSortingLayer();

            }
            // In a plain hole the shadow is hidden; deep water and lava keep it.
            if (currentElevatedGround.hole && shadowRenderer != null && !currentElevatedGround.deepWater && !currentElevatedGround.lava
                && shadowRenderer != null
               )
            {
                shadowRenderer.enabled = false;
            }
        } else
        {
            ResetSortingLayer();
            if (shadowRenderer != null && shadowRenderer != null)
            {
                shadowRenderer.enabled = true;

            }
        }
    }


    public bool InsideWall()
    {
        ResetGroundsList();

        // 256 is passed as the layer mask argument, so only colliders on layers in that mask are
        // returned.
        Physics2D.OverlapPointNonAlloc(myTransform.position,
                                   currentGroundsList, 256);
        // The whole buffer is scanned rather than the returned count, which is why
        // ResetGroundsList clears old entries first.
        for (i = 0; i < currentGroundsList.Length; i++)
        {
            currentPlatformCollider = currentGroundsList[i];
            if (currentPlatformCollider != null)
            {
                currentAnalysedGround = currentPlatformCollider.transform.transform.GetComponent<ElevatedGround>();

                // Strictly inside a wall's span, e.g. ground height 1 and Zsize 2: globalHeight 2
                // is inside, 1 and 3 are not.
                if (currentAnalysedGround != null && !currentAnalysedGround.slope &&  globalHeight < currentAnalysedGround.height + currentAnalysedGround.Zsize  && globalHeight > currentAnalysedGround.height)
                {
                    return true;
                }

            }
        }
        return false;

    }

    public bool PointInsideWall(Vector3 point)
    {
        ResetGroundsList();

        Physics2D.OverlapPointNonAlloc(point,
                                   currentGroundsList, 256);
        for (i = 0; i < currentGroundsList.Length; i++)
        {
            currentPlatformCollider = currentGroundsList[i];
            if (currentPlatformCollider != null)
            {
                currentAnalysedGround = currentPlatformCollider.transform.transform.GetComponent<ElevatedGround>();

                // Unlike InsideWall: crate platforms and grounds whose GetGlobalGroundPosition is
                // 0 are skipped, the bottom bound is inclusive, and the top has a 0.0001 margin,
                // so standing exactly on top is outside.
                if (currentAnalysedGround != null && !currentAnalysedGround.GetComponent<HoldableCratePlatform>() && currentAnalysedGround.GetGlobalGroundPosition() != 0f && !currentAnalysedGround.slope && globalHeight + 0.0001f < currentAnalysedGround.height + currentAnalysedGround.Zsize && globalHeight >= currentAnalysedGround.height)
                {
                    return true;
                }

            }
        }
        return false;

    }
    public bool PointInsideWall(Vector3 point, float pointHeight)
    {
        ResetGroundsList();

        Physics2D.OverlapPointNonAlloc(point,
                                   currentGroundsList, 256);
        for (i = 0; i < currentGroundsList.Length; i++)
        {
            currentPlatformCollider = currentGroundsList[i];
            if (currentPlatformCollider != null)
            {
                currentAnalysedGround = currentPlatformCollider.transform.transform.GetComponent<ElevatedGround>();

                // Same test as the other overload but with the given pointHeight instead of this
                // object's globalHeight.
                if (currentAnalysedGround != null && !currentAnalysedGround.GetComponent<HoldableCratePlatform>() && currentAnalysedGround.GetGlobalGroundPosition() != 0f && !currentAnalysedGround.slope && pointHeight + 0.0001f < currentAnalysedGround.height + currentAnalysedGround.Zsize && pointHeight >= currentAnalysedGround.height)
                {
                    return true;
                }

            }
        }
        return false;

    }

    public bool BelowPlatform()
    {
		if (myTransform == null)
        {
            SetDependencies();
        }
        ResetGroundsList();

		Physics2D.OverlapPointNonAlloc(myTransform.position,
									   currentGroundsList, 256);
        for (i = 0; i < currentGroundsList.Length; i++)
        {
            currentPlatformCollider = currentGroundsList[i];
            if (currentPlatformCollider != null)
            {
                currentAnalysedGround = currentPlatformCollider.transform.transform.GetComponent<ElevatedGround>();
                // A low, thin, solid platform whose height is between 0.1 and 4 above the object,
                // e.g. globalHeight 0 and ground height 2 gives true, ground height 5 gives false.
                if (currentAnalysedGround != null && !currentAnalysedGround.slope && !currentAnalysedGround.hole && !currentAnalysedGround.deepWater  && currentAnalysedGround.height > -3f && currentAnalysedGround.Zsize < 3f
                    && currentAnalysedGround.height - globalHeight < 4f && currentAnalysedGround.height - globalHeight > 0.1f)
                {
                    return true;
                }
            }
        }
        return false;

    }


	/// <summary>
	/// Finds the ground under the object, keeps globalHeight while switching to it, and reparents
	/// and sets z. forceOnBiggestGround takes the highest ground regardless of reach and zeroes
	/// height; reassignGround reparents even when the ground is unchanged.
	/// </summary>
	public void CheckCurrentGround(bool forceOnBiggestGround = false, bool deepSearch = false, bool reassignGround = false, bool forcePointCollision = false, bool ignoreHoles = false)
    {
		if (myTransform == null)
        {
            SetDependencies();
        }
		groundObject.eulerAngles = Vector3.zero;
		myPosition = myTransform.position;
        // z is rebuilt from zero each call and written back at the end, so it depends only on this
        // scan.
        myPosition.z = 0f;
        climbingDownStairs = false;
        climbingStairs = false;
        // Without a collider, or when forced, only the pivot point is tested; otherwise an area
        // 90% of the collider's size centred on the position.
        if(myCollider == null | forcePointCollision)
        {
			ResetGroundsList();

			Physics2D.OverlapPointNonAlloc(myTransform.position,
                                       currentGroundsList, 256);
        }
        else
        {
			ResetGroundsList();

			Physics2D.OverlapAreaNonAlloc(myTransform.position - myCollider.bounds.size * 0.45f,
                                          myTransform.position + myCollider.bounds.size * 0.45f, currentGroundsList, 256);
        }

        groundWithBiggestHeightThisFrame = null;
		for (i = 0; i < currentGroundsList.Length; i++)
        {
            if (currentGroundsList[i] != null)
            {

                currentPlatformCollider = currentGroundsList[i];

                currentAnalysedGround = currentPlatformCollider.transform.transform.GetComponent<ElevatedGround>();

                if (currentAnalysedGround != null)
                {

                    if (!ignoreHoles || !currentAnalysedGround.hole)
                    {
						if (!largeCreature || !currentAnalysedGround.ignoredByLargeMonsters)
                        {
							if (currentAnalysedGround != null){

							    // Objects can step up by at most 0.45, e.g. globalHeight 1 accepts
							    // surfaces up to 1.45.
							    currentGroundHeightForChecking = currentGroundHeight + height + 0.45f;
                                if (forceOnBiggestGround)
                                {
                                    // Every ground counts as reachable, so the highest one wins.
                                    currentGroundHeightForChecking = 99999f;
                                }
								if (currentAnalysedGround.slope)
                                {
                                    // Slopes are only considered while the position lies strictly
                                    // inside the slope collider's x range.
                                    if (transform.position.x > currentAnalysedGround.myCollider.bounds.min.x && transform.position.x < currentAnalysedGround.myCollider.bounds.max.x)
                                    {

                                        // A slope within 0.5 of the object's height, or of its
                                        // current ground's surface, wins at once; the break skips
                                        // all remaining colliders.
                                        if (Mathf.Abs(currentAnalysedGround.GetMyHeightAt (myTransform.position) - (globalHeight)) < 0.5f || currentElevatedGround != null && Mathf.Abs(currentAnalysedGround.GetMyHeightAt(myTransform.position) - (currentElevatedGround.GetMyHeightAt(myTransform.position))) < 0.5f ) {
                                            // An object with no ground that is moving down and
                                            // just above the slope lands on it with height 0.
                                            if (currentElevatedGround == null && heightDelta < 0f && globalHeight < currentAnalysedGround.GetMyHeightAt(myTransform.position) + 0.5f)
                                            {
                                                currentElevatedGround = currentAnalysedGround;
                                                height = 0f;
                                            }
                                            myPosition.z = 0f;
                                            groundWithBiggestHeightThisFrame = currentAnalysedGround;
                                            break;
                                        }
                                        

                                    }
                                    // A slope that was not taken still clamps negative height to
                                    // 0.
                                    if (height < 0f)
                                    {
                                        height = 0f;
                                    }
                                        
                                }

                                // Reachable grounds compete for the highest surface; ties go to
                                // the later collider, except movable grounds, which must be
                                // strictly higher.
                                if (currentAnalysedGround.GetMyHeightAt(myTransform.position) <= currentGroundHeightForChecking)
                                {
                                    {
                                        // Excludes walls marked infinite, grounds belonging to
                                        // this object or its children, grounds flagged to be
                                        // ignored, and grounds ignored by large monsters when this
                                        // is a large creature.
                                        if ((groundWithBiggestHeightThisFrame == null || currentAnalysedGround.GetMyHeightAt(myTransform.position) >= groundWithBiggestHeightThisFrame.GetMyHeightAt(myTransform.position))
                                            && (!currentAnalysedGround.infinityWall && !IsMyself(currentAnalysedGround) && !IsMyChild(currentAnalysedGround, deepSearch) && !currentAnalysedGround.ignoreWhenCheckingGround)
                                            && (!currentAnalysedGround.movableGround || groundWithBiggestHeightThisFrame == null || currentAnalysedGround.GetMyHeightAt(myTransform.position) > groundWithBiggestHeightThisFrame.GetMyHeightAt(myTransform.position))
                                            && (currentAnalysedGround.ignoredByLargeMonsters && !largeCreature || !currentAnalysedGround.ignoredByLargeMonsters)
                                           )
                                        {
                                            {
                                                groundWithBiggestHeightThisFrame = currentAnalysedGround;
                                                // z -1.5 for raised or pushable grounds, 0 for level
                                                // or sunken ones.
                                                if (groundWithBiggestHeightThisFrame.height > 0)
                                                {
                                                    myPosition.z = -1.5f;
                                                }
                                                else
                                                if (groundWithBiggestHeightThisFrame.Zsize < 0)
                                                {

                                                    myPosition.z = 0f;
                                                }
                                                else
                                                if (groundWithBiggestHeightThisFrame.pushable)
                                                {
                                                    myPosition.z = -1.5f;
                                                }
                                                else
                                                {
                                                    myPosition.z = 0f;
                                                }


                                            }
                                        }
                                    }
                                }
								else
                				{
                                    // A tall ground (height over 3) less than 4 above the reach
                                    // height plus Zsize sets z to 1.125.
                                    if (currentGroundHeightForChecking > 1f && currentAnalysedGround.height > 3 && currentAnalysedGround.height - (currentGroundHeightForChecking + Zsize) < 4 && !IsMyChild(currentAnalysedGround, deepSearch) && !IsMyself(currentAnalysedGround))
                                        {
                                            myPosition.z = 1.125f;
                                        }
                                    // When the object's top reaches an unreachable ground's base
                                    // while below it, a positive heightDelta is cleared.
                                    if (currentGroundHeightForChecking + Zsize >= currentAnalysedGround.height)
                                    {
                                        if (heightDelta > 0f && currentGroundHeight < currentAnalysedGround.height)
                                        {
                                            heightDelta = 0f;
                                        }
                                    }
                				}
                            }
                        }
                    }
                }
            }
        }

        // Reassigns when the chosen ground changed, when forced, or when the object lost its
        // parent while still holding a ground.
        if (currentElevatedGround != groundWithBiggestHeightThisFrame || reassignGround || (myTransform.parent == null && currentElevatedGround != null))
        {
            if (groundWithBiggestHeightThisFrame == null)
            {
                // Must run before the ground is cleared: currentGroundHeight still reads the old
                // surface, so with no ground height becomes absolute, e.g. surface 2 and height 1
                // give height 3.
                height += currentGroundHeight;
                myTransform.parent = null;

                currentElevatedGround = null;
            }
            else
            {

                if (stickToGround)
                {
                    if (groundWithBiggestHeightThisFrame.GetComponent<GrandPlatform>() != null)
                    {
                        myTransform.parent = groundWithBiggestHeightThisFrame.GetComponent<GrandPlatform>().topPlatform;

                    }
                    else
                    if (groundWithBiggestHeightThisFrame.spritesParent != null)
                    {
                        myTransform.parent = groundWithBiggestHeightThisFrame.spritesParent;

                    }
                }
                else
                {
                    if (groundWithBiggestHeightThisFrame.myTransform == null)
                    {
                        groundWithBiggestHeightThisFrame.SetDependencies();
                    }


                    // An airborne object over a movable ground stays unparented so the ground does
                    // not carry it.
                    if (height > 0f && groundWithBiggestHeightThisFrame.movableGround)
                    {
                        myTransform.parent = null;
                    }
                    else
                    {
                        myTransform.parent = groundWithBiggestHeightThisFrame.myTransform;

                    }
                }


                // Rebases height to the new surface keeping globalHeight, e.g. old surface 1 plus
                // height 2 onto surface 2.5 gives height 0.5.
                height = currentGroundHeight + height - groundWithBiggestHeightThisFrame.GetMyHeightAt(myTransform.position);
                currentElevatedGround = groundWithBiggestHeightThisFrame;


                if (forceOnBiggestGround)
                {
                    height = 0f;
                }
            }
        }

        // Over deep water (not lava) the shadow uses the reflection material; otherwise non-crate
        // objects get the silhouetted or default material.
        if (currentElevatedGround != null && currentElevatedGround.deepWater && !currentElevatedGround.lava && shadowSprite != null)
        {
            if (shadowRenderer == null)
            {
                shadowRenderer = shadowSprite.GetComponent<SpriteRenderer>();
            }

            // Comparing shaders first avoids reassigning the same material on every call.
            if (shadowRenderer != null && shadowRenderer.sharedMaterial.shader != Lists.instance.reflexMaterial.shader)
            {
                shadowRenderer.sharedMaterial = Lists.instance.reflexMaterial;
            }
        } else
            if(shadowSprite != null && !iAmCrate)
        {
            if (shadowRenderer == null)
            {
                shadowRenderer = shadowSprite.GetComponent<SpriteRenderer>();
            }
            if(shadowRenderer != null)
            {

                if (!checkedForScenarioDebris)
                {
                    isScenarioDebris = GetComponent<ScenarioDebris>() != null;
                    checkedForScenarioDebris = true;
                }
                if (isScenarioDebris)
                {
                    // Debris always gets the default shadow material, overriding the Inspector
                    // setting.
                    silhouettedShadow = false;
                }

                if (silhouettedShadow)
                {
                    if (shadowRenderer.sharedMaterial.shader != Lists.instance.silhouettedSpriteMaterial.shader)
                    {
                        shadowRenderer.sharedMaterial = Lists.instance.silhouettedSpriteMaterial;
                    }
                }
                else if (shadowRenderer.sharedMaterial.shader != Lists.instance.defaultSpriteMaterial.shader)
                {
                    shadowRenderer.sharedMaterial = Lists.instance.defaultSpriteMaterial;
                }
            }
        }
		// Writes the rebuilt position with z from the scan, after reparenting.
		myTransform.position = myPosition;


    }

    protected bool iAmHoldableObject;
    
    


    /// <summary>
    /// True when the ground's pushable physics stands on this object; with deepSearch also when the
    /// ground is this object's child or grandchild.
    /// </summary>
    public bool IsMyChild(ElevatedGround targetGround, bool deepSearch = false)
    {
        if (targetGround.myPushablePhysics != null && targetGround.myPushablePhysics.currentElevatedGround != null &&
            targetGround.myPushablePhysics.currentElevatedGround.myTransform == myTransform)
        {
            return true;
        }

        if (deepSearch)
        {
            if (targetGround.transform.parent != null && targetGround.transform.parent == myTransform)
            {
                return true;
            }
            if (targetGround.transform.parent != null && targetGround.transform.parent.parent != null &&
                targetGround.transform.parent.parent == myTransform)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first two checks read the shared currentAnalysedGround, which in CheckCurrentGround is
    /// the same ground passed in; the crate check uses targetGround.
    /// </summary>
    public bool IsMyself(ElevatedGround targetGround)
    {
        if (currentAnalysedGround.myTransform == myTransform)
        {
            return true;

        }
        if (currentAnalysedGround.transform.parent == myTransform)
        {
            return true;

        }

        // A holdable crate's own platform counts as itself, so the crate is never grounded on it.
        if (iAmHoldableObject && targetGround.GetComponent<HoldableCratePlatform>() != null &&
            targetGround.GetComponent<HoldableCratePlatform>().myCrate == GetComponent<HoldableObject>())
        {
            return true;
        }

        return false;
    }

    int groundsIndex;
    /// <summary>
    /// Clears every slot so the full-buffer scans read no colliders left over from a previous
    /// query; a buffer shorter than 18 is replaced with 20 empty slots.
    /// </summary>
    public void ResetGroundsList()
    {
        if (currentGroundsList == null || currentGroundsList.Length < 18)
        {
            currentGroundsList = new Collider2D[20];
        }
        else
            for (groundsIndex = 0; groundsIndex < currentGroundsList.Length; groundsIndex++)
            {
                currentGroundsList[groundsIndex] = null;
            }
    }


}
