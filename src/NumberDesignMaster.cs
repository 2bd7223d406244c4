/*
 * Loads the sprites of the selected number design from ItemMaster on first request, using the
 * PlayerPrefs id (0 when unset), and keeps them until SetNumberSprites replaces them.
 */
using UnityEngine;

/// <summary>
/// 選択中の数字デザインのスプライトを返すクラス。
/// PlayerPrefsの"NumberDesign"にItemMasterのアイテムIDを保持する。
/// </summary>
public class NumberDesignMaster : MonoBehaviour
{
    private Sprite[] numberSprites;

    public Sprite[] GetNumberSprites()
    {
        if (numberSprites == null)
        {
            SetNumberSprites(PlayerPrefs.GetInt("NumberDesign", 0));
        }
        return numberSprites;
    }

    public void SetNumberSprites(int itemId)
    {
        numberSprites = FindObjectOfType<ItemMaster>().GetItem(itemId).sprites;
    }
}
