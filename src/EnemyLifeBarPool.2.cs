/*
 * Adds a static handle and a boss name banner to an object pool of enemy life bars. The banner
 * tweens to local y 29 when a name is set and to y -94 when cleared, each over 1 s;
 * DeactivateAllLifeBars only hides bars, while ResetLifeBars destroys them and starts with empty
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
#pragma warning disable 0649
public class EnemyLifeBarPool : ObjectPool
{

    public TextMeshProUGUI bossNameText;
    public RectTransform bossNameRect;
    public Sprite litBar;
    public Sprite blankBar;
    public PlayerLifeBarsController bossLifeBarContainer;
    public static EnemyLifeBarPool instance;
    
    void Awake()
    {
        // Each Awake overwrites the static handle, so the pool awakened last is the one other code
        // reaches.
        instance = this;
    }

    public void SetBossName(string text)
    {
        bossNameRect.transform.DOLocalMoveY(29, 1f);
        bossNameText.text = text;
    }

    public void ClearBossName()
    {
        bossNameRect.transform.DOLocalMoveY(-94, 1f);
    }

    public void DeactivateAllLifeBars()
    {
        foreach (EnemyLifeBarController lifeBar in aliveObjects)
        {
            lifeBar.gameObject.SetActive(false);
        }
        foreach (EnemyLifeBarController lifeBar in pooledObjects)
        {
            lifeBar.gameObject.SetActive(false);
        }
    }
    public void ResetLifeBars()
    {
        foreach (EnemyLifeBarController lifeBar in aliveObjects)
        {
            Destroy(lifeBar.gameObject);
        }
        foreach (EnemyLifeBarController lifeBar in pooledObjects)
        {
            Destroy(lifeBar.gameObject);
        }

        aliveObjects = new List<PooledObject>();
        pooledObjects = new List<PooledObject>();
    }
}
