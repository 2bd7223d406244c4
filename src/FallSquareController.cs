/*
 * Makes a number that lands on this square drop straight down to the lowest free square beneath
 * it. SetNumber marks an arriving number MOVING and sets the turn to moving numbers. Update then
 * picks the number up, finds the target with GetDistination and checks the path. It hands the
 * number over through Move, or clears MOVING when the number cannot go.
 */
using UnityEngine;

/// <summary>
/// 落下スクエアのコントローラー
/// </summary>
public class FallSquareController : SquareController
{

    /// <summary>
    /// ゲーム管理者
    /// </summary>
    private StageGameMaster gm;

    /// <summary>
    /// 落下先
    /// </summary>
    private SquareController dist;

    /// <summary>
    /// 矢印イメージスプライト
    /// </summary>
    public Transform moveImage;

    /// <summary>
    /// 進めなかった場合の判定
    /// </summary>
    private bool notMove;

    /// <summary>
    /// サウンドエフェクトコントローラー
    /// </summary>
    private SeController seC;

    /// <summary>
    /// エアウェイク
    /// </summary>
    private void Awake()
    {
        gm = FindObjectOfType<StageGameMaster>();
        seC = FindObjectOfType<SeController>();
    }

    /// <summary>
    /// フレーム更新
    /// </summary>
    private void Update()
    {
        // 移動中の場合
        if (numbercontroller && numbercontroller.status == NumberController.NUMBER_STATUS.MOVING && !numbercontroller.movingToSc)
        {

            // 移動先取得
            dist = GetDistination();

            // パス確認
            if (!numbercontroller.CheckPath(dist))
            {
                // A blocked path is treated the same as having no destination, so the number stops
                // here.
                dist = null;
            }

            // 移動可能な場合
            if (dist)
            {
                // 移動状態を停止しておく（移動済み）
                numbercontroller.movingToSc = true;
                // movingToSc is set first so later frames skip this number while it travels.
                Move(dist, numbercontroller);
                
                seC.PlayFallSe();
            }
            else
            {
                // 動かない形に設定しておく。
                numbercontroller.status = NumberController.NUMBER_STATUS.NONE;
            }
        }
    }



    /// <summary>
    /// ナンバーをセットする。
    /// </summary>
    /// <param name="num">ナンバーコントローラー</param>
    public override void SetNumber(NumberController num, bool fromCreateAll = false, bool changePos = true)
	{
		if(!gm)
		{
			gm = FindObjectOfType<StageGameMaster>();
		}

		base.SetNumber(num, fromCreateAll, changePos);
		
		// 移動中に設定
		if (num && !fromCreateAll)
		{
			// Bulk board creation (fromCreateAll) skips this, so initial placement does not start
			// a fall.
			numbercontroller.status = NumberController.NUMBER_STATUS.MOVING;
			if (gm.turnStatus != GameMaster.TURN_STATUS.MOVEING_NUMBER)
			{
				gm.turnStatus = GameMaster.TURN_STATUS.MOVEING_NUMBER;
			}
		}
	}

    /// <summary>
    /// 移動先を取得する(下方向のみ)
    /// </summary>
    /// <returns></returns>
    public SquareController GetDistination()
    {
        SquareController dist = null;
        // 下方向に移動する。
        for (int y = this.Y - 1; y >= 0; y--)
        {
            // Scans from the row just below down to row 0 and stops at the first occupied square.
            // For example, from Y = 4 with rows 3 and 2 empty and row 1 occupied, the result is
            // row 2. If row 3 is occupied, the result is null.
            if (gm.GetSquare(X, y).GetNumberController())
            {
                break;
            }

            dist = gm.GetSquare(X, y);
        }

        return dist;
    }

    /// <summary>
    /// ナンバーの移動
    /// </summary>
    /// <param name="distination">落下先</param>
    /// <param name="num">ナンバー</param>
    private void Move(SquareController distination, NumberController num)
    {
        // ナンバーを移動中に変更しておく
        num.status = NumberController.NUMBER_STATUS.MOVING;

        // 以前の場所からナンバーを削除
        SetNumber(null);

        // ナンバー移動（移動先もの）
        distination.SetNumber(num, false, false);
		
		// 移動中に設定
        if (gm.turnStatus != GameMaster.TURN_STATUS.MOVEING_NUMBER)
        {
            // By now the number has left this square and belongs to the destination; SetMovePath
            // below then starts its visible move.
            gm.turnStatus = GameMaster.TURN_STATUS.MOVEING_NUMBER;
        }

		// ナンバー移動
        num.SetMovePath(distination);
    }
}
