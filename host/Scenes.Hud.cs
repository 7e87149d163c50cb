// The in-game HUD under GlobalGameManager.inGameHUD (shown by a level, hidden in cutscenes): the players' life bars,
// syringes, gun ammo with the reload bar and combo bars (LifeBarsManager), the clock, the bolt and key counters, the
// list of items picked up, and the enemy life bars with the boss name. Beside it, what the levels share with it: the
// cutscene controller with its fade sprite and the skip-cutscene prompt, the low-life tints, the floating texts and
// gain counters, the companion dog's prompts, the popup a death opens, and the dialogue box's labels, portrait places
// and hearts. Blank art.
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static partial void GlobalHud(GameObject root, GameObject canvas)
    {
        var hud = root.GetComponent<GlobalGameManager>().inGameHUD;
        var bars = Ui("LifeBarsManager", hud.transform).AddComponent<LifeBarsManager>();
        bars.lifeBarList = new LifeBarController[2];
        bars.syringeList = new SyringeController[2];
        bars.weaponHUDList = new WeaponHUDController[2];
        bars.comboBarList = new ComboBar[2];
        for (int i = 0; i < 2; i++)
        {
            var life = Ui("LifeBar" + (i + 1), bars.transform).AddComponent<LifeBarController>();
            life.barContainer = HudImage("Container", life.transform).rectTransform;
            life.barTintImage = HudImage("Tint", life.transform);
            life.barTint = life.barTintImage.rectTransform;
            life.barFill = HudImage("Fill", life.transform).rectTransform;
            life.barIncreaseTintSprite = Blank();
            life.barDecreaseTintSprite = Blank();
            bars.lifeBarList[i] = life;

            // Each syringe: its fill, its frame and its percentage label, in that child order.
            var syringes = Ui("Syringes" + (i + 1), bars.transform).AddComponent<SyringeController>();
            syringes.healTutorial = Ui("HealTutorial", syringes.transform, false);
            HudText("Label", syringes.healTutorial.transform);
            syringes.syringeGrid = Ui("Grid", syringes.transform).transform;
            syringes.permanentSyringes = new GameObject[6];
            syringes.disposableSyringes = new GameObject[6];
            for (int s = 0; s < 6; s++)
            {
                var syringe = HudImage("Syringe", syringes.syringeGrid).gameObject;
                HudImage("Fill", syringe.transform);
                HudImage("Frame", syringe.transform);
                HudText("Percentage", syringe.transform, false);
                syringes.permanentSyringes[s] = syringe;
                syringes.disposableSyringes[s] = HudImage("DisposableSyringe", syringes.syringeGrid).gameObject;
            }
            bars.syringeList[i] = syringes;

            bars.weaponHUDList[i] = WeaponHud("WeaponHUD" + (i + 1), bars.transform);

            var combo = Ui("ComboBar" + (i + 1), bars.transform).AddComponent<ComboBar>();
            combo.barFill = HudImage("Fill", combo.transform).rectTransform;
            combo.valueText = HudText("Value", combo.transform);
            combo.playerNum = i;
            combo.maxComboValue = 2;
            bars.comboBarList[i] = combo;
        }

        // The day and time, and the speedrun clock; they move aside when the second player's bars show.
        var clock = Ui("InGameClock", hud.transform).AddComponent<InGameClock>();
        clock.clockText = HudText("Clock", clock.transform);
        clock.dayText = HudText("Day", clock.transform);
        clock.speedrunClock = Ui("SpeedrunClock", clock.transform, false).AddComponent<TMPro.TextMeshPro>();
        clock.speedrunClockShadow = Ui("SpeedrunClockShadow", clock.transform).AddComponent<TMPro.TextMeshPro>();
        clock.player2HUD = bars.lifeBarList[1].gameObject;

        var bolts = Ui("BoltHUD", hud.transform).AddComponent<BoltHUDController>();
        bolts.boltConterLabel = HudText("Bolts", bolts.transform);
        var keys = Ui("KeyInterface", hud.transform).AddComponent<KeyInterface>();
        keys.keyCounterLabel = HudText("Keys", keys.transform);

        // The list of items just picked up: each line shows one pickup and hides again after a while.
        var collected = Ui("ItemCollectUI", hud.transform).AddComponent<ItemCollectUI>();
        collected.gameObject.AddComponent<GridLayoutGroup>();
        collected.p2Buffs = new GameObject[0];
        for (int i = 0; i < 4; i++) HudText("Item", collected.transform, false).gameObject.AddComponent<DisableAfter>().time = 2f;

        // The pool clones its template's bar: a frame with the full, red and purple fills.
        var pool = Ui("EnemyLifeBarPool", hud.transform).AddComponent<EnemyLifeBarPool>();
        pool.bossNameText = HudText("BossName", hud.transform, false);
        var bar = Prefab("EnemyLifeBar");
        bar.AddComponent<Image>().sprite = Blank();
        var lifeBar = bar.AddComponent<EnemyLifeBars>();
        lifeBar.fullFill = HudImage("FullFill", bar.transform, true).rectTransform;
        lifeBar.redFill = HudImage("RedFill", bar.transform, true).rectTransform;
        lifeBar.purpleFill = HudImage("PurpleFill", bar.transform, true).rectTransform;
        pool.prefab = bar;

        var cutscenes = Obj("CutsceneController", root.transform).AddComponent<CutsceneController>();
        cutscenes.fadeSprite = Obj("Fade", cutscenes.transform).AddComponent<SpriteRenderer>();
        cutscenes.fadeSprite.enabled = false;
        root.GetComponent<Lists>().skipCutsceneInputText = HudText("SkipCutscene", canvas.transform, false).gameObject;

        // The screen's edge tints on a hit and at low life; outside the HUD, so they stay while it hides.
        var tints = Ui("LowHealthEffect", canvas.transform).AddComponent<LowHealthEffect>();
        tints.cables = HudImage("Cables", tints.transform);
        tints.vignette = HudImage("Vignette", tints.transform);

        // The numbers and words that float up in the world (damage, pickups), from a pool of outlined texts, and each
        // player's gain counter (outlined too; it sums the gains that come while it shows and hides after a second).
        var texts = Obj("InGameTextController", root.transform).AddComponent<InGameTextController>();
        texts.inGameTextPool = Obj("InGameTextPool", texts.transform).AddComponent<ObjectPool>();
        var floating = StubEngine.NewPrefab("InGameText");
        floating.AddComponent<TextMesh>();
        floating.AddComponent<MeshRenderer>();
        var outline = StubEngine.NewPrefab("Outline");
        outline.AddComponent<TextMesh>();
        outline.transform.SetParent(floating.transform, false);
        var pop = floating.AddComponent<TweenScale>();
        pop.onBeginEvent = new UnityEngine.Events.UnityEvent();
        pop.onCompleteEvent = new UnityEngine.Events.UnityEvent();
        floating.AddComponent<Move>();
        var colors = floating.AddComponent<ColorAnimation>();
        colors.myColors = new[] { new ColorAnimation.ColorAnimationObject(), new ColorAnimation.ColorAnimationObject() };
        colors.onComplete = new UnityEngine.Events.UnityEvent();
        floating.AddComponent<DisableAfter>();
        floating.AddComponent<ApplyOutlineText>();
        texts.inGameTextPool.prefab = floating;
        texts.player1ValueObject = Obj("Player1Gain", texts.transform, false);
        texts.player2ValueObject = Obj("Player2Gain", texts.transform, false);
        foreach (var gain in new[] { texts.player1ValueObject, texts.player2ValueObject })
        {
            gain.AddComponent<TextMesh>();
            gain.AddComponent<MeshRenderer>();
            Obj("Outline", gain.transform).AddComponent<TextMesh>();
            gain.AddComponent<ApplyOutlineText>();
            gain.AddComponent<DisableAfter>().time = 1f;
        }

        // The prompt to interact with a companion dog, one per player, placed under the dog.
        var pets = Obj("PetInteractionHUD", root.transform).AddComponent<PetInteractionHUD>();
        pets.p1PetHud = Obj("P1PetHud", pets.transform, false);
        pets.p2PetHud = Obj("P2PetHud", pets.transform, false);

        // The popup a player's death opens: the death quote and its two buttons.
        var death = Prefab("DeathPopup");
        death.AddComponent<PopupObject>().impossibleToReturn = true;
        var deathPopup = death.AddComponent<DeathPopup>();
        deathPopup.deathQuote = HudText("DeathQuote", death.transform, true, true);
        deathPopup.button1 = Button(Prefab("Button1", death.transform), "Continue").gameObject;
        deathPopup.button2 = Button(Prefab("Button2", death.transform), "QuitToTitle").gameObject;
        root.GetComponent<Lists>().deathPopup = death;

        // What the cutscenes' dialogue box shows beside the text: its background, where the speakers' portraits stand
        // (left, right, or in the digital window), their names and times, and their rows of four hearts.
        var dialogue = canvas.GetComponentInChildren<DialogueSystem>();
        dialogue.boxTransformImage = dialogue.boxTransform.gameObject.AddComponent<Image>();
        dialogue.boxTransformImage.sprite = Blank();
        dialogue.leftPortraitPosition = Ui("LeftPortrait", dialogue.transform).transform;
        dialogue.rightPortraitPosition = Ui("RightPortrait", dialogue.transform).transform;
        dialogue.digitalPortraitParent = Ui("DigitalWindow", dialogue.transform, false).transform;
        dialogue.digitalPortraitPosition = Ui("DigitalPortrait", dialogue.digitalPortraitParent).transform;
        dialogue.heartFull = Blank();
        dialogue.heartEmpty = Blank();
        var line = dialogue.myWriter.dialogueText;
        line.linesParent = Ui("Lines", line.transform).GetComponent<RectTransform>();
        line.linesParent.gameObject.AddComponent<GridLayoutGroup>();
        line.lineModel = Prefab("Line");
        line.lineModel.AddComponent<HorizontalLayoutGroup>();
        dialogue.npcNameLeft = HudText("NameLeft", dialogue.transform, false);
        dialogue.npcNameRight = HudText("NameRight", dialogue.transform, false);
        dialogue.npcTimeLeft = HudText("TimeLeft", dialogue.transform, false);
        dialogue.npcTimeRight = HudText("TimeRight", dialogue.transform, false);
        dialogue.heartListLeft = Ui("HeartsLeft", dialogue.transform, false).transform;
        dialogue.heartListRight = Ui("HeartsRight", dialogue.transform, false).transform;
        for (int i = 0; i < 4; i++)
        {
            HudImage("Heart", dialogue.heartListLeft);
            HudImage("Heart", dialogue.heartListRight);
        }
    }

    // A gun's ammo row (ten bullet icons in a grid), its reload prompt and the timed-reload bar with its moving cursor.
    static WeaponHUDController WeaponHud(string name, Transform parent)
    {
        var g = Ui(name, parent);
        var w = g.AddComponent<WeaponHUDController>();
        w.weaponIcon = HudImage("WeaponIcon", g.transform);
        w.reloadText = HudText("ReloadText", g.transform, false);
        w.reloadText.gameObject.AddComponent<UITranslateText>().myElement = "Reload";
        w.reloadText.gameObject.AddComponent<FollowUIElement>().elementToFollow = w.weaponIcon.rectTransform;
        w.bulletParent = Ui("Bullets", g.transform).transform;
        w.bulletParent.gameObject.AddComponent<GridLayoutGroup>();
        for (int b = 0; b < 10; b++) HudImage("Bullet", w.bulletParent);
        w.emptyBullet = Blank();
        w.filledBullet = Blank();
        w.mediumColor = Color.yellow;
        w.depletedColor = Color.red;
        w.p1Buffs = new GameObject[0];
        w.reloadBar = Ui("ReloadBar", g.transform, false).transform;
        var track = HudImage("Track", w.reloadBar);
        track.gameObject.AddComponent<TweenColor>().enabled = false;
        w.reloadBarCursor = Ui("Cursor", track.transform).GetComponent<RectTransform>();
        // The cursor crosses the bar once: a press near its middle is a perfect reload; reaching the end finishes it.
        var cursor = w.reloadBarCursor.gameObject.AddComponent<TweenPosition>();
        cursor.from = new Vector3(-20f, 0f, 0f);
        cursor.to = new Vector3(20f, 0f, 0f);
        cursor.duration = 1f;
        cursor.loopTimes = 1;
        cursor.onCompleteEvent = new UnityEngine.Events.UnityEvent();
        cursor.onCompleteEvent.AddListener(w.ReloadBarFinished);
        w.reloadBarWeaponIcon = HudImage("WeaponIcon", w.reloadBar);
        return w;
    }

    // Pieces of a prefab template are templates too (asset = true).
    static Image HudImage(string name, Transform parent, bool asset = false)
    {
        var img = (asset ? Prefab(name, parent) : Ui(name, parent)).AddComponent<Image>();
        img.sprite = Blank();
        return img;
    }

    // A label in the game's own text component, with the line layout it writes into.
    static FText HudText(string name, Transform parent, bool active = true, bool asset = false)
    {
        var text = (asset ? Prefab(name, parent) : Ui(name, parent, active)).AddComponent<FText>();
        text.linesParent = (asset ? Prefab("Lines", text.transform) : Ui("Lines", text.transform)).GetComponent<RectTransform>();
        text.linesParent.gameObject.AddComponent<GridLayoutGroup>();
        text.lineModel = Prefab("Line");
        text.lineModel.AddComponent<HorizontalLayoutGroup>();
        return text;
    }
}
