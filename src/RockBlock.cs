/*
 * A breakable block that explosion hits, and sword hits when destroyWithSword is set, can destroy.
 * Unless reset is set, DestroyBlock records the destruction in the player's data strings under
 * GetDataString. Start reads that key to show the destroyed state immediately on later loads.
 * After a break, the ActivateObject coroutine turns off the colliders and then reveals
 * turnOnAfter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class RockBlock : MonoBehaviour
{

    public SpriteAnimator block;
    public SpriteAnimator shadow;

    public Transform reflexPivot;
    public GameObject transparencyTrigger;

    public bool destroyWithSword;

    public bool ice;
    public bool reset;
    GameObject lastCollider;

    public GameObject turnOffAfter;
    [FMODUnity.EventRef]
    public string iceBreakSound;

    public GameObject turnOnAfter;

    public bool isSafeDoor;

    private bool destroyed;

    public void OnCollisionEnter2D(Collision2D collision){
        if(PlayerInfo.cutscene){
            return;
        }

        // Only layer-11 objects with Atributes count. An explosion is recognized by its owner's
        // name containing "explosion", in any letter case.
        if(collision.gameObject.layer == 11 && collision.gameObject.GetComponent<Atributes>() != null){

            
            if(collision.gameObject.GetComponent<Atributes>().myOwner.gameObject.name.ToLower().Contains("explosion")){
                lastCollider = collision.gameObject;
                LevelController.playerInteractedWithScene = true;
                DestroyBlock(false);
            }

            // The attacker bounces back before DestroyBlock is called, so on a safe door the
            // bounce still happens even though the block stays intact.
            if(destroyWithSword && collision.gameObject.GetComponent<Atributes>().myType == HitObjectType.PlayerMelee){
                if(collision.gameObject.transform.parent.GetComponent<BasicCharacterController>() != null){
                    transform.parent.GetComponent<SortingObject>().SetDependencies();
                    collision.gameObject.transform.parent.GetComponent<BasicCharacterController>().AttackFailBounceBack(transform.parent.GetComponent<SortingObject>(), 1, 4, true, false);
                }
                LevelController.playerInteractedWithScene = true;
                lastCollider = collision.gameObject;
                DestroyBlock(false);
            }
        }
    }

    /// <summary>
    /// The key has no separator. For example, a parent named "Block1" in scene "Cave" gives
    /// "RockBlock=Block1Cave".
    /// </summary>
    public string GetDataString(){
        return "RockBlock="+transform.parent.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName;
    }

    /// <summary>
    /// Returns early during cutscenes. A safe door breaks only when mechaMissile is true, and the
    /// destroyed flag lets each block break only once.
    /// </summary>
    public void DestroyBlock(bool mechaMissile = false){
        if(PlayerInfo.cutscene){
            return;
        }

        if(isSafeDoor && !mechaMissile){
            return;
        }

        if(isSafeDoor && PlayerInfo.cutscene){
            return;
        }

        if(destroyed){
            return;
        }
        destroyed = true;
        

        // Sounds play only after the player has interacted with the scene. Both collision paths
        // set that flag before calling this method.
        if(LevelController.playerInteractedWithScene){
            if(ice){
                AudioController.Play(iceBreakSound);

            }else{
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.rockBlockDestroy, 3.5f, 0.9f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.punchingBagHit, 0.6f, 0.7f);
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit, 0.8f, 0.8f);
            }
        }


        // Records the key only if it is not already present, so repeated breaks cannot add
        // duplicates.
        if(!reset && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetDataString())) PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add(GetDataString());
        reflexPivot.transform.DOScaleY(0, 0.3f);
        block.PlayAnimationOnce("Destroy");
        if(shadow != null) shadow.PlayAnimationOnce("Destroy");
        block.mySpriteRenderer.DOKill();
        block.mySpriteRenderer.color = Color.white;
        if(transparencyTrigger != null) transparencyTrigger.gameObject.SetActive(false);

        // Three debris pieces come from the pool, of ice or wall type; safe doors spawn none.
        if(!isSafeDoor){

            string debris = "WallDebris";

            if(ice){
                debris = "IceDebris";
            }

            ObjectPoolManager.instance.ActivateSortingObjectPool(debris, false, transform.parent.GetComponent<SortingObject>()).gameObject.SetActive(true);
            ObjectPoolManager.instance.ActivateSortingObjectPool(debris, false, transform.parent.GetComponent<SortingObject>()).gameObject.SetActive(true);
            ObjectPoolManager.instance.ActivateSortingObjectPool(debris, false, transform.parent.GetComponent<SortingObject>()).gameObject.SetActive(true);
        }

        if(turnOffAfter != null){
            turnOffAfter.gameObject.SetActive(false);
        }

        StartCoroutine("ActivateObject");
    }


    public void Start()
    {
        // Restores the destroyed look without animation. It shows the last frame of "Destroy",
        // turns both colliders off at once, shows turnOnAfter and hides turnOffAfter.
        if(!reset && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(GetDataString())){
            
            reflexPivot.transform.DOScaleY(0, 0.1f);
            block.mySpriteRenderer.sprite = block.getSprite("Destroy", block.GetAnimation("Destroy").sprites.Length-1);
            if(shadow != null) shadow.mySpriteRenderer.sprite = shadow.getSprite("Destroy", shadow.GetAnimation("Destroy").sprites.Length-1);
            block.mySpriteRenderer.DOKill();
            block.mySpriteRenderer.color = Color.white;
            if(transparencyTrigger != null) transparencyTrigger.gameObject.SetActive(false);
            GetComponent<BoxCollider2D>().enabled = false;
            transform.parent.GetComponent<BoxCollider2D>().enabled = false;

            if(turnOnAfter != null) turnOnAfter.gameObject.SetActive(true);
            SetOnGround();
            
            if(turnOffAfter != null){
                turnOffAfter.gameObject.SetActive(false);
            }

        }

    }

    /// <summary>
    /// Colliders go off after 0.05 s. After 0.15 s more, and only when turnOnAfter is set, the
    /// object that broke the block is deactivated and turnOnAfter is shown.
    /// </summary>
    IEnumerator ActivateObject(){
        yield return gameTime.WaitForSeconds(0.05f);
        GetComponent<BoxCollider2D>().enabled = false;
        transform.parent.GetComponent<BoxCollider2D>().enabled = false;
        yield return gameTime.WaitForSeconds(0.15f);

        if(turnOnAfter != null){

            if(lastCollider != null)
                lastCollider.gameObject.SetActive(false);

            turnOnAfter.gameObject.SetActive(true);
        }


    }

    public bool setOnGround = true;
    /// <summary>
    /// When enabled, moves the block's sprites to the "Ground" sorting layer and gives the block
    /// the anti-reflection material.
    /// </summary>
    public void SetOnGround(){
        if(!setOnGround){
            return;
        }

        transform.parent.GetComponent<ElevatedGround>().spritesParent.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Ground";
        block.mySpriteRenderer.material = PseudoSingleton<Lists>.instance.antiReflexMaterial;

    }
}
