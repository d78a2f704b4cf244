// Stand-in for the game's ItemDrop (not the game): an item prefab's data; no pickup or physics.
using System;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    [Serializable]
    public class ItemData
    {
        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public HitData.DamageTypes m_damages;
            public StatusEffect m_equipStatusEffect;
            public EffectList m_hitEffect = new EffectList();
            public EffectList m_triggerEffect = new EffectList();
            public EffectList m_blockEffect = new EffectList();
        }

        public SharedData m_shared = new SharedData();
    }

    public ItemData m_itemData = new ItemData();
}
