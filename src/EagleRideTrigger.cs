/*
 * Runs a confirmation-gated cutscene in which the player rides an eagle and then loads the
 * "SuburbsRailsBoss" room. Interaction freezes players, opens a confirmation popup that receives
 * this object and the "RideEagleCutscene" name, and starts a watcher that restores play once no
 * popups remain. RideEagleCutscene stops that watcher before starting the cutscene coroutine.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class EagleRideTrigger : MonoBehaviour
{
    public Transform cameraOriginPosition;
    public Transform cameraTargetPosition;
    public Transform playerTargetPosition;
    public Transform eagleTargetPosition;
    public Transform eagleTransform;
    [FMODUnity.EventRefAttribute]
    public string cinematicEagleCry;
    
    public void Interaction()
    {
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(gameObject, "RideEagleCutscene", TranslationSystem.FindTerm("Terms", "RideEagleQuestion"),red:transform.parent);
        //Activate confirmation popup
        StartCoroutine("UnpauseIfNoPopup");

    }

    public void RideEagleCutscene() { 
        
        // Without this, the watcher would see the popup close, unpause the game and clear the
        // cutscene flag mid-ride.
        StopCoroutine("UnpauseIfNoPopup");
        StartCoroutine("CutsceneCoroutine");
    }

    IEnumerator CutsceneCoroutine()
    {
        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();
        // The waits use gameTime.IndependentWaitSeconds, since play may still be paused from the
        // popup.
        yield return gameTime.IndependentWaitSeconds(0.5f);
        yield return PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionIn( AxisDirections.UP);
        yield return gameTime.IndependentWaitSeconds(1);
        eagleTransform.gameObject.SetActive(true);
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // The camera sits 15 units back along -z from the origin marker. The same offset is reused
        // for the tween target.
        PseudoSingleton<CameraSystem>.instance.myTransform.position= cameraOriginPosition.position - (Vector3.forward*15);
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position = playerTargetPosition.position;
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.height = 0;
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.SetHeightDelta(false);
        // Parenting the player to the eagle lets the eagle's tween carry the player along.
        PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.parent = eagleTransform;

        if (PseudoSingleton<LevelController>.instance.currentDogs != null) 
            foreach (GameObject dog in PseudoSingleton<LevelController>.instance.currentDogs)
            {
                // Each dog copies the player's physics, then shifts one unit right so it does not
                // overlap the player.
                dog.GetComponent<TopdownPhysics>().CopyOtherObject(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().GetComponent<TopdownPhysics>(), false);
                dog.transform.position = dog.transform.position + (Vector3.right);
            }

        yield return gameTime.IndependentWaitSeconds(1);
        // The transition out is started but not awaited, so it runs alongside the three-second
        // tweens.
        StartCoroutine(PseudoSingleton<GlobalSceneManager>.instance.transitionManager.TransitionOut(AxisDirections.UP));
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraTargetPosition.position - (Vector3.forward * 15),3).SetEase(Ease.OutSine);
        eagleTransform.DOMove(eagleTargetPosition.position,3).SetEase(Ease.OutSine);
        AudioController.Play(cinematicEagleCry);
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.eagleRide);
        yield return gameTime.IndependentWaitSeconds(3);
        PseudoSingleton<MapManager>.instance.LoadRoom("SuburbsRailsBoss");
    }






    IEnumerator UnpauseIfNoPopup()
    {
        // The do-while yields at least one frame before the popup count is first checked.
        do
        {
            yield return null;
        } 
        while (PseudoSingleton<PopupManager>.instance.currentPopups.Count > 0);

        gameTime.unpauseGame();
        PlayerInfo.cutscene = false;
        IngameInputPopupManager.instance.activateObject(true);
    }
}
