/*
 * After a 0.3 s wait, activates the objects that match where the first living player stands
 * relative to this object: up or down by y, right or left by x. Both axes are checked, so a player
 * above and to the right turns on two objects. A coordinate equal to this object's activates
 * neither object on that axis.
 */
using System.Collections;
using UnityEngine;

public class ActivateAccordingToPlayerPosition : MonoBehaviour
{
	public GameObject playerUp;

	public GameObject playerDown;

	public GameObject playerLeft;

	public GameObject playerRight;

	private IEnumerator Start()
	{
		yield return gameTime.WaitForSeconds(0.30000001f);
		// With no living player, nothing is activated.
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() == null)
		{
			yield break;
		}
		// In a flipped room the left and right targets are swapped before the x comparison. Empty
		// targets are skipped.
		if (PseudoSingleton<MapManager>.instance.playerRoom.flip)
		{
			GameObject swapped = playerLeft;
			playerLeft = playerRight;
			playerRight = swapped;
		}
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myTransform.position.y > base.transform.position.y && playerUp != null)
		{
			playerUp.gameObject.SetActive(value: true);
		}
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myTransform.position.y < base.transform.position.y && playerDown != null)
		{
			playerDown.gameObject.SetActive(value: true);
		}
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myTransform.position.x > base.transform.position.x && playerRight != null)
		{
			playerRight.gameObject.SetActive(value: true);
		}
		if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myTransform.position.x < base.transform.position.x && playerLeft != null)
		{
			playerLeft.gameObject.SetActive(value: true);
		}
	}
}
