/*
 * Swaps the prefabs referenced by game objects' effect lists for same-named prefabs taken from a
 * list given to setInstance. Each public Replace method checks a fixed set of components (spawn
 * areas, destructibles, projectiles, pickables, mine rocks, humanoids, footsteps, items, pieces,
 * wear-and-tear) independently. It passes every non-null effect list's m_effectPrefabs to
 * findEffectsAndChange, which rewrites each entry's prefab in place on an exact name match.
 * setInstance must be called first, because every lookup runs against allPrefabs. Entries with no
 * match keep their prefab.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace GarnoNo;

public class FxReplacment
{
    /// <summary>
    /// Prefix used only in the warnings that ReplaceOnMonster logs.
    /// </summary>
    private readonly string projectName = "[GarnoNo]";
    /// <summary>
    /// Source of replacement prefabs. Lookups are linear by exact name, and the first match wins.
    /// </summary>
    private List<GameObject> allPrefabs;

    /// <summary>
    /// Stores the caller's list reference, so later changes the caller makes to that list show up
    /// in lookups.
    /// </summary>
    public void setInstance(List<GameObject> gameObjects)
    {
        allPrefabs = gameObjects;
    }

    /// <summary>
    /// A missing object returns quietly. Each component branch runs independently, so an object
    /// carrying both Destructible and Projectile has both sets of effects processed.
    /// </summary>
    public void ReplaceOnObject(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }

        var spawnArea = gameObject.GetComponent<SpawnArea>();
        if (spawnArea != null)
        {
            var spawnEffect = spawnArea.m_spawnEffects;
            if (spawnEffect != null)
            {
                findEffectsAndChange(spawnEffect.m_effectPrefabs);
            }
        }


        var destructible = gameObject.GetComponent<Destructible>();
        if (destructible != null)
        {
            var hitEffect = destructible.m_hitEffect;
            if (hitEffect != null)
            {
                findEffectsAndChange(hitEffect.m_effectPrefabs);
            }

            var destroyedEffect = destructible.m_destroyedEffect;
            if (destroyedEffect != null)
            {
                findEffectsAndChange(destroyedEffect.m_effectPrefabs);
            }
        }

        var projectile = gameObject.GetComponent<Projectile>();
        if (projectile != null)
        {
            var hitEffect = projectile.m_hitEffects;
            if (hitEffect != null)
            {
                findEffectsAndChange(hitEffect.m_effectPrefabs);
            }

            var hitWaterEffects = projectile.m_hitWaterEffects;
            if (hitWaterEffects != null)
            {
                findEffectsAndChange(hitWaterEffects.m_effectPrefabs);
            }

            var spawnOnHitEffects = projectile.m_spawnOnHitEffects;
            if (spawnOnHitEffects != null)
            {
                findEffectsAndChange(spawnOnHitEffects.m_effectPrefabs);
            }
        }
    }

    /// <summary>
    /// Has no null guard, so the caller must pass a live object. Every vegetation component present
    /// is processed, not just the first one found.
    /// </summary>
    public void ReplaceOnVegetation(GameObject gameObject)
    {
        var pickable = gameObject.GetComponent<Pickable>();
        if (pickable != null)
        {
            fixPlant(pickable);
        }

        var destructible = gameObject.GetComponent<Destructible>();
        if (destructible != null)
        {
            fixPDestructable(destructible);
        }

        var minerock5 = gameObject.GetComponent<MineRock5>();
        if (minerock5 != null)
        {
            fixMineRock5(minerock5);
        }

        var minerock = gameObject.GetComponent<MineRock>();
        if (minerock != null)
        {
            fixMineRock(minerock);
        }
    }

    /// <summary>
    /// Only the pick effect is rewritten.
    /// </summary>
    private void fixPlant(Pickable pickable)
    {
        var pickEffect = pickable.m_pickEffector;
        if (pickEffect != null)
        {
            findEffectsAndChange(pickEffect.m_effectPrefabs);
        }
    }

    /// <summary>
    /// Does the same work as the Destructible branch of ReplaceOnObject.
    /// </summary>
    private void fixPDestructable(Destructible destructible)
    {
        var hitEffect = destructible.m_hitEffect;
        if (hitEffect != null)
            findEffectsAndChange(hitEffect.m_effectPrefabs);

        var destroyedEffect = destructible.m_destroyedEffect;
        if (destroyedEffect != null)
            findEffectsAndChange(destroyedEffect.m_effectPrefabs);
    }

    private void fixMineRock5(MineRock5 minerock5)
    {
        var hitEffect = minerock5.m_hitEffect;
        if (hitEffect != null)
            findEffectsAndChange(hitEffect.m_effectPrefabs);

        var destroyedEffect = minerock5.m_destroyedEffect;
        if (destroyedEffect != null)
            findEffectsAndChange(destroyedEffect.m_effectPrefabs);
    }

    private void fixMineRock(MineRock minerock)
    {
        var hitEffect = minerock.m_hitEffect;
        if (hitEffect != null)
            findEffectsAndChange(hitEffect.m_effectPrefabs);

        var destroyedEffect = minerock.m_destroyedEffect;
        if (destroyedEffect != null)
            findEffectsAndChange(destroyedEffect.m_effectPrefabs);
    }

    /// <summary>
    /// A missing object and a missing Humanoid log the same warning and return. An object without a
    /// Humanoid therefore also has its FootStep effects left untouched.
    /// </summary>
    public void ReplaceOnMonster(GameObject gameObject)
    {
        if (gameObject == null)
        {
            Debug.LogWarning(projectName + ":: GameObject not found");
            return;
        }

        var humanoid = gameObject.GetComponent<Humanoid>();
        if (humanoid == null)
        {
            Debug.LogWarning(projectName + ":: GameObject not found");
            return;
        }


        var dropEffect = humanoid.m_dropEffects;
        if (dropEffect != null)
            findEffectsAndChange(dropEffect.m_effectPrefabs);

        var backstabHitEffect = humanoid.m_backstabHitEffects;
        if (backstabHitEffect != null)
            findEffectsAndChange(backstabHitEffect.m_effectPrefabs);

        var consumeEffect = humanoid.m_consumeItemEffects;
        if (consumeEffect != null)
            findEffectsAndChange(consumeEffect.m_effectPrefabs);

        var critHitEffect = humanoid.m_critHitEffects;
        if (critHitEffect != null)
            findEffectsAndChange(critHitEffect.m_effectPrefabs);

        var deathEffect = humanoid.m_deathEffects;
        if (deathEffect != null)
            findEffectsAndChange(deathEffect.m_effectPrefabs);

        var hitEffect = humanoid.m_hitEffects;
        if (hitEffect != null)
            findEffectsAndChange(hitEffect.m_effectPrefabs);

        var jumpEffect = humanoid.m_jumpEffects;
        if (jumpEffect != null)
            findEffectsAndChange(jumpEffect.m_effectPrefabs);

        var perfectEffect = humanoid.m_perfectBlockEffect;
        if (perfectEffect != null)
            findEffectsAndChange(perfectEffect.m_effectPrefabs);

        var pickUp = humanoid.m_pickupEffects;
        if (pickUp != null)
            findEffectsAndChange(pickUp.m_effectPrefabs);

        var slideEffects = humanoid.m_slideEffects;
        if (slideEffects != null)
            findEffectsAndChange(slideEffects.m_effectPrefabs);

        var tarEffects = humanoid.m_tarEffects;
        if (tarEffects != null)
            findEffectsAndChange(tarEffects.m_effectPrefabs);

        var waterEffects = humanoid.m_waterEffects;
        if (waterEffects != null)
            findEffectsAndChange(waterEffects.m_effectPrefabs);

        // FootStep effect entries hold plain GameObject arrays rather than EffectData, so each
        // array is copied, rewritten by name and stored back as a new array. Null slots stay null
        // at their index. Example: [dustA, null, splash] with only "splash" in allPrefabs becomes
        // [dustA, null, splash taken from allPrefabs].
        var footStep = gameObject.GetComponent<FootStep>();
        if (footStep != null)
        {
            var effects = footStep.m_effects;
            foreach (var effect in effects)
            {
                var effectPrefabs = effect.m_effectPrefabs;
                var replacements = new List<GameObject>();
                replacements.AddRange(effectPrefabs);
                for (var index = 0; index < replacements.Count; index++)
                {
                    if (replacements[index] == null) continue;
                    var name = replacements[index].name;
                    var find = allPrefabs.Find(x => x.name == name);
                    if (find == null) continue;
                    replacements[index] = find;
                }

                effect.m_effectPrefabs = replacements.ToArray();
            }
        }
    }

    /// <summary>
    /// Only the item's shared data effect lists are rewritten. Missing objects and objects without
    /// ItemDrop return quietly.
    /// </summary>
    public void ReplaceOnItem(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }

        var itemDrop = gameObject.GetComponent<ItemDrop>();
        if (itemDrop == null)
        {
            return;
        }

        var sharedData = itemDrop.m_itemData.m_shared;

        var hitEffect = sharedData.m_hitEffect;
        if (hitEffect != null)
            findEffectsAndChange(hitEffect.m_effectPrefabs);

        var hitTerrainEffect = sharedData.m_hitTerrainEffect;
        if (hitTerrainEffect != null)
            findEffectsAndChange(hitTerrainEffect.m_effectPrefabs);

        var holdStartEffect = sharedData.m_holdStartEffect;
        if (holdStartEffect != null)
            findEffectsAndChange(holdStartEffect.m_effectPrefabs);

        var trailStartEffect = sharedData.m_trailStartEffect;
        if (trailStartEffect != null)
            findEffectsAndChange(trailStartEffect.m_effectPrefabs);

        var blockEffect = sharedData.m_blockEffect;
        if (blockEffect != null)
            findEffectsAndChange(blockEffect.m_effectPrefabs);
    }

    /// <summary>
    /// Covers the Piece place effect and the WearNTear hit effect. Either component may be absent
    /// without stopping the other.
    /// </summary>
    public void ReplaceFxOnPiece(GameObject gameObject)
    {
        if (gameObject == null)
        {
            return;
        }

        var piece = gameObject.GetComponent<Piece>();
        if (piece != null)
        {
            var place = piece.m_placeEffect;
            if (place != null)
            {
                findEffectsAndChange(place.m_effectPrefabs);
            }
        }

        var wearNtear = gameObject.GetComponent<WearNTear>();
        if (wearNtear != null)
        {
            var hitEffect = wearNtear.m_hitEffect;
            if (hitEffect != null)
            {
                findEffectsAndChange(hitEffect.m_effectPrefabs);
            }
        }
    }

    /// <summary>
    /// Mutates the EffectData entries themselves, so the array is unchanged and every holder of
    /// these entries sees the new prefab. Matching is exact: an entry named "fx_a" is replaced only
    /// by a list object named "fx_a", while "fx_a(Clone)" finds nothing and stays as it is.
    /// </summary>
    private void findEffectsAndChange(EffectList.EffectData[] effects)
    {
        if (effects == null || effects.Length == 0)
        {
            return;
        }

        foreach (var effect in effects)
        {
            if (effect.m_prefab == null) continue;
            var name = effect.m_prefab.name;
            var find = allPrefabs.Find(x => x.name == name);
            if (find == null) continue;

            effect.m_prefab = find;
        }
    }
}
