// The start: plays the host's part (BepInEx, Valheim, Unity) and runs the mod through its own classes.
using System;
using System.Collections.Generic;
using GarnoNo;
using UnityEngine;
using ZallaTro;

// BepInEx loads the plug-in.
var plugin = new GameObject("BepInEx_Manager");
plugin.AddComponent<Launch>();
// Awake patches Game.Awake and ZNetScene.Awake, so the plug-in must wake before the game and the
// scene below.
plugin.SendMessage("Awake");

// Valheim starts a game, then its scene with the item prefabs.
var game = new GameObject("_GameMain");
game.AddComponent<Game>();
// The sledge rework runs once per game, on the first ZNetScene.Awake after Game.Awake.
game.SendMessage("Awake");
var scene = new GameObject("_ZNetScene");
var znetScene = scene.AddComponent<ZNetScene>();
// The sledges take their new swing from Battleaxe, which must be among these prefabs; SledgeAnchor
// is left alone.
znetScene.m_prefabs.AddRange(new[]
{
    Item("SledgeStagbreaker", Attack.AttackType.Area, "fx_sledge_hit"),
    Item("SledgeIron", Attack.AttackType.Area, "fx_sledge_hit"),
    Item("SledgeAnchor", Attack.AttackType.Area, "fx_anchor_hit"),
    Item("Battleaxe", Attack.AttackType.Swing, "fx_battleaxe_hit")
});
scene.SendMessage("Awake");
// Each plain sledge prints primary Swing hitting fx_battleaxe_hit, secondary Area hitting
// fx_sledge_hit, and item hits nothing.
foreach (var prefab in znetScene.m_prefabs)
{
    var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
    Console.WriteLine($"{prefab.name}: primary {shared.m_attack.m_attackType} hits {Fx(shared.m_attack.m_hitEffect)}, " +
                      $"secondary {shared.m_secondaryAttack?.m_attackType} hits {Fx(shared.m_secondaryAttack?.m_hitEffect)}, " +
                      $"item hits {Fx(shared.m_hitEffect)}");
}

// The game has its shaders loaded; the mod loads its fur materials.
foreach (var name in new ShaderReplacment().shaderlist) Shader.Load(name);
// The materials get the game's shaders by name, so those shaders are loaded first; each line below
// prints Custom/Creature.
Launch.modResourceLoader.loadAssets();
Console.WriteLine("loxFur_Ginger: " + Launch.modResourceLoader.loxFur_Ginger.shader.name);
Console.WriteLine("wolfBody_Grey: " + Launch.modResourceLoader.wolfBody_Grey.shader.name);
Console.WriteLine("serpentBody_Red: " + Launch.modResourceLoader.serpentBody_Red.shader.name);

// Effects of a creature point at the game's prefabs of the same name.
var gameHit = new GameObject("vfx_HitSparks");
var troll = new GameObject("Troll");
// Only the name matches the game's prefab; replacement goes by name, so the check below prints
// True.
troll.AddComponent<Humanoid>().m_hitEffects = Effects(new GameObject("vfx_HitSparks"));
var fx = new FxReplacment();
fx.setInstance(new List<GameObject> { gameHit });
fx.ReplaceOnMonster(troll);
Console.WriteLine("Troll hit effect is the game's: " + (troll.GetComponent<Humanoid>().m_hitEffects.m_effectPrefabs[0].m_prefab == gameHit));

// A model's Brivovel materials get the game's shaders.
var model = new GameObject("LoxModel");
var body = new GameObject("Body");
body.transform.SetParent(model.transform);
var material = new Material(Shader.Load("Brivovel/Creature"));
body.AddComponent<Renderer>().sharedMaterials = new[] { material };
new ShaderReplacment().ReplaceShadersInObject(model);
Console.WriteLine("LoxModel body shader: " + material.shader.name);

// The mod adds an item, a recipe and a status effect to the game's ObjectDB.
var db = new GameObject("_ObjectDB");
var objectDB = db.AddComponent<ObjectDB>();
// The mod adds to an ObjectDB only if it holds Amber.
objectDB.m_items.Add(Item("Amber", Attack.AttackType.Swing, "fx_amber"));
objectDB.m_recipes.Add(new Recipe { m_item = objectDB.m_items[0].GetComponent<ItemDrop>() });
db.SendMessage("Awake");
var furItem = Item("LoxFurDye", Attack.AttackType.Swing, "fx_dye");
Launch.databaseAddMethods.AddItems(new List<GameObject> { furItem });
Launch.databaseAddMethods.AddRecipes(new List<Recipe> { new() { m_item = furItem.GetComponent<ItemDrop>() } });
Launch.databaseAddMethods.AddStatuseffects(new List<StatusEffect> { new() });
// Expected: 2 items, 2 recipes, 1 status effect.
Console.WriteLine($"ObjectDB: {objectDB.m_items.Count} items ({(objectDB.GetItemPrefab("LoxFurDye") == furItem ? "LoxFurDye found" : "LoxFurDye missing")}), " +
                  $"{objectDB.m_recipes.Count} recipes, {objectDB.m_StatusEffects.Count} status effects");

plugin.SendMessage("OnDestroy");
return;

static GameObject Item(string name, Attack.AttackType type, string hitEffect)
{
    var prefab = new GameObject(name);
    var shared = prefab.AddComponent<ItemDrop>().m_itemData.m_shared;
    shared.m_name = "$item_" + name.ToLower();
    shared.m_attack = new Attack { m_attackType = type };
    shared.m_hitEffect = Effects(new GameObject(hitEffect));
    return prefab;
}

static EffectList Effects(GameObject prefab) => new() { m_effectPrefabs = new[] { new EffectList.EffectData { m_prefab = prefab } } };

// A null list, such as a reworked sledge's item hit, prints nothing.
static string Fx(EffectList effects) => effects?.m_effectPrefabs[0].m_prefab.name ?? "nothing";
