/*
 * Opens a translated confirmation for target, passing target's parent so a scene-loading popup can
 * record where target came from.
 */
using UnityEngine;

public class SendMessageOnConfirmation : MonoBehaviour {
    public string parameter;
    public string message;
    public GameObject target;
    public string question;
    public bool loadSceneObject;

    public void OnClick() {
        PseudoSingleton<PopupManager>.instance.ConfirmationPopup(target, message, TranslationSystem.FindTerm("Terms", question), false, loadSceneObject, target.transform.parent, true, parameter);
    }
}
