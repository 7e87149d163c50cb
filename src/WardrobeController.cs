using UnityEngine;

/// <summary>
/// The wearable item that the dream glasses fragments put together.
/// </summary>
public class WardrobeController : MonoBehaviour
{
}
