/*
 * Fills one row of the records list and, when selected, writes its details to the shared
 * description text on RecordsScreen. ShowRecord sets the rank, name, death count and play time,
 * then applies all three texts. OnSelect builds the description from translated terms.
 */
using UnityEngine;

public class RecordButton : MonoBehaviour
{
    public FText playerName;
    public FText deaths;
    public FText time;
    public GameRecord myRecord;
    public void ShowRecord(GameRecord targetRecord, int position)
    {
        myRecord = targetRecord;
        // Shows the rank, then the name; position 2 gives "2 - " followed by the player name.
        playerName.text =  position.ToString() + " - " + targetRecord.playerName;
        deaths.fontID = 3;
        deaths.text = targetRecord.deaths.ToString();
        time.fontID = 3;
        // Time reads as hours "h", minutes "m" and seconds "s", each formatted by NumberWithZero,
        // with 3 passed for the seconds.
        time.text = Helpers.instance.NumberWithZero(targetRecord.gameplayTime.hours) + "h " + Helpers.instance.NumberWithZero(targetRecord.gameplayTime.minutes) + "m " +
           Helpers.instance.NumberWithZero(targetRecord.gameplayTime.seconds, 3) + "s";
        playerName.ApplyText();
        deaths.ApplyText();
        time.ApplyText();
    }
    public void OnSelect()
    {
        FText d = RecordsScreen.instance.description;
        // Only main-story records describe difficulty and mode, as "Difficulty X / GameMode Y"
        // using translated terms. Other game types get a single space.
        if(myRecord.gameType == GameType.MainStory)
        {
            d.text = TranslationSystem.FindTerm("Terms", "Difficulty") + " ";
            // Medium looks up the "Medium2" term; other difficulties use their enum name as the
            // term key.
            if (myRecord.difficulty == Difficulty.Medium)
            {
                d.text += TranslationSystem.FindTerm("Terms", "Medium2");
            }
            else
            {
                d.text += TranslationSystem.FindTerm("Terms", myRecord.difficulty.ToString());
            }
            d.text += " / ";
            d.text +=  TranslationSystem.FindTerm("Terms", "GameMode") + " ";
            if (myRecord.gameMode == GameMode.NGExtra)
            {
                d.text += TranslationSystem.FindTerm("Terms", "NGExtra");
            }
            else if (myRecord.gameMode == GameMode.NGPlus)
            {
                d.text += TranslationSystem.FindTerm("Terms", "NGPlus");
            }
            else
            {
                // Any mode other than NGExtra and NGPlus is shown as a new game.
                d.text += TranslationSystem.FindTerm("Terms", "NewGame");
            }
        }
        else
        {
            d.text = " ";
        }
        d.originalText = "";
        d.ApplyText();
    }
}
