/*
 * A BepInEx plugin that applies every Harmony patch in this assembly when it wakes and removes
 * them again when it is destroyed. When a ZNetScene wakes, its prefab list is searched for
 * sledges, and each one is passed to itemEdits.EditSledge together with the "Battleaxe" prefab. A
 * static flag keeps this edit to one run. The Game.Awake prefix clears that flag, so the next game
 * session edits again.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace GarnoNo;

[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
public class Launch : BaseUnityPlugin
{
    public const string PluginGUID = "brivovel.beldevio.GarnoNo";
    public const string PluginName = "ZZZ_GarnoNo";
    public const string PluginVersion = "1.0.3";
    /// <summary>
    /// Harmony instance keyed by the plugin GUID, so UnpatchSelf in OnDestroy removes only the
    /// patches made under this id.
    /// </summary>
    private readonly Harmony harmony = new(PluginGUID);
    public static GameObject RootObject;
    public static GameObject PrefabContainer;
    public static ModResourceLoader modResourceLoader = new();
    public static ItemEdits itemEdits = new();
    public static DatabaseAddMethods databaseAddMethods = new();

    private void Awake()
    {
        harmony.PatchAll();
    }

    private void OnDestroy()
    {
        harmony.UnpatchSelf();
    }
    
    
    [HarmonyPatch(typeof(Game), "Awake")]
    private static class Game_Awake_Patch
    {
        public static void Prefix()
        {
            // Runs before ZNetScene wakes in a new session, so clearing the flag here lets the
            // sledge edit run once more.
            ZNetScene_Awake_Patch.hasSpawned = false;
        }
    }

    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    private static class ZNetScene_Awake_Patch
    {
        public static bool hasSpawned;

        public static void Prefix(ZNetScene __instance)
        {
            if (__instance == null)
            {
                Debug.LogWarning("ZZZ_GarnoNo: No ZNetScene found");
                return;
            }

            // The flag is set only after the loop finishes, so one ZNetScene.Awake per session
            // does the edit.
            if (hasSpawned) return;
            
            // Case-sensitive substring match, so "SledgeIron" and "SledgeDemolisher" match but
            // "sledge" does not. If no prefab is named exactly "Battleaxe", null is passed as the
            // fallback.
            var allSledges = __instance.m_prefabs.FindAll(x => x.name.Contains("Sledge"));
            var fallbackBattleAxe = __instance.m_prefabs.Find(x => x.name == "Battleaxe");
            foreach (var sledge in allSledges)
            {
                // Names containing both "Sledge" and "Anchor" are left unedited.
                if (sledge.name.Contains("Anchor")) continue;
                itemEdits.EditSledge(sledge, fallbackBattleAxe);
            }

            hasSpawned = true;
        }
    }

    /// <summary>
    /// True only when ObjectDB exists, holds at least one item and one recipe, and can resolve the
    /// "Amber" item prefab.
    /// </summary>
    private static bool IsObjectDBValid()
    {
        var objectDB = ObjectDB.instance;
        return objectDB != null && objectDB.m_items.Count > 0 && objectDB.m_recipes.Count > 0 && objectDB.GetItemPrefab("Amber") != null;
    }
}
