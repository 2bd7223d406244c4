/*
 * Builds a fixed catalog of items once and keeps the holding object alive across scene loads. The
 * negative execution order makes its Awake run before scripts with the default order. A second
 * copy destroys its own GameObject and stops, so only the first copy builds the catalog and its
 * InventoryController. When the saved inventory is empty, it grants item 0 and sets the
 * "NumberDesign" preference to 0. The lookup methods then search the catalog by id or by type.
 */
using UnityEngine;
using System.Collections.Generic;

[DefaultExecutionOrder(-1)]
public class ItemMaster : MonoBehaviour
{
    /*
     * アイテム管理クラスは、内部にアイテムマスタを配置するリストと、
     * アイテムを作成する関数、アイテム名を返す関数、アイテム画像を返す関数を持つ
     * */
    private static bool isInstance = false;       // インスタンスの保存用
    /// <summary>
    /// Ids are not in ascending order here; every lookup matches on the id field, never on
    /// position.
    /// </summary>
    private List<Item> itemList = new List<Item>();    // アイテム情報を格納するリスト
    /// <summary>
    /// Created in Awake from the catalog, so its id-to-Item lookups use the same Item instances
    /// that GetItem returns.
    /// </summary>
    public InventoryController inventory;

    private void Awake()
    {
        // シーン間でインスタンスを保持する
        if (!isInstance) {
            // The static flag is set on the first Awake and never cleared, so any copy found in a
            // later scene is removed.
            DontDestroyOnLoad (this.gameObject);
            isInstance = true;
        } else {
            Destroy (this.gameObject);
            // Returning here keeps a duplicate from rebuilding the catalog or touching the saved
            // inventory.
            return;
        }
        
        // The catalog has to be filled first, because the controller keeps this list and GetList
        // resolves ids through it on the next lines.
        MakeItems();
        inventory = new InventoryController(itemList);
        
        // An empty saved inventory is treated as a first run: item 0 is added with count 1 and
        // saved, and "NumberDesign" is set to 0.
        if (inventory.GetList().Count == 0){
            inventory.IncreaseItem(GetItem(0),1);
            PlayerPrefs.SetInt("NumberDesign", 0);
        }
    } 

    private void MakeItems ()
    {
        /*
         * アイテム情報を配置する
         * */
        itemList.Add (new Item (0, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "邪馬台国", "YAMATAIKOKU", string.Empty, string.Empty, 0, 0));
        // Every entry is a NUMBER_DESIGN with no effect and empty descriptions; the eighth
        // argument is the price.
        itemList.Add (new Item (1, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "動物", "ANIMALS", string.Empty, string.Empty, -1));
        itemList.Add (new Item (2, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "農民", "FARMERS", string.Empty, string.Empty, -1));
        itemList.Add (new Item (3, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "遣唐使", "CHINESE ANGEL", string.Empty, string.Empty, -1));
        itemList.Add (new Item (4, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "百猫一首", "POET", string.Empty, string.Empty, -1));
        itemList.Add (new Item (12, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "新選組", "SHINSENGUMI", string.Empty, string.Empty, -1));
        itemList.Add (new Item (13, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "薩長同盟", "SATHODOMEI", string.Empty, string.Empty, -1));
        itemList.Add (new Item (14, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "真田幸村", "YUKIMURA", string.Empty, string.Empty, -1));
        itemList.Add (new Item (15, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "信長包囲網", "NOBUNAGA", string.Empty, string.Empty, -1));
        itemList.Add (new Item (16, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "源平合戦", "GENPEI", string.Empty, string.Empty, -1));
        itemList.Add (new Item (17, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "伊達政宗", "MASAMUNE", string.Empty, string.Empty, -1));
        itemList.Add (new Item (18, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "戦国武将B", "SENGOKU B", string.Empty, string.Empty, -1));

        itemList.Add (new Item (5, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "陰陽師", "ONMYOJI", string.Empty, string.Empty, 1200));
        itemList.Add (new Item (6, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "古事記", "KOJIKI", string.Empty, string.Empty, 1200));
        itemList.Add (new Item (7, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "元寇", "MARSHAL", string.Empty, string.Empty, 1500));
        itemList.Add (new Item (8, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "飛鳥時代", "ASUKA", string.Empty, string.Empty, 1500));
        itemList.Add (new Item (9, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "松下村塾", "SHOIN", string.Empty, string.Empty, 2000));
        itemList.Add (new Item (10, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "黒船来航", "BLACK SHIP", string.Empty, string.Empty, 2000));
        itemList.Add (new Item (11, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "井伊直虎", "NAOTORA", string.Empty, string.Empty, 2000));
        itemList.Add (new Item (19, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, "戦国武将A", "SENGOKU A", string.Empty, string.Empty, 3000));
    }

    /// <summary>
    /// FindAll returns a new list, so changing it leaves the catalog unchanged.
    /// </summary>
    public List<Item> GetItemList (Item.ITEM_TYPE type)
    {
        /* 
         * アイテムタイプを指定してアイテムリストを取得する
         * @param アイテムタイプ : type
         * */
        return itemList.FindAll(c => c.itemType == type);
    }
    
    /// <summary>
    /// Returns null when no item has that id.
    /// </summary>
    public Item GetItem (int itemId)
    {
        /*
         * アイテムIDを指定してアイテム情報を取得する
         * @param アイテムID : itemID
         * */
        return itemList.Find(c => c.id == itemId);
    }

    public Sprite GetItemSprite (int itemId)
    {
        // IDのアイテムのリソース画像を返す、ない場合はnullを返す
        for(int i = 0; i < itemList.Count; ++i) {
            if(itemList[i].id == itemId) {
                // Returns only the first sprite, even for design items that load a whole sprite
                // set.
                return itemList[i].sprites[0];
            }
        }
        return null;
    }

    public string GetItemName (int itemId)
    {
        // IDのアイテムの名前を返す、ない場合はnullを返す
        for(int i = 0; i < itemList.Count; ++i) {
            if(itemList[i].id == itemId) {
                return itemList[i].itemName;
            }
        }
        return null;
    }
}
