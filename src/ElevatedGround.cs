using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ElevatedGround : MonoBehaviour
{
	
	/// <summary>
	/// How high is this tile. Leave to 0 if it's low ground
	/// </summary>
	public float height;
	
	/// <summary>
	/// How far away the ground stops. The higher the number the further away characters will stop walking. Default value is 0
	/// </summary>
	public float Zsize = 0;
	/// <summary>
	/// Reference to transform component
	/// </summary>
	[HideInInspector]
	public Transform myTransform;
	
	public Transform spritesParent;

	/// <summary>
	/// Reference to this ground box collider
	/// </summary>
	[HideInInspector]
	public BoxCollider2D myCollider;
	
	/// <summary>
	/// Faces of this Ground that a character can't grab with a hookshot
	/// </summary>
	public AxisDirections[] ignoreHookshotFaces;

	/// <summary>
	/// Set to true if this platform is moving.
	/// </summary>
	public bool movableGround;
	/// <summary>
	/// Set to true to never play the default sword bounce sfx
	/// </summary>
	public bool dontBounceSword = false;
	
	/// <summary>
	/// Set it to true if it's a ramp.
	/// </summary>
	public bool slope;
	/// <summary>
	/// Set it to true if this block is a hole.
	/// </summary>
	public bool hole;

	public bool deepWater;
	public bool lava;
	public bool spikes;
	public bool infinityWall;
	public bool fireWall;
	public bool ignoredByMissile;
	public bool ignoredByProjectiles;
	[HideInInspector]
	public float infinityWallSize;
	/// <summary>
	/// Set to true if this is a type of platform you can step over easly
	/// </summary>
	public bool steps;
	public bool impossibleToGrab;
	/// <summary>
	/// Set the slope direction to positive to make the ramp block correctly from top to bottom. (The same as on GM);
	/// </summary>
	public AxisDirections slopeDirection;
	public bool ignoredByLargeMonsters;
	public bool hookshotWontBeParented;
	public float slopeHeightVertical;
	//This is used to ignore some specific wall sizes that the hookshot gets near to
	public float ignoreHookshotAfter;

	[HideInInspector]
	public Vector3 pushForce;

	[HideInInspector]
	public bool pushable;
	[HideInInspector]
	public PushableObject myPushablePhysics;

	public bool ignoreWhenCheckingGround = false;
	[HideInInspector]
	public ElevatedGroundGenerator myGroundGenerator = null;
	
	public delegate void LandingDelegate(TopdownPhysics target);
	public bool dontChangeMaxHookshotHeightAutomatically = false;
	public LandingDelegate landedOnMeDelegate;
	
	public bool deparentCeilingIfInfinityWall = true;
	private bool resizeInfinityWalls = false;
	private float playerTraversalPercentage;
	private bool slopeFlipped;
	private bool platformHidden;
	private float shownScaleX;
	private Material groundMaterial;
	private Material wallMaterial;

	void OnEnable()
	{
		
		SetDependencies();
		StartCoroutine("CheckInfinityWallBlock");
		
		// Any scale other than 1 or a plain horizontal mirror keeps a hookshot from being parented
		// here, so a stretched tile does not distort the attached object.
		if(transform.localScale != new Vector3(1, 1, 1) && transform.localScale != new Vector3(-1, 1, 1))
		{
			hookshotWontBeParented = true;
		}
		
		// An infinity wall keeps its real depth in infinityWallSize and makes Zsize 9999 so
		// nothing can climb over it. The zero check stops a second enable from overwriting the
		// saved depth with 9999.
		if(infinityWall && infinityWallSize == 0)
		{
			infinityWallSize = Zsize;
			Zsize = 9999;
		}
		
		if(infinityWall && GetComponent<ElevatedGroundGenerator>() != null && !dontChangeMaxHookshotHeightAutomatically)
			ignoreHookshotAfter = GetComponent<ElevatedGroundGenerator>().sizeZ + GetComponent<ElevatedGroundGenerator>().height;
		
		if(Zsize > 20 && ignoreHookshotAfter == 0 && !dontChangeMaxHookshotHeightAutomatically && gameObject.name.Contains("Barricade"))
		{
			GetComponent<ElevatedGround>().ignoreHookshotAfter = 2;
		}
		if(gameObject.name.Contains("Spike"))
		{
			deepWater = false;
			hole = false;
			spikes = true;
		}
		
		if(deepWater && myGroundGenerator != null && myGroundGenerator.holeObjectsParent.transform.GetChild(0).name == "HoleAddedGroundParent")
		{
			// Child world positions are saved first because moving the parent would otherwise drag
			// every child along with it.
			Transform holeAddedparent = myGroundGenerator.holeObjectsParent.transform.GetChild(0);
			Vector3[] childsPos = new Vector3[holeAddedparent.childCount];
			for(int i = 0; i < childsPos.Length; i++)
			{
				childsPos[i] = holeAddedparent.GetChild(i).position;
			}
			// Move the parent to the ground sprite's bottom edge, keeping each child's world
			// position, so only the parent's sort anchor shifts.
			holeAddedparent.transform.position = new Vector3(holeAddedparent.transform.position.x, myGroundGenerator.groundSprite.bounds.min.y, 0);
			holeAddedparent.transform.GetComponent<SortingGroup>().sortingLayerName = "Ground";
			holeAddedparent.transform.GetComponent<SortingGroup>().sortingOrder = -2;
			for(int i = 0; i < childsPos.Length; i++)
			{
				holeAddedparent.GetChild(i).position = childsPos[i];
			}
		}
		
	}
	/// <summary>
	/// Detaches child sorting objects from this Ground
	/// </summary>
	public void ClearChildObjects()
	{
		List<Transform> parents = new List<Transform>();
		for(int i = 0; i < transform.childCount; i++)
		{
			// Hookshot auto-aim targets stay attached, so they keep following this Ground.
			if(transform.GetChild(i).GetComponent<SortingObject>() != null && transform.GetChild(i).GetComponent<HookshotAutoAimTarget>() == null)
			{
				parents.Add(transform.GetChild(i));
			}
		}
		if(spritesParent != null)
		{
			for(int i = 0; i < spritesParent.childCount; i++)
			{
				if(spritesParent.GetChild(i).GetComponent<SortingObject>() != null)
				{
					parents.Add(spritesParent.GetChild(i));
					// Sprite children are hidden before they are detached.
					spritesParent.GetChild(i).gameObject.SetActive(false);
				}
				
			}
		} 
		
		   
		// Detaching is done after collecting all children, because unparenting during the loop
		// would shift the child indices.
		foreach(Transform parent in parents)
		{
			parent.transform.parent = null;
		}

		
	}
	// Use this for initialization
	IEnumerator Start ()
	{
		yield return gameTime.WaitForSeconds(0.1f);
		// Waits so other components can set their flags first. A flat infinity wall then sits 3
		// below ground, and its top becomes Zsize minus 3.
		if(height == 0 && !movableGround && !slope && !hole && !deepWater && !lava && infinityWall)
		{
			height = -3f;
		}
		
		yield return gameTime.WaitForSeconds(0.5f);
		if(GetComponent<ElevatedGroundGenerator>() != null && infinityWall && deparentCeilingIfInfinityWall)
		{
			GetComponent<ElevatedGroundGenerator>().groundSprite.transform.parent = null;
			GetComponent<ElevatedGroundGenerator>().groundSprite.sortingLayerName = "Default";
			GetComponent<ElevatedGroundGenerator>().groundSprite.sortingOrder = 15;
		}
		if(GetComponent<ElevatedGroundGenerator>() != null && GetComponent<ElevatedGroundGenerator>().deparentWallSpriteAsBG)
		{
			spritesParent.GetComponent<SortingGroup>().sortingLayerName = "Default";
			spritesParent.GetComponent<SortingGroup>().sortingOrder = 0;
			GetComponent<ElevatedGroundGenerator>().wallSprite.transform.parent = null;
			GetComponent<ElevatedGroundGenerator>().wallSprite.GetComponent<SpriteRenderer>().sortingLayerName = "Ground";
			GetComponent<ElevatedGroundGenerator>().wallSprite.GetComponent<SpriteRenderer>().sortingOrder = -20;
		}

	}

	private IEnumerator CheckInfinityWallBlock()
	{
		yield return new WaitForSeconds(0.2f);
		// Left and right ramps swap when the player's room is flipped. This runs after a delay,
		// and a later enable runs it again, so the swap is only applied once.
		if(!slopeFlipped && slopeDirection == AxisDirections.LEFT && PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			slopeDirection = AxisDirections.RIGHT;
			slopeFlipped = true;
		} else if(!slopeFlipped && slopeDirection == AxisDirections.RIGHT && PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			slopeDirection = AxisDirections.LEFT;
			slopeFlipped = true;
		}
		if(infinityWall && height == 0 && resizeInfinityWalls)
		{
			Bounds myBounds = myCollider.bounds;
			// Probes just below the top edge of the collider (0.49 of its height above the
			// centre), using layer mask 256.
			foreach (Collider2D col in Physics2D.OverlapPointAll(myBounds.center + Vector3.up * (myCollider.size.y*0.49f), 256))
			{
				ElevatedGround ele = col.GetComponent<ElevatedGround>();
				if(ele != null && ele != this && ele.infinityWall == false && ele.height == 0 && ele.Zsize > 0)
				{
					// Shrinks the wall by the depth of the flat ground it overlaps. Moving the
					// offset by half that amount keeps the bottom edge in place.
					myCollider.size -= Vector2.up * ele.Zsize;
					myCollider.offset -= Vector2.up * ele.Zsize * 0.5f;
				}
			}
		}
	}
	
	public void SetDependencies()
	{
		myTransform = transform;
		myPushablePhysics = GetComponent<PushableObject>();
		myGroundGenerator = GetComponent<ElevatedGroundGenerator>();
		if(myCollider == null)
			myCollider = GetComponent<BoxCollider2D>();
	}

	/// <summary>
	/// Gets the global Z position of this Ground.
	/// </summary>
	/// <returns>The global position.</returns>
	public float GetMyHeightAt(Vector3 characterPosition)
	{
		// Without a slope, the height is the same anywhere on the tile.
		if(!slope)
		{
			return height + Zsize;
		} else
		{
			if(myCollider == null)
				myCollider = GetComponent<BoxCollider2D>();
			if(slopeDirection == AxisDirections.RIGHT)
			{
				// Height rises one unit per unit of x from the collider's left edge, clamped to
				// the box width. Example: base 2, width 3, character 1.5 past the left edge gives
				// 3.5.
				return Mathf.Clamp(GetGlobalGroundPosition() + (characterPosition.x - myCollider.bounds.min.x), GetGlobalGroundPosition(), GetGlobalGroundPosition() + myCollider.size.x);
			} else if(slopeDirection == AxisDirections.LEFT)
			{
				// Mirror of the right ramp: height climbs toward the left edge. The clamp keeps
				// characters outside the box at the base or at the top.
				return Mathf.Clamp(GetGlobalGroundPosition() + (myCollider.bounds.max.x - characterPosition.x), GetGlobalGroundPosition(), GetGlobalGroundPosition() + myCollider.size.x);
			} else
			{
				return GetGlobalGroundPosition();
			}
		}
	}
	
	
	public float GetGlobalGroundPosition()
	{
		return height + Zsize;
	}

	public void DisappearPlatform()
	{
		if(GetComponent<ElevatedGroundGenerator>() == null)
			return;
		SpriteRenderer sprite = GetComponent<ElevatedGroundGenerator>().groundSprite;
		SpriteRenderer wallsprite = GetComponent<ElevatedGroundGenerator>().wallSprite;
		if(!platformHidden)
		{
			platformHidden = true;
			shownScaleX = myTransform.localScale.x;
			groundMaterial = sprite.sharedMaterial;
			wallMaterial = wallsprite.sharedMaterial;
		}
		GetComponent<ElevatedGroundGenerator>().wallDegrade.enabled = false;
			
		AudioController.Play(GlobalGameManager.instance.gameSounds.energySound, 1f, 1);
		sprite.material = PseudoSingleton<Lists>.instance.flashMaterial;
		wallsprite.material = PseudoSingleton<Lists>.instance.flashMaterial;
		myCollider.enabled = false;
		
		// The collider is turned off first, so characters stop standing on the platform before the
		// shrink finishes. This tween does not call SetUpdate, so it follows the scaled time
		// scale.
		myTransform.DOScaleX(0, 0.5f).SetEase(Ease.InBack);
	}
	
	public void PlatformAppear()
	{
		gameObject.SetActive(true);
		if(GetComponent<ElevatedGroundGenerator>() == null)
			return;
		// The object is reactivated first, so the references are fetched again before use.
		SetDependencies();
		SpriteRenderer sprite = GetComponent<ElevatedGroundGenerator>().groundSprite;
		SpriteRenderer wallsprite = GetComponent<ElevatedGroundGenerator>().wallSprite;
		SpriteRenderer Wallwalk = GetComponent<ElevatedGroundGenerator>().wallDegrade;
		if(platformHidden)
		{
			platformHidden = false;
			myTransform.DOKill();
			myTransform.localScale = new Vector3(shownScaleX, myTransform.localScale.y, myTransform.localScale.z);
			sprite.sharedMaterial = groundMaterial;
			wallsprite.sharedMaterial = wallMaterial;
			Wallwalk.enabled = true;
		}
		// The wall gradient's colour is stored before its alpha is cleared, so the fade restores
		// the designed tint.
		Color walkColor = GetComponent<ElevatedGroundGenerator>().wallDegrade.color;
	
		sprite.color = new Color(1,1,1,0);
		wallsprite.color = new Color(1,1,1,0);
		Wallwalk.color = new Color(Wallwalk.color.r, Wallwalk.color.g, Wallwalk.color.b, 0);
		// SetUpdate(true) keeps the fade-in running while the time scale is 0.
		sprite.DOColor(Color.white, 0.75f).SetUpdate(true);
		wallsprite.DOColor(Color.white, 0.75f).SetUpdate(true);
		Wallwalk.DOColor(walkColor, 0.75f).SetUpdate(true);
		
		
		// The collider comes back at once; it does not wait for the fade to finish.
		myCollider.enabled = true;
	

		
	}
}
