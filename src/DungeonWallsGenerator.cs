using UnityEngine;
using System.Collections.Generic;

/* summary:
 * Since the player can enter rooms from any direction, this script must generate wall according to entrance and exit directions
 * 
 * this code DOESN'T support rooms out of camera borders
 */

public class DungeonWallsGenerator : PseudoSingleton<DungeonWallsGenerator> {

	public DungeonRoomController myRoomController;


	[Range(32, 200)]
	public int roomSizeX;
	[Range(20, 200)]
	public int roomSizeY;

	public DungeonDoorsData doorsData;

	//evelevated ground generators for each borders
	public ElevatedGroundGenerator upWall1;
	public ElevatedGroundGenerator upWall2;
	public ElevatedGroundGenerator rightWall1;
	public ElevatedGroundGenerator rightWall2;
	public ElevatedGroundGenerator leftWall1;
	public ElevatedGroundGenerator leftWall2;
	public ElevatedGroundGenerator downWall1;
	public ElevatedGroundGenerator downWall2;

	public Transform cameraBoundaries;
	public SpriteRenderer groundSprite;

	public Transform upDoorTrigger;
	public Transform downDoorTrigger;
	public Transform rightDoorTrigger;
	public Transform leftDoorTrigger;

	public GameObject horizontalPuzzleDoorPrefab, verticalPuzzleDoorPrefab;
	public GameObject horizontalKeyDoorPrefab, verticalKeyDoorPrefab;
	public Transform keydoorParent;

	bool southDoorSpawned = false;

	/// <summary>
	/// Only runs when a room controller is assigned. The Lists singleton is looked up first if it
	/// is not set yet, so the area lookup below has it to read from.
	/// </summary>
	public void ApplySkins()
	{
		if (myRoomController != null)
		{
			if (PseudoSingleton<Lists>.instance == null)
				PseudoSingleton<Lists>.instance = GameObject.Find("GlobalGameManager").GetComponent<Lists>();

			AreaDescription ar = Helpers.GetAreaDescription(myRoomController.areaName);
			upWall1.LoadAreaSkin(ar);
			upWall2.LoadAreaSkin(ar);
			rightWall1.LoadAreaSkin(ar);
			rightWall2.LoadAreaSkin(ar);
			leftWall1.LoadAreaSkin(ar);
			leftWall2.LoadAreaSkin(ar);
			downWall1.LoadAreaSkin(ar);
			downWall2.LoadAreaSkin(ar);
			groundSprite.sprite = ar.groundTextures[0];
		}
	}

	/// <summary>
	/// Order matters. The ground comes first, then the walls, because door triggers and key doors
	/// are placed from the wall sprite bounds. Key doors come last because AddSouthDoorOffset moves
	/// the down trigger after GenerateDoorTriggers has placed it.
	/// </summary>
	public void GenerateWalls()
	{
		//set ground
		GenerateGroundAndCameraBoundaries();
		SpawnGroundDetails();

		//set walls
		GenerateDownWalls(doorsData.downWall);
		GenerateUpWalls(doorsData.upWall);
		GenerateRightWalls(doorsData.rightWall);
		GenerateLeftWalls(doorsData.leftWall);

		GenerateDoorTriggers();
		GenerateKeyDoors();
	}

	/// <summary>
	/// Grows the ground and camera area 4 units downward. The size goes up by 4 and the centre
	/// moves down by 2, so the top edge stays put. Example: with roomSizeY 30 the ground spans
	/// -15..15 before and -19..15 after. The down trigger moves the full 4 units to follow the new
	/// bottom edge.
	/// </summary>
	public void AddSouthDoorOffset()
	{
		groundSprite.size += Vector2.up * 4;
		groundSprite.transform.position += Vector3.up * -2;
		cameraBoundaries.localScale += Vector3.up * 4;
		cameraBoundaries.transform.position += Vector3.up * -2;
		if (CameraSystem.instance != null)
			CameraSystem.instance.UpdateCameraLimits();

		downDoorTrigger.transform.position -= Vector3.up * 4;
	}

