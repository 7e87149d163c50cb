/*
 * At Start, activates nodeObject if the dungeon's player room has this nodeName, and otherwise
 * activates exception. Either may be null, and nothing is ever deactivated here.
 */
using UnityEngine;

public class NodeSpecificObject : MonoBehaviour
{
    public string nodeName;

    public GameObject nodeObject;
    public GameObject exception;

    void Start()
    {
        if (DungeonMapLoader.instance.playerRoom.nodeName == this.nodeName)
        {
            if (nodeObject != null)
            {
                nodeObject.gameObject.SetActive(true);
            }
        }
        else
        {
            if (exception != null)
            {
                exception.gameObject.SetActive(true);
            }
        }
    }
}
