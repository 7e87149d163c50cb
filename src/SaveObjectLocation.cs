/*
 * Saves in the current slot that a target object was delivered to this spot, and puts it back
 * there on later loads. The key joins this object's name, the current room's scene name and the
 * target's name. On enable, if the key exists, the target is moved here and this trigger turns
 * itself off. When the target collides with the trigger, the event fires and the key is saved. Any
 * key for the alternative position is then removed, so only one of the two placements stays
 * recorded, and the trigger turns off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SaveObjectLocation : MonoBehaviour
{
    public GameObject otherPossibleSavePosition;
    public Transform targetObject, targetParent;
    public Layers collisionLayer = Layers.Player;
    public UnityEvent eventCaller;
    bool activated;
    public string GetDataString() {
        // Example: a trigger named "Slot" in scene "Cave" with a target named "Box" gives
        // "SlotCaveBox".
        return gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName + targetObject.name;
    }
    public string GetDataStringFromOtherPos() {
        return (otherPossibleSavePosition != null ? otherPossibleSavePosition.name : "") + PseudoSingleton<MapManager>.instance.playerRoom.sceneName + targetObject.name;
    }

    public void OnEnable() {
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(GetDataString())) {
            PositionObject();
            gameObject.SetActive(false);
        }
    }

    public void OnCollisionEnter2D(Collision2D hit) {
        // Once the key is saved, any later collision returns at once.
        if (PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(GetDataString())){
            return;
        }
        Debug.Log("Colidiu!");
        // The target is matched by layer and by name only, so any object on that layer with the
        // same name counts.
        if (hit.gameObject.layer == (int)collisionLayer && hit.gameObject.name == targetObject.name) {
            if(activated){return;}
            // This flag stops a second collision in the same session from firing the event again
            // before the trigger is deactivated.
            activated = true;
            eventCaller.Invoke();
            PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Add(GetDataString());
            if(otherPossibleSavePosition != null && PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Contains(GetDataStringFromOtherPos())) {
                PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].dataStrings.Remove(GetDataStringFromOtherPos());
            }
            // The pushable object's tutorial arrow is hidden once the object is placed, both here
            // and when the placement is restored.
            if (targetObject.GetComponent<PushableObject>() != null && targetObject.GetComponent<PushableObject>().tutorialArrow != null) {
                targetObject.GetComponent<PushableObject>().tutorialArrow.gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The target is reparented first and then moved, so it ends up under targetParent at this
    /// trigger's world position.
    /// </summary>
    public void PositionObject(){
        if (targetObject.GetComponent<PushableObject>() != null && targetObject.GetComponent<PushableObject>().tutorialArrow != null) {
            targetObject.GetComponent<PushableObject>().tutorialArrow.gameObject.SetActive(false);
        }
        targetObject.parent = targetParent;
        targetObject.position = transform.position;
    }
}
