/*
 * Pools enemy life bars and owns the single boss-name text. ApplyLifeBar takes a bar from the pool
 * and binds it to a target. For a boss bar it first clears the existing bars and writes the
 * translated boss name. The static instance is the first pool to wake, and disabling the pool
 * clears the name and disables every child bar.
 */
using UnityEngine;
using DG.Tweening;

public class EnemyLifeBarPool : ObjectPool
{
	public static EnemyLifeBarPool instance;

	private GameObject latestLifeBar;

	private float lastTimeBossBarActivation;

	public FText bossNameText;

	private float lastBossNameWriteTime;

	private bool forceUpdateText;

	public void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	public void ApplyLifeBar(Atributes lifeBarTarget, bool bossBar = false, float timeToDisappear = 5f)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			ClearBossName();
			return;
		}
		// A boss activation within 0.2 seconds of unscaled time of the previous one keeps the
		// current bars and name, so a burst of hits does not keep resetting them.
		if (bossBar && base.gameObject.activeInHierarchy && Time.unscaledTime > lastTimeBossBarActivation + 0.2f)
		{
			DeactivateAllBossBars();
			WriteBossName(lifeBarTarget);
			lastTimeBossBarActivation = Time.unscaledTime;
		}
		latestLifeBar = activateObject();
		latestLifeBar.GetComponent<EnemyLifeBars>().SetBar(lifeBarTarget, bossBar, timeToDisappear);
	}

	public void DeactivateAllBossBars()
	{
		DeactivateAllLifeBars();
		ClearBossName();
	}

	public void WriteBossName(Atributes boss)
	{
		// A rewrite within 0.1 seconds of the last one passes false to ApplyText, and a later
		// rewrite passes true.
		if (Time.unscaledTime < lastBossNameWriteTime + 0.1f)
		{
			forceUpdateText = false;
		}
		else
		{
			forceUpdateText = true;
		}
		lastBossNameWriteTime = Time.unscaledTime;
		if (!string.IsNullOrEmpty(boss.bossName))
		{
			bossNameText.text = TranslationSystem.FindTerm("BossNames", boss.bossName);
			if (!bossNameText.gameObject.activeSelf)
			{
				bossNameText.gameObject.SetActive(true);
			}
			bossNameText.ApplyText(forceUpdateText);
		}
		else
		{
			// A boss with an empty bossName shows the "???" placeholder.
			bossNameText.text = "???";
			if (!bossNameText.gameObject.activeSelf)
			{
				bossNameText.gameObject.SetActive(true);
			}
			bossNameText.ApplyText(forceUpdateText);
		}
	}

	public void ClearBossName()
	{
		// The text, originalText and character delay are all zeroed before the forced apply, and
		// only then is the object hidden.
		bossNameText.text = "";
		bossNameText.originalText = "";
		bossNameText.timeBetweenChars = 0f;
		bossNameText.ApplyText(forceApply: true);
		bossNameText.gameObject.SetActive(false);
	}

	public void DeactivateAllLifeBars()
	{
		ClearBossName();
		Helpers.DisableAllChild(base.transform);
	}

	public void OnDisable()
	{
		ClearBossName();
		DeactivateAllLifeBars();
	}
}
