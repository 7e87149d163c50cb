using UnityEngine;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Counts layer 10 colliders in contact. It fires playerEnter only on the first arrival and
/// playerExit when the last one leaves.
/// </summary>
public class DetectPlayerTrigger : MonoBehaviour
{
	public void OnCollisionEnter2D(Collision2D hit)
	{
		if (hit.gameObject.layer == 10)
		{
			if (this.numberOfPlayers == 0)
			{
				this.playerEnter.Invoke();
			}
			this.numberOfPlayers++;
		}
	}

	public void OnCollisionExit2D(Collision2D hit)
	{
		if (hit.gameObject.layer == 10)
		{
			this.numberOfPlayers--;
			if (this.numberOfPlayers <= 0)
			{
				this.playerExit.Invoke();
				// Clamping to zero keeps a stray extra exit from leaving the count negative.
				this.numberOfPlayers = 0;
			}
		}
	}

	public UnityEvent playerEnter;

	public UnityEvent playerExit;

	public int numberOfPlayers;
}
