/*
 * Plays the scripted cutscene between the mecha boss phases as a single coroutine that starts when
 * the object starts. Players are parked and locked in cutscene mode while the camera follows the
 * wrecked mecha. A sword spins up, the screen flashes white, and explosions go off around the
 * corpse and above every active enemy. It then enables the phase two object and returns control
 * and normal layers to the players.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class MechaBossTransition : MonoBehaviour
{
    public SpriteAnimator mechaAnimator;
    public SpriteRenderer overlay;
    public Transform playerMechaPos;
    public Transform player1Pos;
    public Transform player2Pos;
    public Transform rotatingSword;
    public Transform targetCameraPos;

    public GameObject overlayExplosion;
    public GameObject mechaExplosions;
    public GameObject bossFX;
    public GameObject bossPhase2;
    public GameObject openDoors;
    public GameObject closedDoors;
    public GameObject mechaCorpse;

    [FMODUnity.EventRef]
    public string sparksSound;
    FMOD.Studio.EventInstance sparksSoundInstance;

    [FMODUnity.EventRef]
    public string swordCallSound;

    [FMODUnity.EventRef]
    public string swordSpinSound;
    FMOD.Studio.EventInstance swordSpinSoundInstance;

    [FMODUnity.EventRef]
    public string explosionSound;

    [FMODUnity.EventRef]
    public string mechaDestroySound;

    [FMODUnity.EventRef]
    public string mechaExplosionSound;
    FMOD.Studio.EventInstance mechaExplosionSoundInstance;

    IEnumerator Start() {
        playerMechaPos.gameObject.SetActive(true);

        player1Pos.gameObject.SetActive(true);
        // Both player markers are placed at y 5500 and given the out-of-room layer until the end
        // of the sequence.
        player1Pos.position = new Vector3(player1Pos.position.x, 5500, 0);
        player1Pos.GetComponent<PlayerInfo>().SetOutRoomLayer();
        player2Pos.gameObject.SetActive(true);
        player2Pos.position = new Vector3(player2Pos.position.x, 5500, 0);
        player2Pos.GetComponent<PlayerInfo>().SetOutRoomLayer();

        CutsceneController.instance.EnterCutsceneMode();
        PlayersManager.instance.StopAllPlayers(false);

        yield return gameTime.WaitForSeconds(0.8f);

        //camera goes up
        CameraSystem.instance.scriptedMovement = true;
        CameraSystem.instance.myTransform.DOMove(targetCameraPos.position, 0.8f).SetEase(Ease.OutQuad);

        overlayExplosion.SetActive(true);
        yield return gameTime.WaitForSeconds(0.8f);

        mechaAnimator.PlayAnimation("Destroyed");

        sparksSoundInstance = AudioController.Play(sparksSound);

        // Waits for the destroyed animation and sparks before the sword appears.
        yield return gameTime.WaitForSeconds(0.9f + 3f);

        
        AudioController.Play(swordCallSound);
        rotatingSword.gameObject.SetActive(true);
        swordSpinSoundInstance = AudioController.Play(swordSpinSound);
        var accTime = 0f;
        // Grows the sword's scale linearly from 0 to 1 over 1.2 s of game time.
        while(accTime < 1.2f) {
            accTime += gameTime.deltaTime;
            rotatingSword.transform.localScale = Vector3.one * Mathf.Lerp(0, 1, accTime / 1.2f);
            yield return null;
        }
        CameraSystem.instance.startShake();
        overlay.gameObject.SetActive(true);
        // Fades the overlay to opaque white over 0.1 s, as a flash at the peak of the shake.
        overlay.DOColor(new Color(1,1,1,1), .1f);
        yield return gameTime.WaitForSeconds(1f);


        AudioController.Play(explosionSound);
        CameraSystem.instance.StrongShake();


        //go stop sparks sound
        sparksSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        


        
        //go stop sword sound
        swordSpinSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // This wait uses time-scale-independent seconds, unlike the surrounding waits.
        yield return gameTime.IndependentWaitSeconds(0.2f);


        AudioController.Play(mechaDestroySound);
        mechaExplosionSoundInstance = AudioController.Play(mechaExplosionSound);
        bossFX.SetActive(true);
        for (int i = 0; i < 5; i ++) {
            yield return gameTime.WaitForSeconds(0.30f);
            // Five big explosions, 0.3 s apart. Each offset uses one random value for x, y and z,
            // so they fall along a diagonal line through the corpse.
            ObjectPoolManager.instance.ActivatePoolObject("BigExplosionMiniBoss", Vector3.one).transform.position = mechaCorpse.transform.position + Vector3.one * Random.Range(-5f, 5f);
        }


        // Tilts the mecha by a random angle of up to 30° either way, waits for the tilt, then
        // snaps back to identity rotation.
        yield return mechaAnimator.transform.DORotate(new Vector3(0,0, Random.Range(-30f, 30f)), 1).WaitForCompletion();
        CameraSystem.instance.scriptedMovement = false;
        mechaAnimator.transform.rotation = new Quaternion(0f, 0f, 0f, 1f);

        // Moves the camera to the top-right corner of its bounds at depth -15.
        var cameraFarRightPos = new Vector3(CameraSystem.instance.maxX, CameraSystem.instance.maxY, -15);
        CameraSystem.instance.scriptedMovement = true;
        CameraSystem.instance.myTransform.DOMove(cameraFarRightPos, 0.4f).SetEase(Ease.InOutQuad);

        yield return new WaitForSeconds(0.3f);
        mechaExplosions.SetActive(true);
        yield return new WaitForSeconds(1f);

        mechaCorpse.SetActive(true);

        CameraSystem.instance.scriptedMovement = false;

        
        yield return new WaitForSeconds(2.5f);


        mechaExplosionSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);


        // Spawns a big explosion 30 units above every active enemy.
        foreach (EnemyController entity in FindObjectsOfType<EnemyController>()) {
            if (entity.gameObject.activeInHierarchy) {
                ObjectPoolManager.instance.ActivatePoolObject("BigExplosionMiniBoss", Vector3.one).transform.position = entity.transform.position + Vector3.up * 30;
            }
        }

        yield return new WaitForSeconds(0.8f);
        // Moves this object 800 units up, clearing it out of the play area.
        transform.position = 800 * Vector3.up;

        yield return new WaitForSeconds(0.4f);

        // Clears the boss flag just before phase two is enabled.
        LevelController.instance.duringBoss = false;

        bossPhase2.SetActive(true);

        yield return new WaitForSeconds(0.4f);

        CutsceneController.instance.ExitCutsceneMode();
        CameraSystem.instance.scriptedMovement = false;
        // Returns every player to the normal layer, undoing the out-of-room layer set at the
        // start.
        foreach(PlayerInfo player in PlayersManager.instance.playerObjects) {
            player.SetNormalLayer();
        }
    }
}
