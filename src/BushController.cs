/*
 * Bush that can be cut down. On Start it sets its sorting height from the player's items and the
 * current area, and picks a random sprite and horizontal flip. A collision with anything carrying
 * Atributes that is not a small bullet cuts it, unless the object's owner is a holdable that has
 * not been thrown. Cutting swaps to the cut effect, disables the collider, and after one second
 * refreshes the sorting data.
 */
using UnityEngine;
using System.Collections;

public class BushController : MonoBehaviour {
	public GameObject grassFullObject;
	public GameObject grassCutEffect;
	public BoxCollider2D myCollider;
	public Sprite[] bushSprites;
	public SpriteRenderer bushSpriteRenderer;
	public bool dontChangeLabSize; //if set to false, it is going to change height if it is on lab on first game!
	// Use this for initialization
	public void Start () {
		// Without JumpBoots the bush is only 1 unit tall.
		if (Helpers.instance.PlayerHaveItem ("JumpBoots") == 0) {
			if (GetComponent<SortingObject> () != null) {
				GetComponent<SortingObject> ().Zsize = 1f;
			}
			if (GetComponent<ElevatedGround> () != null) {
				GetComponent<ElevatedGround> ().Zsize = 1f;
			}
		}
		// In the Lab, before IronEdge is owned and before "FinishedFirstPart" is recorded, this
		// sets the height to 99 and overrides the 1 set above.
		if (!dontChangeLabSize && MapManager.instance.playerRoom.areaName == "Lab" && Helpers.instance.PlayerHaveItem ("IronEdge") == 0 && !Helpers.instance.GetPlayerData ().dataStrings.Contains ("FinishedFirstPart")) {
			if (GetComponent<SortingObject> () != null) {
				GetComponent<SortingObject> ().Zsize = 99f;
			}
			if (GetComponent<ElevatedGround> () != null) {
				GetComponent<ElevatedGround> ().Zsize = 99f;
			}
		}
		// Random.Range with int bounds excludes the maximum, so only sprites 0 and 1 are ever
		// chosen.
		bushSpriteRenderer.sprite = bushSprites [Random.Range (0, 2)];
		// The x scale is set from Helpers.RandomDirection to flip the sprite; y and z stay 1.
		bushSpriteRenderer.transform.localScale = Vector3.right * Helpers.instance.RandomDirection () + Vector3.up + Vector3.forward;
	}

	public void OnCollisionEnter2D(Collision2D hit){
		if (hit.transform.GetComponent<Atributes> () != null && hit.transform.GetComponent<Atributes>().myType != HitObjectType.SmallBullet) {
			// Objects still held (owner is a HoldableObject with thrown false) do not cut the
			// bush.
			if (hit.transform.GetComponent <Atributes>().myOwner != null && hit.transform.GetComponent <Atributes>().myOwner.GetComponent <HoldableObject>() != null && ! hit.transform.GetComponent <Atributes>().myOwner.GetComponent <HoldableObject>().thrown) {
				return;
			}
			GotHit ();
		}
	}

	public void GotHit(){
		grassFullObject.gameObject.SetActive (false);
		grassCutEffect.GetComponent<SpriteRenderer> ().flipX = Helpers.instance.RandomBool ();
		grassCutEffect.SetActive (true);
		// Disabling the collider stops later collisions from cutting the bush again.
		myCollider.enabled = false;

		StartCoroutine ("SetOnGroundCoroutine");
	} 

	IEnumerator SetOnGroundCoroutine(){
		// Sorting is refreshed one second of game time after the cut.
		yield return gameTime.WaitForSeconds (1f);
		SetOnGround ();
	}

	public void SetOnGround(){
		GetComponent<SortingObject> ().CopyOtherObject (GetComponent<SortingObject> (), true);
		GetComponent<SortingObject> ().SetSpritesAtHeight ();
	}
}
