/*
 * Opens the cutscene pause popup through PopupManager, then finds the object named
 * SkipCutsceneButton2 and points its SendMessageOnConfirmation target at
 * skipCutsceneMessageReciever.
 */
using UnityEngine;

public class SkipCutsceneButton : MonoBehaviour
{
    public GameObject cutscenePausePopup;
    public GameObject skipCutsceneMessageReciever;
    public void OnClick()
    {
        PopupManager.instance.AddPopup(cutscenePausePopup, this.gameObject);
        // GameObject.Find sees only active objects, so the named button must be active when this
        // runs.
        GameObject.Find("SkipCutsceneButton2").GetComponent<SendMessageOnConfirmation>().target = skipCutsceneMessageReciever;
    }
}
