using UnityEngine;

/// <summary>
/// Deactivates this object at Start when the player has no gun.
/// </summary>
public class DisableIfPlayerDontHaveGun : MonoBehaviour
{
	private void Start()
	{
		if (!PseudoSingleton<Helpers>.instance.PlayerHaveGun())
		{
			base.gameObject.SetActive(false);
		}
	}
}
