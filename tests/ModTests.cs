/*
 * Drives the mod through the stub engine and game. Each test builds plain GameObjects, runs
 * lifecycle calls through the helpers at the end (WithPlugin for the plug-in's Awake and
 * OnDestroy, GameAwake, SceneAwake and ObjectDBAwake), and then checks the changed item data,
 * ObjectDB lists, effect prefabs or material shaders. Log captures console output, which the Debug
 * stub writes with its [Warning] and [Error] prefixes, so tests can assert on messages. Each scene
 * or database helper replaces the static singleton left by the one before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GarnoNo;
using HarmonyLib;
using UnityEngine;
using Xunit;
using ZallaTro;

// The patches, ObjectDB.instance, the loaded shaders and the dedicated flag are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

public class ModTests
{
    // BepInEx adds the plug-in and sends Awake; OnDestroy takes its patches off again.
    [Fact]
    public void PluginAwakePatchesGameAndSceneAndOnDestroyUnpatches()
    {
        // This instance is made only to query. GetPatchedMethods lists only the methods patched
        // under this id, so the set shows just the plug-in's patches, and it is sorted by name for
        // a stable comparison.
        var owner = new Harmony(Launch.PluginGUID);
        WithPlugin(() => Assert.Equal(new[] { "Game.Awake", "ZNetScene.Awake" },
            owner.GetPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).OrderBy(n => n)));
        // After OnDestroy, no method is left patched under the id.
        Assert.Empty(owner.GetPatchedMethods());
    }

    // The first ZNetScene.Awake of a game reworks each sledge with the battleaxe.
    [Fact]
    public void SceneAwakeGivesSledgesTheBattleaxeSwingAndTheSlamAsSecondary()
    {
        var sledge = Item("SledgeStagbreaker", Attack.AttackType.Area);
        var battleaxe = Item("Battleaxe", Attack.AttackType.Swing);
        var sledgeShared = Shared(sledge);
        // Item gives each attack a null m_hitEffect, so the Assert.Same checks below show that the
        // items' own hit effects moved into the attacks.
        var (sledgeHit, axeHit, oldPrimary) = (sledgeShared.m_hitEffect, Shared(battleaxe).m_hitEffect, sledgeShared.m_attack);

        WithPlugin(() =>
        {
            GameAwake();
            SceneAwake(sledge, battleaxe);
        });

        // The primary becomes a copy of the battleaxe's Swing attack carrying the battleaxe's item
        // hit effect. The secondary becomes a copy of the old Area attack carrying the sledge's
        // own hit effect. The sledge's item-level effect is cleared, and the battleaxe is left as
        // it was.
        Assert.Equal(Attack.AttackType.Swing, sledgeShared.m_attack.m_attackType);
        Assert.NotSame(Shared(battleaxe).m_attack, sledgeShared.m_attack);
        Assert.Same(axeHit, sledgeShared.m_attack.m_hitEffect);
        Assert.Equal(Attack.AttackType.Area, sledgeShared.m_secondaryAttack.m_attackType);
        Assert.NotSame(oldPrimary, sledgeShared.m_secondaryAttack);
        Assert.Same(sledgeHit, sledgeShared.m_secondaryAttack.m_hitEffect);
        Assert.Null(sledgeShared.m_hitEffect);
        Assert.Same(axeHit, Shared(battleaxe).m_hitEffect);
    }

    [Fact]
    public void SledgeReworkLeavesAnchorsNonSlamsAndSledgesWithoutABattleaxe()
    {
        var anchor = Item("SledgeAnchor", Attack.AttackType.Area);
        var swinging = Item("SledgeSwinging", Attack.AttackType.Swing);
        var alone = Item("SledgeIron", Attack.AttackType.Area);
        // Log wraps WithPlugin so that messages from both scenes are captured. The anchor is
        // skipped with no message, and the Swing sledge is logged and skipped. SledgeIron is
        // reached only because the second GameAwake starts a new game. Its scene has no Battleaxe,
        // so it is logged but left unchanged.
        var log = Log(() => WithPlugin(() =>
        {
            GameAwake();
            SceneAwake(anchor, swinging, Item("Battleaxe", Attack.AttackType.Swing));
            GameAwake();
            SceneAwake(alone);
        }));

        // None of the three gains a secondary attack or loses its item hit effect.
        foreach (var sledge in new[] { anchor, swinging, alone })
        {
            Assert.Null(Shared(sledge).m_secondaryAttack);
            Assert.NotNull(Shared(sledge).m_hitEffect);
        }

        Assert.DoesNotContain("SledgeAnchor", log);
        Assert.Contains("Sledge Primary not standard skipping: SledgeSwinging", log);
        Assert.Contains("Working with sledge: SledgeIron", log);
    }

    [Fact]
    public void SledgeReworkRunsOncePerGameUntilGameAwakeResetsIt()
    {
        var first = Item("SledgeFirst", Attack.AttackType.Area);
        var late = Item("SledgeLate", Attack.AttackType.Area);
        var nextGame = Item("SledgeNextGame", Attack.AttackType.Area);
        // Each scene gets its own Battleaxe. SledgeLate is skipped only because it is in the
        // second scene of the same game. SledgeNextGame is reworked because GameAwake starts a new
        // game first.
        WithPlugin(() =>
        {
            GameAwake();
            SceneAwake(first, Item("Battleaxe", Attack.AttackType.Swing));
            SceneAwake(late, Item("Battleaxe", Attack.AttackType.Swing));
            GameAwake();
            SceneAwake(nextGame, Item("Battleaxe", Attack.AttackType.Swing));
        });

        Assert.NotNull(Shared(first).m_secondaryAttack);
        Assert.Null(Shared(late).m_secondaryAttack);
        Assert.NotNull(Shared(nextGame).m_secondaryAttack);
    }

    // Items, recipes and status effects enter a valid ObjectDB.
    [Fact]
    public void DatabaseAddsItemRecipeAndStatusToAValidObjectDB()
    {
        // ValidObjectDB already holds Amber and its recipe at index 0, so the added recipe is
        // expected at index 1.
        var objectDB = ValidObjectDB();
        var item = Item("LoxFurDye", Attack.AttackType.Swing);
        var status = new StatusEffect();

        Launch.databaseAddMethods.AddItems(new List<GameObject> { item });
        Launch.databaseAddMethods.AddRecipes(new List<Recipe> { new() { m_item = item.GetComponent<ItemDrop>() } });
        Launch.databaseAddMethods.AddStatuseffects(new List<StatusEffect> { status });

        Assert.Contains(item, objectDB.m_items);
        // GetItemPrefab reads the hash index that ObjectDB.Awake fills. Finding the item shows
        // that adding it also indexes it, not only appends it to m_items.
        Assert.Same(item, objectDB.GetItemPrefab("LoxFurDye"));
        Assert.Same(item.GetComponent<ItemDrop>(), objectDB.m_recipes[1].m_item);
        Assert.Contains(status, objectDB.m_StatusEffects);
    }

    [Fact]
    public void DatabaseAddsNothingTwiceNorToAnObjectDBWithoutAmber()
    {
        var objectDB = ValidObjectDB();
        var item = Item("LoxFurDye", Attack.AttackType.Swing);
        var status = new StatusEffect();
        // The second pass sends the same item, a new Recipe object for the same item, and the same
        // status. None is added again, so the expected counts are Amber plus LoxFurDye, their two
        // recipes, and one status.
        for (var i = 0; i < 2; i++)
        {
            Launch.databaseAddMethods.AddItems(new List<GameObject> { item });
            Launch.databaseAddMethods.AddRecipes(new List<Recipe> { new() { m_item = item.GetComponent<ItemDrop>() } });
            Launch.databaseAddMethods.AddStatuseffects(new List<StatusEffect> { status });
        }

        Assert.Equal(new[] { 2, 2, 1 }, new[] { objectDB.m_items.Count, objectDB.m_recipes.Count, objectDB.m_StatusEffects.Count });

        // ObjectDBAwake makes a database with Wood and no Amber the new ObjectDB.instance. The
        // item and status sent afterwards leave it at 1 item and 0 status effects.
        var noAmber = ObjectDBAwake(Item("Wood", Attack.AttackType.Swing));
        Launch.databaseAddMethods.AddItems(new List<GameObject> { item });
        Launch.databaseAddMethods.AddStatuseffects(new List<StatusEffect> { status });
        Assert.Equal(new[] { 1, 0 }, new[] { noAmber.m_items.Count, noAmber.m_StatusEffects.Count });
    }

    [Fact]
    public void DatabaseLogsPrefabWithoutItemDropNullRecipeAndNullStatusAsErrors()
    {
        var objectDB = ValidObjectDB();
        var log = Log(() =>
        {
            // A prefab with no ItemDrop, a null recipe and a null status are each logged as errors
            // with the mod's prefix and not added, so the counts stay at Amber's single item and
            // recipe.
            Launch.databaseAddMethods.AddItems(new List<GameObject> { new("Bare") });
            Launch.databaseAddMethods.AddRecipes(new List<Recipe> { null });
            Launch.databaseAddMethods.AddStatuseffects(new List<StatusEffect> { null });
        });

        Assert.Contains("[Error] ZZZ_GarnoNo:  Bare - ItemDrop not found on prefab", log);
        Assert.Contains("[Error] ZZZ_GarnoNo:  Recipe not found", log);
        Assert.Contains("[Error] ZZZ_GarnoNo:  Status not found", log);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { objectDB.m_items.Count, objectDB.m_recipes.Count, objectDB.m_StatusEffects.Count });
    }

    // Each kind of prefab's effects point at the namesakes in the given list.
    [Fact]
    public void FxReplacmentPointsEffectsOfEachKindAtTheirNamesakes()
    {
        var game = new List<GameObject> { new("vfx_hit"), new("sfx_step") };
        var fx = new FxReplacment();
        fx.setInstance(game);

        var obj = new GameObject("Bolt");
        // Each assignment chain stores the new EffectList in the local, so the locals are the
        // lists to check, not the components. Effects makes new objects that only share a name
        // with the game's prefabs, and the replacement must swap them for the instances passed to
        // setInstance.
        var projectile = obj.AddComponent<Projectile>().m_spawnOnHitEffects = Effects("vfx_hit");
        var rock = new GameObject("Rock");
        var mineRock = rock.AddComponent<MineRock>().m_destroyedEffect = Effects("vfx_hit");
        var troll = new GameObject("Troll");
        var humanoid = troll.AddComponent<Humanoid>().m_waterEffects = Effects("vfx_hit");
        // FootStep holds GameObject arrays directly rather than EffectLists, so the array element
        // itself is expected to be replaced.
        var step = new FootStep.StepEffect { m_effectPrefabs = new[] { new GameObject("sfx_step") } };
        troll.AddComponent<FootStep>().m_effects.Add(step);
        var item = new GameObject("Club");
        var block = item.AddComponent<ItemDrop>().m_itemData.m_shared.m_blockEffect = Effects("vfx_hit");
        var wall = new GameObject("Wall");
        var wearNTear = wall.AddComponent<WearNTear>().m_hitEffect = Effects("vfx_hit");

        // One call per kind of prefab; ReplaceOnMonster handles both the Humanoid and the FootStep
        // on the same GameObject.
        fx.ReplaceOnObject(obj);
        fx.ReplaceOnVegetation(rock);
        fx.ReplaceOnMonster(troll);
        fx.ReplaceOnItem(item);
        fx.ReplaceFxOnPiece(wall);

        foreach (var effects in new[] { projectile, mineRock, humanoid, block, wearNTear })
            Assert.Same(game[0], effects.m_effectPrefabs[0].m_prefab);
        Assert.Same(game[1], step.m_effectPrefabs[0]);
    }

    [Fact]
    public void FxReplacmentLeavesEffectsWithNoPrefabOrNoNamesake()
    {
        var fx = new FxReplacment();
        fx.setInstance(new List<GameObject> { new("vfx_hit") });
        var piece = new GameObject("Wall");
        var place = piece.AddComponent<Piece>().m_placeEffect = Effects("vfx_unknown");
        // An EffectData with a null prefab is appended after the unknown one, so both the
        // no-namesake case and the null case are checked.
        place.m_effectPrefabs = place.m_effectPrefabs.Append(new EffectList.EffectData()).ToArray();
        var unknown = place.m_effectPrefabs[0].m_prefab;
        var step = new FootStep.StepEffect { m_effectPrefabs = new GameObject[] { null, new("sfx_unknown") } };
        var troll = new GameObject("Troll");
        // This Humanoid has all its effect lists null, so ReplaceOnMonster must pass over them
        // without throwing.
        troll.AddComponent<Humanoid>();
        troll.AddComponent<FootStep>().m_effects.Add(step);

        fx.ReplaceFxOnPiece(piece);
        fx.ReplaceOnMonster(troll);

        Assert.Same(unknown, place.m_effectPrefabs[0].m_prefab);
        Assert.Null(place.m_effectPrefabs[1].m_prefab);
        Assert.Null(step.m_effectPrefabs[0]);
        Assert.Equal("sfx_unknown", step.m_effectPrefabs[1].name);
    }

    // Brivovel materials of an object and its children get the game's shaders.
    [Fact]
    public void ShaderReplacmentGivesBrivovelMaterialsInChildrenTheGameShader()
    {
        // The game's shader is loaded first so that findShadersByName can find it. Loaded shaders
        // stay for the rest of the process.
        var game = Shader.Load("Custom/Creature");
        var replacment = new ShaderReplacment();
        replacment.findShadersByName();
        var (model, brivovel, standard) = Model("Brivovel/Creature", "Standard");

        replacment.ReplaceShadersInObject(model);

        // Every shader found carries a name from shaderlist.
        Assert.Contains(game, replacment.shaders);
        Assert.All(replacment.shaders, s => Assert.Contains(s.name, replacment.shaderlist));
        // Only the child's Brivovel material is switched, which shows the replacement reaches
        // children. The root's Standard material is left untouched.
        Assert.Same(game, brivovel.shader);
        Assert.Equal("Standard", standard.shader.name);
    }

    [Fact]
    public void ShaderReplacmentWarnsOfAnUnloadedShaderAndDoesNothingOnADedicatedServer()
    {
        Shader.Load("Custom/Creature");
        var (model, missing, creature) = Model("Brivovel/NotLoaded", "Brivovel/Creature");
        // ZNet.dedicated is static, so it is reset in finally to keep later tests from running as
        // a server.
        ZNet.dedicated = true;
        try
        {
            new ShaderReplacment().ReplaceShadersInObject(model);
        }
        finally
        {
            ZNet.dedicated = false;
        }

        // On a dedicated server the call changes nothing.
        Assert.Equal("Brivovel/Creature", creature.shader.name);
        // Off the server, a Brivovel name maps to the Custom name with the same suffix, for
        // example Brivovel/NotLoaded to Custom/NotLoaded. That shader was never loaded, so a
        // warning is logged and the material is kept, while the Creature material still switches.
        var log = Log(() => new ShaderReplacment().ReplaceShadersInObject(model));
        Assert.Contains("[Warning] Shader not found Custom/NotLoaded", log);
        Assert.Equal("Brivovel/NotLoaded", missing.shader.name);
        Assert.Equal("Custom/Creature", creature.shader.name);
    }

    [Theory]
    [InlineData("Brivovel/ Tess Bumped", "Lux Lit Particles/ Tess Bumped")]
    [InlineData("Brivovel/Standard Surface2", "Particles/Standard Surface")]
    [InlineData("Brivovel/Standard Unlit", "Particles/Standard Unlit2")]
    [InlineData("Brivovel/Standard Unlit2", "Particles/Standard Unlit2")]
    public void SetProperValueNamesTheGameShader(string brivovel, string game)
    {
        // The game's name is loaded first so the lookup can succeed. These cases don't follow the
        // plain Custom mapping, and both Standard Unlit variants map to Particles/Standard Unlit2.
        Shader.Load(game);
        var material = new ShaderReplacment().setProperValue(new Material(Shader.Load(brivovel)), brivovel);
        Assert.Equal(game, material.shader.name);
    }

    // The embedded fur bundle fills every material field, each with the game's shader.
    [Fact]
    public void LoadAssetsFillsAllFurMaterialsWithTheGameShaders()
    {
        var loader = Launch.modResourceLoader;
        // Every name the replacer looks for is loaded first, as the game would have them, before
        // the bundle is read.
        foreach (var name in loader.shaderReplacment.shaderlist) Shader.Load(name);

        loader.loadAssets();

        var materials = typeof(ModResourceLoader).GetFields().Where(f => f.FieldType == typeof(Material)).ToList();
        // Reflection counts the public Material fields of ModResourceLoader: all 44 must be filled
        // and carry the Custom/Creature shader. Two different fields must also hold different
        // Material objects.
        Assert.Equal(44, materials.Count);
        Assert.All(materials, f => Assert.Same(Shader.Find("Custom/Creature"), ((Material)f.GetValue(loader)).shader));
        Assert.NotSame(loader.loxFur_Ginger, loader.serpentBody_Red);
    }

    private static void WithPlugin(Action action)
    {
        // OnDestroy runs in finally so the plug-in's patches come off even if the action throws,
        // which keeps them from leaking into later tests.
        var plugin = new GameObject("BepInEx_Manager");
        plugin.AddComponent<Launch>();
        plugin.SendMessage("Awake");
        try
        {
            action();
        }
        finally
        {
            plugin.SendMessage("OnDestroy");
        }
    }

    private static void GameAwake()
    {
        // Each call stands for a new game starting: a fresh Game runs Awake and becomes
        // Game.instance.
        var game = new GameObject("_GameMain");
        game.AddComponent<Game>();
        game.SendMessage("Awake");
    }

    private static void SceneAwake(params GameObject[] prefabs)
    {
        // A new ZNetScene is made on each call, with its prefabs added before Awake so the patched
        // Awake sees them.
        var scene = new GameObject("_ZNetScene");
        scene.AddComponent<ZNetScene>().m_prefabs.AddRange(prefabs);
        scene.SendMessage("Awake");
    }

    private static ObjectDB ObjectDBAwake(GameObject item)
    {
        // The item and its recipe go in before Awake so that Awake indexes the item by hash. Awake
        // also makes this the ObjectDB.instance.
        var db = new GameObject("_ObjectDB");
        var objectDB = db.AddComponent<ObjectDB>();
        objectDB.m_items.Add(item);
        objectDB.m_recipes.Add(new Recipe { m_item = item.GetComponent<ItemDrop>() });
        db.SendMessage("Awake");
        return objectDB;
    }

    /// <summary>
    /// The tests show the add methods change only a database that holds Amber.
    /// </summary>
    private static ObjectDB ValidObjectDB() => ObjectDBAwake(Item("Amber", Attack.AttackType.Swing));

    private static GameObject Item(string name, Attack.AttackType type)
    {
        var prefab = new GameObject(name);
        var shared = prefab.AddComponent<ItemDrop>().m_itemData.m_shared;
        // Names are used as given, with no lowercasing. Each item gets its own hit effect named
        // vfx_ plus its name, so tests can tell the effects apart by reference.
        shared.m_name = "$item_" + name;
        shared.m_attack = new Attack { m_attackType = type };
        shared.m_hitEffect = Effects("vfx_" + name);
        return prefab;
    }

    private static ItemDrop.ItemData.SharedData Shared(GameObject item) => item.GetComponent<ItemDrop>().m_itemData.m_shared;

    private static EffectList Effects(string prefab) =>
        new() { m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = new GameObject(prefab) } } };

    private static (GameObject, Material, Material) Model(string childShader, string rootShader)
    {
        // The child gets childShader and the root gets rootShader. Both materials are returned so
        // tests can read their shaders after the replacement.
        var model = new GameObject("Model");
        var child = new GameObject("Body");
        child.transform.SetParent(model.transform);
        var childMaterial = new Material(Shader.Load(childShader));
        var rootMaterial = new Material(Shader.Load(rootShader));
        child.AddComponent<Renderer>().sharedMaterials = new[] { childMaterial };
        model.AddComponent<Renderer>().sharedMaterials = new[] { rootMaterial };
        return (model, childMaterial, rootMaterial);
    }

    private static string Log(Action action)
    {
        // Console output goes to a StringWriter and is restored in finally. The Debug stub writes
        // through Console, so its messages land here too.
        var console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }

        return log.ToString();
    }
}
