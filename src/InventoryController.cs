/*
 * Keeps the player's owned items as id/count pairs and stores them as JSON in PlayerPrefs under
 * the "Inventory" key. A controller loads the list once, in its constructor. Each change made
 * through IncreaseItem, DecreaseItem or TakeFromWarehouse rewrites the whole saved string. The
 * read methods turn stored ids back into Item objects through the list given to the constructor.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class InventoryItem
{
    /*
     * アイテムのインデックスと数を持つ
     * シリアライズを行うので、保存用クラスのリストに格納する
     * */
    [SerializeField]
    public int id;     // アイテムの内部ID
    [SerializeField]
    public int count;  // 内部IDを持つアイテム所持数

    public InventoryItem(int i, int c)
    {
        /*
         * アイテム格納
         * @param アイテムID : i
         * @param 所持数 : c
         * */
        id = i;
        count = c;
    }
}

[Serializable]
public class Inventory
{
    [SerializeField]
    public List<InventoryItem> items = new List<InventoryItem>();
}

public class InventoryController
{
    private List<InventoryItem> items;
    /// <summary>
    /// Master item definitions used to resolve stored ids; the parameterless constructor leaves
    /// this null, and GetList reads it.
    /// </summary>
    private List<Item> itemList;
    
    public InventoryController ()
    {
        items = LoadInventory().items;
    }

    public InventoryController (List<Item> il)
    {
        itemList = il;
        items = LoadInventory().items;
    }
    /* インベントリ情報を保存 */
    private void SaveInventory ()
    {
        // The full list is written each time, replacing the previously saved value.
        var json = JsonUtility.ToJson (new Inventory { items = items });
        
        PlayerPrefs.SetString("Inventory", json);
    }

    /* インベントリ情報をロード */
    private Inventory LoadInventory ()
    {
        Inventory inv;
        
        var jsonSave = PlayerPrefs.GetString("Inventory", string.Empty);
        
        // A missing key yields the empty default, so a first run starts with an empty list instead
        // of parsing.
        if (jsonSave != string.Empty) {
            inv = JsonUtility.FromJson<Inventory> (jsonSave);
        } else {
            inv = new Inventory ();
        }
        return inv;
    }

    /* アイテム所持枠を増やす */
    public void IncreaseItem (Item item, int count)
    {
        // Merging into an existing entry keeps each id once in the list; holding 2 of id 5 and
        // adding 3 leaves one entry with count 5.
        if (items.Exists (c => c.id == item.id)) {
            items.Find (c => c.id == item.id).count += count;
        } else {
            items.Add (new InventoryItem (item.id, count));
        }
        SaveInventory ();
    }

    /* アイテム所持数を減らす */
    public bool DecreaseItem (Item item, int count)
    {
        // Fails without changing or saving anything when the item isn't held or the count would
        // drop below zero; an entry that reaches 0 stays in the list.
        if (items.Exists (c => c.id == item.id) && items.Find (c => c.id == item.id).count - count >= 0) {
            items.Find (c => c.id == item.id).count -= count;
            SaveInventory ();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same merge as IncreaseItem, but keyed by a raw id so no Item object is needed.
    /// </summary>
    public void TakeFromWarehouse(int itemId, int count)
    {
        if (items.Exists (c => c.id == itemId)) {
            items.Find (c => c.id == itemId).count += count;
        } else {
            items.Add (new InventoryItem (itemId, count));
        }
        SaveInventory ();
    }

    public bool CheckUseItem (Item item, int count)
    {
        // Same test as DecreaseItem, with nothing changed.
        if (items.Exists (c => c.id == item.id) && items.Find (c => c.id == item.id).count - count >= 0) {
            return true;
        }
        return false;
    }

    public Dictionary<Item, int> GetList ()
    {
        Dictionary<Item, int> newInventory = new Dictionary<Item, int>();
        // Zero-count entries are included here.
        foreach (InventoryItem ii in items) {
            newInventory.Add (itemList.Find (c => c.id == ii.id), ii.count);
        }
        return newInventory;
    }

    public Dictionary<Item, int> GetList (Item.ITEM_TYPE type)
    {
        Dictionary<Item, int> newInventory = new Dictionary<Item, int>();
        foreach (InventoryItem ii in items) {
            var item = itemList.Find (c => c.id == ii.id);
            // Skips zero-count entries that DecreaseItem leaves behind.
            if (item.itemType == type && ii.count > 0)
            {
                newInventory.Add (item, ii.count);
            }
        }
        return newInventory;
    }

    public int GetItemCount (Item i)
    {
        Dictionary<Item, int> invList = GetList ();
        // Item defines no equality of its own here, so the key matches only the same instance that
        // is held in the master list.
        if(invList.ContainsKey(i))
        {
            return invList[i];
        }
        return 0;
    }
}