	/// <summary>
	/// Replaces any key doors already under keydoorParent. A down key door also extends the room
	/// south once per call, because the flag is reset at the top.
	/// </summary>
	public void GenerateKeyDoors()
	{
		southDoorSpawned = false;
		//check for southdoor generation
		if (doorsData.keyDoors.Contains(AxisDirections.DOWN))
		{
			//if for some reasons don't use generate walls but generatekeydoors, south door will spawn on original position
			if (!southDoorSpawned)
			{
				southDoorSpawned = true;
				AddSouthDoorOffset();
			}
		}
		//clear previously placed keydoors if room wasn't cleared
		Helpers.DestroyAllChildEditor(keydoorParent);


		//spawn down keydoor
		if (doorsData.keyDoors.Contains(AxisDirections.DOWN))
			if (doorsData.downWall != 4)
				InstantiateDoor(horizontalKeyDoorPrefab, AxisDirections.DOWN);

		//spawn up keydoor
		if (doorsData.keyDoors.Contains(AxisDirections.UP))
			if (doorsData.upWall != 4)
				InstantiateDoor(horizontalKeyDoorPrefab, AxisDirections.UP);

		// At runtime the flip flag mirrors the key door sides, so a RIGHT entry in doorsData can
		// spawn on the left wall.
		DungeonDoorsData flipData = doorsData;
		//if we are in runtime, mirror doors data if roomflip
		if (DungeonRoomController.instance != null)
			flipData = new DungeonDoorsData(doorsData, DungeonRoomController.instance.flipRoom);

		//spawn right keydoor
		if (flipData.keyDoors.Contains(AxisDirections.RIGHT))
			if (doorsData.rightWall != 4)
				InstantiateDoor(verticalKeyDoorPrefab, AxisDirections.RIGHT);

		//spawn left keydoor
		if (flipData.keyDoors.Contains(AxisDirections.LEFT))
			if (doorsData.leftWall != 4)
				InstantiateDoor(verticalKeyDoorPrefab, AxisDirections.LEFT);

	}

	/// <summary>
	/// Puzzle doors go in every open side that has no key door, and the south extension is applied
	/// first if it has not been applied yet.
	/// </summary>
	public void GeneratePuzzleDoors()
	{
		if (!southDoorSpawned)
		{
			southDoorSpawned = true;
			AddSouthDoorOffset();
		}

		//spawn down puzzledoor
		if (doorsData.downWall != 4 && !doorsData.keyDoors.Contains(AxisDirections.DOWN))
			InstantiateDoor(horizontalPuzzleDoorPrefab, AxisDirections.DOWN);

		//spawn up puzzledoor
		if (doorsData.upWall != 4 && !doorsData.keyDoors.Contains(AxisDirections.UP))
			InstantiateDoor(horizontalPuzzleDoorPrefab, AxisDirections.UP);

		DungeonDoorsData flipData = doorsData;
		//if we are in runtime, mirror doors data if roomflip
		if (DungeonRoomController.instance != null)
			flipData = new DungeonDoorsData(doorsData, DungeonRoomController.instance.flipRoom);

		//spawn right puzzledoor
		if (flipData.rightWall != 4 && !flipData.keyDoors.Contains(AxisDirections.RIGHT))
			InstantiateDoor(verticalPuzzleDoorPrefab, AxisDirections.RIGHT);

		//spawn left puzzledoor
		if (flipData.leftWall != 4 && !flipData.keyDoors.Contains(AxisDirections.LEFT))
			InstantiateDoor(verticalPuzzleDoorPrefab, AxisDirections.LEFT);

	}

