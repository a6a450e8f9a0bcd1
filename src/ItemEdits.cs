/*
 * Reworks a sledge item's attacks using a battleaxe item: when the sledge's primary attack is an
 * area attack, the battleaxe's primary becomes the sledge's primary and the sledge's old primary
 * becomes its secondary. EditSledge drives the change. CopyAttackEffects moves each item's shared
 * hit, terrain-hit, start, trail and trigger effects onto its attack, and ClearAttackEffects then
 * empties those shared fields on the sledge.
 */
using System;
using UnityEngine;


namespace GarnoNo
{
    public class ItemEdits
    {
        public void EditSledge (GameObject sledge, GameObject battleaxe)
        {
            //Convert Gameobjects to ItemDrops//
            if (sledge == null)
            {
                // Apart from the non-area case below, the other early exits return without logging
                // anything.
                Debug.LogWarning("Sledge is null");
            }
            else
            {
                var sledgeDrop = sledge.GetComponent<ItemDrop>();
                if (sledgeDrop == null) { return; }

                Debug.Log("Working with sledge: " + sledge.name);

                Attack sledgePrimary = sledgeDrop.m_itemData.m_shared.m_attack.Clone();
                if (sledgePrimary == null || sledgePrimary.m_attackType != Attack.AttackType.Area)
                {
                    Debug.Log("Sledge Primary not standard skipping: " + sledge.name);
                    return;
                }

                // Every check comes before any write, so a missing battleaxe, component or attack
                // leaves the sledge exactly as it was.
                if (battleaxe == null) { return; }
                var battleaxeDrop = battleaxe.GetComponent<ItemDrop>();
                if (battleaxeDrop == null) { return; }

                Attack battleaxePrimary = battleaxeDrop.m_itemData.m_shared.m_attack.Clone();
                if (battleaxePrimary == null) { return; }

                //Copy over effects from battleaxe then sledge to their new attacks//
                CopyAttackEffects(battleaxePrimary, battleaxeDrop.m_itemData.m_shared);
                // This copy must come before ClearAttackEffects, because that call nulls the very
                // shared fields read here; in the other order the secondary attack would receive
                // only nulls.
                CopyAttackEffects(sledgePrimary, sledgeDrop.m_itemData.m_shared);

                //clear old effects before setting new ones//
                ClearAttackEffects(sledgeDrop.m_itemData.m_shared);
                
                sledgeDrop.m_itemData.m_shared.m_attack = battleaxePrimary;
                sledgeDrop.m_itemData.m_shared.m_secondaryAttack = sledgePrimary;
            }
        }

        private void CopyAttackEffects(Attack attack, ItemDrop.ItemData.SharedData shared)
        {
            attack.m_hitEffect = shared.m_hitEffect;
            attack.m_hitTerrainEffect = shared.m_hitTerrainEffect;
            attack.m_startEffect = shared.m_startEffect;
            attack.m_trailStartEffect = shared.m_trailStartEffect;
            attack.m_triggerEffect = shared.m_triggerEffect;
        }

        private void ClearAttackEffects(ItemDrop.ItemData.SharedData shared)
        {
            shared.m_hitEffect = null;
            shared.m_hitTerrainEffect = null;
            shared.m_startEffect = null;
            shared.m_trailStartEffect = null;
            shared.m_triggerEffect = null;
        }

    }
}
