using System.Collections;
using System.Reflection;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Build;

public class DialogueTests : GameTest
{
    // The global managers, with the dialogue box opened.
    static DialogueSystem Box()
    {
        Load("GlobalGameManagerScene");
        var d = DialogueSystem.instance;
        d.StartCoroutine(d.OpenDialogueBox(Vector3.zero));
        Seconds(0.3f);
        return d;
    }

    // A script shows its lines in the opened box, the speaker's portrait on its side with his name and hearts; a
    // confirm while a line is typing only shows it whole, the next confirm ends it and takes the portrait away. An id
    // the language file lacks shows a "text not found" line, so a missing entry is visible.
    [Fact]
    public void ShowDialogueWritesTheLineAndEndsOnConfirm()
    {
        var d = Box();
        Assert.True(d.inDialogueMode);
        Assert.True(d.boxTransform.gameObject.activeSelf);
        var caller = Obj("Npc");
        var portrait = Prefab("BlacksmithPortrait");
        portrait.AddComponent<Image>().sprite = Blank();
        portrait.AddComponent<PortraitController>().npcName = "Blacksmith";
        Lists.instance.npcDatabase.npcList = new[] { new NPCObject { npcName = "Blacksmith", totalHours = 48 } };
        Helpers.instance.GetPlayerData().timeOfDayPasses = true;
        d.StartCoroutine(d.ShowDialogue("Nobody", "Hello", caller, PortraitType.RightPortrait, portrait));
        Seconds(1);
        Assert.Equal("text not found for Nobody with id Hello", d.myWriter.dialogueText.text);
        Assert.Equal(d.rightPortraitPosition.position, d.currentPortraitPrefab.transform.position);
        Assert.True(d.npcNameRight.gameObject.activeSelf && d.heartListRight.gameObject.activeSelf);
        var hearts = new[] { d.heartListRight.GetChild(0).GetComponent<Image>().sprite, d.heartListRight.GetChild(1).GetComponent<Image>().sprite };
        Assert.Equal(new[] { d.heartFull, d.heartEmpty }, hearts);
        Assert.All(hearts, Assert.NotNull);
        Press(KeyCode.Return);
        Frames(2);
        Assert.True(d.alreadyInDialogue);
        Press(KeyCode.Return);
        Frames(2);
        Assert.False(d.alreadyInDialogue);
        Assert.True(d.currentPortraitPrefab == null);
        Assert.Null(StubEngine.LastException);
    }

    // Only one script runs at a time: a second call while one is showing is dropped, not queued.
    [Fact]
    public void ASecondDialogueWhileOneRunsIsIgnored()
    {
        var d = Box();
        var caller = Obj("Npc");
        d.StartCoroutine(d.ShowDialogue("Nobody", "First", caller));
        Frames(2);
        d.StartCoroutine(d.ShowDialogue("Nobody", "Second", caller));
        Seconds(5);
        Assert.Equal("text not found for Nobody with id First", d.myWriter.dialogueText.text);
        Press(KeyCode.Return);
        Frames(2);
        Assert.False(d.alreadyInDialogue);
        Assert.Equal("text not found for Nobody with id First", d.myWriter.dialogueText.text);
    }

    // A <question> shows its choices in the choice popup, the first selected; the chosen one's event (with its "p")
    // reaches the NPC, the popup closes and the script ends.
    [Fact]
    public void AQuestionSendsTheChosenChoiceToTheNpc()
    {
        var d = Box();
        var xml = (XmlDocument)typeof(TranslationSystem).GetField("languageXml", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        var dialogue = xml.DocumentElement.AppendChild(xml.CreateElement("Dialogue"));
        dialogue.InnerXml = "<Npc><dialogueAsk><question><c event='Positive' p='Stay'>Stay</c><c event='Positive' p='Leave'>Leave</c></question></dialogueAsk></Npc>";
        var npc = Obj("Npc").AddComponent<MenuClicks>();
        d.StartCoroutine(d.ShowDialogue("Npc", "Ask", npc.gameObject));
        Frames(2);
        var choices = Assert.Single(PopupManager.instance.currentPopups).GetComponentsInChildren<SendMessageOnClick>();
        Assert.Equal(new[] { "Stay", "Leave" }, System.Array.ConvertAll(choices, c => c.transform.GetChild(1).GetComponent<FText>().text));
        Press(KeyCode.DownArrow);
        Frames(2);
        Press(KeyCode.Return);
        Frames(2);
        Assert.Equal("Leave", npc.positive);
        Assert.Empty(PopupManager.instance.currentPopups);
        Assert.False(d.alreadyInDialogue);
        Assert.Null(StubEngine.LastException);
    }

    // A dialogue trigger in a room without a camera rig (its camera moves are left out): it stops the players for its
    // lines, also one with a camera target, and gives them back when the last line ends. (The interaction starts as the
    // player's interact press starts it.)
    [Fact]
    public void ATriggersDialogueGivesThePlayersBackAtItsEnd()
    {
        WorldObjectTests.Room("Clearing", () =>
        {
            LevelTests.Level();
            GameObject.Find("Level").GetComponent<LevelController>().locationPopupPrefab = StubEngine.NewPrefab("LocationPopup");
            PlayerKit.World();
            PlayerKit.Players();
        });
        var trigger = Obj("Sign").AddComponent<ManualDialogueTrigger>();
        trigger.balloonPosition = trigger.transform;
        trigger.onFinish = new UnityEngine.Events.UnityEvent();
        trigger.dialogueList = new[] { new DialogueObject { dialogueName = "Nobody", dialogueID = "Look", cameraTarget = Obj("Spot").transform } };
        trigger.currentPlayer = PlayersManager.instance.players[0].myCharacter;
        trigger.PlayersEnteredMyTrigger();
        Seconds(1);
        trigger.OnClick();
        Seconds(2);
        Assert.True(PlayerInfo.cutscene);
        Assert.Equal("text not found for Nobody with id Look", DialogueSystem.instance.myWriter.dialogueText.text);
        Press(KeyCode.Return);
        Seconds(1);
        Press(KeyCode.Return);
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.Null(StubEngine.LastException);
    }
}
