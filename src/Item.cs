using UnityEngine;

public class Item
{
    /*
     * 各アイテムには、内部番号・タイプ・効果・名前・値段、効果値、アイテム画像
     * を保持
     */

    public int id;
    public ITEM_TYPE itemType;
    public ITEM_EFFECT itemEffect;
    public string itemName;
    public string effectContents;
    public int effectValue;
    public int price;
    public Sprite[] sprites;
    public bool continuousUse;
    public int usableCount;

    public Item (int i, ITEM_TYPE type, ITEM_EFFECT effect, string name_jp,
        string name_en, string contents_jp, string contents_en, int p,
        int value=0, bool continuousUse=true, int uCnt=0) {

        /*
         * @param 内部id : i
         * @param アイテムタイプ : type
         * @param アイテム効果 : effect
         * @param アイテム名(日本) : name_jp
         * @param アイテム名(英語) : name_en
         * @param 効果説明(日本) : contents_jp
         * @param 効果説明(英語) : contents_en
         * @param 値段 : p
         * @param 効果値 : value
         * @param 使いきり : continuousUse
         * @param 使用回数 : uCnt
         * */
        
        this.id = i;
        this.itemType = type;
        this.itemEffect = effect;
        // The language is fixed when the item is built. Any non-Japanese system language falls
        // back to the English name and description.
        if (Application.systemLanguage == SystemLanguage.Japanese) {
            this.itemName = name_jp;
            this.effectContents = contents_jp;
        } else {
            this.itemName = name_en;
            this.effectContents = contents_en;
        }
            
            
            
        this.effectValue = value;
        this.price = p;

        // アイテムのスプライト(画像)をリソースフォルダから取得
        if (type == ITEM_TYPE.USE_ITEM) {
            // Use items load a single sprite from "Item/Item<id>", so sprites always has length
            // one for them, or holds a null when the resource is missing.
            this.sprites = new Sprite[] { Resources.Load<Sprite>("Item/Item" + this.id) };
        } else {
            // Design sheets zero-pad ids below 10: id 5 gives "square_05", id 12 gives
            // "square_12". LoadAll returns every sub-sprite in the sheet.
            if (i < 10) {
                this.sprites = Resources.LoadAll<Sprite>("SquareDesign/square_0" + this.id);
            } else {
                this.sprites = Resources.LoadAll<Sprite>("SquareDesign/square_" + this.id);
            }
        }

        this.continuousUse = continuousUse;
        this.usableCount = uCnt;
    }

    /**
     * アイテムタイプ
     * USE_ITEM : 使用アイテム
     * NUMBER_DESIGN : 数字のデザイン
     */
    public enum ITEM_TYPE {
        USE_ITEM,
        NUMBER_DESIGN
    };

    /**
     * アイテムの効果
     * */
    public enum ITEM_EFFECT {
        TURN_BACK,
        /*
         * 
         * 初期値
         * 
         * */
        NONE = 9999
    };
}