	/// <summary>
	/// Each door sits centred in the gap between the two wall segments of its side. Down doors are
	/// centred between downWall1's right edge and downWall2's left edge.
	/// </summary>
	public void InstantiateDoor(GameObject doorPrefab, AxisDirections doorDirection)
	{
		GameObject go = null;
		//if key door is down, spawn it as prefab
		if (doorDirection == AxisDirections.DOWN)
		{
			go = InstantiateObject(doorPrefab);
			go.transform.parent = keydoorParent;
			//set keydoor position only after swapping parent
			Vector3 posi = (Vector3.right * (downWall1.groundSprite.bounds.max.x + downWall2.groundSprite.bounds.min.x) * 0.5f);
			posi.y = downWall1.groundSprite.bounds.max.y - 5f;
			posi.z = 0f;
			go.transform.position = posi;
		}

		//if key door is up, spawn it as prefab
		if (doorDirection == AxisDirections.UP)
		{
			go = InstantiateObject(doorPrefab);
			go.transform.parent = keydoorParent;
			//set keydoor position only after swapping parent
			Vector3 posi = (Vector3.right * (upWall1.groundSprite.bounds.max.x + upWall2.groundSprite.bounds.min.x) * 0.5f);
			posi.y = upWall1.wallSprite.bounds.min.y + 2f;
			posi.z = 0f;
			go.transform.position = posi;
		}



		//if key door is right
		if (doorDirection == AxisDirections.RIGHT)
		{
			go = InstantiateObject(doorPrefab);

			go.transform.parent = keydoorParent;
			//set keydoor position only after swapping parent
			Vector3 posi = (Vector3.up * rightWall1.wallSprite.bounds.min.y);
			posi.x = rightWall1.wallSprite.bounds.min.x + 1.5f;
			posi.z = 0f;
			go.transform.position = posi;
		}

		//if key door is left
		if (doorDirection == AxisDirections.LEFT)
		{
			go = InstantiateObject(doorPrefab);
			go.transform.parent = keydoorParent;

			//set keydoor position only after swapping parent
			Vector3 posi = (Vector3.up * leftWall1.wallSprite.bounds.min.y);
			posi.x = leftWall1.wallSprite.bounds.min.x + 1.5f;
			posi.z = 0f;
			go.transform.position = posi;

		}

		// In a flipped room the stored direction is swapped back, so the door records its side in
		// the unmirrored data.
		if (DungeonRoomController.instance != null && DungeonRoomController.instance.flipRoom)
			if (doorDirection == AxisDirections.RIGHT)
				doorDirection = AxisDirections.LEFT;
			else if (doorDirection == AxisDirections.LEFT)
				doorDirection = AxisDirections.RIGHT;
		go.GetComponent<KeyDoor>().myDoorDirection = doorDirection;
	}

    public GameObject InstantiateObject(GameObject prefab)
	{
		return GameObject.Instantiate(prefab);
	}

	public void Start()
	{
		// Uses the current area's first ground texture, the same index that ApplySkins uses.
		groundSprite.sprite = PseudoSingleton<MapManager>.instance.currentAreaDescription.groundTextures[0];
	}

	/// <summary>
	/// Triggers sit 1 unit outside the ground edge on each open side and are hidden on sides of
	/// type 4. Horizontal sides get a 25x2 box and vertical sides a 2x25 box.
	/// </summary>
	public void GenerateDoorTriggers()
	{
		//UPWALL generation
		if (doorsData.upWall == 4)
		{
			upDoorTrigger.gameObject.SetActive(false);
		}
		else
		{
			upDoorTrigger.gameObject.SetActive(true);
			upDoorTrigger.transform.position = (Vector3.right * (upWall1.wallSprite.bounds.max.x + upWall2.wallSprite.bounds.min.x) * 0.5f) + Vector3.up * (groundSprite.bounds.max.y + 1);
			upDoorTrigger.GetComponent<BoxCollider2D>().size = new Vector2(25f, 2f);
		}

		//DOWNWALL generation
		if (doorsData.downWall == 4)
		{
			downDoorTrigger.gameObject.SetActive(false);
		}
		else
		{
			downDoorTrigger.gameObject.SetActive(true);
			downDoorTrigger.transform.position = (Vector3.right * (downWall1.wallSprite.bounds.max.x + downWall2.wallSprite.bounds.min.x) * 0.5f) + Vector3.up * (groundSprite.bounds.min.y - 1);
			downDoorTrigger.GetComponent<BoxCollider2D>().size = new Vector2(25f, 2f);
		}

		//LEFTWALL generation
		if (doorsData.leftWall == 4)
		{
			leftDoorTrigger.gameObject.SetActive(false);
		}
		else
		{
			leftDoorTrigger.gameObject.SetActive(true);
			leftDoorTrigger.transform.position = (Vector3.up * (leftWall1.wallSprite.bounds.min.y + leftWall2.groundSprite.bounds.max.y) * 0.5f) + Vector3.right * (groundSprite.bounds.min.x - 1);
			leftDoorTrigger.GetComponent<BoxCollider2D>().size = new Vector2(2f, 25f);
		}

		//RIGHTWALL generation
		if (doorsData.rightWall == 4)
		{
			rightDoorTrigger.gameObject.SetActive(false);
		}
		else
		{
			rightDoorTrigger.gameObject.SetActive(true);
			rightDoorTrigger.transform.position = (Vector3.up * (rightWall1.wallSprite.bounds.min.y + rightWall2.groundSprite.bounds.max.y) * 0.5f) + Vector3.right * (groundSprite.bounds.max.x + 1);
			rightDoorTrigger.GetComponent<BoxCollider2D>().size = new Vector2(2f, 25f);
		}

	}

