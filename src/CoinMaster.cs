/*
 * Keeps a coin balance that persists across scenes, stored in PlayerPrefs under "CoinCount". Reads
 * are cached in coinCount. AddCoin marks that cache stale, so GetCoinCount rereads storage only
 * after a change. UseCoin checks the balance first and then deducts by adding a negative amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinMaster : MonoBehaviour {

    public InventoryController inventory;
    private static bool isInstance = false;
    private int coinCount;
    private List<Item> itemList = new List<Item>();
    private bool changeCoinCount = true;

    void Awake()
    {
        if (!isInstance)
        {
            DontDestroyOnLoad(this.gameObject);
            isInstance = true;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }
    }

    public int GetCoinCount()
    {
        // changeCoinCount starts true, so the first call always loads the value from storage.
        if (changeCoinCount)
        {
            coinCount = PlayerPrefs.GetInt("CoinCount", 0);
            changeCoinCount = false;
        }
        return coinCount;
    }

    public void AddCoin(int count)
    {
        // This reads storage rather than the cache, so the sum is right even while the cache is
        // stale.
        PlayerPrefs.SetInt("CoinCount", PlayerPrefs.GetInt("CoinCount", 0) + count);
        changeCoinCount = true;
    }

    public bool UseCoin(int count)
    {
        if (CheckUse(count))
        {
            AddCoin(-count);
            return true;
        }
        return false;
    }

    public bool CheckUse(int count)
    {
        int cCount = GetCoinCount();
        // A cost equal to the balance is allowed: with 5 coins, a cost of 5 leaves 0, which
        // passes.
        if (cCount - count < 0)
        {
            return false;
        }

        return true;
    }

	
	void Start () {
	
	}
	
	
	void Update () {
	
	}
}
