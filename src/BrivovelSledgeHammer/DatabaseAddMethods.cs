/*
 * Registers items, recipes and status effects in the game's ObjectDB. Each public list method
 * hands its elements one by one to a private add method. Each add method first checks that
 * ObjectDB is populated (items, recipes and the "Amber" prefab present) and silently does nothing
 * otherwise, so callers must wait until ObjectDB has loaded. Entries that ObjectDB already
 * resolves are skipped, so repeated calls add no duplicates.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace GarnoNo;

public class DatabaseAddMethods
{
    public void AddItems(List<GameObject> items)
    {
        foreach (var item in items)
        {
            AddItem(item);
        }
    }

    public void AddRecipes(List<Recipe> recipes)
    {
        foreach (var recipe in recipes)
        {
            AddRecipe(recipe);
        }
    }

    public void AddStatuseffects(List<StatusEffect> statusEffects)
    {
        foreach (var statusEffect in statusEffects)
        {
            AddStatus(statusEffect);
        }
    }

    private bool IsObjectDBValid()
    {
        return ObjectDB.instance != null && ObjectDB.instance.m_items.Count != 0 && ObjectDB.instance.m_recipes.Count != 0 &&
               ObjectDB.instance.GetItemPrefab("Amber") != null;
    }

    private void AddStatus(StatusEffect status)
    {
        if (!IsObjectDBValid()) return;
        if (status != null)
        {
            // The existing-entry check looks up the hash that status.GetHashCode() returns, and
            // adds the effect only when that lookup finds nothing.
            if (ObjectDB.instance.GetStatusEffect(status.GetHashCode()) == null)
            {
                ObjectDB.instance.m_StatusEffects.Add(status);
            }
        }
        else
        {
            Debug.LogError("ZZZ_GarnoNo:  Status not found");
        }
    }

    private void AddRecipe(Recipe recipe)
    {
        if (!IsObjectDBValid()) return;
        if (recipe != null)
        {
            // Skips the recipe when ObjectDB already has a recipe for the same crafted item data.
            if (ObjectDB.instance.GetRecipe(recipe.m_item.m_itemData) == null)
            {
                ObjectDB.instance.m_recipes.Add(recipe);
            }
        }
        else
        {
            Debug.LogError("ZZZ_GarnoNo:  Recipe not found");
        }
    }

    private void AddItem(GameObject newPrefab)
    {
        if (!IsObjectDBValid()) return;
        var itemDrop = newPrefab.GetComponent<ItemDrop>();
        if (itemDrop == null)
        {
            Debug.LogError("ZZZ_GarnoNo:  " + newPrefab.name + " - ItemDrop not found on prefab");
            return;
        }

        // Duplicate names are skipped before any list or cache is touched.
        if (ObjectDB.instance.GetItemPrefab(newPrefab.name) != null) return;
        ObjectDB.instance.m_items.Add(newPrefab);
        // The private name-hash cache is reached by reflection so that hash lookups such as
        // GetItemPrefab(name) find the new prefab. Adding it to m_items alone does not update that
        // dictionary.
        var itemByHash = (Dictionary<int, GameObject>)typeof(ObjectDB)
            .GetField("m_itemByHash", BindingFlags.Instance | BindingFlags.NonPublic)
            ?.GetValue(ObjectDB.instance);
        // Keyed by GetStableHashCode of the prefab name, the same key the name lookup above uses.
        itemByHash[newPrefab.name.GetStableHashCode()] = newPrefab;
    }
}
