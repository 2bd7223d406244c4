/*
 * Shows a help panel for a board gimmick. The panel starts hidden, and DispTutorial picks a sprite
 * and tint for the given square type, fills the text from GetMessage and opens the panel.
 * GetMessage uses Japanese text when the device language is Japanese and English text for any
 * other language.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// gimmickImages must hold at least seven sprites, since DispTutorial reads indexes 0 to 6.
/// </summary>
public class GimmickTutorial : MonoBehaviour {

    // ギミックの説明で使う画像
    public Sprite[] gimmickImages;

    // 説明パネル
    public GameObject tutorialPanel;

    // ギミック画像
    public Image img;

    // ギミック説明
    public Text txt;

	// Use this for initialization
	void Start () {

        // 説明パネルを非表示にしておく
        tutorialPanel.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 説明を表示する
    /// </summary>
    /// <param name="type">スクエアの種別</param>
    public void DispTutorial(DefaultSquare.SQUARE_TYPE type)
    {
        // スクエアに対応する説明文を表示する
        // Only the unbreakable stone is tinted, so every gimmick starts from white.
        img.color = Color.white;
        // A type with no case here keeps whatever sprite the image last showed, while its text
        // becomes empty.
        switch (type)
        {
            // 爆発して周囲を破壊するギミック
            case DefaultSquare.SQUARE_TYPE.DYNAMITE:
                // Sprite indexes do not follow the case order: DYNAMITE uses 6, and the two stones
                // use 0 and 1.
                img.sprite = gimmickImages[6];
                break;
            // 右左で交換されるギミック
            case DefaultSquare.SQUARE_TYPE.EXCHANGE:
                img.sprite = gimmickImages[5];
                break;
            // 下に落下するギミック
            case DefaultSquare.SQUARE_TYPE.FALL:
                img.sprite = gimmickImages[4];
                break;
            // 指定された方向に移動するギミック
            case DefaultSquare.SQUARE_TYPE.MOVE:
                img.sprite = gimmickImages[3];
                break;
            // ランダムに数が変化するギミック
            case DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE:
                img.sprite = gimmickImages[2];
                break;
            // 隣接を削除することで影響を受けるギミック
            case DefaultSquare.SQUARE_TYPE.STONE:
                img.sprite = gimmickImages[0];
                break;
            // This is the only case that tints img.color; it is reset to white above for the rest.
            case DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE:
                img.sprite = gimmickImages[1];
                img.color = new Color(255f, 255f, 0f, 255f);
                break;
        }
        txt.text = GetMessage(type);
        // Showing the panel last means it opens with image and text already set for this type.
        tutorialPanel.SetActive(true);
    }

    /// <summary>
    /// ギミックに対応する説明文を取得する
    /// </summary>
    /// <param name="type">スクエアの種別</param>
    /// <returns></returns>
    private string GetMessage(DefaultSquare.SQUARE_TYPE type)
    {
        // string.Empty is kept for any type without a case, so unlisted types show no text.
        string message = string.Empty;
        // Only Japanese selects the first set of texts; every other system language falls through
        // to the English set.
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            switch (type)
            {
                case DefaultSquare.SQUARE_TYPE.DYNAMITE:
                    // Line breaks in the Japanese texts wrap them for the panel; the English texts
                    // carry none.
                    message = "ダイナマイトの隣でパネルを\n消すと爆発して、\n周りのパネルが破壊されます。";
                    break;
                case DefaultSquare.SQUARE_TYPE.EXCHANGE:
                    message = "隣のパネルと交換されます。";
                    break;
                case DefaultSquare.SQUARE_TYPE.FALL:
                    message = "床にぶつかるか、他のパネルに\nぶつかるまで落ちます。";
                    break;
                case DefaultSquare.SQUARE_TYPE.MOVE:
                    message = "矢印の方向に動きます。";
                    break;
                case DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE:
                    message = "ランダムに別の色に変わります。";
                    break;
                case DefaultSquare.SQUARE_TYPE.STONE:
                    message = "隣り合うパネルを消すと、壊れます。";
                    break;
                case DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE:
                    message = "壊すことも動かすことも\nできません。";
                    break;
            }
        }
        else
        {
            // Both switches list the same seven types, so each listed gimmick has a text in either
            // language.
            switch (type)
            {
                case DefaultSquare.SQUARE_TYPE.DYNAMITE:
                    message = "When destroying it destroys the panels in all directions.";
                    break;
                case DefaultSquare.SQUARE_TYPE.EXCHANGE:
                    message = "It will be replaced with a panel set next to it.";
                    break;
                case DefaultSquare.SQUARE_TYPE.FALL:
                    message = "Fall until the bottom or hits another panel.";
                    break;
                case DefaultSquare.SQUARE_TYPE.MOVE:
                    message = "It moves in the direction shown.";
                    break;
                case DefaultSquare.SQUARE_TYPE.RANDOM_CHANGE:
                    message = "It will be another number randomly.";
                    break;
                case DefaultSquare.SQUARE_TYPE.STONE:
                    message = "When the adjacent panel is erased, the number decreases, and when it becomes 0 or less, it breaks.";
                    break;
                case DefaultSquare.SQUARE_TYPE.NOT_BREAK_STONE:
                    message = "It does not break and does not move.";
                    break;
            }
        }

        // Returns an empty string for unlisted types, never null.
        return message;
    }
}
