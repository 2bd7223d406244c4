using UnityEngine;
using DG.Tweening;

/// <summary>
/// ステージクリア時のエフェクトを制御するコントローラー
/// </summary>
public class StageClearEffect : MonoBehaviour
{
    /// <summary>
    /// ステージクリア時のターンボーナスを演出するアニメーター
    /// </summary>
    public Animator anim;

    /// <summary>
    /// ステージクリア時に表示する星の数
    /// </summary>
    public int starCount;

    /// <summary>
    /// ステージクリア時表示する星
    /// </summary>
    public GameObject[] stars;

    /// <summary>
    /// フィニッシュパネル
    /// </summary>
    public GameObject finishPanel;

    /// <summary>
    /// 花火パーティクル
    /// </summary>
    public GameObject FireworksParticle;

    /// <summary>
    /// クリアアニメーションを再生する
    /// </summary>
    private void ClearPlayAnim()
    {
        FindObjectOfType<StageGameMaster>().PlayLeftTurnBonus(anim);

        // Five fireworks start at y = -5, x spread over -4 to 4, and are rotated 90 degrees.
        for(int i = 0; i < 5; i++)
        {
            GameObject fireworks = Instantiate(FireworksParticle, new Vector2(Random.Range(-4f, 4f), -5f), Quaternion.Euler(0, 0, 90));
            fireworks.transform.SetParent(this.transform);
        }
    }

    /// <summary>
    /// 星を表示する
    /// </summary>
    private void DispStar()
    {
        // 星の数だけ表示する。
        for(int i = 1; i <= starCount; i++)
        {
            // starCount is 1-based against a 0-based array: 3 stars turns on stars[0] to stars[2],
            // and 0 shows none.
            stars[i - 1].SetActive(true);
        }
    }
}
