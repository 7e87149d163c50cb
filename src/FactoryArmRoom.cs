/*
 * Runs a camera cutscene once per start of this object and opens the room's final door. Start
 * launches CheckFinalDoor alongside, then polls twice a second until the player data holds
 * MechaArmUpgrade and no other cutscene runs. It then freezes the players, pans to the entrance
 * door, closes it, tours two viewpoints and returns. CheckFinalDoor opens the final door 0.15
 * seconds after the mecha presses the button.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class FactoryArmRoom : MonoBehaviour
{
    public FactoryButton factoryButton;
    public BarrierDoor entranceDoor;
    public BarrierDoor finalDoor;
    public Transform cameraPos1;
    public Transform cameraPos2;
    public GameObject bayInteractionTriggerIcon;

    IEnumerator Start()
    {
        StartCoroutine("CheckFinalDoor");

        while (true)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("MechaArmUpgrade"))
            {
                break;
            }

            yield return gameTime.WaitForSeconds(0.5f);
        }

        while (PlayerInfo.cutscene)
            yield return gameTime.WaitForSeconds(0.5f);

        // Raised 100 units for the cutscene, then lowered by the same amount at the end.
        bayInteractionTriggerIcon.transform.position += Vector3.up * 100;

        PlayerInfo.cutscene = true;
        PseudoSingleton<PlayersManager>.instance.StopAllPlayers();

        yield return gameTime.WaitForSeconds(1f);

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        // Saved so the last tween returns the camera to where the cutscene began.
        Vector3 auxPos = PseudoSingleton<CameraSystem>.instance.myTransform.position;

        // Each wait is longer than its tween, so every camera move ends before the next step
        // starts.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(entranceDoor.transform.position + Vector3.forward * -15, 0.5f).SetEase(Ease.OutQuart);

        yield return gameTime.WaitForSeconds(0.6f);

        entranceDoor.CloseDoorCaller();

        yield return gameTime.WaitForSeconds(2f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos1.transform.position + Vector3.forward * -15, 2f).SetEase(Ease.OutQuart);

        yield return gameTime.WaitForSeconds(2.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(cameraPos2.transform.position + Vector3.forward * -15, 2f).SetEase(Ease.OutQuart);

        yield return gameTime.WaitForSeconds(2.5f);

        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(auxPos, 1.5f).SetEase(Ease.OutQuart);

        yield return gameTime.WaitForSeconds(2f);

        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;

        bayInteractionTriggerIcon.transform.position -= Vector3.up * 100;
    }

    IEnumerator CheckFinalDoor()
    {
        while (true)
        {
            if (factoryButton.pressedByMecha)
            {
                yield return gameTime.WaitForSeconds(0.15f);

                finalDoor.OpenDoorCaller();
                break;
            }

            yield return gameTime.WaitForSeconds(0.5f);
        }
    }
}