	//select ground size and ground position according to room size
	public void GenerateGroundAndCameraBoundaries()
	{
		//apply size
		groundSprite.transform.position = Vector3.zero;
		groundSprite.size = new Vector2(roomSizeX, roomSizeY);

		cameraBoundaries.transform.position = Vector3.zero;
		cameraBoundaries.transform.localScale = new Vector3(roomSizeX, roomSizeY, 1f);
	}

	//generate ground details
	public void SpawnGroundDetails()
	{
		// Floor details need the room controller's seeded random, so nothing is spawned without
		// it.
		if (DungeonRoomController.instance == null)
			return;
		Transform parentTransform = groundSprite.transform;
		int posX = 0;
		int posY = 0;
		string lastSpawnedObject = "";
		Transform spawnTransform = null;
		// Details lie on a grid of 20 by 10 unit cells, starting from the top-left of the ground.
		// Rows continue while posY*10 <= roomSizeY, so a row can sit on the bottom edge. Example:
		// roomSizeY 30 gives rows 0..3.
		while (posY * 10 <= roomSizeY)
		{
			int attempts = 0;
			// Rerolls up to 10 times to avoid repeating the previous detail's name. The seed
			// changes with attempts. With only one detail type, the loop stops after one pass.
			do
			{
				//spawn new object
				int random = DungeonRoomController.instance.RandomRange(posX + posY + attempts, 0, PseudoSingleton<MapManager>.instance.currentAreaDescription.groundDetails.Length);
				GameObject randomObj = PseudoSingleton<MapManager>.instance.currentAreaDescription.groundDetails[random];
				spawnTransform = GameObject.Instantiate(randomObj, parentTransform).transform;
				attempts++;
				if (spawnTransform == null)
					continue;

				if (lastSpawnedObject != spawnTransform.gameObject.name)
					break;

				if (attempts < 10 && PseudoSingleton<MapManager>.instance.currentAreaDescription.groundDetails.Length > 1)
					GameObject.Destroy(spawnTransform.gameObject);

			} while (attempts < 10 && PseudoSingleton<MapManager>.instance.currentAreaDescription.groundDetails.Length > 1);

			// Instance names are compared, so two prefabs only count as the same if their
			// instances have the same name.
			lastSpawnedObject = spawnTransform.gameObject.name;

			//set position
			spawnTransform.localPosition = new Vector3(-groundSprite.size.x * 0.5f, groundSprite.size.y * 0.5f);
			//offset
			spawnTransform.localPosition += Vector3.right * 10 + Vector3.down * 5;
			//get grid pos
			spawnTransform.localPosition += Vector3.right * 20 * posX + Vector3.down * 10 * posY;
			//set scale flip
			spawnTransform.localScale = Vector3.right * DungeonRoomController.instance.RandomDirection(posX + posY) + Vector3.up + Vector3.forward;

			// Columns continue while posX*20 <= roomSizeX. Example: roomSizeX 40 gives columns 0,
			// 1 and 2.
			posX++;
			if (posX * 20 > roomSizeX)
			{
				posX = 0;
				posY++;
			}
		}
	}

