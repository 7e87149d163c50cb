// A cutscene played and skipped, and a boss fight, in a room with the players, a level and its camera.
using UnityEngine;
using Xunit;
using static Build;

public class BossCutsceneTests : GameTest
{
    // The global managers (the HUD among them), the players, then a level with its camera, as a room holds them.
    internal static PlayerInfo Room()
    {
        Load("GlobalGameManagerScene");
        PlayerKit.World();
        var p = PlayerKit.Players();
        LevelTests.Level();
        var cam = Obj("CameraSystem", null, false).AddComponent<CameraSystem>();
        cam.cameraView = Obj("Camera", cam.transform).AddComponent<Camera>();
        cam.UICamera = Obj("UICamera", cam.transform).AddComponent<Camera>();
        cam.silhouetteRenderer = Obj("Silhouette", cam.transform).AddComponent<SpriteRenderer>();
        LevelController.instance.cameraSystem = cam;
        cam.gameObject.SetActive(true);
        p.myCharacter.myPhysics.grounded = true;
        Seconds(0.5f);
        return p;
    }

    // Iris's contacts tutorial plays once the player holds meteor dust and stands still: the HUD hides for it, three
    // skip presses end it and give the HUD back, and it stays seen, so the room's next visit doesn't play it again.
    // Without meteor dust it doesn't start.
    [Fact]
    public void ACutsceneIsSkippedAndStaysSeen()
    {
        Room();
        var save = PlayerKit.Data;
        save.dataStrings.Add("Iris");
        var hud = GlobalGameManager.instance.inGameHUD;
        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(hud.activeSelf);

        save.playerItems.Add(new PlayerItemData("MeteorDust", 1));
        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.True(PlayerInfo.cutscene && CutsceneController.instance.cutscene);
        Assert.False(hud.activeSelf);
        Assert.Contains("IrisContactsListTutorial", save.dataStrings);
        Press(KeyCode.Escape);
        Assert.True(Lists.instance.skipCutsceneInputText.activeSelf);
        Press(KeyCode.Escape);
        Press(KeyCode.Escape);
        Frames(2);
        Assert.False(PlayerInfo.cutscene);
        Assert.True(hud.activeSelf);
        Assert.False(Lists.instance.skipCutsceneInputText.activeSelf);

        Obj("Tutorial").AddComponent<IrisContactsListTutorial>();
        Seconds(1);
        Assert.False(PlayerInfo.cutscene);
        Assert.Single(save.dataStrings.FindAll(s => s == "IrisContactsListTutorial"));
    }
}
