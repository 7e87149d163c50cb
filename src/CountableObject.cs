using UnityEngine;

/// <summary>
/// Names the counter an object belongs to, for example the dream glasses fragments; the count of
/// handed-in objects is kept in the save under this name.
/// </summary>
public class CountableObject : MonoBehaviour
{
	public string countableName;
}