	//generate upwall1 and what happens to upwall2 if needed according to 'type' of the top side
	public void GenerateUpWalls(int type)
	{
		ElevatedGroundGenerator.editorTime += 1;
		upWall1.anchor = AxisDirections.MIDDLE;
		upWall2.anchor = AxisDirections.MIDDLE;
		//generate first 
		if (type == 4)//daca in partea aia nu sunt usi
		{
			upWall1.gameObject.SetActive(true);
			upWall2.gameObject.SetActive(false);
		}
		else
		{
			upWall1.gameObject.SetActive(true);
			upWall2.gameObject.SetActive(true);
		}

		upWall1.sizeY = 3;
		upWall1.sizeZ = 6;
        upWall1.infinityWall = true;
		upWall2.sizeY = 3;
		upWall2.sizeZ = 6;
		upWall2.infinityWall = true;

		// The top wall's centre is 5 units below the ground's top edge.
		upWall1.transform.position = Vector3.up * (roomSizeY * 0.5f - 5f);
		upWall1.sizeX = roomSizeX;
		upWall2.transform.position = Vector3.up * (roomSizeY * 0.5f - 5f);
		upWall2.sizeX = roomSizeX;

		//if we need offset
		if (type == 2 && upWall1.sizeX % 2 == 0)
		{
			upWall1.transform.position -= Vector3.right * 0.5f;
			upWall2.transform.position += Vector3.right * 0.5f;
		}

		// The first pass lays both segments full length from a middle anchor. The second pass
		// shrinks them from opposite ends to open the door gap. A type 4 side keeps only the first
		// pass.
		upWall1.ApplyWallSize(false);
		upWall2.ApplyWallSize(false);

		ElevatedGroundGenerator.editorTime += 1;
		//if the door is on left side, to do wall intervals
		if (type == 1)
		{
			upWall1.anchor = AxisDirections.LEFT;
			upWall1.sizeX = 4;
			upWall2.anchor = AxisDirections.RIGHT;
			upWall2.sizeX = roomSizeX - 9;
		}

		//if the door is nicely in middle, to do wall intervals
		if (type == 2)
		{
			upWall1.anchor = AxisDirections.LEFT;
			upWall1.sizeX = Mathf.FloorToInt(roomSizeX * 0.5f) - 2;
			upWall2.anchor = AxisDirections.RIGHT;
			upWall2.sizeX = Mathf.FloorToInt(roomSizeX * 0.5f) - 2;
		}

		//if the door is on right side, to do wall intervals
		if (type == 3)
		{
			upWall1.anchor = AxisDirections.LEFT;
			upWall1.sizeX = roomSizeX - 9;
			upWall2.anchor = AxisDirections.RIGHT;
			upWall2.sizeX = 4;
		}

		if (type != 4)
		{
			upWall1.ApplyWallSize(false);
			upWall2.ApplyWallSize(false);
		}
	}

	//generate DownWall1 and what happens to DownWall2 if needed according to 'type' of the bottom side
	public void GenerateDownWalls(int type)
	{
		ElevatedGroundGenerator.editorTime += 1;
		downWall1.anchor = AxisDirections.MIDDLE;
		downWall2.anchor = AxisDirections.MIDDLE;
		//generate first 
		if (type == 4)//daca in partea aia nu sunt usi
		{
			downWall1.gameObject.SetActive(true);
			downWall2.gameObject.SetActive(false);
		}
		else
		{
			downWall1.gameObject.SetActive(true);
			downWall2.gameObject.SetActive(true);
		}

		downWall1.sizeY = 13;
		downWall1.sizeZ = 6;
        downWall1.infinityWall = true;
		downWall2.sizeY = 13;
		downWall2.sizeZ = 6;
		downWall2.infinityWall = true;

		// The bottom wall is 13 units tall, and its centre is 9 units below the ground's bottom
		// edge.
		downWall1.transform.position = Vector3.up * -(roomSizeY * 0.5f + 9);
		downWall1.sizeX = roomSizeX;
		downWall2.transform.position = Vector3.up * -(roomSizeY * 0.5f + 9);
		downWall2.sizeX = roomSizeX;

		//if we need offset
		if (type == 2 && downWall1.sizeX % 2 == 0)
		{
			downWall1.transform.position -= Vector3.right * 0.5f;
			downWall2.transform.position += Vector3.right * 0.5f;
		}

		downWall1.ApplyWallSize(false);
		downWall2.ApplyWallSize(false);

		ElevatedGroundGenerator.editorTime += 1;
		//if the door is on left side, to do wall intervals
		if (type == 1)
		{
			downWall1.anchor = AxisDirections.LEFT;
			downWall1.sizeX = 4;
			downWall2.anchor = AxisDirections.RIGHT;
			downWall2.sizeX = roomSizeX - 9;
		}

		//if the door is nicely in middle, to do wall intervals
		if (type == 2)
		{
			downWall1.anchor = AxisDirections.LEFT;
			downWall1.sizeX = Mathf.FloorToInt(roomSizeX * 0.5f) - 2;
			downWall2.anchor = AxisDirections.RIGHT;
			downWall2.sizeX = Mathf.FloorToInt(roomSizeX * 0.5f) - 2;
		}

		//if the door is on right side, to do wall intervals
		if (type == 3)
		{
			downWall1.anchor = AxisDirections.LEFT;
			downWall1.sizeX = roomSizeX - 9;
			downWall2.anchor = AxisDirections.RIGHT;
			downWall2.sizeX = 4;
		}

		if (type != 4)
		{
			downWall1.ApplyWallSize(false);
			downWall2.ApplyWallSize(false);
		}
	}

