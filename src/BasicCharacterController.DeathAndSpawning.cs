/*
 * Plays the player's death and respawn sequences for the character controller. PlayerDeath records
 * the death in the loaded save slot, marks the character dead and removes it from the camera's
 * targets. If no player is left alive, it starts one of three endings: a scene load into the
 * explosion cutscene, the scripted crater death cutscene, or an in-place frozen-time death scene
 * that ends in Dying. It then waits for as long as any player is alive. SpawningAnimation grows
 * the hidden sprite back to full size under a flash material, runs GettingUpAnimation and then
 * gives input back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public partial class BasicCharacterController : MonoBehaviour
{
	public IEnumerator PlayerDeath()
	{
		// The death is counted before any other check, so it is recorded even when another player
		// is still alive.
		PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot].totalDeaths++;
		this.deathAnimation = true;
		this.dead = true;
		Debug.Log("Removeu");
		// Removing the animator's transform stops the camera from following this character.
		PseudoSingleton<CameraSystem>.instance.targetsList.Remove(this.myAnimations.myAnimator.transform);
		this.SetDeadPlayerSprite();
		// Only the last player to die starts a sequence. The static flag keeps a later death from
		// starting a second one while it is set, and with two players the first death falls
		// straight to the waiting loop below.
		if (!PlayerInfo.AtLeastOnePlayerAlive() && !BasicCharacterController.playingDeathCutscene)
		{
			if (PseudoSingleton<NotificationPopup>.instance != null)
			{
				PseudoSingleton<NotificationPopup>.instance.StopAllNotifications();
			}
			BasicCharacterController.playingDeathCutscene = true;
			if (RaquelBody.escapeCutscene)
			{
				// Memory cleanup and the pool reset run before LoadScene, so pooled objects are
				// not carried into the new scene.
				yield return gameTime.WaitForSeconds(6.0);
				base.StartCoroutine(PseudoSingleton<CutsceneController>.instance.FadeOut());
				PlayerInfo.cutscene = true;
				yield return gameTime.WaitForSeconds(2.0);
				CraterTowerExplosionCutscene.myLevel = FinalCutsceneLevel.OnlyVana;
				PseudoSingleton<GlobalGameData>.instance.currentData.lastFinalCutsceneLevel = FinalCutsceneLevel.OnlyVana;
				// The room is set and marked as visited before the scene loads, so the map data
				// matches the cutscene scene.
				PseudoSingleton<MapManager>.instance.playerRoom = PseudoSingleton<Helpers>.instance.GetRoomDescription("CraterTowerExplosionCutscene");
				PseudoSingleton<Helpers>.instance.CreateVisitedRoomDescriptionData(PseudoSingleton<MapManager>.instance.playerRoom);
				PseudoSingleton<GlobalGameManager>.instance.CleanMemory();
				if (ObjectPoolManager.instance != null)
				{
					ObjectPoolManager.instance.ResetPools();
				}
				SceneManager.LoadScene("CraterTowerExplosionCutscene");
				yield break;
			}
			// This path runs only before "FinishedFirstPart" is in the player's data, and the flag
			// is cleared so the crater death cutscene plays once.
			if (DarkMonsterCraterCutscene.craterCutsceneDeath && !PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart"))
			{
				DarkMonsterCraterCutscene.craterCutsceneDeath = false;
				PseudoSingleton<DarkMonsterCraterCutscene>.instance.DeathCutscene();
			}
			else
			{
				AudioController.StopPausableSounds();
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathHit, 1f, 1f);
				this.myAnimations.PlayAnimation("DeathFreeze", 1, 0, 1f, true, false);
				this.myAnimations.myAnimator.mySpriteRenderer.color = Color.white;
				if (this.myBlood != null)
				{
					// The blood is moved to layer 5 and reparented under the character so it stays
					// with the sprite, which is moved to layer 5 below.
					this.myBlood.GetComponent<BloodFX>().mainRenderer.gameObject.layer = 5;
					this.myBlood.GetComponent<BloodFX>().subBloodRenderer.gameObject.layer = 5;
					this.myBlood.mainSpriteRenderer.transform.localScale = Vector3.one * 0.6f;
					this.myBlood.GetComponent<BloodFX>().mainRenderer.transform.position = this.myAnimations.myAnimator.mySpriteRenderer.transform.position - Vector3.up * 0.25f;
					this.myBlood.GetComponent<BloodFX>().subBloodRenderer.transform.position = this.myAnimations.myAnimator.mySpriteRenderer.transform.position - Vector3.up * 0.25f;
					this.myBlood.transform.parent = base.transform;
					this.myBlood.gameObject.layer = 5;
					this.myBlood.GetComponent<SortingGroup>().enabled = true;
					this.myBlood.GetComponent<SortingGroup>().sortingOrder = -1;
				}
				PseudoSingleton<CutsceneController>.instance.EnterInGameCutsceneMode();
				PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
				// The camera tween uses SetUpdate(true), so it keeps running after timeScale is
				// set to 0. For the same reason, the later waits use IndependentWaitSeconds.
				PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(this.myAnimations.myAnimator.mySpriteRenderer.transform.position + Vector3.forward * -15f + Vector3.up * 1.25f, 0.3f, false).SetEase(Ease.InOutSine).SetUpdate(true);
				yield return gameTime.IndependentWaitSeconds(0.3f);
				base.gameObject.layer = 5;
				this.myAnimations.myAnimator.mySpriteRenderer.gameObject.layer = 5;
				this.myAnimations.myAnimator.mySpriteRenderer.color = Color.white;
				// The HUD sorting layer and order 25 take the character out of the world's draw
				// order, alongside the death overlay.
				base.GetComponent<SortingGroup>().sortingLayerName = "HUD";
				PseudoSingleton<CameraSystem>.instance.silhouetteRenderer.enabled = false;
				this.myAnimations.myAnimator.mySpriteRenderer.sortingOrder = 25;
				base.GetComponent<TopdownPhysics>().shadowSprite.gameObject.SetActive(false);
				base.GetComponent<SortingGroup>().sortingOrder = 25;
				this.deathOverlay.SetActive(true);
				// Detaching the overlay keeps it in place while the character's animator is moved.
				this.deathOverlay.transform.parent = null;
				// After this freeze the waits add up to 0.65 + 0.15 + 0.6 + 0.2 + 0.4 + 1.2 = 3.2
				// seconds before Dying.
				Time.timeScale = 0f;
				yield return gameTime.IndependentWaitSeconds(0.65f);
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathSheen, 1f, 1f);
				yield return gameTime.IndependentWaitSeconds(0.15f);
				this.myAnimations.myAnimator.mySpriteRenderer.color = Color.white;
				this.myAnimations.PlayAnimation("DeathSlice", 1, 0, 1f, true, false);
				yield return gameTime.IndependentWaitSeconds(0.6f);
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathHit, 1f, 1f);
				this.myAnimations.myAnimator.mySpriteRenderer.color = Color.white;
				this.myAnimations.PlayAnimation("DeathAnimation", 1, 0, 0.75f, true, false);
				yield return gameTime.IndependentWaitSeconds(0.2f);
				AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.playerDeathVoice, 1f, 1f);
				yield return gameTime.IndependentWaitSeconds(0.4f);
				this.myAnimations.myAnimator.transform.DOMove(this.myAnimations.myAnimator.transform.position + Vector3.up * -0.5f, 0.5f, false).SetUpdate(true).SetEase(Ease.InOutSine);
				// The camera pans 2.9 units left when the sprite is flipped and right otherwise,
				// over 0.8 seconds.
				if (this.myAnimations.myAnimator.mySpriteRenderer.flipX)
				{
					PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position - Vector3.right * 2.9f, 0.8f, false).SetEase(Ease.InOutSine).SetUpdate(true);
				}
				else
				{
					PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + Vector3.right * 2.9f, 0.8f, false).SetEase(Ease.InOutSine).SetUpdate(true);
				}
				base.StartCoroutine("DeathFallSound");
				yield return gameTime.IndependentWaitSeconds(1.2f);
				yield return this.Dying();
			}
		}
		while (PlayerInfo.AtLeastOnePlayerAlive())
		{
			// The coroutine does not finish while any player is alive and checks again every 2
			// seconds.
			yield return new WaitForSeconds(2f);
		}
		yield break;
	}

	public IEnumerator SpawningAnimation(bool initialWait)
	{
		// SetDeadPlayerSprite is applied again after each yielded frame during setup.
		this.SetDeadPlayerSprite();
		yield return null;
		this.SetDeadPlayerSprite();
		this.myInfo.ignoreInputs = true;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.energySound, 1f, 1f);
		this.myPhysics.shadowSprite.transform.localScale = Vector3.zero;
		this.myPhysics.shadowSprite.transform.DOKill(false);
		this.myAnimations.myAnimator.mySpriteRenderer.transform.localScale = Vector3.zero;
		// The shared material is saved so it can be restored after the flash material is swapped
		// in.
		Material originalMaterial = this.myAnimations.myAnimator.mySpriteRenderer.sharedMaterial;
		yield return null;
		this.SetDeadPlayerSprite();
		if (initialWait)
		{
			// With initialWait the character stays hidden for 10 × 0.1 = 1 second. On each step
			// the scales are zeroed again and the shadow tweens are killed.
			for (int i = 0; i < 10; i++)
			{
				this.myPhysics.shadowSprite.transform.localScale = Vector3.zero;
				this.myPhysics.shadowSprite.transform.DOKill(false);
				this.myAnimations.myAnimator.mySpriteRenderer.transform.localScale = Vector3.zero;
				this.SetDeadPlayerSprite();
				yield return gameTime.WaitForSeconds(0.1);
			}
		}
		this.SetDeadPlayerSprite();
		this.myAnimations.myAnimator.mySpriteRenderer.sharedMaterial = PseudoSingleton<Lists>.instance.flashMaterial;
		AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyAppearSound, 1f, 1f);
		// OutBack overshoots slightly before it settles at full size. The tween lasts 0.4 seconds,
		// the same as the wait that follows.
		this.myAnimations.myAnimator.mySpriteRenderer.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
		this.deathParticles.gameObject.SetActive(true);
		yield return gameTime.WaitForSeconds(0.4f);
		this.myPhysics.shadowSprite.transform.localScale = Vector3.one;
		this.myAnimations.myAnimator.mySpriteRenderer.sharedMaterial = originalMaterial;
		yield return gameTime.WaitForSeconds(1.0);
		// Input stays blocked until GettingUpAnimation finishes. Only then are the particles
		// hidden and the input and cutscene flags cleared.
		yield return this.GettingUpAnimation();
		this.deathParticles.gameObject.SetActive(false);
		this.myInfo.ignoreInputs = false;
		PlayerInfo.cutscene = false;
		yield break;
	}
}
