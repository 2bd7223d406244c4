/*
 * Fills an item detail panel with an item's name, effect text, first sprite and owned count taken
 * from the ItemMaster inventory, and hides the panel by deactivating its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDetailController : MonoBehaviour {

	public Text nameText;
	public Text contents;
	public Text inventoryCount;
	public Text inventoryCountTitle;
	public Image image;

	protected Item item;
	protected InventoryController inventory;

	// Use this for initialization
	void Start () {
		inventory = FindObjectOfType<ItemMaster> ().inventory;
        // The count title follows the system language: Japanese gets the Japanese label and every
        // other language gets the English one.
        if (Application.systemLanguage == SystemLanguage.Japanese) {
            inventoryCountTitle.text = "所持数:";
        } else {
            inventoryCountTitle.text = "Possesion:";
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public virtual void SetItemDetail(Item i){
		// SetItemDetail can run before Start, so the inventory is also looked up here when it is
		// still missing.
		if(inventory == null){
			inventory = FindObjectOfType<ItemMaster> ().inventory;
		}
		item = i;
		nameText.text = item.itemName;
		contents.text = item.effectContents;
		inventoryCount.text = inventory.GetItemCount (item).ToString();
		image.sprite = item.sprites [0];
	}

	public void Close(){
		transform.parent.gameObject.SetActive (false);
	}
}
