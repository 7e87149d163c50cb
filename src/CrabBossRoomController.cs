/*
 * Runs the two scripted sequences of the crab boss room. When the jump is collected, players are
 * teleported, the camera pans to the bridge, the bridge is lowered and the music stops. The camera
 * is then handed to the boss and the robot is activated. When the boss dies, the game pauses while
 * the camera shows the exit platform appearing, then control returns and room music resumes after
 * a delay. Both sequences are coroutines started by name from their public entry points. They
 * drive the shared camera singleton's transform together with the scriptedMovement and
 * PlayerInfo.cutscene flags.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using FMODUnity;

public class CrabBossRoomController : PseudoSingleton<CrabBossRoomController>
{
    public Transform bossBridgeParent;
    public CrabBossController crabBossController;
    public ElevatedGround exitPlatform;
    public GameObject[] slugPlatforms;
    public Transform playersSpawnPosition;
    [EventRefAttribute]
    public string puzzleSolvedSound;
    public GameObject irisPortrait;

    public void JumpCollected()
    {
        StartCoroutine("BossBridgeDestroy");
    }

    IEnumerator BossBridgeDestroy()
    {
        // Players are placed at the spawn point before any camera work, so the pan and the bridge
        // descent start with them in a known spot.
        PseudoSingleton<Helpers>.instance.TeleportAllPlayersTo(playersSpawnPosition.position, 0, 3 * 2);

        yield return gameTime.WaitForSeconds(0.25f);


        // Polls every 0.25 s until no popup is open, so the cutscene only begins once current
        // popups are closed.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.WaitForSeconds(0.25f);
        }

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 oldCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;
        // The bridge position is offset by -15 on z to give the camera its viewing depth, then
        // clamped to the camera's allowed area.
        Vector3 exitPlatformPosition = bossBridgeParent.transform.position + (Vector3.forward * -15);
        exitPlatformPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(exitPlatformPosition);
        // SetUpdate(true) makes the DOTween move ignore Time.timeScale, so the pan runs even if
        // game time is slowed or paused.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(exitPlatformPosition, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);

        yield return gameTime.WaitForSeconds(0.5f);

        // A second popup check right before the bridge moves, this time using the independent wait
        // instead of the game-time wait.
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0)
        {
            yield return gameTime.IndependentWaitSeconds(0.25f);
        }

        // Bridge Descends
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.platformRising);
        // Enabling the Move component is what starts the bridge descent; the following 1 s uses
        // Unity's WaitForSeconds, which scales with Time.timeScale.
        bossBridgeParent.GetComponent<Move>().enabled = true;
        yield return new WaitForSeconds(1);

        // The null check lets this sequence run in a scene without a music controller.
        if (PseudoSingleton<FmodMusicController>.instance != null) PseudoSingleton<FmodMusicController>.instance.StopMusic(true);

        yield return gameTime.WaitForSeconds(0.5f);
        // The camera tweens back to where it was before the pan, and scripted movement is released
        // in the same frame so the boss can take the focus.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(oldCameraPosition, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
        crabBossController.FocusCameraOnBoss();
        yield return gameTime.WaitForSeconds(0.5f);

        // Unblock player movement
        PlayerInfo.cutscene = false;

         // Desativar o parent
        bossBridgeParent.gameObject.SetActive(false);
        // Slug platform colliders are switched off before the robot activates, and the objects
        // themselves are only deactivated 0.5 s later.
        foreach(GameObject obj in slugPlatforms)
            obj.GetComponent<BoxCollider2D>().enabled = false;
        crabBossController.ActivateRobot();
        yield return gameTime.WaitForSeconds(0.5f);

        foreach (GameObject obj in slugPlatforms)
            obj.gameObject.SetActive(false);
        PseudoSingleton<TutorialController>.instance.ShowTutorial("JumpTutorial", 12, false);
    }

    

    public void CrabBossDeath()
    {
        StartCoroutine("CrabDeadCoroutine");
    }


    IEnumerator CrabDeadCoroutine()
    {
        // A 1.5 s scaled delay after death before the solve sound plays and the game is paused.
        yield return new WaitForSeconds(1.5f);
        AudioController.Play(puzzleSolvedSound);

        // Everything from here until unpause uses unscaled tweens and IndependentWaitSeconds,
        // since the game is paused.
        gameTime.pauseGame();
        //Moving the camera to show the exit

        Vector3 beforeFreezeCameraPosition = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        // Subtracting forward * 15 gives the same -15 z offset used for the bridge pan.
        Vector3 exitPlatformPosition = exitPlatform.transform.position - (Vector3.forward * 15);
        exitPlatformPosition = PseudoSingleton<CameraSystem>.instance.ClampPosition(exitPlatformPosition);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(exitPlatformPosition, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);

        yield return gameTime.IndependentWaitSeconds(0.5f);

        exitPlatform.gameObject.SetActive(true);
        exitPlatform.PlatformAppear();
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.energySound);

        yield return gameTime.IndependentWaitSeconds(1f);

        //Coming back the camera
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(beforeFreezeCameraPosition, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);
        // Unpausing happens in the same frame the return tween starts, so the camera is still
        // travelling back over the next 0.5 s while play resumes.
        gameTime.unpauseGame();

        //Stop the players and take away their control so they can't use hability and interact.
        PlayerInfo.cutscene = true;
        // The cutscene flag is true only around StopAllPlayers and is cleared in the same frame,
        // so player control returns immediately after they are stopped.
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;

        PlayerInfo.cutscene = false;

        // Room music resumes 5 s after control returns, if a music controller exists.
        yield return gameTime.IndependentWaitSeconds(5f);

        if (PseudoSingleton<FmodMusicController>.instance != null) PseudoSingleton<FmodMusicController>.instance.PlayRoomMusic();
    }

}
