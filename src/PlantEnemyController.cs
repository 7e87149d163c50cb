/*
 * A plant enemy built on EnemyController that never moves off the ground. The plant is removed for
 * good once the player's saved strings hold its data name. On enable it resets physics to height 0
 * and disables sprite rotation. If saved data marks it, it destroys its platform and itself.
 * Otherwise, after 0.5 s, it activates its platform and unparents it. Its hit-bounce, clash and
 * sprite-rotation overrides are empty, so those base reactions don't happen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlantEnemyController : EnemyController
{
    public GameObject myPlatform;
    public bool dontAttackBehaviour;
    public GameObject shadowParent;

    /// <summary>
    /// The key is the object name joined directly to the player's room scene name. For example,
    /// Plant1 in scene Forest gives Plant1Forest.
    /// </summary>
    public string MyDataName()
    {
        return (this.gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
    }

    public override void OnEnable()
    {
        this.GetDependencies();
        this.spriteRotationAxis.enabled = false;
        this.myPhysics.currentElevatedGround = null;
        this.myPhysics.height = 0;
        this.myPhysics.SetSpritesAtHeight();
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains(this.MyDataName()))
        {
            Debug.Log(("Estou aqui!!!" + this.gameObject.name));
            Destroy(this.myPlatform.gameObject);
            Destroy(this.gameObject);
        }
        else
        {
            base.StartCoroutine("DelayedOnEnable");
        }
    }

    public override IEnumerator DelayedOnEnable()
    {
        yield return gameTime.WaitForSeconds(0.5);
        this.myPlatform.gameObject.SetActive(true);
        // Unparenting makes the platform independent of the plant's transform, so destroying the
        // plant no longer takes the platform with it.
        this.myPlatform.transform.parent = null;
        this.myPlatform.GetComponent<ElevatedGround>().ignoreHookshotAfter = 1.5f;
    }

    public override void ClearSpriteRotation()
    {
    }

    public override void Start()
    {
        base.Start();
        this.deflectPlayerAttacks = false;
        // Clearing these names after base.Start leaves the plant with no idle, jump, prepare or
        // landing animation names.
        this.basicIdleAnimation = "";
        this.basicJumpingAnimation = "";
        this.prepareJumpAnimation = "";
        this.landingAnimation = "";
    }

    public override void GotHitBounceBack(Atributes hitObject)
    {
    }

    public override void Clashed(Atributes hitObject)
    {
    }
}
