using UnityEngine;

public partial class GardenShurikenCorridorPlatformMovement : MonoBehaviour 
{
	public Transform platformTransform;
	public SpriteRenderer[] shadows;
	public Vector3 platformEndingPosition;

	/// <summary>
	/// Receiver for the pillar's SendMessage.
	/// </summary>
	public void IndependentBulbLit ()
	{
		MovePlatform ();
	}
}
