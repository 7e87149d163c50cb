// What the levels' world reads from the global managers: Lists' materials, icons and the effect prefabs the game
// clones from it (splashes, reactions, burns, the unsighted transformation, chip glows, portraits, a material drop),
// the mouse cursors and button sprites, the dungeon map's loader and generator, and Unity's serialized defaults on the
// databases' entries. Blank art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Build;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    static partial void GlobalWorld(GameObject root, GameObject canvas)
    {
        var lists = root.GetComponent<Lists>();
        BlankArt(lists);
        BlankArt(canvas.GetComponentInChildren<MouseController>());
        BlankArt(root.GetComponent<GlobalInputManager>());

        // Shown where something fell or stood: a sorting object that copies its place.
        lists.deepWaterSplosh = Standing("DeepWaterSplosh");
        lists.lavaSplosh = Standing("LavaSplosh");
        lists.spikeFallFX = Standing("SpikeFallFX");
        // Placed at a position or over a body, nothing read from them.
        lists.unsightedTransformationEffect = StubEngine.NewPrefab("UnsightedTransformationEffect");
        lists.redVignetteEffect = StubEngine.NewPrefab("RedVignetteEffect");
        lists.raquelBody = StubEngine.NewPrefab("RaquelBody");
        lists.doubtReaction = StubEngine.NewPrefab("DoubtReaction");
        lists.playerFoundReaction = StubEngine.NewPrefab("PlayerFoundReaction");
        lists.playerSpriteTrailPrefab = StubEngine.NewPrefab("PlayerSpriteTrail");
        // An enemy's burn and shock, and the splashes that follow a body in water (on while it is in the water).
        lists.fireParticle = Particles("FireParticle").gameObject;
        lists.fireParticle.AddComponent<FireParticle>();
        lists.eletricParticle = Particles("EletricParticle").gameObject;
        var splosh = lists.sploshParticle = StubEngine.NewPrefab("SploshParticle");
        splosh.AddComponent<FollowLight2d>();
        var water = splosh.AddComponent<WaterSploshParticles>();
        water.sploshParticles = Particles("Splosh", splosh.transform);
        water.rippleParticles = Particles("Ripple", splosh.transform);

        // The glow over a single-copy chip's icon in the shop and chip lists, tinted by the chip.
        lists.singleChipGlow = Prefab("SingleChipGlow");
        lists.doubleChipGlow = Prefab("DoubleChipGlow");
        lists.tripleChipGlow = Prefab("TripleChipGlow");
        foreach (var glow in new[] { lists.singleChipGlow, lists.doubleChipGlow, lists.tripleChipGlow }) glow.AddComponent<Image>().sprite = Blank();

        // The dialogue portraits: an image whose animator plays the mood the line names, its voice, no name label.
        lists.irisPortrait = Portrait("IrisPortrait");
        lists.almaPortrait = Portrait("AlmaPortrait");
        lists.raquelPortrait = Portrait("RaquelPortrait");

        // An enemy's material drop: it bounces, flies to the nearest player and, collected when it touches him,
        // flashes and shrinks away.
        var drop = Standing("MaterialDrop", true);
        var material = drop.AddComponent<MaterialCollectable>();
        drop.AddComponent<BoxCollider2D>();
        var pickup = drop.AddComponent<DetectPlayerTrigger>();
        pickup.playerEnter = new UnityEngine.Events.UnityEvent();
        pickup.playerExit = new UnityEngine.Events.UnityEvent();
        Persistent(pickup.playerEnter, material, m => m.ItemCollected());
        var body = drop.GetComponent<TopdownPhysics>();
        material.debrisRenderer = body.objectSprite.GetComponent<SpriteRenderer>();
        material.spriteScalingEffect = body.objectSprite.gameObject.AddComponent<TweenScale>();
        material.spriteScalingEffect.enabled = false;
        material.spriteScalingEffect.onCompleteEvent = new UnityEngine.Events.UnityEvent();
        material.particleEffect = Child("Particles", drop.transform);
        material.particleEffect.SetActive(false);
        body.shadowSprite = Child("Shadow", drop.transform).transform;
        lists.materialPrefab = drop;

        // The dungeon map's loader and generator, under GlobalGameManager: a room change unloads the room it leaves.
        var dungeon = Obj("DungeonMapLoader", root.transform);
        dungeon.AddComponent<DungeonMapGenerator>().originalGraphsDatabase = ScriptableObject.CreateInstance<DungeonGraphDatabase>();
        dungeon.AddComponent<DungeonMapLoader>();

        // The databases (the host's entries among them) as Unity would load them.
        var seen = new HashSet<object>();
        Serialized(dungeon.GetComponent<DungeonMapGenerator>().originalGraphsDatabase, seen);
        foreach (var f in typeof(Lists).GetFields()) if (f.GetValue(lists) is ScriptableObject database) Serialized(database, seen);
    }

    // Unity's serializer never leaves a string, array or list of a serialized object null: it gives "" or an empty one.
    // The same for the databases' entries that the host builds in code, down through their arrays and assets.
    static void Serialized(object o, HashSet<object> seen)
    {
        if (!seen.Add(o)) return;
        foreach (var f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
            var t = f.FieldType;
            var v = f.GetValue(o);
            if (v == null && t == typeof(string)) f.SetValue(o, "");
            else if (v == null && t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (v == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
            else if (v is ScriptableObject) Serialized(v, seen);
            else if (v is IList list)
                foreach (var e in list) if (e is ScriptableObject || e != null && !(e is Object) && !(e is string) && e.GetType().IsClass) Serialized(e, seen);
        }
    }

    // Every empty material and sprite field gets a blank one.
    static void BlankArt(Component c)
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) != null) continue;
            if (f.FieldType == typeof(Material)) f.SetValue(c, new Material((Shader)null) { name = f.Name });
            if (f.FieldType == typeof(Sprite)) f.SetValue(c, Blank());
        }
    }

    static GameObject Child(string name, Transform parent)
    {
        var g = StubEngine.NewPrefab(name);
        g.transform.SetParent(parent, false);
        return g;
    }

    // A sorting object (physics when it moves) with its sprite and ground mark, in a sorting group.
    static GameObject Standing(string name, bool moves = false)
    {
        var g = StubEngine.NewPrefab(name);
        var s = moves ? g.AddComponent<TopdownPhysics>() : g.AddComponent<SortingObject>();
        s.objectSprite = Child("Sprite", g.transform).transform;
        s.objectSprite.gameObject.AddComponent<SpriteRenderer>();
        s.groundObject = Child("Ground", g.transform).transform;
        g.AddComponent<SortingGroup>();
        return g;
    }

    static ParticleSystem Particles(string name, Transform parent = null)
    {
        var g = parent == null ? StubEngine.NewPrefab(name) : Child(name, parent);
        return g.AddComponent<ParticleSystem>();
    }

    static GameObject Portrait(string name)
    {
        var g = Prefab(name);
        g.AddComponent<Image>().sprite = Blank();
        IdleAnimation(g);
        g.AddComponent<PortraitController>().npcName = "";
        g.AddComponent<VoiceController>();
        return g;
    }
}
