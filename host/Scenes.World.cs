// What the levels' world reads from the global managers: Lists' materials, icons and the effect prefabs the game
// clones from it (splashes, reactions, burns, the unsighted transformation, chip glows, portraits, a material drop),
// the mouse cursors and button sprites. Blank art.
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Build;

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

        // An enemy's material drop: it bounces, flies to the nearest player and, collected, flashes and shrinks away.
        var drop = Standing("MaterialDrop", true);
        var material = drop.AddComponent<MaterialCollectable>();
        var body = drop.GetComponent<TopdownPhysics>();
        material.debrisRenderer = body.objectSprite.GetComponent<SpriteRenderer>();
        material.spriteScalingEffect = body.objectSprite.gameObject.AddComponent<TweenScale>();
        material.spriteScalingEffect.enabled = false;
        material.spriteScalingEffect.onCompleteEvent = new UnityEngine.Events.UnityEvent();
        material.particleEffect = Child("Particles", drop.transform);
        material.particleEffect.SetActive(false);
        body.shadowSprite = Child("Shadow", drop.transform).transform;
        lists.materialPrefab = drop;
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
}
