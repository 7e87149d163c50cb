/*
 * Plays an enemy's death: Death starts DeathCoroutine by name and reports the death to the
 * controller, while the coroutine waits 0.75 seconds of game time and then calls Morte on the hit
 * box.
 */
using UnityEngine;
using System.Collections;

public class EnemyDeathAnimation : MonoBehaviour
{
    #region Components
    public EnemyController myController;
    public EnemyHitBox myHitBox;
    #endregion

    public Transform spriteRotationPivot;


    #region Events
    public virtual void OnEnable()
    {
        // Clears any rotation left on the pivot each time the object is enabled.
        spriteRotationPivot.localEulerAngles = Vector3.zero;
    }
    #endregion


    #region Functions
    public void Death()
    {
        StartCoroutine("DeathCoroutine");

        if (myController != null)
        {
            myController.OnDeath(null);
        }
    }

    public virtual IEnumerator DeathCoroutine()
    {
        yield return gameTime.WaitForSeconds(0.75f);

        myHitBox.Morte(false,true);

        yield return null;
    }
    #endregion
}
