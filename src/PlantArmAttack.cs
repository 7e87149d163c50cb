/*
 * Runs one plant arm attack when enabled. OnEnable resets the rotation. It then deactivates the
 * object if Helpers reports a nonzero highest ground height at its position. Otherwise it starts
 * the coroutine named Animation. SpawnWallDebris asks ObjectPoolManager to activate a WallDebris
 * pool object tied to this SortingObject.
 */
using DG.Tweening;
using UnityEngine;

public class PlantArmAttack : MonoBehaviour
{
    public SortingObject mySortingObject;
    public GameObject myCollider;
    public GameObject myWarning;
    public float intervalBetweenWarningAndRubble = 0.5f;
    public GameObject groundRubble;
    public float intervalBetweenRubbleAndAttack = 0.5f;
    public float armAnimationTime = 0.3f;
    public SpriteRenderer armRenderer;
    public Transform armTransform;

    public void OnEnable()
    {
        this.transform.eulerAngles = Vector3.zero;
        if ((PseudoSingleton<Helpers>.instance.HighestGroundHeight(this.transform.position) != 0))
        {
            this.gameObject.SetActive(false);
        }
        // This check also stops the attack when a parent is inactive, not only after the
        // self-deactivation above.
        if ((!this.gameObject.activeInHierarchy))
        {
            return;
        }
        base.StartCoroutine("Animation");
    }

    public void SpawnWallDebris()
    {
        ObjectPoolManager.instance.ActivateSortingObjectPool("WallDebris", true, this.mySortingObject, true);
    }
}
