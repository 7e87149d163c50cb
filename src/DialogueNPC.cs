/*
 * Runs an NPC conversation when interacted with: it opens the dialogue box at the NPC's position,
 * then shows the dialogue for npcName and dialogueID, passing its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;

public class DialogueNPC : BasicNPC
{

    public string npcName = "TestNPC";
    public string dialogueID = "1";

    public override void Interaction()
    {
        StartCoroutine("Dialogue", dialogueID);
    }
    public virtual IEnumerator Dialogue(string dialogueID)
    {
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.OpenDialogueBox(transform.position));
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.ShowDialogue(npcName, dialogueID, this.gameObject));
    }

    /// <summary>
    /// Waits for the box to finish closing before ending the interaction.
    /// </summary>
    public IEnumerator CloseDialogue()
    {
        yield return StartCoroutine(PseudoSingleton<DialogueSystem>.instance.CloseDialogueBox());
        this.EndInteraction();
    }

    /// <summary>
    /// Waits one frame, then starts closing the dialogue.
    /// </summary>
    public IEnumerator TestFunction(string parameter)
    {
        yield return null;
        StartCoroutine("CloseDialogue");
    }
}
