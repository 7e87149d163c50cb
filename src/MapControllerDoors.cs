/*
 * Links map door pins to map rooms for one map level. ApplyDoors treats every child of this object
 * as a door pin and tests it against each active room of the chosen level, including that room's
 * child rects. It records the door on each room it touches and each touched room on the pin. It
 * then gives each room's door a direction and an index from the room's up, down, right and left
 * neighbour lists. Overlap is tested on world-space rectangles built from each RectTransform.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapControllerDoors : MonoBehaviour
{
	public MapLevel currentMapLevel;
	public MapPopupController mapController; 

	private bool firstDebug = false;

    public void ApplyDoors()
    {
		// Reset so that only the first overlap test of each call is logged.
		firstDebug = false;
		
		// Surface is used when the level is neither aboveground nor underground.
		GameObject[] roomList = mapController.surfaceRooms;
		if(currentMapLevel == MapLevel.Aboveground)
		{
			roomList = mapController.abovegroundRooms;
		}
		
		if(currentMapLevel == MapLevel.Underground)
		{
			roomList = mapController.undergroundRooms;
		}
		
		foreach(var roomO in roomList)
		{
			if(roomO.activeInHierarchy)
			{
				// Fresh lists on each call keep reruns from stacking duplicates; inactive rooms
				// keep whatever lists they already had.
				roomO.GetComponent<MapPopupRoom>().doors = new List<MapDoorObject>();
			}
		}
		
		for(int i = 0; i < transform.childCount; i++)
		{
			// Every child must carry both a MapControllerDoorPin and a RectTransform.
			transform.GetChild(i).GetComponent<MapControllerDoorPin>().roomsIOverlap = new List<GameObject>();
			
			foreach (var roomO in roomList)
			{
				if(roomO.activeInHierarchy)
				{
					if(RectOverlaps(transform.GetChild (i).GetComponent<RectTransform>(), roomO.GetComponent<RectTransform>()))
					{
						roomO.GetComponent<MapPopupRoom>().doors.Add (new MapDoorObject(transform.GetChild(i).GetComponent<RectTransform>()));
						transform.GetChild(i).GetComponent<MapControllerDoorPin>().roomsIOverlap.Add(roomO);
					}
					else
					{
						// A room's child rects count as part of it, and the break adds the door
						// only once however many children it touches.
						for(int j = 0; j < roomO.transform.childCount; j++)
						{
							if(RectOverlaps(transform.GetChild (i).GetComponent<RectTransform>(), roomO.transform.GetChild(j).GetComponent<RectTransform>()))
							{
								roomO.GetComponent<MapPopupRoom>().doors.Add (new MapDoorObject(transform.GetChild(i).GetComponent<RectTransform>()));
								transform.GetChild(i).GetComponent<MapControllerDoorPin>().roomsIOverlap.Add(roomO);
								break;
							}
						}
					}
				}
			}
		}
	
		foreach (var roomO in roomList)
		{
			if(roomO.GetComponent<MapPopupRoom>().doors != null)
			{
				foreach (var doorO in roomO.GetComponent<MapPopupRoom>().doors)
				{
					// id is the position of the matching room within that neighbour list; for
					// example, a match on the third up room gives UP with id 2.
					int id = 0;
					foreach (var roomO2 in roomO.GetComponent<MapPopupRoom>().upRooms)
					{
						if(doorO.door.GetComponent<MapControllerDoorPin>().roomsIOverlap.Contains(roomO2))
						{
							doorO.direction = AxisDirections.UP;
							doorO.id = id;
							doorO.door.gameObject.name = roomO.gameObject.name + " to " + roomO2.gameObject.name + " | id = " + doorO.id;
							break;
						}
						id++;
					}
					
					// The lists are checked in the order up, down, right, left, and a later match
					// overwrites an earlier one. A door touching both an up and a left neighbour
					// therefore ends as LEFT, and a door matching none stays MIDDLE with id 0.
					id = 0;
					foreach (var roomO2 in roomO.GetComponent<MapPopupRoom>().downRooms)
					{
						if(doorO.door.GetComponent<MapControllerDoorPin>().roomsIOverlap.Contains(roomO2))
						{
							doorO.direction = AxisDirections.DOWN;
							doorO.id = id;
							doorO.door.gameObject.name = roomO.gameObject.name + " to " + roomO2.gameObject.name + " | id = " + doorO.id;
							break;
						}
						id++;
					}
					
					id = 0;
					foreach (var roomO2 in roomO.GetComponent<MapPopupRoom>().rightRooms)
					{
						if(doorO.door.GetComponent<MapControllerDoorPin>().roomsIOverlap.Contains(roomO2))
						{
							doorO.direction = AxisDirections.RIGHT;
							doorO.id = id;
							doorO.door.gameObject.name = roomO.gameObject.name + " to " + roomO2.gameObject.name + " | id = " + doorO.id;
							break;
						}
						id++;
					}
					
					id = 0;
					foreach (var roomO2 in roomO.GetComponent<MapPopupRoom>().leftRooms)
					{
						if(doorO.door.GetComponent<MapControllerDoorPin>().roomsIOverlap.Contains(roomO2))
						{
							doorO.direction = AxisDirections.LEFT;
							doorO.id = id;
							doorO.door.gameObject.name = roomO.gameObject.name + " to " + roomO2.gameObject.name + " | id = " + doorO.id;
							break;
						}
						id++;
					}
				}
			}
		}
	}
	
	private bool RectOverlaps(RectTransform rectTrans1, RectTransform rectTrans2)
	{
		// Interior rooms never count as overlapping a door.
		if(IsInteriorRoom(rectTrans1) || IsInteriorRoom(rectTrans2))
		{
			return false;
		}
		
		// Treats the position as the rect's centre: x 100, rect width 20 and lossyScale 0.5 give a
		// rect starting at x 95 with width 10, spanning 95 to 105.
		Rect rect1 = new Rect(rectTrans1.transform.position.x - Mathf.Abs(rectTrans1.rect.width * rectTrans1.transform.lossyScale.x * 0.5f), 
		                      rectTrans1.position.y - Mathf.Abs(rectTrans1.rect.height * rectTrans1.transform.lossyScale.y * 0.5f), 
		                      rectTrans1.rect.width * rectTrans1.transform.lossyScale.x, rectTrans1.rect.height * rectTrans1.transform.lossyScale.y);
		
		Rect rect2 = new Rect(rectTrans2.transform.position.x - Mathf.Abs(rectTrans2.rect.width * rectTrans2.transform.lossyScale.x * 0.5f), 
		                      rectTrans2.position.y - Mathf.Abs(rectTrans2.rect.height * rectTrans2.transform.lossyScale.y * 0.5f),
		                      rectTrans2.rect.width * rectTrans2.transform.lossyScale.x, rectTrans2.rect.height * rectTrans2.transform.lossyScale.y);
		
		if(!firstDebug)
		{
			firstDebug = true;
			Debug.Log("Door = " + rectTrans1.gameObject.name + " | y min = " + rect1.yMin + " | y max = " + rect1.yMax); 
			Debug.Log("Room = " + rectTrans2.gameObject.name + " | y min = " + rect2.yMin + " | y max = " + rect2.yMax);
		}
		
		return rect1.Overlaps(rect2);
	}
	
	public bool IsInteriorRoom(RectTransform target)
	{
		if(target.GetComponent<MapPopupRoom>() != null && target.GetComponent<MapPopupRoom>().isInteriorRoom)
		{
			return true;
		}
		return false;
	}
}

/// <summary>
/// Door found on a room, holding the pin's RectTransform, its direction and its index within that
/// direction's neighbour list.
/// </summary>
[System.Serializable]
public class MapDoorObject
{
    public RectTransform door;
    public AxisDirections direction;
    public int id;
    
    public MapDoorObject(RectTransform newDoor)
    {
        door = newDoor;
        direction = AxisDirections.MIDDLE;
        id = 0;
    }
}
