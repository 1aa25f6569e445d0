// Stand-in for the NGUI library's inventory example, written from the game's callers (EquipItems, EquipRandomItem).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
    public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }
    public int id16;
    public string name;
    public Slot slot;
    public int minItemLevel = 1, maxItemLevel = 50;
}

[Serializable]
public class InvGameItem
{
    public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }
    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;
    [SerializeField] int mBaseItemID;
    [SerializeField] InvBaseItem mBaseItem;

    public InvGameItem(int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

    public int baseItemID { get { return mBaseItemID; } }
    public InvBaseItem baseItem { get { return mBaseItem; } }
}

public class InvDatabase : MonoBehaviour
{
    public List<InvBaseItem> items = new List<InvBaseItem>();

    public static InvDatabase[] list { get { return FindObjectsOfType<InvDatabase>(); } }

    /// <summary>
    /// NGUI reads the upper 16 bits of the ID as the database ID and the lower 16 bits as the
    /// item's id16; this stub compares id16 with the whole ID in every database.
    /// </summary>
    public static InvBaseItem FindByID(int id)
    {
        foreach (InvDatabase db in list)
            foreach (InvBaseItem item in db.items)
                if (item != null && item.id16 == id) return item;
        return null;
    }
}

// One item per slot (None included).
public class InvEquipment : MonoBehaviour
{
    InvGameItem[] items = new InvGameItem[8];

    public InvGameItem[] equippedItems { get { return items; } }

    // Puts the item on and returns the one it replaced.
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null || item.baseItem == null) return item;
        int slot = (int)item.baseItem.slot;
        InvGameItem prev = items[slot];
        items[slot] = item;
        return prev;
    }
}
