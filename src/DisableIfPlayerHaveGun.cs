using UnityEngine;

/// <summary>
/// Deactivates this object at Start when the player has a gun.
/// </summary>
public class DisableIfPlayerHaveGun : MonoBehaviour
{
	private void Start()
	{
		if (PseudoSingleton<Helpers>.instance.PlayerHaveGun())
		{
			base.gameObject.SetActive(false);
		}
	}
}
