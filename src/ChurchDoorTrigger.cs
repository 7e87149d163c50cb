/*
 * Controls a breakable door. Start restores the broken state if the saved string
 * ChurchDoorDestroyed is present. A collision from an explosion, or from a character riding a
 * spinner, runs DestroyBlock. DestroyBlock saves that string, plays the break effects and, after a
 * delay, switches to the passable state. The destroyed flag keeps the break from happening more
 * than once per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChurchDoorTrigger : MonoBehaviour
{
	public Sprite doorDestroyed;

	public SpriteAnimator myAnimator;

	[FMODUnity.EventRef]
	public string hitSound1;

	public bool destroyed;

	public GameObject[] objectsToDeactivate;

	public GameObject doorTrigger;

	public void Start()
	{
		// When the state is saved, the door skips its intact setup and shows the broken sprite at
		// once.
		if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("ChurchDoorDestroyed"))
		{
			PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(this.objectsToDeactivate, false);
			this.doorTrigger.gameObject.SetActive(true);
			this.myAnimator.mySpriteRenderer.sprite = this.doorDestroyed;
			this.destroyed = true;
			return;
		}
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(this.objectsToDeactivate, true);
		this.doorTrigger.gameObject.SetActive(false);
	}

	private IEnumerator Soundplay()
	{
		for (;;)
		{
			AudioController.Play(this.hitSound1, 1f, 1f);
			yield return gameTime.WaitForSeconds(1.0);
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		Debug.Log(collision.gameObject);
		// Checked first, so hits after the break, or during a cutscene, do nothing.
		if (this.destroyed)
		{
			return;
		}
		if (PlayerInfo.cutscene)
		{
			return;
		}
		// A collider has exactly one layer, so one collision passes at most one of these tests and
		// starts DestroyBlock at most once.
		if (collision.gameObject.layer == 11 && collision.gameObject.GetComponent<Atributes>() != null && collision.gameObject.GetComponent<Atributes>().myType == HitObjectType.Explosion)
		{
			base.StartCoroutine("DestroyBlock");
		}
		if (collision.gameObject.layer == 10 && collision.gameObject.GetComponent<BasicCharacterCollider>() != null && collision.gameObject.GetComponent<BasicCharacterCollider>().myController.ridingSpinner)
		{
			base.StartCoroutine("DestroyBlock");
		}
	}

	public IEnumerator DestroyBlock()
	{
		// Set before any yield so collisions during the effects cannot start the coroutine again.
		this.destroyed = true;
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("ChurchDoorDestroyed");
		this.myAnimator.PlayAnimationOnce("DoorDestroy");
		AudioController.Play(this.hitSound1, 1f, 1f);
		string targetSet = "WallDebris";
		// Three debris objects from the WallDebris pool are placed using this door's
		// SortingObject.
		ObjectPoolManager.instance.ActivateSortingObjectPool(targetSet, false, base.transform.GetComponent<SortingObject>(), false).gameObject.SetActive(true);
		ObjectPoolManager.instance.ActivateSortingObjectPool(targetSet, false, base.transform.GetComponent<SortingObject>(), false).gameObject.SetActive(true);
		ObjectPoolManager.instance.ActivateSortingObjectPool(targetSet, false, base.transform.GetComponent<SortingObject>(), false).gameObject.SetActive(true);
		this.myAnimator.mySpriteRenderer.material = PseudoSingleton<Lists>.instance.flashMaterial;
		PseudoSingleton<CameraSystem>.instance.startShake(8, 8, false);
		// A 0.05 second hit flash, then the normal material; the passable state follows one second
		// later.
		yield return gameTime.WaitForSeconds(0.05f);
		this.myAnimator.mySpriteRenderer.material = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
		yield return gameTime.WaitForSeconds(1.0);
		PseudoSingleton<Helpers>.instance.EnableOrDisableObjects(this.objectsToDeactivate, false);
		this.doorTrigger.gameObject.SetActive(true);
		yield break;
	}
}
