/*
 * Extends the camera upward on the cliff. Every 0.2 s it checks whether the camera's position lies
 * inside the area polygon. On entry, the anchor is placed on the first living player and tweened 8
 * units up over 5 s. On exit, it is tweened back to the player over 1 s and then switched off.
 * cameraDeactivating marks that return tween, so re-entering during it starts activation again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DowntownCliffDynamicCameraAnchor : MonoBehaviour
{
	public Transform towerTop;
	public Transform cameraAnchor;
	public PolygonCollider2D areaCollider;

	public bool cameraDeactivating = false;

	public IEnumerator Start()
	{
		while(true)
		{
			yield return gameTime.WaitForSeconds(0.2f);

			if(areaCollider.OverlapPoint(CameraSystem.instance.myTransform.position))
			{
				// Re-entering while the return tween runs counts as inactive, because the anchor
				// is still active but on its way out.
				if(cameraAnchor.gameObject.activeInHierarchy == false || cameraDeactivating == true)
				{
					ActivateCameraAnchor();
				}
			}
			else
			{
				if(cameraAnchor.gameObject.activeInHierarchy == true)
				{
					// Keeps the exit tween from being restarted on every poll.
					if(cameraDeactivating == false)
					{
						DeactivateCameraAnchor();
					}
				}
			}
		}
		
	}

	public void ActivateCameraAnchor()
	{
		cameraDeactivating = false;

		// Kills any running tween first; a killed return tween does not call its OnComplete, so
		// the anchor is not switched off after reactivating.
		cameraAnchor.DOKill();

		cameraAnchor.transform.parent = PlayersManager.instance.GetFirstAlivePlayer().transform;
		// Each activation starts from the player's origin.
		cameraAnchor.transform.localPosition = Vector3.zero;

		cameraAnchor.DOLocalMove(Vector3.up * 8f, 5f).SetEase(Ease.InSine);
		cameraAnchor.gameObject.SetActive(true);
	}

	public void DeactivateCameraAnchor()
	{
		cameraDeactivating = true;

		cameraAnchor.DOKill();
		// Setting parent keeps the world position, so the tween runs from the current offset back
		// to zero on the current first living player.
		cameraAnchor.transform.parent = PlayersManager.instance.GetFirstAlivePlayer().transform;


		cameraAnchor.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.OutQuad).OnComplete(DeactivateCameraAnchorFinish);
	}

	public void DeactivateCameraAnchorFinish()
	{
		cameraDeactivating = false;

		cameraAnchor.gameObject.SetActive(false);
	}
}
