// The global scene's parts that the menus, a new game and the levels read: the audio channels, the map keeper,
// the graphics settings, the Aycee face, the pause snapshot, the temp camera that the room
// transition shows while it covers the screen, the achievement banner and the players' aim cursors. Blank art.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void GlobalParts(GameObject root, GameObject canvas)
    {
        var gm = root.GetComponent<GlobalGameManager>();
        gm.snapshots = ScriptableObject.CreateInstance<SnapshotDatabase>();
        gm.snapshots.pause = "snapshot:/Pause";
        gm.tempCamera = Obj("TempCamera", root.transform, false);
        gm.tempCamera.AddComponent<Camera>();

        // AudioController clones its first child into ten channels.
        var audio = Obj("AudioController", root.transform, false);
        Obj("Channel", audio.transform).AddComponent<AudioSource>();
        audio.AddComponent<AudioController>();
        audio.SetActive(true);

        root.AddComponent<GlobalGraphicsSettings>();
        root.GetComponent<FmodMusicController>().fmodMusicDatabase = ScriptableObject.CreateInstance<FmodMusicDatabase>();

        Obj("MapManager", root.transform).AddComponent<MapManager>();

        var popups = canvas.GetComponentInChildren<PopupManager>();
        popups.ayceeFace = Ui("AyceeFace", canvas.transform, false);
        popups.ayceeFace.AddComponent<CanvasGroup>();
        popups.ayceeFace.AddComponent<Image>().sprite = Blank();
        // The in-game texts over player one, player two or no one, hidden until something shows them (a room load hides them).
        popups.p1InGameText = HudText("P1InGameText", canvas.transform, false).gameObject;
        popups.p2InGameText = HudText("P2InGameText", canvas.transform, false).gameObject;
        popups.neutralInGameText = HudText("NeutralInGameText", canvas.transform, false).gameObject;

        // The banner that slides in for each unlocked achievement.
        var achievements = Ui("AchievementUnlockedPopup", canvas.transform, false).AddComponent<AchievementUnlockedPopup>();
        achievements.achievementName = HudText("Name", achievements.transform, false);
        achievements.achievementIcon = Ui("Icon", achievements.transform).AddComponent<Image>();
        achievements.achievementWindow = Ui("Window", achievements.transform, false);
        achievements.gameObject.SetActive(true);

        // One aim cursor for each of the two players, hidden until a level's player aims.
        var mouse = canvas.GetComponentInChildren<MouseController>();
        mouse.playerAimInterface = new PlayerAimInterface[2];
        for (int i = 0; i < 2; i++)
        {
            var aim = Ui("PlayerAim" + (i + 1), mouse.transform, false);
            aim.AddComponent<CanvasGroup>();
            mouse.playerAimInterface[i] = aim.AddComponent<PlayerAimInterface>();
            mouse.playerAimInterface[i].playerNum = i;
            mouse.playerAimInterface[i].mouseCursor = Ui("MouseCursor", aim.transform).GetComponent<RectTransform>();
            mouse.playerAimInterface[i].directionCursor = Ui("DirectionCursor", aim.transform).GetComponent<RectTransform>();
            aim.AddComponent<Image>().sprite = Blank();
        }
    }
}

