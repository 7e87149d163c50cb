/*
 * An enemy that stays put: it never turns to face targets, and its attack cycle only waits. On
 * death it flashes, spawns explosions, and records a key built from "DarkBlorb", the object name
 * and the room's scene name in the player's data strings. OnEnable checks that key, so a defeated
 * one stays gone when the room loads again. It also removes itself during
 * RaquelBody.escapeCutscene once "MeteorWeaponAtPedestal" has been recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

public class DarkBlorb : EnemyController
{
    public GameObject myPlatformCollider;
    public bool dontAttackBehaviour;

    public override void OnEnable()
    {
        base.OnEnable();

        spriteRotationAxis.transform.eulerAngles = Vector3.zero;
        spriteRotationAxis.enabled = false;

        // For an object named "B1" in scene "Cave", the key is "DarkBlorbB1Cave"; it must match
        // the key written in DeathAnimation.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DarkBlorb" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
        {
            SetCorpse(false);
            gameObject.SetActive(false);
        }

        if (RaquelBody.escapeCutscene && PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MeteorWeaponAtPedestal"))
        {
            SetCorpse(false);
            gameObject.SetActive(false);
        }
    }

    public override void Start()
    {
        base.Start();


        deflectPlayerAttacks = false;

        //set animations
        basicMovementAnimation = "Walk";
        basicIdleAnimation = "Idle";
        basicJumpingAnimation = "Idle";
        prepareJumpAnimation = "";
        landingAnimation = "";

     
        walkDurationWhenSearchingForPlayer = 2;
        myAnimator.PlayAnimationLoop("Idle");
    }

    public override void PlayGotHitAnimation()
    {
        myAnimator.PlayAnimationLoop("Idle");
    }

    public override void FacePoint(Vector3 target)
    {//dont really change your look position

    }
    
    public override IEnumerator AttackCycle()
    {
        while (true)
        {
            // Loops forever, waiting one second each time, so this enemy never attacks.
            yield return gameTime.WaitForSeconds(1);
        }
    }

    public override IEnumerator DeathAnimation(Atributes hitObject )
    {
        GotHitSound(hitObject);
        // The hitbox and the platform collider are turned off before the flashing, so during the
        // death animation the enemy can no longer be hit or stood on.
        myHitBox.GetComponent<BoxCollider2D>().enabled = false;
        myPlatformCollider.gameObject.SetActive(false);

        // 25 rounds of 0.05 s off and 0.05 s on take about 2.5 s of game time, with one explosion
        // per round at a random point in the hitbox, raised by the enemy's global height.
        for (int i = 0; i < 25; i++)
        {
            myAnimator.mySpriteRenderer.enabled = false;
            yield return gameTime.WaitForSeconds(.05f);
            myAnimator.mySpriteRenderer.enabled = true;
            yield return gameTime.WaitForSeconds(.05f);

            ObjectPoolManager.instance.ActivatePoolObject("Explosion", Vector3.one, true).transform.position =

                PseudoSingleton<Helpers>.instance.RandomPointInsideCollider(myHitBox.GetComponent<BoxCollider2D>())
                + Vector3.up * myPhysics.globalHeight;
        }

        // Checked first so a repeated death does not add the key twice.
        if (!PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("DarkBlorb" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName))
        {
            PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("DarkBlorb" + gameObject.name + PseudoSingleton<MapManager>.instance.playerRoom.sceneName);
        }
        
        

        if (currentTrail != null)
            currentTrail.Stop(myPhysics);

        SetCorpse(false);
        myHitBox.Morte(false);
    }

}
