/*
 * Drops an ice spike onto this object's position each time it is enabled. A shadow grows under the
 * target and the spike falls from 30 units above. On landing the collider turns on, a sound and
 * hit particles play, pooled debris is spawned, and the object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMODUnity;


public class IceSpike : MonoBehaviour
{
    public Transform spike;
    public Transform shadow;
    public BoxCollider2D boxCollider;

    [EventRef]
    public string spikeSound;

    public void OnEnable()
    {

        if (boxCollider != null)
        {
           // Kept off during the fall, so the collider stays inactive until the landing step turns
           // it back on.
           boxCollider.enabled = false;
        }

        StartCoroutine("SpikeFall");
        
    }

    IEnumerator SpikeFall()
    {
        if (spike == null)
        {
            yield break;
        }

        if (spike != null)
        {
            spike.gameObject.SetActive(true);
        }
 
        shadow.gameObject.SetActive(true);

        if (spike != null)
        {
            spike.transform.position = transform.position + Vector3.up*30f;
        }

        shadow.transform.localScale = Vector3.zero;

        shadow.DOScale(Vector3.one*1.25f, 0.5f);

        // Timing: the shadow starts growing at 0 s, the spike starts falling at 0.25 s, and the
        // 0.66 s wait matches the fall tween, so the landing effects run at about 0.91 s as it
        // arrives.
        yield return gameTime.WaitForSeconds(0.25f);

        if (spike != null)
        {
            spike.DOMoveY(transform.position.y, 0.66f).SetEase(Ease.InQuad);
        }

        yield return gameTime.WaitForSeconds(0.66f);

        boxCollider.enabled = true;

        spike.gameObject.SetActive(false);

        shadow.gameObject.SetActive(false);

        AudioController.Play(spikeSound);
        
        ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one*0.6f, true).transform.position = transform.position;

        yield return gameTime.WaitForSeconds(0.1f);

        ObjectPoolManager.instance.ActivateSortingObjectPool(debris, false, GetComponent<SortingObject>()).gameObject.SetActive(true);

        Destroy(gameObject);

    }

    
    public string debris = "IceDebris";
}
