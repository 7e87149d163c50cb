/*
 * Drives one pooled life bar. SetBar binds the bar to a target and sizes it as a wide boss bar or
 * a small enemy bar. It then starts a coroutine that sets the red fill to the remaining life and
 * eases a purple fill down from the pre-hit amount. A target keeps one bar in myLifeBarHUD; a
 * request through a second bar is passed to the first, and the second is turned off. Enemy bars
 * follow their owner until time runs out, while boss bars stay fixed for seven seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class EnemyLifeBars : MonoBehaviour
{
	public RectTransform fullFill;

	public RectTransform redFill;

	public RectTransform purpleFill;

	private Coroutine myBarCoroutine;

	private float endBarTime;

	public Transform myTransform;

	public bool lastBarWasBossBar;

	private Vector3 lastDetectedPosition;

	private Tween purpleFillTween;

	private Atributes currentTarget;

	private Vector2 defaultFillPosition;

	private void Awake()
	{
		defaultFillPosition = fullFill.anchoredPosition;
	}

	public void Start()
	{
		GetComponent<Image>().color = Color.grey;
	}

	public void SetBar(Atributes target, bool bossBar = false, float timeToDisappear = 5f)
	{
		if (!base.transform.parent.gameObject.activeInHierarchy)
		{
			return;
		}
		if (target.myOwner == null && !bossBar)
		{
			return;
		}
		// Another bar already serves this target, so that bar is refreshed and this pooled object
		// goes back to the pool. When the bar switches from boss to normal, the boss name is
		// cleared.
		if (target.myLifeBarHUD != null && target.myLifeBarHUD != this)
		{
			if (target.myLifeBarHUD.lastBarWasBossBar && !bossBar)
			{
				EnemyLifeBarPool.instance.ClearBossName();
			}
			target.myLifeBarHUD.SetBar(target, bossBar, timeToDisappear);
			base.gameObject.SetActive(false);
			return;
		}
		target.myLifeBarHUD = this;
		currentTarget = target;
		if (bossBar)
		{
			fullFill.sizeDelta = new Vector2(250f, 6f);
		}
		else
		{
			fullFill.sizeDelta = new Vector2(32f, 3f);
		}
		base.gameObject.SetActive(true);
		myTransform = base.transform;
		if (myBarCoroutine != null)
		{
			StopCoroutine(myBarCoroutine);
		}
		endBarTime = Time.time + timeToDisappear;
		// A target at zero life or below keeps its bar for only half a second.
		if (target.life <= 0)
		{
			endBarTime = Time.time + 0.5f;
		}
		// SetActive(true) leaves the object inactive in the hierarchy while a parent is off, and a
		// coroutine cannot start then, so the bar is disabled instead.
		if (!base.gameObject.activeInHierarchy)
		{
			if (bossBar)
			{
				EnemyLifeBarPool.instance.ClearBossName();
			}
			base.gameObject.SetActive(false);
		}
		else
		{
			myBarCoroutine = StartCoroutine(BarCoroutine(target, bossBar));
		}
	}

	private IEnumerator BarCoroutine(Atributes target, bool bossBar = false)
	{
		lastBarWasBossBar = bossBar;
		// Width is the full width times life over totalLife, so a boss bar of 250 at 30 of 100
		// life gives 75. Negative life is clamped to 0.
		float redWidth = fullFill.sizeDelta.x * (target.life * 1f / target.totalLife);
		if (redWidth < 0f)
		{
			redWidth = 0f;
		}
		// The purple fill is reset to the pre-hit width when it is no wider than red or wider than
		// the full bar. With width 32, life 50, damage 25 and total 100, that is 32 × 0.75 = 24.
		if (purpleFill.sizeDelta.x <= redWidth || purpleFill.sizeDelta.x > fullFill.sizeDelta.x)
		{
			float x = fullFill.sizeDelta.x * ((target.life + target.lastRecievedDamage) * 1f / target.totalLife);
			// The y of -2 in sizeDelta makes the fill 2 units shorter than its anchored area.
			purpleFill.sizeDelta = Vector2.right * x - Vector2.up * 2f;
		}
		redFill.sizeDelta = Vector2.right * redWidth - Vector2.up * 2f;
		if (purpleFillTween != null)
		{
			purpleFillTween.Kill();
		}
		// Killing the old tween lets each new hit restart it: a 0.5 second wait, then purple
		// shrinks to red over 0.5 seconds.
		purpleFillTween = purpleFill.DOSizeDelta(redFill.sizeDelta, 0.5f).SetDelay(0.5f);
		if (bossBar)
		{
			fullFill.anchoredPosition = Vector2.down * 96f;
			yield return new WaitForSeconds(7f);
		}
		else
		{
			fullFill.anchoredPosition = defaultFillPosition;
			while (Time.time < endBarTime && target != null)
			{
				if (!bossBar && target.myOwner.myGameObject.activeInHierarchy)
				{
					// The position is sampled only while the owner's object is active, so a hidden
					// owner leaves the bar at its last known spot, 1.5 times Zsize above the feet.
					lastDetectedPosition = target.myOwner.GetCharacterFootPosition() + Vector3.up * (target.myOwner.Zsize * 1.5f);
				}
				if (bossBar || (!bossBar && target.myOwner.myTransform != null))
				{
					myTransform.position = lastDetectedPosition;
				}
				yield return null;
			}
		}
		if (bossBar)
		{
			EnemyLifeBarPool.instance.ClearBossName();
		}
		// Releases ownership so the next SetBar for this target takes a fresh bar.
		target.myLifeBarHUD = null;
		base.gameObject.SetActive(false);
	}

	public void OnDisable()
	{
		if (lastBarWasBossBar)
		{
			EnemyLifeBarPool.instance.ClearBossName();
		}
		// Clears the link only if the target still points to this bar and not to one that replaced
		// it.
		if (currentTarget != null && currentTarget.myLifeBarHUD == this)
		{
			currentTarget.myLifeBarHUD = null;
		}
		base.gameObject.SetActive(false);
	}
}
