using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StageNode : MonoBehaviour {

	/// <summary>
	/// 現在のステージを管理しているマップコントローラ
	/// </summary>
	private MapStageController map;

	/// <summary>
	/// ステージ番号数
	/// </summary>
	private int stageNo;

	/// <summary>
	/// ボタン制御
	/// </summary>
	public bool enabledButton;

    /// <summary>
    /// ステージ番号のテキスト
    /// </summary>
    public Text stageNoText;

	/// <summary>
	/// ステージを解放済みかどうか
	/// </summary>
	public bool isReleased;

	/// <summary>
	/// ゲットした星のSprite
	/// </summary>
	public Sprite getStarSp;

	/// <summary>
	/// ゲット出来なかった星のSprite
	/// </summary>
	public Sprite getEmptyStarSp;

	/// <summary>
	/// ロックのSprite
	/// </summary>
	public Sprite getlocksp;

	/// <summary>
	/// 星の画像3つ
	/// </summary>
	public Image[] starImg;

	/// <summary>
	/// ステージを選択したときのボタン
	/// </summary>
	public Image btnImage;
    
    /// <summary>
    /// プレゼントのオブジェクト
    /// </summary>
    public GameObject presentObj;

	/// <summary>
	/// Start is called just before any of the Update methods are called the first time.
	/// </summary>
	void Start () {
		map = GameObject.FindObjectOfType<MapStageController>();
		// Clicks are ignored until this coroutine sets enabledButton, one second after Start.
		StartCoroutine(EnabledButton());
	}

	/// <summary>
	/// ボタンを有効化する(ボタンが無効化された状態で配置されるため)。
	/// </summary>
	/// <returns></returns>
	IEnumerator EnabledButton()
	{
		yield return new WaitForSeconds(1f);
		enabledButton = true;
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update () {
			
	}

	/// <summary>
	/// ステージ番号生成
	/// </summary>
	/// <param name="no">No.</param>
	/// <param name="img">Image.</param>
	public void SetStageNo(int no, Sprite img) {
		stageNo = no;
        // stageNo is zero-based while the label is one-based, so stage 0 shows as "1".
        stageNoText.text = (stageNo + 1).ToString();

		// 解放済みの場合はここで色を変更しておく
		if (isReleased) { 
			// Only released stages show their star slots; locked ones keep whatever activity the
			// prefab gave them.
			foreach (var star in starImg) {
				star.gameObject.SetActive(true);
			}
			// Components are 0 to 1, so this is roughly (0.04, 0, 0.38).
			stageNoText.color = new Color(10f / 255f, 0f / 255f, 97f / 255f);
		} else {
			stageNoText.color = Color.gray;
		}
		btnImage.sprite = img;
	}

	/// <summary>
	/// Starの設定
	/// </summary>
	/// <param name="count">スター数</param>
	public void SetStar(int count)
	{      
		// Slots 0 and 2 are made opaque again, undoing the zero alpha that Setlock sets.
		starImg[0].color = new Color(1f, 1f, 1f, 1f);

		// Only the middle slot is reset to empty because Setlock swaps its sprite for the lock;
		// slots 0 and 2 keep their earlier sprite.
		starImg[1].sprite = getEmptyStarSp;

		starImg[2].color = new Color(1f, 1f, 1f, 1f);

		// スターを付与
        for (int i = 0; i < count; i++)
        {
			starImg[i].sprite = getStarSp;
		}
	}

	/// <summary>
	/// 鍵付与
	/// </summary>
	public void Setlock()
	{      
        // The outer stars are hidden by alpha, not deactivated, so SetStar can restore them by
        // color alone.
        starImg[0].color = new Color(1f, 1f, 1f, 0f);

        // The middle star slot doubles as the lock icon.
        starImg[1].sprite = getlocksp;

        starImg[2].color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
	/// プレゼントを設定する
	/// </summary>
	public void SetPresent(string itemName)
    {
        GameObject gmObj = Instantiate(presentObj);
        gmObj.transform.SetParent(gameObject.transform, false);
        // The prefab must have a Text on its first grandchild along the first-child chain, or this
        // throws.
        gmObj.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = itemName;
    }

    /// <summary>
    /// クリックした時 
    /// </summary>
    public void OnClick()
	{
		// ボタンが有効でない場合はreturn
		if (!enabledButton)
		{
			// Both the delay flag and the release flag must be set before a stage can be entered.
			return;
		}

		// 開放済みのステージでないとクリックしても遷移しない。
		if (!isReleased)
		{
			return;
		}

		// The selection goes through a static field so it outlives the map scene when LoadGame
		// runs.
		MapStageController.selectedStageNo = stageNo; 	
		map.LoadGame();
	}
}
