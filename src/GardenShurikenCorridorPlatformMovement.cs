using UnityEngine;
using DG.Tweening;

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

	/// <summary>
	/// Slides the platform to its end position over two seconds; the shadows go with it as its
	/// children.
	/// </summary>
	public void MovePlatform ()
	{
		platformTransform.DOKill ();
		platformTransform.DOLocalMove (platformEndingPosition, 2f).SetEase (Ease.InOutSine);
	}
}
