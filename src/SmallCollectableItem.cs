/*
 * A pickup that vanishes when a character touches it. The collision callback reads the collision
 * stored by myCollisionTrigger, and a BasicCharacterCollider on the other object passes its
 * controller's PlayerInfo to the overridable ItemCollected. ItemCollected shows a pooled effect,
 * if a pool is set, and then deactivates the item.
 */
using UnityEngine;

public class SmallCollectableItem : MonoBehaviour
{
    protected TopdownPhysics myPhysics;
    public ObjectPool myCollectionEffect;
    GameObject myCollectionEffectInstanceNormal;
    SortingObject myCollectionEffectInstance;
    public Rotate spriteRotationComponent;
    public SpriteRenderer itemSpriteRenderer;
    public CollisionTrigger myCollisionTrigger;


    public void SetDependencies()
    {
        myPhysics = GetComponent<TopdownPhysics>();
    }
    
    public void OnCollisionEnter2D()
    {
        Collision2D myColl = myCollisionTrigger.lastCollision;
        if (myColl.gameObject.GetComponent<BasicCharacterCollider>() != null)
        {
            ItemCollected(myColl.gameObject.GetComponent<BasicCharacterCollider>().myController.myInfo);
        }
    }



    public virtual void ItemCollected(PlayerInfo myPlayer)
    {
        if (myCollectionEffect != null)
        {
            // The pool's first child picks the effect type. A SortingObject effect is tied to
            // myPhysics, which only SetDependencies assigns, and mirrors the item's flipX; a plain
            // effect is placed at the item sprite's position.
            if (myCollectionEffect.transform.GetChild(0).GetComponent<SortingObject>() != null)
            {
                myCollectionEffectInstance = myCollectionEffect.activateSortingObject(false, myPhysics);
                myCollectionEffectInstance.objectSprite.transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = itemSpriteRenderer.flipX;
                myCollectionEffectInstance.gameObject.SetActive(true);
            }
            else
            {
                myCollectionEffectInstanceNormal = myCollectionEffect.activateObject(false);
                myCollectionEffectInstanceNormal.transform.position = itemSpriteRenderer.transform.position;
                myCollectionEffectInstanceNormal.gameObject.SetActive(true);
            }
        }
        this.gameObject.SetActive(false);
    }
}
