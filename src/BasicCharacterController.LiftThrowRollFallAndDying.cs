/*
 * Coroutines that run the character's timed actions: lifting and throwing a held object, a dodge
 * roll, falling into a hole, spikes or deep water, and the death sequence with money loss. Each
 * one sets state flags on the controller, such as holdingObject, dashing and fallingIntoHole, then
 * drives myPhysics delta and height and waits on gameTime before clearing those flags. RollANim
 * hands off to the "RollFinish" coroutine unless it chains into a run or a jump attack.
 * FallIntoHole either lets a HoleTeleporter take over or respawns at safePosition. Dying may run
 * MoneyLostCoroutine before LevelController.ResetPlayers, and its DOTween tweens use
 * SetUpdate(true), so they ignore Unity's time scale.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Stops movement and attacks and marks the character as holding. liftingObject stays true only
    /// for the 0.2 s lift window, which matches the upper-body tween length.
    /// </summary>
    IEnumerator LiftHoldingObjectANim()
    {
        running = false;
        attacking = false;
        holdingObject = true;

        liftingObject = true;
        axis = Vector3.zero;
        myPhysics.delta = Vector3.zero;
        // The pose is snapped to (0, 0.15, -0.5) first so that every lift starts from the same low
        // point and rises to (0, 0.8, -0.5). DOKill stops any earlier tween on this transform from
        // fighting the new one.
        myAnimations.upperBodyTransform.localPosition = Vector3.forward * -0.5f + Vector3.up * 0.15f;
        myAnimations.upperBodyTransform.DOKill();
        myAnimations.upperBodyTransform.DOLocalMove(Vector3.up * 0.8f + Vector3.forward * -0.5f, 0.2f);
        myAnimations.currentUpperBodySpriteIndex = 0;
        myAnimations.ResetAnimations();
        // Hands the held object the character's physics and sprite so it can position itself
        // relative to the lifter.
        myHoldingObject.LiftBy(myPhysics, myPhysics.objectSprite, this);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.liftingPot, 1, 1);

        yield return gameTime.WaitForSeconds(0.2f);
        liftingObject = false;
    }

    /// <summary>
    /// Either places the held object on the ground or throws it, based on placingObjectOnGround.
    /// holdingObject is cleared only after the 0.2 s wait, so for that time other code still sees
    /// the character as holding.
    /// </summary>
    IEnumerator ThrowObjectANim()
    {
        // Keeps the last movement input as the facing direction before axis is cleared below.
        if(axis != Vector3.zero)
        {
            myDirection = axis;
        }
        attacking = false;
        throwingObject = true;
        axis = Vector3.zero;
        myPhysics.delta = Vector3.zero;

        

        if (!placingObjectOnGround)
        {
            // Throws aim at the mouse from one unit above the feet on keyboard. On other input the
            // aim stick is used only when its magnitude is above 0.5; otherwise the facing set
            // above is kept.
            if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
            {
                myDirection = PseudoSingleton<MouseController>.instance.GetMouseDirectionInRelationTo(GetCharacterFootPosition() + Vector3.up);
            }
            else
            {
                if(Mathf.Abs(PseudoSingleton<MouseController>.instance.playerAimInterface[myInfo.playerNum].currentSideAxis.magnitude) > 0.5f)
                {
                    myDirection = PseudoSingleton<MouseController>.instance.playerAimInterface[myInfo.playerNum].currentSideAxis.normalized;
                }
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.throwingObject, 1f, 1f);
        }

        
        

        
        if (placingObjectOnGround)
        {
            myHoldingObject.PlacedOnGround(myDirection);
        }
        else
        {
            // Speed is 14 plus 0.4 times the current delta length. Delta was zeroed above, so this
            // works out to 14.
            myHoldingObject.ThrownAt(myDirection, 14 + myPhysics.delta.magnitude * 0.4f);
        }
        
        myAnimations.ResetAnimations();
        myAnimations.upperBodyTransform.DOKill();

        yield return gameTime.WaitForSeconds(0.2f);
        throwingObject = false;
        holdingObject = false;
    }

    /// <summary>
    /// Dodge roll. It reads input to pick a direction, launches the body upward, and pushes it at a
    /// fixed speed each frame until physics brings heightDelta back to 0.
    /// </summary>
    IEnumerator RollANim()
    {
        float dashSpeed = 11f;
        // Keyboard and locked-movement profiles read the horizontal and vertical axes separately;
        // other profiles use GetAxis.
        if (PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).lockedMovement ||
            PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).myInputType == InputType.Keyboard)
        {
            axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
            axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
        }
        else
        {
            axis = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).GetAxis();
        }

        if (axis != Vector3.zero)
        {
            myDirection = axis;
        }

        // Speed is 12.5, halved when stamina is drained and multiplied by 1.5 when running. For
        // example, running alone gives 18.75, and running while drained gives 12.5 × 0.5 × 1.5 =
        // 9.375.
        dashSpeed = 12.5f;

        if (staminaDrained)
        {
            dashSpeed *= 0.5f;
        }

        if (running)
        {
            dashSpeed *= 1.5f;
        }

        // Every roll costs 6 stamina. Zsize drops to 0.5 for the roll and is set back to 1.5 only
        // in the run-chain branch below.
        DrainStamina(6);
        dashing = true;
        myPhysics.Zsize = 0.5f;
        myPhysics.heightDelta = 10;
        if (running)
        {
            myPhysics.heightDelta = 10;
        }
        var realDirection = myDirection.normalized;
        // The x sign is dropped so only right-facing roll animations are needed; left-facing rolls
        // are mirrored with SetFlipX below.
        realDirection.x = Mathf.Abs(realDirection.x);
        myAnimations.PlayAnimation("Rolling" + Helpers.Get8AxisDirection(realDirection).ToString(), 1, 0, 1, false);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerJumpSound, 1, 1);

        myAnimations.myAnimator.transform.DOKill();
        // Clears any sprite offset tween so the roll plays from the sprite's rest position.
        myAnimations.myAnimator.transform.localPosition = spriteOriginalPos;

        DashSmoke(0.85f);

        if(myDirection.x < 0)
        {
            myAnimations.myAnimator.SetFlipX(true);
        }
        else
        {
            myAnimations.myAnimator.SetFlipX(false);
        }

        // Delta is reapplied every frame to hold a constant speed against physics. The loop also
        // keeps going while a jump attack is active, and during cutscenes it stops pushing so
        // cutscene movement isn't overridden.
        while (myPhysics.heightDelta != 0 || jumpAttacking)
        {
            if (!PlayerInfo.cutscene)
            {
                myPhysics.delta = myDirection.normalized * dashSpeed;
            }
            yield return null;
        }

        myPhysics.gravity = 70;

        myAnimations.myAnimator.transform.DOKill();
        myAnimations.myAnimator.transform.localPosition = spriteOriginalPos;

        // A jump attack started mid-roll takes over from here, so the landing flow is skipped.
        if (jumpAttacking || jumpAttackingFinish)
        {
            yield break;
        }

        Debug.Log("afterwards roll coroutine");

        // Input is read again after landing to decide whether the roll flows straight into
        // running.
        axis.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
        axis.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();

        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerLandingSound, 1, 1);
        // The roll chains into a run only when running, with input held, outside cutscenes, with
        // stamina left and no wall contact. It then resets dash state and sets afterJump for 0.3 s
        // instead of starting RollFinish.
        if (running && axis != Vector3.zero && !PlayerInfo.cutscene && !staminaDrained && myPhysics.currentWall == null)
        {
            if (axis != Vector3.zero && !staminaDrained)
            {
                DashSmoke(1);
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerRollSound, 1, 1);
            PseudoSingleton<GlobalInputManager>.instance.WeakVibration(myInfo.playerNum, 0.05f);

            // The tween and trail are stopped so neither carries over into the run.
            if (deltaTween != null)
            {
                deltaTween.Kill();
            }

            if (currentTrail != null)
            {
                currentTrail.Stop(myPhysics);
            }
            dashing = false;
            wallKicked = false;
            myPhysics.Zsize = 1.5f;
            afterJump = true;
            attacking = false;

            myAnimations.ResetAnimations();
            CheckIfFireIsHeldDown();
            yield return gameTime.WaitForSeconds(0.3f);
            afterJump = false;
            yield break;
        }
        myAnimations.PlayAnimation("Landing" + Helpers.Get8AxisDirection(realDirection).ToString(), 1, 0, 1, false);
        // Started by string name, so a coroutine named exactly "RollFinish" has to exist on this
        // component.
        StartCoroutine("RollFinish");
    }

    /// <summary>
    /// Handles a fall based on myPhysics.currentElevatedGround, which must be non-null on entry:
    /// spikes, deep water, or a plain hole. After 1 s it either defers to a HoleTeleporter or
    /// respawns at safePosition.
    /// </summary>
    IEnumerator FallIntoHole() 
    {
        if (currentTrail != null)
        {
            currentTrail.Stop(myPhysics);
        }
        if (deltaTween != null)
        {
            deltaTween.Kill();
        }
        freeze = false;
        fallingIntoHole = true;
        myPhysics.delta = Vector3.zero;
        axis = Vector2.zero;
        attacking = false;

        if (myPhysics.currentElevatedGround.spikes)
        {
            // On spikes the body is bounced up with heightDelta 14. Once it lands, the player is
            // hidden and a spike effect is spawned that copies the player's sorting.
            myPhysics.heightDelta = 14;

            PseudoSingleton<CameraSystem>.instance.startShake(15, 7);

            ObjectPoolManager.instance.ActivatePoolObject("PlayerHit", Vector3.one).transform.position = GetCharacterFootPosition() + Vector3.up * 0.5f;

            spiked = true;

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerMassiveHit, 1, 1);
            HitVoice();

            while (myPhysics.heightDelta != 0)
            {
                yield return null;
            }

            myAnimations.myAnimator.StopAllAnimations();
            myAnimations.myAnimator.StopAllCoroutines();
            myAnimations.StopAllCoroutines();
            myAnimations.StopAllCoroutines();
            MakePlayerInvisible();
            myAnimations.myAnimator.myReflex.sprite = null;
            var fallSpike = Instantiate(PseudoSingleton<Lists>.instance.spikeFallFX, null);
            fallSpike.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
        }
        else if(myPhysics.currentElevatedGround.deepWater)
        {
            myAnimations.myAnimator.StopAllAnimations();
            myAnimations.myAnimator.StopAllCoroutines();
            myAnimations.StopAllCoroutines();
            myAnimations.StopAllCoroutines();
            myAnimations.myAnimator.mySpriteRenderer.sprite = null;
            myAnimations.myAnimator.myReflex.sprite = null;

            // The splash prefab is chosen from the ground being fallen into.
            var fallingIntoLava = Instantiate(PseudoSingleton<Lists>.instance.waterOrLavaSplosh(myPhysics.currentElevatedGround), null);
            fallingIntoLava.GetComponent<SortingObject>().CopyOtherObject(myPhysics);
        }
        else
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.fallingSound, 1, 1);
            myAnimations.PlayAnimation("Hole", 1, 0, 1.3f, false);
        }

        // The shadow is hidden for the fall and restored to full scale after the wait.
        myPhysics.shadowSprite.localScale = Vector3.zero;
        myPhysics.shadowSprite.transform.DOKill();
        myPhysics.delta = Vector3.zero;
        yield return gameTime.WaitForSeconds(1);

        // In the main story, a living player falling into a hole that has a HoleTeleporter is
        // handed to it. The static fallingDownOnHole flag stops a second trigger. The coroutine
        // then ends without respawning, so fallingIntoHole stays true.
        if (myInfo.currentLife > 0 && myPhysics.currentElevatedGround != null && myPhysics.currentElevatedGround.hole && 
            myPhysics.currentElevatedGround.GetComponent<HoleTeleporter>() != null && PseudoSingleton<Helpers>.instance.GetPlayerData().gameType == GameType.MainStory)
        {
            if(!HoleTeleporter.fallingDownOnHole)
            {
                myPhysics.currentElevatedGround.GetComponent<HoleTeleporter>().FallIntoHole();
            }
            
            yield break;
        }

        // The life bar is refreshed only when the ground isn't deep water and no FallChip is
        // equipped.
        if(myPhysics.currentElevatedGround != null && !myPhysics.currentElevatedGround.deepWater && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("FallChip", myInfo.playerNum) == 0 &&
                PseudoSingleton<LifeBarsManager>.instance != null)
        {
            PseudoSingleton<LifeBarsManager>.instance.lifeBarList[myInfo.playerNum].UpdateBar();
        }
        
        if (myInfo.currentLife <= 0)
        {
            dead = true;
            // Music, the ambiance alarm parameter and pausable sounds are stopped only when no
            // player is left alive.
            if(!PlayerInfo.AtLeastOnePlayerAlive())
            {
                AudioController.StopPausableSounds();
                PseudoSingleton<FmodMusicController>.instance.StopMusic();
                PseudoSingleton<FmodMusicController>.instance.currentAmbianceEvent.setParameterValue("alarm", 0);
                PseudoSingleton<FmodMusicController>.instance.StopAmbiance();
            }
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathVoice, 1, 1);
        }

        

        myPhysics.shadowSprite.localScale = Vector3.one;
        // A dead player keeps fallingIntoHole here, but it is cleared anyway one frame later.
        if (!dead)
        {
            fallingIntoHole = false;
        }
        spiked = false;
        // Respawn places the body 3.5 above safeHeight with an upward heightDelta of 5, so it
        // drops back onto the safe spot. The ground reference is cleared so the old hole isn't
        // kept. recoveringFromFall is set here but not cleared in this method.
        myTransform.position = safePosition;
        myPhysics.currentElevatedGround = null;
        myPhysics.height = safeHeight + 3.5f; 
        myPhysics.heightDelta = 5;

        recoveringFromFall = true;
        yield return null;

        fallingIntoHole = false;
        myAnimations.ResetAnimations();
        // Grants 1 s of invincibility after the respawn.
        StartCoroutine(InvencibleCoroutine(1));
    }

    /// <summary>
    /// Death sequence. It hides enemy bars and the tutorial, plays the fragile-item loss if any,
    /// and shows the death popup. It then fades the sprite and blood to black, may take money, and
    /// finally marks the player dead and resets players.
    /// </summary>
    IEnumerator Dying()
    {
        EnemyLifeBarPool.instance.DeactivateAllLifeBars();
        PseudoSingleton<TutorialController>.instance.HideTutorial(true);

        yield return gameTime.IndependentWaitSeconds(1);

        if (PseudoSingleton<LevelController>.instance.PlayerHaveFragileItem())
        {
            PseudoSingleton<LevelController>.instance.FragileItemsAnimation(myInfo);
            PseudoSingleton<LevelController>.instance.RemoveFragileItems();
            yield return gameTime.IndependentWaitSeconds(1.5f);
        }

        PseudoSingleton<PopupManager>.instance.AddPopup(PseudoSingleton<Lists>.instance.deathPopup, gameObject);

        PseudoSingleton<PopupManager>.instance.popupOverlay.gameObject.SetActive(false);

        // Waits until every open popup is closed, not only the death popup, then waits 0.5 s more.
        if (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
            {
                yield return null;
            }

            yield return gameTime.IndependentWaitSeconds(0.5f);
        }
        
        // The blood object is destroyed only after the 0.2 s fade to black finishes.
        myAnimations.myAnimator.mySpriteRenderer.DOColor(Color.black, 0.2f).SetEase(Ease.InOutSine).SetUpdate(true);

        if (myBlood != null)
        {
            myBlood.GetComponent<BloodFX>().mainRenderer.DOColor(Color.black, 0.2f).SetEase(Ease.InOutSine).SetUpdate(true);
            myBlood.GetComponent<BloodFX>().subBloodRenderer.DOColor(Color.black, 0.2f).SetEase(Ease.InOutSine).SetUpdate(true);
        }
        yield return gameTime.IndependentWaitSeconds(0.2f);

        if (myBlood != null)
        {
            Destroy(myBlood.gameObject);
        }

        // Money is taken only above 2 and only without a WalletChip.
        if (myInfo.currentPlayerStats.playerMoney > 2 && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("WalletChip", myInfo.playerNum) == 0)
        {
            yield return MoneyLostCoroutine();
        }

        LevelController.playerIsDead = true;
        PseudoSingleton<LevelController>.instance.ResetPlayers();
    }

    /// <summary>
    /// Works out the amount lost (finalValue) and the amount kept (currentvalue). By default half
    /// is lost, floored: 7 loses 3 and keeps 4. With a BoltChip or on Hard difficulty, everything
    /// is lost.
    /// </summary>
    IEnumerator MoneyLostCoroutine()
    {
        int value = myInfo.currentPlayerStats.playerMoney;

        var finalValue = (int)Mathf.Floor(value * 0.5f);

        if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("BoltChip", myInfo.playerNum) > 0 || PseudoSingleton<Helpers>.instance.GetPlayerData().difficulty == Difficulty.Hard)
        {
            finalValue = value;
        }

        int currentvalue = value - finalValue;

        // Without a BoltChip, a ball sprite is shown and a ParafusoBallData is saved with the
        // area, the scene, a position and the lost amount.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("BoltChip", myInfo.playerNum) == 0)
        {
            PseudoSingleton<LevelController>.instance.parafusoBall.gameObject.layer = 5;
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.gameObject.layer = 5;
            // The sprite's parent is detached from its hierarchy and placed 5 units in front of
            // and 1 below the camera, so it shows on screen.
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.parent = null;

            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.transform.position = PseudoSingleton<CameraSystem>.instance.transform.position + Vector3.forward * 5.0f - Vector3.up * 1.0f;
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.gameObject.SetActive(true);
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.gameObject.SetActive(true);
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.GetComponent<SpriteRenderer>().sortingLayerName = "HUD";
            // The ball scales up from zero over 0.4 s, and after a 2 s wait scales back to zero
            // over 0.3 s.
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.localScale = Vector3.zero;
            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.DOScale(Vector3.one, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);

            if(PseudoSingleton<MapManager>.instance.playerRoom.sceneName == "FinalBossRoom")
            {
                // In FinalBossRoom the saved position is fixed at (4, -13, 0) instead of
                // safePosition.
                myInfo.currentPlayerStats.parafusoBallData = new ParafusoBallData(PseudoSingleton<MapManager>.instance.playerRoom.areaName,
                    SceneManager.GetActiveScene().name, new Vector3(4, -13, 0), finalValue);
            }
            else
            {
                myInfo.currentPlayerStats.parafusoBallData = new ParafusoBallData(PseudoSingleton<MapManager>.instance.playerRoom.areaName, SceneManager.GetActiveScene().name, safePosition, finalValue);
            }

            

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost, 1, 1);
            PseudoSingleton<InGameTextController>.instance.ShowGain(-finalValue, myInfo.playerNum, true);
            // The money is reduced before the waits, so the new value is already set while the
            // loss animation plays.
            myInfo.currentPlayerStats.playerMoney = currentvalue;
            yield return gameTime.IndependentWaitSeconds(2);

            PseudoSingleton<LevelController>.instance.parafusoBall.parafusoSprite.transform.parent.DOScale(Vector3.zero, 0.3f).SetUpdate(true).SetEase(Ease.InBack);
            yield return gameTime.IndependentWaitSeconds(0.3f);
        }
        else
        {
            // With a BoltChip no ball is shown or saved; only the sound, the loss text and a 1 s
            // wait run.
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.moneyLost, 1, 1);
            PseudoSingleton<InGameTextController>.instance.ShowGain(-finalValue, myInfo.playerNum, true);
            myInfo.currentPlayerStats.playerMoney = currentvalue;
            yield return gameTime.IndependentWaitSeconds(1);
        }
    }
}
