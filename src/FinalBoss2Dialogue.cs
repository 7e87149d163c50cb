/*
 * Plays a timed sequence of translated dialogue lines on a text component over a darkened overlay,
 * then removes itself. The Start coroutine fades the overlay in and picks the block of lines that
 * matches the serialized dialoguePart. It shows each line by setting myText.text and calling
 * ApplyText, and waits a fixed number of seconds between lines using gameTime. After the block
 * finishes it hides the text, fades the overlay out and destroys its own GameObject, so no outside
 * calls are needed once Unity invokes Start.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FinalBoss2Dialogue : MonoBehaviour
{
    /// <summary>
    /// Tint image behind the dialogue; its color is tweened to 60% opaque black on entry and to
    /// fully transparent black on exit.
    /// </summary>
    public Image overlay;

    /// <summary>
    /// Every line is written into this component: its text property is set first, and ApplyText is
    /// called afterwards to display it.
    /// </summary>
    public FText myText;

    /// <summary>
    /// Selects which block in Start runs; each value used here maps to one if block, and a value
    /// with no block skips straight to the fade-out.
    /// </summary>
    public AnimaDialogueParts dialoguePart;

    /// <summary>
    /// Holds the text that was on screen just before the current step, so the appending ApplyText
    /// calls can receive the earlier content as their third argument.
    /// </summary>
    private string previousText = "";

    /// <summary>
    /// Unity accepts an IEnumerator-returning Start as a coroutine; each yield suspends it until
    /// gameTime's wait finishes, so the whole conversation plays across frames without blocking.
    /// </summary>
    private IEnumerator Start()
    {
        // DOTween fades the overlay to black at alpha 0.6 over 1.5 seconds; the wait below has the
        // same length, so text appears only once the fade is done.
        overlay.DOColor(new Color(0f, 0f, 0f, 0.6f), 1.5f);
        yield return gameTime.WaitForSeconds(1.5f);
        // The checks are separate if statements rather than else-if, but dialoguePart holds one
        // value, so only one block can match. Example timing for FinalBoss1: a 1.5 s fade-in, 2 s
        // showing the line and a 1.5 s fade-out, so the object lives about 5 s.
        if (dialoguePart == AnimaDialogueParts.FinalBoss1)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp1");
            myText.ApplyText();
            yield return gameTime.WaitForSeconds(2.0);
        }

        if (dialoguePart == AnimaDialogueParts.FinalBoss2)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp2");
            myText.ApplyText();
            // Records the line just shown, because the next step appends to it.
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            // Appending a second line: the text becomes the Finalp2 line, a newline and the
            // Finalp3 line, while previousText still holds only the Finalp2 line; that value is
            // passed to ApplyText together with three true flags. The same pattern repeats
            // wherever a line is joined with "\n".
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp3");
            myText.ApplyText(true, true, previousText, true);
            // Updated after each ApplyText so that any later append sees the full text as it stood
            // on screen.
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            // A plain assignment replaces the whole text instead of appending, which starts a
            // fresh screen of dialogue.
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp4a");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp5");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp6");
            myText.ApplyText(true, true, previousText, true);
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp7");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp8");
            myText.ApplyText(true, true, previousText, true);
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp9");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp10");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp10a");
            myText.ApplyText(true, true, previousText, true);
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp10b");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp11");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp11a");
            myText.ApplyText(true, true, previousText, true);
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
        }

        // Third part: a standalone line, then a two-line pair built by appending Finalp13a to
        // Finalp13, then a final standalone line, with each step held for 3 s.
        if (dialoguePart == AnimaDialogueParts.FinalBoss3)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp12");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp13");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = myText.text + "\n" + TranslationSystem.FindTerm("AnimaDialogue", "Finalp13a");
            myText.ApplyText(true, true, previousText, true);
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Finalp14");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
        }

        // Ending lines replace one another with no appends: five lines at 3 s each, giving 15 s of
        // text.
        if (dialoguePart == AnimaDialogueParts.Ending1)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Endingp1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Endingp2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Endingp3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Endingp4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Endingp5");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.0);
        }

        // The boss blocks share one shape: a short 2 s first line, then later lines held for 4 s
        // each.
        if (dialoguePart == AnimaDialogueParts.Boss1)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss1p1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss1p2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss1p3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
        }

        // Unlike the other blocks, these lines are read from the "Terms" table rather than
        // "AnimaDialogue", and the waits are 2.5 s and then 3.75 s.
        if (dialoguePart == AnimaDialogueParts.Morgana)
        {
            myText.text = TranslationSystem.FindTerm("Terms", "GrimReaperDialogue1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.5);
            myText.text = TranslationSystem.FindTerm("Terms", "GrimReaperDialogue2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.75);
            myText.text = TranslationSystem.FindTerm("Terms", "GrimReaperDialogue3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.75);
            myText.text = TranslationSystem.FindTerm("Terms", "GrimReaperDialogue4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.75);
            myText.text = TranslationSystem.FindTerm("Terms", "GrimReaperDialogue5");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.75);
        }

        // Example total for Boss2: a 1.5 s fade-in, 2 s plus 4 s of text and a 1.5 s fade-out,
        // about 9 s before the object is destroyed.
        if (dialoguePart == AnimaDialogueParts.Boss2)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss2p1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss2p2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
        }

        if (dialoguePart == AnimaDialogueParts.Boss3)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss3p1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss3p2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss3p3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss3p4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
        }

        if (dialoguePart == AnimaDialogueParts.Boss4)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss4p1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss4p2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss4p3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
        }

        // A single-line block that uses the Boss4p4 key, continuing the numbering of the Boss4
        // block.
        if (dialoguePart == AnimaDialogueParts.Boss4b)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "Boss4p4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(4.0);
        }

        // Each of the two warning parts shows two lines that replace one another rather than
        // append.
        if (dialoguePart == AnimaDialogueParts.WeaponWarning)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "FinalAlt1");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.5);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "FinalAlt2");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(2.5);
        }

        if (dialoguePart == AnimaDialogueParts.SecretBossWarning)
        {
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "FinalAlt3");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.5);
            myText.text = TranslationSystem.FindTerm("AnimaDialogue", "FinalAlt4");
            myText.ApplyText();
            previousText = myText.text;
            yield return gameTime.WaitForSeconds(3.5);
        }

        // Reached after whichever block ran, or directly if none matched; the text is hidden first
        // so it stays off screen while the overlay fades out.
        myText.gameObject.SetActive(value: false);
        // Fades the overlay to fully transparent over 1.5 s; the wait below matches this, so the
        // destroy happens only after the fade ends.
        overlay.DOColor(new Color(0f, 0f, 0f, 0f), 1.5f);
        yield return gameTime.WaitForSeconds(1.5f);
        // Removes the whole GameObject, including this component, so each instance plays its
        // dialogue only once.
        UnityEngine.Object.Destroy(base.gameObject);
    }
}