	//generate RightWall1 and what happens to RightWall2 if needed according to 'type' of the right side
	public void GenerateRightWalls(int type)
	{
		ElevatedGroundGenerator.editorTime += 1;
		rightWall1.anchor = AxisDirections.MIDDLE;
		rightWall2.anchor = AxisDirections.MIDDLE;
		//generate first 
		if (type == 4)//daca in partea aia nu sunt usi
		{
			rightWall1.gameObject.SetActive(true);
			rightWall2.gameObject.SetActive(false);
		}
		else
		{
			rightWall1.gameObject.SetActive(true);
			rightWall2.gameObject.SetActive(true);
		}

		rightWall1.sizeX = 3;
		rightWall1.sizeZ = 6;
        rightWall1.infinityWall = true;
		rightWall2.sizeX = 3;
		rightWall2.sizeZ = 6;
		rightWall2.infinityWall = true;

		// Side walls are lowered 6.5 units and run the full room height before they are cut.
		rightWall1.transform.position = Vector3.up * -6.5f + Vector3.right * roomSizeX * 0.5f;
		rightWall1.sizeY = roomSizeY;
		rightWall2.transform.position = Vector3.up * -6.5f + Vector3.right * roomSizeX * 0.5f;
		rightWall2.sizeY = roomSizeY;

		rightWall1.ApplyWallSize(false);
		rightWall2.ApplyWallSize(false);
		ElevatedGroundGenerator.editorTime += 1;
		//if the door is near the top, to do wall intervals
		if (type == 1)
		{
			rightWall1.anchor = AxisDirections.UP;
			rightWall1.sizeY = 2;
			rightWall2.anchor = AxisDirections.DOWN;
			rightWall2.sizeY = roomSizeY - 11;
		}

		//if the door is nicely in middle, to do wall intervals
		if (type == 2)
		{
			rightWall1.anchor = AxisDirections.UP;
			rightWall1.sizeY = Mathf.FloorToInt(roomSizeY * 0.5f) - 6;
			rightWall2.anchor = AxisDirections.DOWN;
			rightWall2.sizeY = Mathf.FloorToInt(roomSizeY * 0.5f) - 3;
		}

		//if the door is near the bottom, to do wall intervals
		if (type == 3)
		{
			rightWall1.anchor = AxisDirections.UP;
			rightWall1.sizeY = roomSizeY - 17;
			rightWall2.anchor = AxisDirections.DOWN;
			rightWall2.sizeY = 7;
		}

		if (type != 4)
		{
			rightWall1.ApplyWallSize(false);
			rightWall2.ApplyWallSize(false);
		}
	}

