using UnityEngine;

/// <summary>
/// Sits on a dialogue portrait prefab and names the NPC it shows; DialogueSystem reads the name
/// for the name label. Empty means no label.
/// </summary>
public class PortraitController : MonoBehaviour
{
	public string npcName;
}
