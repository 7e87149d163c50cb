/*
 * Once at Start, builds a record from the loaded save slot and appends the translated name, death
 * count and play time to three text labels.
 */
using UnityEngine;

public class CurrentPlayerRecords : MonoBehaviour
{
    public FText namesLabel;
    public FText deathsLabel;
    public FText timeLabel;

    void Start()
    {
        GameRecord myRecord = PseudoSingleton<GlobalGameData>.instance.currentData.gameRecords.GenerateRecordData(PseudoSingleton<GlobalGameData>.instance.currentData.playerDataSlots[PseudoSingleton<GlobalGameData>.instance.loadedSlot]);

        namesLabel.text += TranslationSystem.FindTerm("Terms", "Name") + ": " + myRecord.playerName;

        deathsLabel.text += myRecord.deaths + " " + TranslationSystem.FindTerm("Terms", "Death");

        // Any count other than 1 gets an "s" appended after the translated term, so 0 and 3 are
        // pluralised while 1 is not.
        if (myRecord.deaths != 1)
            deathsLabel.text += "s";

        timeLabel.text += TranslationSystem.FindTerm("Terms", "Time") + ": ";

        timeLabel.text += myRecord.gameplayTime.GetTimeString();

        // Text is appended to whatever the labels already held; originalText is cleared before
        // ApplyText, which renders the new text.
        namesLabel.originalText = "";
        deathsLabel.originalText = "";
        timeLabel.originalText = "";
        namesLabel.ApplyText();
        deathsLabel.ApplyText();
        timeLabel.ApplyText();
    }
}
