/*
 * Shows the player count on a menu button and keeps it in the range 1 to 4. When the stored count
 * falls outside that range, a negative menu sound plays and it is clamped (0 becomes 1, 5 becomes
 * 4). Start refreshes the label at startup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChangeNumberOfPlayersButton : TButtonNavigation
{
    public Transform leftArrow, rightArrow;

    public Text textLabel;

    public Color arrowNormalColor;

    private void Start () {
        ChangeNumberOfPlayers(false);
    }

    public override IEnumerator CheckInput () {

        // Runs the base input routine as a separate coroutine, then this routine ends after one
        // frame.
        StartCoroutine (base.CheckInput ());

        yield return null;
    }

    void ChangeNumberOfPlayers (bool playSound = true) {

        if(PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers < 1) {

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);

            PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers = 1;

        }
        else if(PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers > 4) {

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.menuNegative);

            PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers = 4;
        }

        else {

        }



        // Label reads the translated term, a dash, then the clamped count.
        textLabel.text = TranslationSystem.FindTerm("Terms", "NumberOfPlayers", false) + " - " +  PseudoSingleton<GlobalInputManager>.instance.inputData.numberOfPlayers;
    }
}
