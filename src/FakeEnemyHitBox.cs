/*
 * Extra collider that sends small-bullet and explosion hits on to a real EnemyHitBox after
 * filtering by layer, by repeat contacts and by height.
 */
using UnityEngine;

public class FakeEnemyHitBox : MonoBehaviour
{
	public EnemyHitBox myRealHitBox;

	private float lastCollisionTime;

	private Collision2D lastHitObject;

	public void EyeButtonHit()
	{
		base.GetComponent<BoxCollider2D>().enabled = true;
	}

	public void OnEnable()
	{
		if (myRealHitBox == null)
		{
			// When none is assigned, an EnemyHitBox on the same object is used.
			myRealHitBox = GetComponent<EnemyHitBox>();
		}
	}

	public virtual void OnCollisionEnter2D(Collision2D hit)
	{
		if (hit.gameObject.layer != 11)
		{
			return;
		}
		// The same collision repeated within 0.01 seconds is ignored.
		if (Time.time < lastCollisionTime + 0.01f && hit == lastHitObject)
		{
			return;
		}
		if (!myRealHitBox.enabled)
		{
			return;
		}
		lastCollisionTime = Time.time;
		lastHitObject = hit;
		Atributes atributes = hit.gameObject.GetComponent<Atributes>();
		if (atributes == null)
		{
			return;
		}
		// Ignores hits from something more than 1 unit lower when the owner stands at height 0 on
		// elevated ground.
		if (myRealHitBox.myAtributes.myOwner != null && atributes.myOwner != null && atributes.myOwner.globalHeight < myRealHitBox.myAtributes.myOwner.globalHeight - 1f && myRealHitBox.myAtributes.myOwner.height == 0f && myRealHitBox.myAtributes.myOwner.currentElevatedGround != null)
		{
			return;
		}
		if (atributes.myType == HitObjectType.SmallBullet || atributes.myType == HitObjectType.Explosion)
		{
			// Forwarded only while the real collider is on; the flag is set before the real
			// handler runs through SendMessage.
			if (myRealHitBox.GetComponent<BoxCollider2D>().enabled)
			{
				myRealHitBox.recievedBulletDamage = true;
				myRealHitBox.SendMessage("OnCollisionEnter2D", hit);
			}
		}
	}
}
