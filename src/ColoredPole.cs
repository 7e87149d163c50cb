/*
 * Animates a pole whose top drops to or rises from the ground and toggles two sets of objects with
 * it. At Start the pole registers itself with ColoredPoleController when one exists.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;

public class ColoredPole : MonoBehaviour {
	public bool bluePole;
	public Transform poleTop;
	public Transform poleBody;
	public Transform poleShadow;
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;
	public SortingGroup sortingGroup;
	/// <summary>
	/// Set before the tween starts, so it reflects the target state while the top is still moving.
	/// </summary>
	public bool poleIsDown;
	
	/// <summary>
	/// Local Y targets for poleTop: -0.69 when down and 1.812 when up. Both moves take 0.5 seconds
	/// with a bounce ease.
	/// </summary>
	public float topGroundPosition = -0.69f;
	public float topHighPosition = 1.812f;
	private Ease movementEase = Ease.OutBounce;
	public void Start () {
		if (PseudoSingleton<ColoredPoleController>.instance != null) {
			PseudoSingleton<ColoredPoleController>.instance.poles.Add(this);
		}
	}

	/// <summary>
	/// Kills tweens on the top, its sprite renderer, the body and the shadow, so a new move
	/// replaces one still running instead of competing with it.
	/// </summary>
	public void StopTweens () {
		poleTop.DOKill(false);
		poleTop.GetComponent<SpriteRenderer>().DOKill(false);
		poleBody.transform.DOKill(false);
		poleShadow.transform.DOKill(false);
	}

	/// <summary>
	/// Lowers the top to the ground with a bounce, draws the pole at ground level and switches the
	/// listed objects: objectsToActivate on, objectsToDeactivate off.
	/// </summary>
	public void PoleDown (bool playSound) {
		if (playSound) {
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.barrierDoorLowering);
		}
		poleIsDown = true;
		StopTweens();
		poleTop.DOLocalMoveY(topGroundPosition, 0.5f).SetEase(movementEase);
		SetOnGround();
		Helpers.ObjectManager(objectsToActivate, true);
		Helpers.ObjectManager(objectsToDeactivate, false);
	}

	/// <summary>
	/// Raises the top again and switches the listed objects back.
	/// </summary>
	public void PoleUp (bool playSound) {
		if (playSound) {
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.barrierDoorRising);
		}
		poleIsDown = false;
		StopTweens();
		poleTop.DOLocalMoveY(topHighPosition, 0.5f).SetEase(movementEase);
		SetOnDefault();
		Helpers.ObjectManager(objectsToActivate, false);
		Helpers.ObjectManager(objectsToDeactivate, true);
	}

	public void SetOnDefault () {
		sortingGroup.sortingLayerName = "Default";
	}

	/// <summary>
	/// Also resets sortingOrder to 0, which SetOnDefault leaves unchanged.
	/// </summary>
	public void SetOnGround () {
		sortingGroup.sortingLayerName = "Default";
		sortingGroup.sortingOrder = 0;
	}
}
