/*
 * Gives an ordinary number that moves onto this square a new random value different from its
 * current one, shown after a short animation delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ランダムチェンジスクエアコントローラー
/// </summary>
public class RandomChangeSquareController : SquareController
{
	/// <summary>
	/// サウンドエフェクトコントローラー
	/// </summary>
	private SeController seC;
	
	/// <summary>
	/// 作成直後に初期化する。
	/// </summary>
	void Awake()
	{
		seC = FindObjectOfType<SeController>();
	}

	public override void SetNumber(NumberController num, bool fromCreateAll = false, bool move = true)
	{
		// 通常のナンバーが移動してきた場合
		if (num && !fromCreateAll && num.Type == NumberController.NUMBER_TYPE.NUMBER)
		{
			// ステージ作成オブジェクトを取得しておく。
			StageGameMaster gm = FindObjectOfType<StageGameMaster>();
			
			// ランダムな数字を取得
			int setNum = gm.GetSetNum();

			// 違う値になるまでループする。
			while (setNum == num.GetNumber())
			{
                setNum = gm.GetSetNum();
			}

			// チェンジアニメーション
			StartCoroutine(ChangeAnim(num, setNum));
			// CHANGING holds the number until ChangeAnim sets it back to NONE about 0.7 seconds
			// later.
			num.status = NumberController.NUMBER_STATUS.CHANGING;
		}

		base.SetNumber(num, fromCreateAll, move);
	}

	/// <summary>
	/// チェンジアニメーション
	/// </summary>
	/// <param name="num">対象ナンバー</param>
	/// <param name="changeNum">チェンジ後のナンバー</param>
	/// <returns>遅延</returns>
	IEnumerator ChangeAnim(NumberController num, int changeNum)
	{
		// The new value is applied only after 0.3 seconds, together with the change animation and
		// sound. The status is released 0.4 seconds after that.
		yield return new WaitForSeconds(.3f);
		num.SetNumber(changeNum);
		num.GetComponent<Animator>().SetTrigger("Change");

		seC.PlayChangeSe();

		yield return new WaitForSeconds(.4f);
		num.status = NumberController.NUMBER_STATUS.NONE;
	}

}
