/*
 * Builds and lays out one tile-based block as a raised platform, an infinity wall or a sunken
 * hole, from its footprint (sizeX by sizeY), wall height sizeZ and vertical offset height.
 * ApplyWallSize is the central pass: it normalises those values, sizes the sprites, collider and
 * hole colliders, then probes nearby blocks with PlatformDetected to decide which shadow pieces to
 * enable and how to size them. PlatformDetected stores the block it found in the detected* fields,
 * and the shadow methods read those fields, so each one must run right after a true probe. Probing
 * also re-runs ApplyWallSize on the neighbour, and the editorTime stamp keeps that recursion to
 * one pass per block per stamp. Skins come from the current area description through LoadAreaSkin
 * and are applied by ApplyWallSkin.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class ElevatedGroundGenerator : MonoBehaviour
{
	#region VARIABLES

	/// <summary>
	/// Picks the edge or corner that ApplyWallAnchors keeps fixed in place when the footprint is
	/// resized.
	/// </summary>
	[HideInInspector]public AxisDirections anchor;
	/// <summary>
	/// The skin fields are filled by LoadAreaSkin and copied onto the renderers by ApplyWallSkin.
	/// </summary>
	[HideInInspector]public Sprite wallSkin;
	[HideInInspector]public Sprite groundSkin;
	[HideInInspector]public Sprite contourSkin;
	[HideInInspector]public Sprite infinityWallSkin;
	[HideInInspector]public Sprite holeWallSkin;
	[HideInInspector]public Sprite holeSkin;

	/// <summary>
	/// sizeX and sizeY are the top footprint, sizeZ is the wall height and height lifts the whole
	/// block; a negative sizeZ selects the hole layout in ApplyWallSize.
	/// </summary>
	public int sizeX;
	public int sizeY;
	public int sizeZ;
	public int height;

	public bool deparentWallSpriteAsBG;
	public SpriteRenderer wallDegrade;
	public SpriteRenderer wallSprite;
	public SpriteRenderer groundSprite;
	public SpriteRenderer countourSprite;
	public Transform spritesParent;
	public Transform shadow;
	public Transform projectedShadowsParent;
	public Transform projectedShadowL;
	public Transform projectedShadowR;
	public Transform projectedShadowB;
	public Transform groundShadowN;
	public Transform groundShadowL;
	public Transform groundShadowR;
	public Transform silhouetteRenderer;

	/// <summary>
	/// Cached by GetDependencies from the assigned sprites; they stay null until it runs.
	/// </summary>
	private Transform wallTransform;
	private Transform groundTransform;
	private Transform countourTransform;

	[HideInInspector]public BoxCollider2D myCollider;
	[HideInInspector]public ElevatedGround myElevatedGround;

	public GameObject holeObjectsParent;
	public Transform holeWall;
	public BoxCollider2D holeColliderR;
	public BoxCollider2D holeColliderL;
	public BoxCollider2D holeColliderN;
	public BoxCollider2D holeColliderS;
	public Transform holeAddedGroundParent;

	/// <summary>
	/// The SortingGroup on spritesParent, fetched lazily in ApplyWallSize.
	/// </summary>
	SortingGroup platformsSortingGroup;

	//game engine variables
	[HideInInspector]public bool infinityWall = false;
	[HideInInspector]public bool hole = false;
	public bool deepWater = false;
	public Transform deepWaterShader;

	public SpriteRenderer holeAddedGround;
	/// <summary>
	/// Shared stamp: ApplyWallSize does work only when lastUpdateTime differs from it, so bumping
	/// editorTime lets every block refresh once.
	/// </summary>
	public static int editorTime;
	public int lastUpdateTime;
	private float lastUpdateTimeGameplay;
	 
	public SpriteRenderer reflex;
	public BoxCollider2D iceTrigger;

	#endregion

	#region VARIABLES PSEUDO RAYCAST
	public bool applyAreaSkin = true;
	/// <summary>
	/// Results of the latest PlatformDetected probe; the shadow methods read the generator found
	/// there.
	/// </summary>
	private Collider2D detectedPlatform;
	private ElevatedGround detectedElevatedGround;
	private ElevatedGroundGenerator detectedElevatedGroundGenerator;

	#endregion

	#region METHODS

	/// <summary>
	/// Skin is applied before size, so ApplyWallSkin sees sizeZ and infinityWall before
	/// ApplyWallSize clamps them.
	/// </summary>
	public void ApplyWallSettings() {
		ApplyWallSkin();
		ApplyWallSize();
	}

	#region StartShadowStuff

	/// <summary>
	/// The area skin loads only when applyAreaSkin or hole is set; shadow sprites are refreshed in
	/// every case.
	/// </summary>
	public void Start () {
		if(applyAreaSkin || hole) {
			LoadAreaSkin();
		}

		ApplyShadowSkin();
	}

	public void ApplyShadowSkin() {
		// MapManager.instance is read below without its own check, so this guard is the only gate.
		if(DungeonRoomController.instance == null) {
			return;

		}
		// Only active pieces get the area sprites; inactive ones keep their old sprite until the
		// next call.
		if(wallDegrade.gameObject.activeInHierarchy) {
			wallDegrade.sprite = MapManager.instance.currentAreaDescription.areaDegrade;
			wallDegrade.sortingOrder = -4;
		}

		if(shadow.gameObject.activeInHierarchy) {
			shadow.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(projectedShadowL.gameObject.activeInHierarchy) {
			projectedShadowL.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(projectedShadowR.gameObject.activeInHierarchy) {
			projectedShadowR.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(projectedShadowB.gameObject.activeInHierarchy) {
			projectedShadowB.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(groundShadowN.gameObject.activeInHierarchy) {
			groundShadowN.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(groundShadowL.gameObject.activeInHierarchy) {
			groundShadowL.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(groundShadowR.gameObject.activeInHierarchy) {
			groundShadowR.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
		}

		if(silhouetteRenderer.gameObject.activeInHierarchy) {
			silhouetteRenderer.GetComponent<SpriteRenderer>().sprite = MapManager.instance.currentAreaDescription.areaWhite;
			silhouetteRenderer.GetComponent<SpriteRenderer>().color = new Color32(255,255,255,1);
			silhouetteRenderer.GetComponent<SpriteRenderer>().sortingOrder = -5;
		}
	}
	#endregion

	public void LoadAreaSkin() {
		// Resolved before the MapManager check, so holeAddedGround is set even when no area is
		// loaded.
		holeAddedGround = holeAddedGroundParent.GetChild(0).GetComponent<SpriteRenderer>();

		if(MapManager.instance == null) {
			return;
		}

		// Wall and contour take index 0 and ground takes index 1, so groundTextures needs at least
		// two entries.
		wallSkin = MapManager.instance.currentAreaDescription.wallTextures[0];
		groundSkin = MapManager.instance.currentAreaDescription.groundTextures[1];
		contourSkin = MapManager.instance.currentAreaDescription.countourTextures[0];
		holeSkin = MapManager.instance.currentAreaDescription.holeTexture;
		infinityWallSkin = MapManager.instance.currentAreaDescription.ceiling;
		holeWallSkin = MapManager.instance.currentAreaDescription.holeWallTexture;

		ApplyWallSkin();
	}

	/// <summary>
	/// Same as the other overload, but it takes the area directly and also puts groundTextures[0]
	/// on the hole's added ground.
	/// </summary>
	public void LoadAreaSkin(AreaDescription currentAreaDescription) {
		wallSkin = currentAreaDescription.wallTextures[0];
		groundSkin = currentAreaDescription.groundTextures[1];
		contourSkin = currentAreaDescription.countourTextures[0];
		holeSkin = currentAreaDescription.holeTexture;
		infinityWallSkin = currentAreaDescription.ceiling;
		holeWallSkin = currentAreaDescription.holeWallTexture;
		holeAddedGroundParent.GetChild(0).GetComponent<SpriteRenderer>().sprite = currentAreaDescription.groundTextures[0];

		ApplyWallSkin();
	}

	//this function gets called on Editor as a PSEUDO-UPDATE
	public void ApplyWallSize (bool dontUpdateHoleAddedGround = false) {
		// Runs at most once per editorTime value; this ends the loop where a neighbour probed in
		// PlatformDetected probes this block back.
		if(lastUpdateTime == editorTime) {
			return;
		}

		lastUpdateTime = editorTime;

		if(myElevatedGround == null) {
			GetDependencies();
		}

		//if infinityWall or hole, change bools and set correct sizes
		if(infinityWall) {
			// Infinity wall wins over hole when both flags are set, and an infinity wall is at
			// least one unit tall.
			hole = false;
			if(sizeZ < 1) {
				sizeZ = 1;
			}
		}

		if(hole) {
			infinityWall = false;
		}

		// After these steps sizeZ is either negative (hole) or at least 1, and a hole cannot be
		// lifted above zero.
		if(sizeZ < 0 && height > 0) {
			height = 0;
		}
		if(sizeZ == 0) {
			sizeZ = 1;
		}


		// Size rules above still apply even when the renderers are missing.
		if(groundSprite == null || wallSprite == null) {
			return;
		}


		// In deep water the ground sprite was shortened by 1 at the end of the previous pass, so 1
		// is added back to compare against the real sizeY. Example: sizeY 4, sprite left at 3,
		// restored to 4, so an unchanged size does not move the block.
		Vector2 previousWallsize = new Vector2(groundSprite.size.x, groundSprite.size.y);
		if(deepWater) {
			previousWallsize.y ++;
		}
		ApplyWallAnchors(previousWallsize, new Vector2(sizeX, sizeY));


		// The collider covers only the top footprint and is centred on the object.
		myCollider.size = Vector2.right * sizeX + Vector2.up * sizeY;
		myCollider.offset = Vector2.zero;

		if(deepWater) {
			if(deepWaterShader != null) {
				deepWaterShader.gameObject.SetActive(true);
				// The shader is inset by 0.2 in x and 1.2 in y from the collider.
				deepWaterShader.transform.localScale = new Vector3(myCollider.size.x - 0.2f, myCollider.size.y - 1.2f, 1f);
				deepWaterShader.transform.localPosition = new Vector3(0f, -0.5f, 55f);
			}
		}else {
			if(deepWaterShader != null) {
				deepWaterShader.gameObject.SetActive(false);
			}
			
		}

		groundSprite.size = Vector2.right * sizeX + Vector2.up * sizeY;
		countourSprite.size = groundSprite.size;
		wallSprite.size = Vector2.right * sizeX + Vector2.up * sizeZ;

		// Also refreshes the transforms when myElevatedGround was cached but the transforms were
		// not.
		if(groundTransform == null) {
			GetDependencies();
		}

		// With spritesParent raised by sizeY/2, the ground centre lands at sizeZ + height and the
		// wall top meets the ground's bottom edge. Example: sizeY 4, sizeZ 2, height 1 gives
		// ground spanning 1..5 and wall -1..1 in object space.
		groundTransform.localPosition = -Vector3.up * sizeY * 0.5f;
		groundTransform.localPosition += Vector3.up * sizeZ;
		groundTransform.localPosition += Vector3.up * height;


		countourTransform.localPosition = groundTransform.localPosition;

		wallTransform.localPosition = -Vector3.up * sizeY;
		wallTransform.localPosition += Vector3.up * sizeZ * 0.5f;
		wallTransform.localPosition += Vector3.up * height;
		spritesParent.localPosition = Vector3.up * sizeY * 0.5f;

		#region MANAGE SHADOWS
		// sizeZ of zero was raised to 1 above, so only holes reach the else branch.
		if(sizeZ >= 0) {
			holeObjectsParent.gameObject.SetActive(false);
			wallTransform.gameObject.SetActive(true);
			silhouetteRenderer.gameObject.SetActive(true);
			shadow.gameObject.SetActive(true);

			if(height <= 0) {
				// Below ground level the silhouette is hidden; at height zero it covers the wall,
				// placed one sizeY above the wall centre.
				if(height < 0 || sizeZ < 0) {
					silhouetteRenderer.gameObject.SetActive(false);
				}else {
					silhouetteRenderer.localPosition = wallTransform.localPosition + Vector3.up * sizeY;
					silhouetteRenderer.localScale = Vector3.right * sizeX + Vector3.up * sizeZ;
				}
			}else {
				// Spans wall plus ground; placing it at ground centre minus half its height plus
				// sizeY/2 puts its top edge on the ground's top edge.
				silhouetteRenderer.localScale = Vector3.right * sizeX + Vector3.up * sizeY + Vector3.up * sizeZ;
				silhouetteRenderer.localPosition = groundTransform.localPosition - Vector3.up * silhouetteRenderer.localScale.y * 0.5f + Vector3.up * sizeY * 0.5f;



				spritesParent.localPosition += Vector3.forward * -1.5f; //prevents z-fights
			}

			// The base shadow starts as the footprint at the block's centre.
			shadow.localScale = Vector3.right * sizeX + Vector3.up * sizeY;
			shadow.localPosition = Vector3.zero;

			if(height <=0) { //tudo abaixo do chao
				// Widening is clamp(sizeZ/2, 0, 3)*2: sizeZ 4 adds 4, while sizeZ 10 is capped at
				// 6.
				shadow.localScale += Vector3.right * Mathf.Clamp(sizeZ * 0.5f, 0f, 3f) * 2f;

				if (height < 0) {
					// Combined with the shift below, a sunken block's shadow ends at y =
					// 2*height+1; height -2 gives -3.
					shadow.localPosition = Vector3.up * (height+1);
				} else {
					// Adds 0.5 while moving the centre down 0.25, so the top edge stays and the
					// bottom grows by 0.5.
					shadow.localScale += Vector3.up * 0.5f;
					shadow.localPosition -= Vector3.up * 0.25f;
				}

				if(height < 0) {
					shadow.localPosition += Vector3.up * height;
				}
			} else {
				// With a block directly north the shadow widens by 1; otherwise losing 1 of height
				// and moving down 0.5 keeps the bottom edge and lowers the top by 1.
				if (PlatformDetected(AxisDirections.UP, Vector3.up, Vector3.zero)) {
					shadow.localScale += Vector3.right;
				} else {
					shadow.localScale += -Vector3.up;
					shadow.localPosition += -Vector3.up * 0.5f;
				}
			}

			// Every secondary shadow is switched off first; the Project and Recieve methods switch
			// on only the ones that apply.
			projectedShadowL.gameObject.SetActive(false);
			projectedShadowR.gameObject.SetActive(false);
			projectedShadowB.gameObject.SetActive(false);
			projectedShadowsParent.gameObject.SetActive(false);

			groundShadowN.gameObject.SetActive(false);
			groundShadowL.gameObject.SetActive(false);
			groundShadowR.gameObject.SetActive(false);

			if(height >=0) {
				
				projectedShadowsParent.gameObject.SetActive(true);
				projectedShadowsParent.localPosition = Vector3.zero;

				// Probes start at a top corner nudged 0.25 inward and down, testing the point one
				// unit above it; the side shadow is cast only when the neighbour's wall starts
				// below this ground's top.
				if(PlatformDetected(AxisDirections.UP_LEFT, Vector3.up, Vector3.left * 0.25f + Vector3.down * 0.25f)) {
					if(	 detectedElevatedGroundGenerator.wallSprite.bounds.min.y < groundSprite.bounds.max.y) { //tamanho do cetro do escondrijo
						ProjectSideShadow(projectedShadowL, -1);
					}
				
				}

				if(PlatformDetected(AxisDirections.UP_RIGHT, Vector3.up, Vector3.right * 0.25f + Vector3.down * 0.25f)) {
					if(	 detectedElevatedGroundGenerator.wallSprite.bounds.min.y < groundSprite.bounds.max.y) { //tamanho do cetro do escondrijo
						ProjectSideShadow(projectedShadowR, 1);
					}

				}	

				// Short-circuit order matters: the first hit leaves its block in the detected
				// fields. North shadow is received when the neighbour's top (height + sizeZ) is
				// higher, e.g. 1+3=4 against 0+2=2.
				if(PlatformDetected(AxisDirections.UP, Vector3.up,  Vector3.zero) || PlatformDetected(AxisDirections.UP_LEFT, Vector3.up,  Vector3.right) || PlatformDetected(AxisDirections.UP_RIGHT, Vector3.up,  Vector3.left)) {
					if(height > 0) {
						ProjectBehindShadow();
					}

					if(detectedElevatedGroundGenerator.height + detectedElevatedGroundGenerator.sizeZ > height + sizeZ) {
						RecieveNorthShadow();
					}
				}

				if(PlatformDetected(AxisDirections.UP_LEFT, Vector3.left, Vector3.down * 0.25f) || PlatformDetected(AxisDirections.LEFT, Vector3.left, Vector3.zero) || PlatformDetected(AxisDirections.DOWN_LEFT, Vector3.left, Vector3.up * 0.25f)) {

					// Example: neighbour top 4, ours 2 gives 2 and a full side shadow; zero or
					// less takes the projected variant instead.
					float heightDifference = detectedElevatedGroundGenerator.height + detectedElevatedGroundGenerator.sizeZ - (height + sizeZ);
					if(heightDifference > 0) {
						RecieveSideShadow(groundShadowL, -1, heightDifference);
					}else {
						RecieveSideProjectedShadow(groundShadowL, -1, heightDifference);
					}

				}

				if(PlatformDetected(AxisDirections.UP_RIGHT, Vector3.right, Vector3.down * 0.25f) || PlatformDetected(AxisDirections.RIGHT, Vector3.right, Vector3.zero) || PlatformDetected(AxisDirections.DOWN_RIGHT, Vector3.right, Vector3.up * 0.25f)) {

					float heightDifference = detectedElevatedGroundGenerator.height + detectedElevatedGroundGenerator.sizeZ - (height + sizeZ);
					if(heightDifference > 0) {
						RecieveSideShadow(groundShadowR, 1, heightDifference);
					}else {
						RecieveSideProjectedShadow(groundShadowR, 1, heightDifference);
					}
				}
			}

		} else { //if hole

			// Holes push the sprites back in z, the opposite of the raised case.
			spritesParent.localPosition += Vector3.forward * 1.5f; //prevents z-flighinos

			wallTransform.gameObject.SetActive(false);
			silhouetteRenderer.gameObject.SetActive(false);
			shadow.gameObject.SetActive(false);
			projectedShadowsParent.gameObject.SetActive(false);
			projectedShadowB.gameObject.SetActive(false);
			groundShadowN.gameObject.SetActive(false);
			groundShadowN.gameObject.SetActive(false);
			groundShadowL.gameObject.SetActive(false);
			groundShadowR.gameObject.SetActive(false);

			holeObjectsParent.gameObject.SetActive(true);

			// Example: sizeY 4, sizeZ -3 puts the hole wall at 0.5 with size (sizeX, 3), since
			// -sizeZ is the depth.
			holeWall.transform.localPosition = Vector3.up * (sizeY * 0.5f + sizeZ * 0.5f);
			holeWall.GetComponent<SpriteRenderer>().size = new Vector2(sizeX, -sizeZ);

			// Callers can pass true to leave the added ground where it is; otherwise it is placed
			// at the ground's bottom edge at z 1.5, two units wider than the hole.
			if(!dontUpdateHoleAddedGround) {
				holeAddedGroundParent.position = new Vector3(groundTransform.position.x, groundSprite.bounds.min.y, 1.5f);
				holeAddedGroundParent.GetChild(0).localPosition = Vector3.up * -sizeZ * 0.5f;
				holeAddedGroundParent.GetChild(0).GetComponent<SpriteRenderer>().size = new Vector2(sizeX+2, -sizeZ);
			}

			// Four one-unit colliders sit just outside the footprint; N and S are sizeX+2 wide to
			// close the corners. Example: sizeX 4, sizeY 3 gives L at x -2.5 size (1,3) and N at y
			// 2 size (6,1).
			holeColliderL.offset = new Vector2(-sizeX * 0.5f-0.5f, 0f);
			holeColliderL.size = new Vector2(1f, sizeY);
			holeColliderR.offset = new Vector2(sizeX * 0.5f+0.5f, 0f);
			holeColliderR.size = new Vector2(1f, sizeY);
			holeColliderN.offset = new Vector2(0f, sizeY * 0.5f+0.5f);
			holeColliderN.size = new Vector2(sizeX + 2, 1f);
			holeColliderS.offset = new Vector2(0f, -sizeY * 0.5f-0.5f);
			holeColliderS.size = new Vector2(sizeX + 2, 1f);


		
			if(hole == false) {
				// Reached when sizeZ is negative but the hole flag is off, giving the edge strips
				// of an open pit.
				ApplyUndergroundShadows();
			}
		}
		#endregion

		AdjustProjectedShadowsPosition();

		// ElevatedGround receives the normalised values; an infinity wall overwrites Zsize below.
		myElevatedGround.Zsize = sizeZ;
		myElevatedGround.height = height;

		//apply bool
		groundSprite.flipX = RandomBool();
		countourSprite.flipX = RandomBool();
		wallSprite.flipX = RandomBool();

		//infinity wall mode
		if (infinityWall){
			// Shadow and collider grow upward by sizeZ-2 with half that as offset, so their bottom
			// edges stay; sizeZ 5 adds 3 and shifts the centre up 1.5.
			myElevatedGround.infinityWall = true;
			myElevatedGround.infinityWallSize = sizeZ;
			shadow.localScale += Vector3.up * (sizeZ - 2);
			shadow.localPosition += Vector3.up * (sizeZ - 2) * 0.5f;
			myCollider.size += Vector2.up * (sizeZ - 2);
			myCollider.offset += Vector2.up * (sizeZ - 2) * 0.5f;
			myElevatedGround.Zsize = 999999;

		} else {
			myElevatedGround.infinityWall = false;
		}


		//set sorting overrides, this prevents holes from casting shadow on platforms
		if(platformsSortingGroup == null) {
			platformsSortingGroup = spritesParent.GetComponent<SortingGroup>();
		}

		if(platformsSortingGroup != null) {
			// Holes drop into the "Ground" layer at order -6; other blocks stay in "Default".
			if(sizeZ < 0) {
				platformsSortingGroup.sortingOrder = -6;
				groundSprite.sortingOrder = -6;
				platformsSortingGroup.sortingLayerName = "Ground";
			} else {
				platformsSortingGroup.sortingOrder = 0;
				groundSprite.sortingOrder = -1;
				platformsSortingGroup.sortingLayerName = "Default";
			}	
		}


		if(infinityWall) {
			// spritesParent ends sizeY lower than where it was set above, dropping the z offset,
			// and each child is raised by sizeY in world space.
			spritesParent.localPosition = Vector3.down * sizeY * 0.5f;

			for(int i=0;i<spritesParent.childCount;i++) {
				spritesParent.GetChild(i).transform.position += Vector3.up * sizeY;
			}

			// x and y are kept; z is forced to 0.2 for infinity walls and 0 otherwise.
			transform.position = Vector3.right * transform.position.x + Vector3.up * transform.position.y + Vector3.forward * 0.2f;
		}else {
			transform.position = Vector3.right * transform.position.x + Vector3.up * transform.position.y;
		}

		//deepWater
		if(deepWater) {
			// Shortening by 1 and raising 0.5 keeps the top edge and lifts the bottom by 1; the
			// next pass undoes this when it reads the previous size.
			groundSprite.size = new Vector2(groundSprite.size.x, groundSprite.size.y-1);
			groundSprite.transform.position += Vector3.up * 0.5f;
			myElevatedGround.deepWater = true;
		}else {
			myElevatedGround.deepWater = false;
		}

		//reflex
		if(reflex != null) {
			// The reflection strip sits half a unit below the wall's bottom at z 0, one unit tall
			// and sizeX wide.
			reflex.transform.position = new Vector3(transform.position.x, wallSprite.bounds.min.y - 0.5f, 0f);
			reflex.size = new Vector2(sizeX, 1);
		}

		//ice fix
		if(iceTrigger != null) {
			// Ice keeps the ground unflipped and insets its trigger by 1 on each axis from the
			// collider.
			groundSprite.flipX = false;
			iceTrigger.size = new Vector2(myCollider.size.x - 1f, myCollider.size.y - 1f);
		}

		ApplyDegrade();
	}

	/// <summary>
	/// The overlay matches the wall's size and is centred at the wall's local y minus half sizeZ;
	/// it shows only for non-hole blocks with a positive wall.
	/// </summary>
	public void ApplyDegrade() {

		if(!hole) {
			if(sizeZ > 0) {
				wallDegrade.enabled = true;
				wallDegrade.size = Vector2.right * sizeX + Vector2.up * sizeZ;
				wallDegrade.transform.localPosition = Vector2.up * (wallTransform.localPosition.y - sizeZ * 0.5f);
			}else {
				wallDegrade.enabled = false;
			}	
		}else {
			wallDegrade.enabled = false;
		}

	}

	/// <summary>
	/// Moves the object by half the size change on each anchored axis so that edge stays put.
	/// Example: anchor UP, sizeY 4 to 6 moves down 1, and the top edge stays at y+2. Diagonal
	/// anchors move on both axes.
	/// </summary>
	public void ApplyWallAnchors(Vector3 previousWallsize, Vector3 currentWallSize) {

		//prevent infinite looping
		if(previousWallsize == currentWallSize) {
			return;
		}
		//UP
		if(anchor == AxisDirections.UP || anchor == AxisDirections.UP_LEFT || anchor == AxisDirections.UP_RIGHT) {
			transform.position -= Vector3.up * ((currentWallSize.y - previousWallsize.y) * 0.5f);
		}

		//DOWN
		if(anchor == AxisDirections.DOWN || anchor == AxisDirections.DOWN_LEFT || anchor == AxisDirections.DOWN_RIGHT) {
			transform.position += Vector3.up * ((currentWallSize.y - previousWallsize.y) * 0.5f);
		}

		//RIGHT
		if(anchor == AxisDirections.RIGHT || anchor == AxisDirections.DOWN_RIGHT || anchor == AxisDirections.UP_RIGHT) {
			transform.position -= Vector3.right * ((currentWallSize.x - previousWallsize.x) * 0.5f);
		}

		//LEFT
		if(anchor == AxisDirections.LEFT || anchor == AxisDirections.DOWN_LEFT || anchor == AxisDirections.UP_LEFT) {
			transform.position += Vector3.right * ((currentWallSize.x - previousWallsize.x) * 0.5f);
		}
	}
	#region Shadows
	/// <summary>
	/// Needs the neighbour's collider to start at or above this collider's top. Width is the x
	/// overlap of the two walls, e.g. ours -2..2 and theirs -1..3 give 3 centred at 0.5; height
	/// equals this block's height.
	/// </summary>
	public void ProjectBehindShadow() {
		
		#region WALL PROJECTION 

		if(detectedElevatedGroundGenerator.myCollider.bounds.min.y < (myCollider.bounds.max.y)) { //para colisores calarem direito, evitar overflow
			return;
		}
			
		projectedShadowB.gameObject.SetActive(true);


		//controla tamanho
		float startX = detectedElevatedGroundGenerator.wallSprite.bounds.min.x; //inicio

		if(wallSprite.bounds.min.x > startX) { //correção de overflow
			startX = wallSprite.bounds.min.x;
		}

		float endX = detectedElevatedGroundGenerator.wallSprite.bounds.max.x; //final
		if(wallSprite.bounds.max.x < endX) {//correção de overflow
			endX = wallSprite.bounds.max.x;
		}
		projectedShadowB.localScale = Vector3.right * (endX-startX) + Vector3.up * height; //aplica scale (height pode aumentar para cima)

		projectedShadowB.position = Vector3.right * ((startX + endX)*0.5f); //aplica posição


		//controla coordenada y (altura)
		projectedShadowB.localPosition = Vector3.up * (sizeY * 0.5f + projectedShadowB.localScale.y * 0.5f) + Vector3.right * projectedShadowB.localPosition.x;

		#endregion
	}

	/// <summary>
	/// Same gate as ProjectBehindShadow with a 0.1 tolerance. The 0.5-wide strip runs from the
	/// neighbour's wall bottom up to the lower of its ground bottom and this ground's top, just
	/// outside this footprint on the chosen side.
	/// </summary>
	public void ProjectSideShadow(Transform shadowObject, int direction) {
		//existem 3 opções de lado
		//1- se o bloco está na mesma altura, divide scale/2 pela metade e compara a altura de ambos
		//2- se o bloco está mais elevado, simplesmente display a camada 0y
		//3- se o bloco está mais baixo, desenha uma coisa faz o bloco da frente, e a parte de baixo

		if(detectedElevatedGroundGenerator.myCollider.bounds.min.y < (myCollider.bounds.max.y - 0.1f)) { //para colisores calarem direito, evitar overflow
			return;
		}

		//ativa fachada e zera escala
		shadowObject.gameObject.SetActive(true);
		shadowObject.localScale = Vector3.right * 0.5f;

		//controla altura
		float endY = detectedElevatedGroundGenerator.groundSprite.bounds.min.y; //controla topo (colisor menor ou igual a 1)

		if(groundSprite.bounds.max.y < endY) {//correção (colisor sempre igual a 1)
			endY = groundSprite.bounds.max.y;			
		}

		float startY = detectedElevatedGroundGenerator.wallSprite.bounds.min.y; //controla o base (chão)
		shadowObject.localScale +=  Vector3.up * (endY - startY) ; //altura da foto

		shadowObject.position = Vector3.up * ((endY + startY)*0.5f); //aplica posição


		//controla coordenada x (direção)
		shadowObject.localPosition = Vector3.right * direction * (sizeX * 0.5f + shadowObject.localScale.x * 0.5f) + Vector3.up * shadowObject.localPosition.y;

	}

	/// <summary>
	/// The parent gets a small y and z offset while the children's world positions are saved and
	/// restored, so shadows placed earlier in the pass do not move.
	/// </summary>
	public void AdjustProjectedShadowsPosition() {

		Vector3 backup1 = projectedShadowB.position;
		Vector3 backup2 = projectedShadowL.position;
		Vector3 backup3 = projectedShadowR.position;

		projectedShadowsParent.localPosition = spritesParent.localPosition - Vector3.up * 0.01f;

		if(infinityWall) {
			projectedShadowsParent.localPosition += Vector3.forward * 0.001f; //negative is up
		}else{
			projectedShadowsParent.localPosition += Vector3.forward * 0.05f; //negative is up
		}

		projectedShadowB.position = backup1;
		projectedShadowL.position = backup2;
		projectedShadowR.position = backup3;



	}

	/// <summary>
	/// The strip spans the neighbour's wall widened by 1 on each side, clipped to this wall; it is
	/// 0.5 tall with its centre 0.25 under the ground top, so it lies inside the ground's top edge.
	/// </summary>
	public void RecieveNorthShadow() {
		if(infinityWall) {
			return;
		}
		groundShadowN.gameObject.SetActive(true);



		//calcula X esquerda
		float startX = detectedElevatedGroundGenerator.wallSprite.bounds.min.x - 1f; //inicio
		if(wallSprite.bounds.min.x > startX) { //correção de overflow
			startX = wallSprite.bounds.min.x;
		}

		//calcula X direita
		float endX = detectedElevatedGroundGenerator.wallSprite.bounds.max.x + 1f; //final
		if(wallSprite.bounds.max.x < endX) {//correção de overflow
			endX = wallSprite.bounds.max.x;
		}



		groundShadowN.localScale = Vector3.right * (endX-startX); //aplica scale X
		groundShadowN.localScale += Vector3.up * 0.5f;
		groundShadowN.position = Vector3.right * ((startX + endX)*0.5f) + Vector3.up * (groundSprite.bounds.max.y - 0.25f); //aplica posição
	}


	/// <summary>
	/// The width is clamp(heightDifference, 0, sizeX/2), e.g. 2 with sizeX 3 gives 1.5. The strip
	/// sits inside the footprint with its outer edge flush to the side.
	/// </summary>
	public void RecieveSideShadow(Transform shadowObject, int direction, float heightDifference) {
		if(infinityWall) {
			return;
		}
		//ativa sombra
		shadowObject.gameObject.SetActive(true);

		//calcula Y de baixo
		float startY = 0; //controla o base (chão)

		//diferença de alturas
		//se parece igual, a barra de baixo iguala a do wall
		//se parece mais alto, a barra de baixo soma

		// se parece mais baixo, subtrai a barras. então tenho que subtrair a barra do chao.

		bool caso1, caso2;

		// A 0.1 tolerance on wall bottoms picks the case; when the neighbour's wall starts higher,
		// say by 1, the start is the ground bottom plus 1.
		if(	 detectedElevatedGroundGenerator.wallSprite.bounds.min.y < wallSprite.bounds.min.y - 0.1f) { //tamanho do cetro do escondrijo

			//caso 1: o escondrijo parece mais alto
			caso1 = true;
			caso2 = false;

		} else if(	 detectedElevatedGroundGenerator.wallSprite.bounds.min.y > wallSprite.bounds.min.y + 0.1f) {

			//caso 2: o escondrijo parece mais baixo
			caso1 = false;
			caso2 = true;


		} else { //the same height

			caso1 = false;
			caso2 = false;
		}

		if(caso1) { //o escondrijo parece mais alto
			startY = wallSprite.bounds.min.y; // sem diferença;			

		} else if(caso2) { //o escondrijo parece mais baixo
			startY = groundSprite.bounds.min.y + (detectedElevatedGroundGenerator.wallSprite.bounds.min.y - wallSprite.bounds.min.y);

		} else { //o escondrijo parece igual
			startY =  groundSprite.bounds.min.y; // sem diferença;
		}


		//calcula Y de cima
		float endY = groundSprite.bounds.max.y; //controla topo (colisor sempre igual a 1)

		// Lowers the top by the amount the neighbour's collider top is lower than this one's.
		if(detectedElevatedGroundGenerator.myCollider.bounds.max.y < myCollider.bounds.max.y) {//controla topo (colisor igual ou menor que 1)			
			endY += (detectedElevatedGroundGenerator.myCollider.bounds.max.y - myCollider.bounds.max.y); //bloco a frente é mais baixo
		}



		// Keeps clear of the 0.5 north strip when it is shown.
		if(groundShadowN.gameObject.activeSelf) {
			endY -= 0.5f; //corrige colisão
		}

		//aplica scale X
		shadowObject.localScale = Vector3.right * Mathf.Clamp(heightDifference,0f,sizeX * 0.5f) + Vector3.up * (endY - startY);


		//aplica posição
		shadowObject.position = Vector3.up * ((endY + startY)*0.5f); 

		//coordenada x
		shadowObject.localPosition = Vector3.right * direction * (sizeX * 0.5f - shadowObject.localScale.x * 0.5f) + Vector3.up * shadowObject.localPosition.y;
	}


	/// <summary>
	/// Only drawn when the neighbour's wall starts more than 0.1 below this one. The 0.5-wide strip
	/// runs up this wall and is shortened by how much lower the neighbour's top is, e.g. tops 2
	/// against 3 take off 1.
	/// </summary>
	public void RecieveSideProjectedShadow(Transform shadowObject, int direction, float heightDifference) {

		//calcula Y de baixo
		float startY = 0;


		if(detectedElevatedGroundGenerator.wallSprite.bounds.min.y < wallSprite.bounds.min.y - 0.1f) { //two blocks below
			startY = wallSprite.bounds.min.y; // sem diferença;	
		}else {
			return;
		}

		//ativa sombra
		shadowObject.gameObject.SetActive(true);



		//calcula Y de cima
		float endY = wallSprite.bounds.max.y; //reset Y

		if(detectedElevatedGroundGenerator.height + detectedElevatedGroundGenerator.sizeZ < height + sizeZ) {//controla topo (colisor igual ou menor que 1)			
			endY += (detectedElevatedGroundGenerator.height + detectedElevatedGroundGenerator.sizeZ - (height + sizeZ)); //bloco a frente é mais baixo
		}


		//aplica scale X
		shadowObject.localScale = Vector3.right * 0.5f + Vector3.up * (endY - startY);

		//aplica posição
		shadowObject.position = Vector3.up * ((endY + startY)*0.5f); 

		//coordenada x
		shadowObject.localPosition = Vector3.right * direction * (sizeX * 0.5f - shadowObject.localScale.x * 0.5f) + Vector3.up * shadowObject.localPosition.y;

	}

	/// <summary>
	/// Side strips are -sizeZ/2 wide, so sizeZ -3 gives 1.5, and the north strip fills the width
	/// between them. All three hug the ground sprite's inner edges.
	/// </summary>
	public void ApplyUndergroundShadows() {
		groundShadowL.gameObject.SetActive(true);
		groundShadowR.gameObject.SetActive(true);
		groundShadowN.gameObject.SetActive(true);

		groundShadowL.localScale = Vector3.up * sizeY + Vector3.right * (-sizeZ * 0.5f);
		groundShadowR.localScale = Vector3.up * sizeY + Vector3.right * (-sizeZ * 0.5f);
		groundShadowN.localScale = Vector3.right * (sizeX - groundShadowR.localScale.x*2f) + Vector3.up * 0.5f;

		groundShadowL.position = Vector3.right * (groundSprite.bounds.min.x + groundShadowL.localScale.x * 0.5f) + Vector3.up * groundTransform.position.y;
		groundShadowR.position = Vector3.right * (groundSprite.bounds.max.x - groundShadowR.localScale.x * 0.5f) + Vector3.up * groundTransform.position.y;
		groundShadowN.position = Vector3.up * (groundSprite.bounds.max.y - 0.25f) + Vector3.right * (groundTransform.position.x);
	}
	#endregion
	#region Raycast

	/// <summary>
	/// The start point is a corner or edge midpoint of this collider, or the world origin for any
	/// other direction. The tested point is start + addedOffset + raycastDirection, using the fixed
	/// layer mask 256. A hit counts only if it has both ElevatedGround and this component, and
	/// unless either block is a hole the neighbour is refreshed first.
	/// </summary>
	public bool PlatformDetected(AxisDirections raycastOrigin, Vector3 raycastDirection, Vector3 addedOffset) {

		Vector3 raycastStartPoint = Vector3.zero;
		if(raycastOrigin == AxisDirections.UP_RIGHT) {
			raycastStartPoint = myCollider.bounds.max;
		}

		if(raycastOrigin == AxisDirections.UP) {
			raycastStartPoint = myCollider.bounds.max - Vector3.right * myCollider.size.x * 0.5f;
		}

		if(raycastOrigin == AxisDirections.UP_LEFT) {
			raycastStartPoint = myCollider.bounds.max - Vector3.right * myCollider.size.x;
		}

		if(raycastOrigin == AxisDirections.LEFT) {
			raycastStartPoint = myCollider.bounds.min + Vector3.up * myCollider.size.y * 0.5f;
		}

		if(raycastOrigin == AxisDirections.RIGHT) {
			raycastStartPoint = myCollider.bounds.max - Vector3.up * myCollider.size.y * 0.5f;
		}

		if(raycastOrigin == AxisDirections.DOWN_LEFT) {
			raycastStartPoint = myCollider.bounds.min;
		}

		if(raycastOrigin == AxisDirections.DOWN) {
			raycastStartPoint = myCollider.bounds.min + Vector3.right * myCollider.size.x * 0.5f;
		}

		if(raycastOrigin == AxisDirections.DOWN_RIGHT) {
			raycastStartPoint = myCollider.bounds.min + Vector3.right * myCollider.size.x;
		}

		raycastStartPoint += addedOffset;

		detectedPlatform = Physics2D.OverlapPoint(raycastStartPoint+raycastDirection, 256);

		if (detectedPlatform != null) {
			detectedElevatedGround = detectedPlatform.GetComponent<ElevatedGround>();
			detectedElevatedGroundGenerator = detectedPlatform.GetComponent<ElevatedGroundGenerator>();

			if(detectedElevatedGround != null && detectedElevatedGroundGenerator != null) {
				if(!hole && !detectedElevatedGround.hole) { //impede update de buracos, ou deixa
					detectedElevatedGroundGenerator.GetDependencies();
					detectedElevatedGroundGenerator.ApplyWallSize();
				}
				return true;
			}			
		}

		return false;
	}

	#endregion

	#region COPY PASTE
	public bool RandomBool() {
		// Range with int bounds excludes the maximum, so this yields 0 or 1 with equal odds.
		if( UnityEngine.Random.Range(0,2) == 0) { //50%
			return true;
		}
		return false;
	}

	/// <summary>
	/// Transforms are cached only for assigned sprites, while the collider and ElevatedGround are
	/// fetched on every call.
	/// </summary>
	public void GetDependencies() {
		if(wallSprite != null) {
			wallTransform = wallSprite.transform;
		}
		if(groundSprite != null) {
			groundTransform = groundSprite.transform;
		}
		if(countourSprite != null) {
			countourTransform = countourSprite.transform;
		}

		myCollider = GetComponent<BoxCollider2D>();
		myElevatedGround = GetComponent<ElevatedGround>();
	}


	public void ApplyWallSkin() {

		// A null skin adopts the renderer's current sprite, so existing art is kept when no area
		// is loaded.
		if(wallSkin == null && wallSprite.sprite!=null) {
			wallSkin = wallSprite.sprite;
		}
		if(wallSprite.sprite != wallSkin && wallSkin != null) {
			wallSprite.sprite = wallSkin;
		}


		// The contour is hidden for holes, sunken blocks and infinity walls.
		if(contourSkin == null || sizeZ < 0 || infinityWall) {
			countourSprite.gameObject.SetActive(false);
		} else if(contourSkin != null) {
			countourSprite.gameObject.SetActive(true);
			if( countourSprite.sprite != contourSkin) {
				countourSprite.sprite = contourSkin;
			}	
		}

		if(groundSkin == null && groundSprite.sprite!=null) {
			groundSkin = groundSprite.sprite;
		}

		// Ground sprite precedence is hole skin, then the infinity wall skin, then the ground
		// skin.
		if(sizeZ < 0 && hole) {
			groundSprite.sprite = holeSkin;
		}else if(infinityWall) {
			groundSprite.sprite = infinityWallSkin;
		} else if(groundSprite.sprite != groundSkin && groundSkin != null) {
			groundSprite.sprite = groundSkin;
		}

		holeWall.GetComponent<SpriteRenderer>().sprite = holeWallSkin;
		holeWall.GetComponent<SpriteRenderer>().flipY = true;
	}

	/// <summary>
	/// Only sets state; myElevatedGround must already be cached, and the layout changes on the next
	/// ApplyWallSize run with a new editorTime.
	/// </summary>
	public void TurnIntoHole() {
		infinityWall = false;
		hole = true;
		sizeZ = -3;
		myElevatedGround.hole = true;
	}
	#endregion

	#endregion
}
