/*
 * Gives out pooled blood splats through two ApplyBlood overloads. One copies sorting state from a
 * SortingObject; the other uses only a Transform's position. Requests within 0.05 seconds of the
 * last one return null unless force is set. The pool also holds the sprite arrays, shared index
 * and counter that BloodFX reads.
 */
using DG.Tweening;
using UnityEngine;

public class BloodFXPool : PseudoSingleton<BloodFXPool>
{
	public int activeBloods;
	public int bloodIndex;
	public Sprite[] bloodFootprints;
	public Sprite[] bloodSprites;
	public Sprite[] subBloodSprites;
	public Sprite[] bigBloodSprites;
	public Sprite[] bigSubBloodSprites;
	private ObjectPool myObjectPool;
	private SortingObject currentInstance;
	public float lastBloodTime;

	public void OnEnable()
	{
		myObjectPool = GetComponent<ObjectPool>();
	}

	public SortingObject ApplyBlood(SortingObject myCopy, Color myColor, bool big = false, bool tween = false, bool force = false)
	{
		// Example: with the last splat at 10.00, a call at 10.03 returns null, while one at 10.05
		// goes through.
		if (Time.time < lastBloodTime + 0.05f && !force)
		{
			return null;
		}
		lastBloodTime = Time.time;
		currentInstance = myObjectPool.activateSortingObject(false, myCopy);
		currentInstance.GetComponent<BloodFX>().ApplyBlood(myCopy, myColor, big);
		if (tween)
		{
			// A tweened splat grows from zero to full scale over 0.3 seconds.
			currentInstance.objectSprite.localScale = Vector3.zero;
			currentInstance.objectSprite.DOScale(1f, 0.3f);
		}
		return currentInstance;
	}

	public SortingObject ApplyBlood(Transform myCopy, Color myColor, bool big = false, bool tween = false, bool force = false)
	{
		if (Time.time < lastBloodTime + 0.05f && !force)
		{
			return null;
		}
		lastBloodTime = Time.time;
		currentInstance = myObjectPool.activateSortingObject(false, null);
		currentInstance.transform.position = myCopy.transform.position;
		// Passing null makes BloodFX pin the splat to ground height at the copied position.
		currentInstance.GetComponent<BloodFX>().ApplyBlood(null, myColor, big);
		if (tween)
		{
			currentInstance.objectSprite.localScale = Vector3.zero;
			currentInstance.objectSprite.DOScale(1f, 0.3f);
		}
		return currentInstance;
	}
}
