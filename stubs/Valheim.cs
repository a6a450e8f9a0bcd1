// Stand-in for Valheim's own types (global namespace, as the game has them): plain data with only the members
// the mod and the host's part call, and the lookups the mod relies on. Not Valheim's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain data holders for the game's types, whose singletons are set when SendMessage invokes
/// Awake. ObjectDB.Awake indexes only the items already in m_items, by the game's name hash, so an
/// item added later is found by GetItemPrefab only if m_itemByHash is updated as well.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game instance;

    private void Awake() => instance = this;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();

    private void Awake() => instance = this;
}

public class ZNet : MonoBehaviour
{
    // Process-wide, set by the host: this process is a dedicated server.
    public static bool dedicated;

    public bool IsDedicated() => dedicated;
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new();
    public List<Recipe> m_recipes = new();
    public List<StatusEffect> m_StatusEffects = new();
    private Dictionary<int, GameObject> m_itemByHash = new();

    private void Awake()
    {
        instance = this;
        foreach (var item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(string name) => m_itemByHash.GetValueOrDefault(name.GetStableHashCode());

    public StatusEffect GetStatusEffect(int hash) => m_StatusEffects.Find(x => x.GetHashCode() == hash);

    /// <summary>
    /// A recipe whose m_item is null throws here in this stub, while Valheim's GetRecipe passes
    /// over such recipes.
    /// </summary>
    public Recipe GetRecipe(ItemDrop.ItemData item) =>
        m_recipes.Find(x => x.m_item.m_itemData.m_shared.m_name == item.m_shared.m_name);
}

public static class StringExtensionMethods
{
    // The game's name hash: the same in every run and on every machine, unlike string.GetHashCode.
    public static int GetStableHashCode(this string str)
    {
        var hash = unchecked((int)2166136261);
        foreach (var c in str) hash = unchecked((hash ^ c) * 16777619);
        return hash;
    }
}

public class Recipe
{
    public ItemDrop m_item;
}

public class StatusEffect
{
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            public string m_name;
            public Attack m_attack;
            public Attack m_secondaryAttack;
            public EffectList m_hitEffect;
            public EffectList m_hitTerrainEffect;
            public EffectList m_startEffect;
            public EffectList m_trailStartEffect;
            public EffectList m_triggerEffect;
            public EffectList m_holdStartEffect;
            public EffectList m_blockEffect;
        }
    }
}

public class Attack
{
    public enum AttackType
    {
        Swing = 0,
        Area = 4
    }

    public AttackType m_attackType;
    public EffectList m_hitEffect;
    public EffectList m_hitTerrainEffect;
    public EffectList m_startEffect;
    public EffectList m_trailStartEffect;
    public EffectList m_triggerEffect;

    public Attack Clone() => (Attack)MemberwiseClone();
}

public class EffectList
{
    public EffectData[] m_effectPrefabs;

    public class EffectData
    {
        public GameObject m_prefab;
    }
}

public class SpawnArea : MonoBehaviour
{
    public EffectList m_spawnEffects;
}

public class Destructible : MonoBehaviour
{
    public EffectList m_hitEffect;
    public EffectList m_destroyedEffect;
}

public class Projectile : MonoBehaviour
{
    public EffectList m_hitEffects;
    public EffectList m_hitWaterEffects;
    public EffectList m_spawnOnHitEffects;
}

public class Pickable : MonoBehaviour
{
    public EffectList m_pickEffector;
}

public class MineRock5 : MonoBehaviour
{
    public EffectList m_hitEffect;
    public EffectList m_destroyedEffect;
}

public class MineRock : MonoBehaviour
{
    public EffectList m_hitEffect;
    public EffectList m_destroyedEffect;
}

public class Humanoid : MonoBehaviour
{
    public EffectList m_dropEffects;
    public EffectList m_backstabHitEffects;
    public EffectList m_consumeItemEffects;
    public EffectList m_critHitEffects;
    public EffectList m_deathEffects;
    public EffectList m_hitEffects;
    public EffectList m_jumpEffects;
    public EffectList m_perfectBlockEffect;
    public EffectList m_pickupEffects;
    public EffectList m_slideEffects;
    public EffectList m_tarEffects;
    public EffectList m_waterEffects;
}

public class FootStep : MonoBehaviour
{
    public List<StepEffect> m_effects = new();

    public class StepEffect
    {
        public GameObject[] m_effectPrefabs;
    }
}

public class Piece : MonoBehaviour
{
    public EffectList m_placeEffect;
}

public class WearNTear : MonoBehaviour
{
    public EffectList m_hitEffect;
}
