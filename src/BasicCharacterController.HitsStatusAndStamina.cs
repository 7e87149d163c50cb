/*
 * Handles what happens to a player character when it is hit, frozen, teleported or spends stamina,
 * as one part of a larger partial controller class. GotHit resets the character with
 * StopAllStatus, decides whether the character dies or is revived, and starts GotHitCoroutine.
 * That coroutine runs BounceBackHit for knockback and the hit flash, then either PlayerDeath or
 * GettingUpAnimation followed by InvencibleCoroutine. Many flags are shared across these methods,
 * such as dead, invencible, gotHit, freeze and bouncingBack, and StopAllStatus clears most of
 * them. Stamina is spent by DrainStamina, refilled by FillStamina, and regained over time by
 * StaminaRecharge once a delay set by DrainStamina has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using XInputDotNetPure;

public partial class BasicCharacterController : MonoBehaviour
{
    /// <summary>
    /// Knocks the character back away from bounceBackOrigin after a failed attack, animates it, and
    /// clears bouncingBack and attackFail when it ends.
    /// </summary>
    IEnumerator AttackFailBounceBackCoroutine(SortingObject bounceBackOrigin, float duration = 1f, float strength = 4f, bool slowDown = true, bool affectedBySteadyChip = false)
    {
        // The chip case only applies when affectedBySteadyChip is true. With the defaults it turns
        // duration 1 and strength 4 into a shorter, harder bounce of 0.25 s and 7. Without it,
        // duration only drops to 0.9.
        if ((((PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) > 0) || (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) > 0)) & affectedBySteadyChip)){
            duration = duration * 0.25f;
            strength = strength* 1.75f;
        }
        else{
            duration *=0.9f;
        }
        
        // GetBounceDeltaFrom writes the knockback into myPhysics.delta. The character then faces
        // opposite to that motion.
        GetBounceDeltaFrom(bounceBackOrigin, strength, true, false);
        myDirection = (-myPhysics.delta).normalized;
        // Any earlier delta tween is killed first so that two tweens do not fight over
        // myPhysics.delta.
        if (deltaTween != null){
            deltaTween.Kill();
        }
        // The knockback eases to zero over three quarters of the bounce duration, so the character
        // stops sliding before the coroutine finishes.
        deltaTween = DOTween.To(() => myPhysics.delta, x => myPhysics.delta = x, Vector3.zero, duration*0.75f).SetEase(Ease.OutSine);

        yield return gameTime.WaitForSeconds(0.04f);
        
        // The camera shake and the optional slow-down start after a 0.04 s delay, so the impact
        // reads after the first movement.
        PseudoSingleton<CameraSystem>.instance.startShake(5, 3, false);
        if (slowDown){
            PseudoSingleton<gameTime>.instance.SlowDown(0.1f, 0.3f);
        } 
        Vector3 direction = myDirection;
        // Taking the absolute x folds left-facing directions onto right-facing ones. Which side
        // the sprite faces is set separately by the flipX branch below.
        direction.x = Mathf.Abs(direction.x);
        AxisDirections dir = Helpers.Get8AxisDirection(direction);
        var bounceAnimation = PseudoSingleton<Helpers>.instance.GetDirectionalAnimation(myAnimations.meeleAttacks[2].attackAnimation, dir);
        
        // The same chip test as above picks a faster frame time of 0.02 s per frame instead of
        // 0.05 s.
        if ((((PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) > 0) || (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", myInfo.playerNum) > 0)) & affectedBySteadyChip)){
            myAnimations.PlayGenericAnimation(bounceAnimation.frames, 0.02f, 1, false, false);
           
        }
        else{
            myAnimations.PlayGenericAnimation(bounceAnimation.frames, 0.05f, 1, false, false);
        }
        // The sprite is flipped when the knockback moves right, and left unflipped when it moves
        // left.
        if (myPhysics.delta.x < 0){
            myAnimations.myAnimator.SetFlipX(false);
        }
        else{
                   myAnimations.myAnimator.SetFlipX(true);
        }
        
        // The full duration is waited, not the 0.75 share the tween uses.
        yield return gameTime.WaitForSeconds(duration);
        myAnimations.ResetAnimations();
        bouncingBack = false;
        attackFail = false;
    }

    /// <summary>
    /// Ends the freeze state. It spawns ice debris from the pool, returns the sprite to its resting
    /// offset after the shake that GetFreezeInput applies, and gives 1.5 s of invincibility.
    /// </summary>
    public void Unfreeze(){
        var effect = ObjectPoolManager.instance.ActivateSortingObjectPool("IceDebris", false, myPhysics, false);
        
        var transform = myAnimations.myAnimator.transform;
        transform.DOKill();
        transform.localPosition = Vector3.up*-0.0625f;
        StartCoroutine(InvencibleCoroutine(1.5f));
        effect.gameObject.SetActive(true);
        myAnimations.ResetAnimations();
        freeze = false;
    }
    /// <summary>
    /// Lets a frozen player mash their way out. Each call that sees a change of stick axis, or a
    /// fresh press of either weapon button or dash, adds one to freezeCountdown and shakes the
    /// sprite.
    /// </summary>
    public void GetFreezeInput(){
        currentInputDetection.x = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).HorizontalAxis();
        currentInputDetection.y = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).VerticalAxis();
        // Comparing against lastAxisPress means holding a direction counts once. Only a change of
        // the axis value scores again.
        if ((currentInputDetection != lastAxisPress) || (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon0Input)) || (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).weapon1Input)) || (ButtonSystem.GetKeyDown(PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(myInfo.playerNum).dash))){
            freezeCountdown+=1;
            var transform = myAnimations.myAnimator.mySpriteRenderer.transform;
            transform.DOKill();
            // The shake places the sprite 0.1 to the right and tweens it to x = -0.1 over 0.075 s.
            // DOKill first stops a previous shake so the moves do not stack.
            transform.localPosition = Vector3.up*-0.0625f + Vector3.right*0.1f;
            transform.DOLocalMoveX(-0.1f, 0.075f);
        }
        lastAxisPress = currentInputDetection;
        // Freeze resets the count to 0, so the 17th counted input breaks the freeze.
        if (freezeCountdown > 16){
            Unfreeze();
        }
    }
    /// <summary>
    /// Puts the character into the freeze state and restarts the mash counter.
    /// </summary>
    public void Freeze(){
        freezeCountdown = 0f;
        // The "Frozen" text only appears on the first freeze, not when an already frozen character
        // is frozen again.
        if (!freeze){
            PseudoSingleton<InGameTextController>.instance.ShowText(TranslationSystem.FindTerm("Terms", "Frozen").ToUpper(), transform.position + (Vector3.up*(myPhysics.globalHeight+(myPhysics.Zsize*1.5f))), 2f,ColorNames.Blue, 0f, 0.5f, true, ColorNames.White,1f, ColorNames.Black);
        }
        // A frozen character is thrown off the spinner it was riding.
        if (ridingSpinner){
                JumpWhileRidingSpinner(true);
                StopRidingSpinner();
                ridingSpinner = false;
                
        }
        
        freeze = true;
    
    }
     public void Burn(){
    }
    
    public void Thunder(){

    }

    
    
    /// <summary>
    /// Entry point for taking a hit. It records the damage, drops held objects and the spinner,
    /// resets all status, decides between revive and death, plays sounds, and hands the rest to
    /// GotHitCoroutine.
    /// </summary>
    public virtual void GotHit(int damage, bool stopTime = true)
    {
        lastHitDamage = damage;
        myPhysics.heightDelta = 0f;

        if (holdingObject)
        {
            // A held object is thrown along the facing direction. Its speed is 14 plus 0.4 times
            // the current speed, so at speed 10 it leaves at 18.
            myHoldingObject.ThrownAt(myDirection, 14f + myPhysics.delta.magnitude * 0.4f);
        }

        if (ridingSpinner)
        {
            JumpWhileRidingSpinner(true);
            StopRidingSpinner();
            ridingSpinner = false;
        }
        
        // StopAllStatus sets dead to false. The life check below must therefore come after it, or
        // its result would be wiped.
        StopAllStatus();
        
        FireReleased();
        ExitCompanionTime();
        
        // Life at or below zero either uses up one Revive buff and refills health, or marks the
        // character dead.
        if (myInfo.currentLife <= 0)
        {
            if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Revive,myInfo.playerNum))
            {
                myInfo.HealPlayer(99999);
                PseudoSingleton<LowHealthEffect>.instance.RefillHealth();
                PseudoSingleton<BuffsInterfaceController>.instance.ReduceBuff(myInfo.playerNum,PlayerBuffTypes.Revive, 1);
            }
            else
            {
                dead = true;
                
                // Sound and music only stop when no player is left alive, so in co-op the game
                // keeps going for the survivor.
                if (!PlayerInfo.AtLeastOnePlayerAlive())
                {
                    AudioController.StopPausableSounds();
                    PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
                    PseudoSingleton<FmodMusicController>.instance.StopAmbiance(true);
                }
            }
        }
        
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerMassiveHit);

        // When every player is dead, time drops to 0.4 until GotHitCoroutine restores the default
        // scale before running PlayerDeath.
        if (dead){
            if (!PlayerInfo.AtLeastOnePlayerAlive()){
                if (PseudoSingleton<FmodMusicController>.instance != null)
                {
                    PseudoSingleton<FmodMusicController>.instance.StopMusic(true);
                    PseudoSingleton<FmodMusicController>.instance.currentAmbianceEvent.setParameterValue("alarm", 0f);
                }
                Time.timeScale = 0.4f;
            }
        }else{
            HitVoice();
        }
        
        StartCoroutine(GotHitCoroutine(stopTime));
    } 

    private void HitVoice(){
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerHitVoices);

    }

    
    /// <summary>
    /// Runs the timed part of a hit: knockback, then death or getting up, then invincibility.
    /// gotHit stays true for the whole sequence unless the character dies.
    /// </summary>
    IEnumerator GotHitCoroutine(bool stopTime = true)
    {
        gotHit = true;
        
        if ((carryingRaquel))
        {
            characterCutscene = false;
            carryingRaquel = false;
            // Carrying Raquel is cancelled on any hit, and the carry cutscene flag is cleared with
            // it.
            DropRaquel();

            
        }

        // Counts as dying on the crater only while the crater death flag is set and the save data
        // does not yet hold "FinishedFirstPart".
        bool dyingOnCrater = DarkMonsterCraterCutscene.craterCutsceneDeath && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart");
        // The escape-cutscene and crater cases fall through to the normal knockback before
        // PlayerDeath runs.
        if ((dead)&&(!PlayerInfo.AtLeastOnePlayerAlive()) && (!RaquelBody.escapeCutscene) && (!dyingOnCrater))
        {
            // The dead sprite faces whatever landed the last hit.
            if (lastHitObject != null)
            {
                if (lastHitObject.transform.position.x > transform.position.x){myAnimations.myAnimator.SetFlipX(true);}
                else{myAnimations.myAnimator.SetFlipX(false);}
            }
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            yield return PlayerDeath();
            yield break;
        }

        if (dead)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathVoice);
        }
        
        
        myAnimations.hookshotEquipped = false;
        attacking = false;
        healing = false;
        duringReload = false;
        // Every hit takes 0.6 off this player's combo bar.
        PseudoSingleton<LifeBarsManager>.instance.comboBarList[myInfo.playerNum].AddComboValue(-0.6f);
        invencible = true;
        characterCutscene = false;
        if (bounceBackHitCoroutine != null){StopCoroutine(bounceBackHitCoroutine);} 
        
        // SteadyChip passes 0 frames, so the airborne wait in BounceBackHit is skipped. Without it
        // the wait is 4 × 0.075 = 0.3 s.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) > 0){
            bounceBackHitCoroutine = StartCoroutine(BounceBackHit(0, stopTime));
        }
        else{
            bounceBackHitCoroutine = StartCoroutine(BounceBackHit(4, stopTime));
        }

        // Waiting on the stored Coroutine lets StopAllStatus stop the knockback through
        // bounceBackHitCoroutine and still resume this sequence.
        yield return bounceBackHitCoroutine;
        
        // This covers a death that skipped the early PlayerDeath above: another player still
        // alive, the escape cutscene, or the crater case.
        if (dead)
        {
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
            yield return PlayerDeath();
            yield break;
        }
        
        if (!freeze)
        {
            yield return GettingUpAnimation();
            characterCutscene = false;
            gotHit = false;
            float invincibilityDuration = 1.15f;
            // Each InvincibilityChip adds a second on top of a flat 0.5. For example, two of them
            // plus a SteadyChip give 1.15 + 0.5 + 2 + 0.5 = 4.15 s.
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("InvincibilityChip", myInfo.playerNum) >= 1){
                invincibilityDuration += 0.5f + PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("InvincibilityChip", myInfo.playerNum);
            }
            if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) > 0){
                invincibilityDuration += 0.5f;
            }
            StartCoroutine(InvencibleCoroutine(invincibilityDuration));
        }

        // A frozen character skips getting up and gets a fixed 1.5 s of invincibility instead.
        if (freeze)
        {
            gotHit = false;
            StartCoroutine(InvencibleCoroutine(1.5f));
        }
    }

   

    IEnumerator StartEscapeMusic()
    {
        yield return gameTime.WaitForSeconds(2f);
        PseudoSingleton<FmodMusicController>.instance.PlayMusic("EscapeTemple");
    }

    /// <summary>
    /// Knocks the character backward off its facing, flashes it red, and holds it airborne for the
    /// given frame count until it lands.
    /// </summary>
    IEnumerator BounceBackHit(int frames = 11, bool stopTime = true)
    {
        PseudoSingleton<GlobalInputManager>.instance.NormalVibration(myInfo.playerNum, 0.08f);
        // Knockback speed is 9 against the facing. On a diagonal it is cut to 6.75 so that the
        // diagonal travel is not too fast.
        myPhysics.delta = -myDirection * 9f;

        if (PseudoSingleton<Helpers>.instance.isDiagonal(myPhysics.delta))
        {
            myPhysics.delta *= 0.75f;
        }

        Vector3 direction = myPhysics.delta.normalized;

        direction.x = Mathf.Abs(direction.x);
        AxisDirections dir = PseudoSingleton<Helpers>.instance.Get4AxisDirection(direction);
        
        // A frozen character that is not dead shows the looping Freeze animation instead of a
        // directional GotHit one.
        if (freeze && !dead){
            myAnimations.StopAllCoroutines();
            myAnimations.PlayAnimation("Freeze", -1, 0, 1f, false, false);
        }
        else
        {
            myAnimations.StopAllCoroutines();

            myAnimations.PlayAnimation("GotHit" + dir.ToString(), 1, 0, 1f, false, false);
        }

        if (myPhysics.delta.x < 0)
        {
            myAnimations.myAnimator.mySpriteRenderer.flipX = true;
        }
        else
        {
            myAnimations.myAnimator.mySpriteRenderer.flipX = false;
        }

        var myRenderer = myAnimations.myAnimator.mySpriteRenderer;

        // The hit pause sets timeScale to 0. That is why the flashes below wait with
        // IndependentWaitSeconds, which keeps running while scaled time is stopped.
        if (stopTime && !dead){Time.timeScale = 0f;}
    
        myRenderer.color = Color.red;
        
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.05f));
        
        myRenderer.color = Color.white;
        // Without SteadyChip the character flashes red twice instead of once.
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) == 0)
        {
            yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.05f));
            myRenderer.color = Color.red;
            yield return StartCoroutine(gameTime.IndependentWaitSeconds(0.05f));
            myRenderer.color = Color.white;
        }

        if (stopTime && !dead)
        {
            yield return gameTime.IndependentWaitSeconds(0.15f);
            Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;
        }

        // The default time scale is restored on every path, including when stopTime is false or
        // the character is dead.
        Time.timeScale = PseudoSingleton<gameTime>.instance.defaultTimeScale;

        // An upward heightDelta of 5 makes the character hop during the knockback.
        myPhysics.heightDelta = 5f;
        
        yield return gameTime.WaitForSeconds(0.075f * frames);
        // The loop polls every 0.05 s until heightDelta is exactly 0 again. Only then are
        // horizontal motion and input axis cleared.
        while (myPhysics.heightDelta != 0)
        {
            yield return gameTime.WaitForSeconds(0.05f);
        }

        myPhysics.delta = Vector3.zero;
        axis = Vector3.zero;
    }

    /// <summary>
    /// The get-up pause is shorter with SteadyChip: 0.1 s instead of 0.25 s, at a faster animation
    /// speed.
    /// </summary>
    public IEnumerator GettingUpAnimation()
    {
        if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("SteadyChip", myInfo.playerNum) > 0)
        {
            myAnimations.PlayAnimation("GettingUp", 1, 2, 0.5f);
            myPhysics.delta = Vector3.zero;
            yield return gameTime.WaitForSeconds(0.1f);
        }
        else
        {
            myAnimations.PlayAnimation("GettingUp", 1, 0, 0.4f);
            myPhysics.delta = Vector3.zero;
            yield return gameTime.WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Freezes the character on a fixed "GettingUp" sprite after stopping every animation and
    /// animator coroutine, so nothing overwrites it.
    /// </summary>
    public void SetDeadPlayerSprite()
    {
        myAnimations.myAnimator.StopAllAnimations();
        myAnimations.myAnimator.StopAllCoroutines();
        myAnimations.StopAllCoroutines();
        myAnimations.StopAllCoroutines();
        myAnimations.myAnimator.mySpriteRenderer.sprite = myAnimations.myAnimator.getSprite("GettingUp");
    }

    /// <summary>
    /// Stops all players, enters cutscene mode with time stopped, and lets LevelController reset
    /// the players.
    /// </summary>
    public void TeleportToLastTerminal()
    {
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        myPhysics.delta = Vector3.zero;
        PlayerInfo.cutscene = true;
        Time.timeScale = 0f;
        PseudoSingleton<LevelController>.instance.ResetPlayers();
    }

    IEnumerator DeathFallSound()
    {
        yield return gameTime.IndependentWaitSeconds(0.75f);
    }

    /// <summary>
    /// Gives invincibility for the given time and blinks the sprites: one frame hidden, then two
    /// frames shown, in a loop.
    /// </summary>
    public virtual IEnumerator InvencibleCoroutine(float time)
    {
        invencible = true;
        // The end time uses Time.time, which is scaled time, so slow-downs stretch the
        // invincibility and a time scale of 0 pauses it.
        float endingTime = Time.time + time;
        Color whiteColor = Color.white;
        
        while (Time.time < endingTime)
        {
            MakePlayerInvisible();
            yield return null;
            // invencible is set again after every yield because other code, StopAllStatus
            // included, can clear it while this runs.
            invencible = true;

            MakePlayerVisible();
            yield return null;
            invencible = true;
            yield return null;
            invencible = true;
        }

        // The loop always ends on visible frames, so the sprites are left shown when invincibility
        // ends.
        invencible = false;
    }

    /// <summary>
    /// Hides the body, the upper body and the hair. The null checks cover only the main animator
    /// chain.
    /// </summary>
    public void MakePlayerInvisible(){
        if ((myAnimations != null) && (myAnimations.myAnimator != null) && (myAnimations.myAnimator.mySpriteRenderer != null))
        {
            myAnimations.myAnimator.mySpriteRenderer.enabled = false;
            myAnimations.myUpperBodyAnimator.mySpriteRenderer.enabled = false;
            myAnimations.myDynamicHair.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Re-enables the body sprites but not the hair, and does nothing while riding the mecha.
    /// </summary>
    public void MakePlayerVisible(){
        if ((myAnimations != null) && (myAnimations.myAnimator != null) && (myAnimations.myAnimator.mySpriteRenderer != null) && (myAnimations.myAnimator.mySpriteRenderer != null) && (!ridingMecha))
        {
            myAnimations.myAnimator.mySpriteRenderer.enabled = true;
            myAnimations.myUpperBodyAnimator.mySpriteRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Puts the character back to a neutral state. It stops jetpack, spinner, hookshot, climbing,
    /// guard, heal, reload and attack coroutines and effects, and clears their flags. The optional
    /// flags keep the sprite offset, trail, weapon charge or held object when false.
    /// </summary>
    public virtual void StopAllStatus(bool returnSpritesPosition = true, bool stopTrail = true, bool cancelWeaponCharge = true, bool cancelHolding = true)
    {
        characterCutscene = false;
        justDidAPerfectParry = false;
        justLeftJetpack = false;
        StopCoroutine("JetpackCoroutine");
        usingJetpack = false;
        jetpackSmoke1.Stop();
        jetpackSmoke2.Stop();
        jetpackTrail.Stop();
        if (myAnimations != null && myAnimations.hookshotTipAnimator != null &&
            myAnimations.hookshotTipAnimator.gameObject.activeSelf)
        {
            myAnimations.hookshotTipAnimator.PlayAnimationOnce("HookshotIdle");
            myAnimations.hookshotTipAnimator.mySpriteRenderer.size = Vector2.up * 4f + Vector2.right * 8f;
        }
        staminaChargeEffect = false;
        EndShovel();
        EndFishing();
        spinnerGrinding = false;
        myAnimations.upperBodyAnimationPlaying = false;
        CancelReload();
        if (ridingSpinner){StopRidingSpinner();}
        spinnerAttacking = false;
        spinnerEffects.Stop();
        spinnerSparks.Stop();
        grindParticles.Stop();
        teleporting = false;
        justLeftSpinner = false;
        smallJump = false;
        justJumped = false;
        
        // Stored coroutine handles are stopped through their references. The named StopCoroutine
        // calls further down handle the routines started by name.
        if (currentBounceBackCoroutine != null){StopCoroutine(currentBounceBackCoroutine);}
        if (deltaTween != null){deltaTween.Kill();}
        if (landingCoroutineInst != null){StopCoroutine(landingCoroutineInst);}
        if (currentSwordCoroutine != null){StopCoroutine(currentSwordCoroutine);}
        if (bounceBackHitCoroutine != null){StopCoroutine(bounceBackHitCoroutine);}
        if (cancelWeaponCharge)
        {
            StopCoroutine("MeleeAttackCharge");
            meleeCharging = false;
            spinAttacking = false;
            chargeFlashingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
        hookshotFiring = false;
        hookshotMovement = false;
        pullingEnemyWithHookshot = false;
        DeactivateHookshotAim();
        climbingQuit = false;
        climbingTransition = false;
        CancelClimbing();
        jumpAttacking = false;
        jumpAttackingFinish = false;
        afterJump = false;
        attackingWithAxe = false;
        wallKicked = false;
        // Gravity 70 is the default that TeleportToCoroutine also restores after switching gravity
        // off.
        myPhysics.gravity = 70;
        if (cancelHolding)
        {
            // The held object is only released when cancelHolding is true. Both myHoldingObject
            // and holdingObject are left as they are otherwise.
            myHoldingObject = null;
        }
        throwingObject = false;
        if (cancelHolding)
        {
            holdingObject = false;
        }
        liftingObject = false;
        bouncingBack = false;
        attackFail = false;
        myAnimations.myAnimator.mySpriteRenderer.color = Color.white;
        if (healingCoroutine != null){StopCoroutine(healingCoroutine);}
        healing = false;
        duringReload = false;
        healingBegin = false;
        healingEnding = false;
        guarding = false;
        beginGuarding = false;
        parryActive = false;
        parryCollider.SetActive(false);
        StopCoroutine("GuardCoroutine");
        StopCoroutine("HookshotMovement");
        StopCoroutine("RollFinish");
        StopCoroutine("RollANim");
        StopCoroutine("DashCoroutine");
        StopCoroutine("AttackFailBounceBackCoroutine");
        StopCoroutine("DashCoroutine");
        StopCoroutine("FireCoroutine");
        StopCoroutine("GunFireCoroutine");
        StopCoroutine("SwordCoroutine");
        myPhysics.Zsize = 1.5f;
        dashing = false;
        gotHit = false;
        bouncingBack = false;
        // This also clears invencible and dead, so callers that need either must set it after this
        // call, as GotHit does for dead.
        invencible = false;
        dead = false;
        meeleAttacking = false;
        landing = false;
        jumping = false;
        // The lower body takes on the upper body's material, which undoes any material swap made
        // on it.
        myAnimations.myAnimator.mySpriteRenderer.sharedMaterial = myAnimations.myUpperBodyAnimator.mySpriteRenderer.sharedMaterial;
        if (returnSpritesPosition)
        {
            myAnimations.myAnimator.transform.localPosition = spriteOriginalPos;
            myPhysics.myCollider.offset = colliderOriginalPos;
        }
        if (stopTrail)
        {
            if (currentTrail != null){currentTrail.Stop(myPhysics);}
        }
    }
    /// <summary>
    /// Walks the character to a point by feeding a normalized axis, with player input ignored until
    /// proximityCheck reports arrival.
    /// </summary>
    public IEnumerator WalkTo(Vector3 position)
    {
        myInfo.ignoreInputs = true;
        while (!Helpers.proximityCheck(position, myPosition))
        {
            axis = (position - myPosition).normalized;
            // The axis is recomputed only every second frame.
            yield return null;
            yield return null;
        }

        axis = Vector3.zero;
        myInfo.ignoreInputs = false;
    }

    /// <summary>
    /// Does nothing while dead, inactive, or in the first second after the level loads. Otherwise
    /// it teleports to player 1 and copies that player's height and physics.
    /// </summary>
    public void TeleportToPlayer1()
    {
        if (dead)
            return;
        if (!gameObject.activeInHierarchy)
            return;
        if (Time.timeSinceLevelLoad < 1f)
            return;
        TeleportTo(PseudoSingleton<PlayersManager>.instance.players[0].transform.position, PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics.globalHeight, PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPhysics);
    }

    /// <summary>
    /// Same guards as TeleportToPlayer1, but it follows the player at index 1.
    /// </summary>
    public void TeleportToPlayer2()
    {
        if (dead)
            return;
        if (!gameObject.activeInHierarchy)
            return;
        if (Time.timeSinceLevelLoad < 1f)
            return;
        TeleportTo(PseudoSingleton<PlayersManager>.instance.players[1].transform.position, PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics.globalHeight, PseudoSingleton<PlayersManager>.instance.players[1].myCharacter.myPhysics);
    }

    /// <summary>
    /// Refuses to teleport while dead, inactive or falling into a hole. It throws any held object
    /// and resets status before the flight starts.
    /// </summary>
    public void TeleportTo(Vector3 target, float height, SortingObject sortingObjectToCopy = null)
    {
        if (dead || !gameObject.activeInHierarchy || fallingIntoHole)
        {
            return;
        }
        
        if (holdingObject)
        {
            myHoldingObject.ThrownAt(myDirection, 14f + myPhysics.delta.magnitude * 0.4f);
        }
        
        StopAllStatus();
        
        StartCoroutine(TeleportToCoroutine(target, height, sortingObjectToCopy));
    }

    /// <summary>
    /// Flies the hidden character to the target at 45 units per second with gravity off, then
    /// restores it.
    /// </summary>
    public IEnumerator TeleportToCoroutine(Vector3 position, float targetHeight, SortingObject sortingObjectToCopy = null)
    {
        // Detaching from any parent and from elevated ground keeps a moving platform from dragging
        // the character during the flight.
        myTransform.parent = null;
        myPhysics.currentElevatedGround = null;
        myInfo.ignoreInputs = true;
        MakePlayerInvisible();
        myPhysics.height = targetHeight;
        myPhysics.gravity = 0f;
        teleporting = true;
        teleportationParticles.gameObject.SetActive(true);
        if (sortingObjectToCopy != null)
        {
            // When following a sorting object, the target is read each frame so a moving player is
            // tracked. The loop ends early if that object is destroyed.
            while (sortingObjectToCopy != null && Vector3.Distance(sortingObjectToCopy.transform.position, transform.position) > 0.2f)
            {
                transform.position = Vector3.MoveTowards(transform.position, sortingObjectToCopy.transform.position, 45f * Time.deltaTime);
                yield return null;
            }
        }
        else
        {
            while (Vector3.Distance(transform.position, position) > 0.2f)
            {
                transform.position = Vector3.MoveTowards(transform.position, position, 45f * Time.deltaTime);
                yield return null;
            }
        }
        teleportationParticles.gameObject.SetActive(false);
        deathParticles.gameObject.SetActive(true);
        // Copying the other object's physics state aligns this character with the player it flew
        // to.
        if (sortingObjectToCopy != null)
        {
            myPhysics.CopyOtherObject(sortingObjectToCopy);
        }
        // Gravity 70 matches the value StopAllStatus uses.
        myPhysics.gravity = 70f;
        MakePlayerVisible();
        axis = Vector3.zero;
        myInfo.ignoreInputs = false;
        teleporting = false;
        // The final StopAllStatus clears the status flags and stops effects after arrival, before
        // the animations are reset.
        StopAllStatus();
        myAnimations.ResetAnimations();
    }

    public virtual void LookAt(Vector3 position)
    {
    }

    /// <summary>
    /// Regains stamina once staminaRechargeDelay has passed since the last use, and clamps the
    /// result to totalStamina.
    /// </summary>
    public void StaminaRecharge(){
            if ((Time.time - lastStaminaUsageTime) > staminaRechargeDelay){
                // With staminaSpeed 10, normal regeneration is 15.5 per second. While drained it
                // is 15.5 + 10 − 2.5 = 23 per second. While charging a melee attack it is 13 per
                // second.
                myInfo.currentStamina += myInfo.staminaSpeed*1.55f*gameTime.deltaTime;
                if (staminaDrained){
                    myInfo.currentStamina += myInfo.staminaSpeed*gameTime.deltaTime;
                }
                if ((meleeCharging) || (staminaDrained)){
                    myInfo.currentStamina -= myInfo.staminaSpeed*0.25f*gameTime.deltaTime;
                }
                // The drained state ends above 26 stamina, or within 1 of full for small pools.
                if ((myInfo.currentStamina > 26f) || ((myInfo.currentStamina >= (myInfo.totalStamina - 1f)))){
                    staminaDrained = false;
                }
                if (myInfo.currentStamina >= myInfo.totalStamina){
                    myInfo.currentStamina = myInfo.totalStamina;
                    // Returning here skips the update of lastStaminaRechargeTime once stamina is
                    // full.
                    return;
                }
                lastStaminaRechargeTime = Time.time;
                
            }

    }

    /// <summary>
    /// Spends stamina, scaled by the assist option, and enters the drained state if the cost goes
    /// below zero.
    /// </summary>
    public void DrainStamina(float value, bool wontBeAbleToDeplet = false){
        // The drained sound flag is reset only on a later drain that starts outside the drained
        // state, so the sound plays once per depletion.
        if (!staminaDrained && playedStaminaDrainedSound){
            playedStaminaDrainedSound = false;
        }
        // Every use sets the recharge wait to 0.7 s.
        staminaRechargeDelay = 0.7f;
        // A cost of 20 becomes 10 with stamina assist and 18.4 without it.
        if (PseudoSingleton<Helpers>.instance.GetPlayerData().staminaAssist){
            value *= 0.5f;
        }
        else{
            value *= 0.92f;
        
        }
        lastStaminaUsageTime = Time.time;
        lastStaminaRechargeTime = Time.time;
        myInfo.currentStamina -= value;
        // With wontBeAbleToDeplet, a cost that would empty the bar leaves 1 stamina instead, so
        // the drained branch below is not entered.
        if ((wontBeAbleToDeplet) && (myInfo.currentStamina <= 0))
        {
            myInfo.currentStamina = 1;
        }
        // Going below zero cancels the charge sound, marks the character drained and clamps
        // stamina to 0.
        if (myInfo.currentStamina < 0){
            chargeFlashingSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                if (!playedStaminaDrainedSound){
                    playedStaminaDrainedSound = true;
                    StartCoroutine("StaminaDrainSound");
                }

            staminaDrained = true;
            myInfo.currentStamina = 0;
        }

    }
    
    IEnumerator StaminaDrainSound(){
        yield return gameTime.WaitForSeconds(0.45f);
    }

    /// <summary>
    /// Adds stamina up to the maximum. It also resets the usage timer, so natural recharge waits
    /// the delay again.
    /// </summary>
    public void FillStamina(float value){
        lastStaminaUsageTime = Time.time;
        lastStaminaRechargeTime = Time.time;
        myInfo.currentStamina += value;
        if ((myInfo.currentStamina >= myInfo.totalStamina)){
                myInfo.currentStamina = myInfo.totalStamina;

        }
    }

    
}
