/*
 * Test click handler. On OnClick it drops the current selection, so the selected button stops
 * polling input. It then runs a coroutine that opens the dialogue box, shows one line for the
 * BasicNPC character, closes the box and calls the empty Question hook. Positive and Negative both
 * reselect this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TestScript : MonoBehaviour
{
    public void OnClick()
    {
        StartCoroutine("Dialogue");
        TEventSystem.instance.DeselectCurrentObject();
    }

    public void Question()
    {
    }

    IEnumerator Dialogue()
    {
        yield return StartCoroutine(DialogueSystem.instance.OpenDialogueBox(Vector3.zero));
        yield return StartCoroutine(DialogueSystem.instance.ShowDialogue("BasicNPC", "Hello", null, PortraitType.LeftPortrait, null, "", true, false, false, "", 0));
        yield return StartCoroutine(DialogueSystem.instance.CloseDialogueBox());

        Question();
    }

    public void Positive()
    {
        TEventSystem.instance.SelectObject(gameObject);
    }

    public void Negative()
    {
        TEventSystem.instance.SelectObject(gameObject);
    }
}