	//generate leftWall1 and what happens to leftWall2 if needed according to 'type' of the left side
	public void GenerateLeftWalls(int type)
	{
		ElevatedGroundGenerator.editorTime += 1;
		leftWall1.anchor = AxisDirections.MIDDLE;
		leftWall2.anchor = AxisDirections.MIDDLE;
		//generate first 
		if (type == 4)//daca in partea aia nu sunt usi
		{
			leftWall1.gameObject.SetActive(true);
			leftWall2.gameObject.SetActive(false);
		}
		else
		{
			leftWall1.gameObject.SetActive(true);
			leftWall2.gameObject.SetActive(true);
		}

		leftWall1.sizeX = 3;
		leftWall1.sizeZ = 6;
        leftWall1.infinityWall = true;
		leftWall2.sizeX = 3;
		leftWall2.sizeZ = 6;
		leftWall2.infinityWall = true;

		leftWall1.transform.position = Vector3.up * -6.5f + Vector3.right * -roomSizeX * 0.5f;
		leftWall1.sizeY = roomSizeY;
		leftWall2.transform.position = Vector3.up * -6.5f + Vector3.right * -roomSizeX * 0.5f;
		leftWall2.sizeY = roomSizeY;

		leftWall1.ApplyWallSize(false);
		leftWall2.ApplyWallSize(false);
		ElevatedGroundGenerator.editorTime += 1;
		//if the door is near the top, to do wall intervals
		if (type == 1)
		{
			leftWall1.anchor = AxisDirections.UP;
			leftWall1.sizeY = 2;
			leftWall2.anchor = AxisDirections.DOWN;
			leftWall2.sizeY = roomSizeY - 11;
		}

		//if the door is nicely in middle, to do wall intervals
		if (type == 2)
		{
			leftWall1.anchor = AxisDirections.UP;
			leftWall1.sizeY = Mathf.FloorToInt(roomSizeY * 0.5f) - 6;
			leftWall2.anchor = AxisDirections.DOWN;
			leftWall2.sizeY = Mathf.FloorToInt(roomSizeY * 0.5f) - 3;
		}

		//if the door is near the bottom, to do wall intervals
		if (type == 3)
		{
			leftWall1.anchor = AxisDirections.UP;
			leftWall1.sizeY = roomSizeY - 17;
			leftWall2.anchor = AxisDirections.DOWN;
			leftWall2.sizeY = 7;
		}

		if (type != 4)
		{
			leftWall1.ApplyWallSize(false);
			leftWall2.ApplyWallSize(false);
		}
	}
}

/// <summary>
/// Door layout for the four sides, using the codes 1 to 4 described at GenerateUpWalls, plus the
/// sides that hold key doors.
/// </summary>
[System.Serializable]
public class DungeonDoorsData
{
    [Range(1, 4)]
    public int upWall;
    [Range(1, 4)]
    public int downWall;
    [Range(1, 4)]
    public int leftWall;
    [Range(1, 4)]
    public int rightWall;
	public List<AxisDirections> keyDoors = new List<AxisDirections>();

	/// <summary>
	/// All sides start at 0, which matches none of the codes 1 to 4.
	/// </summary>
	public DungeonDoorsData()
	{
		upWall = 0;
		rightWall = 0;
		leftWall = 0;
		downWall = 0;
	}

	/// <summary>
	/// Copies another layout and can mirror it left to right. A null source leaves every field at
	/// its default.
	/// </summary>
	public DungeonDoorsData(DungeonDoorsData copy, bool mirror = false)
	{
		if (copy == null)
			return;

		//map copy to current data
		upWall = copy.upWall;
		rightWall = copy.rightWall;
		leftWall = copy.leftWall;
		downWall = copy.downWall;
		// Without mirroring, keyDoors is the same list instance as the source's, so changes to one
		// show in both.
		keyDoors = copy.keyDoors;

		// Mirroring swaps the left and right sides and turns 1 into 3 and 3 into 1 on the top and
		// bottom. A middle door or a missing door is unchanged.
		if (mirror)
		{
			leftWall = copy.rightWall;
			rightWall = copy.leftWall;
			if (upWall == 3)
				upWall = 1;
			else if (upWall == 1)
				upWall = 3;
			if (downWall == 3)
				downWall = 1;
			else if (downWall == 1)
				downWall = 3;

			// A new list is built here, so the mirrored key door set never shares the source's
			// list.
			List<AxisDirections> flip = new List<AxisDirections>();
			if (copy.keyDoors.Contains(AxisDirections.RIGHT))
				flip.Add(AxisDirections.LEFT);

			if (copy.keyDoors.Contains(AxisDirections.LEFT))
				flip.Add(AxisDirections.RIGHT);

			if (copy.keyDoors.Contains(AxisDirections.UP))
				flip.Add(AxisDirections.UP);

			if (copy.keyDoors.Contains(AxisDirections.DOWN))
				flip.Add(AxisDirections.DOWN);

			keyDoors = flip;
		}
	}
}
