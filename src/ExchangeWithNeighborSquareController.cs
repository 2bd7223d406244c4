using UnityEngine;

public class ExchangeWithNeighborSquareController : SquareController
{
    /// <summary>
    /// ゲーム管理者
    /// </summary>
    private StageGameMaster gm;

    /// <summary>
    /// 交換される方のナンバーコントローラー
    /// </summary>
    private NumberController toNc;

    /// <summary>
    /// サウンドエフェクトコントローラー
    /// </summary>
    private SeController seC;

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        gm = FindObjectOfType<StageGameMaster>();
        seC = FindObjectOfType<SeController>();
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        // 交換スクエアに指定されたナンバーが存在している場合は、交換実行する。
        if (toNc && toNc.status == NumberController.NUMBER_STATUS.NONE)
        {
            ExchangeExecute();
        }

        // 交換スクエアへの移動が中止された場合は、ナンバーのステータスを戻しておく。
        if (numbercontroller && numbercontroller.status == NumberController.NUMBER_STATUS.MOVING && !numbercontroller.movingToSc)
        {
            numbercontroller.status = NumberController.NUMBER_STATUS.NONE;
        }
    }

    /// <summary>
    /// ナンバーエクスチェンジ
    /// </summary>
    /// <param name="nc">ナンバーコントローラー</param>
    /// <returns></returns>
    public bool ExchangeNumber(NumberController nc)
    {
        // 交換スクエアに格納されている&移動してきたナンバーが通常のナンバーであること
        if (!numbercontroller || numbercontroller.Type != NumberController.NUMBER_TYPE.NUMBER || nc.Type != NumberController.NUMBER_TYPE.NUMBER)
        {
            return false;   
        }

        // 移動中の場合は、移動中の状態を解除しておく。
        if (nc.status == NumberController.NUMBER_STATUS.MOVING)
        {
            // The arriving number is set idle so Update sees NONE and runs the exchange on a later
            // frame.
            nc.status = NumberController.NUMBER_STATUS.NONE;
        }

        toNc = nc;

        return true;
    }

    /// <summary>
    /// エクスチェンジ実行
    /// </summary>
    private void ExchangeExecute()
    {
        seC.PlayExchangeSe();
        // 移動状態を設定しておく。
        toNc.movingToSc = true;
        toNc.status = NumberController.NUMBER_STATUS.MOVING;
        numbercontroller.movingToSc = true;
        numbercontroller.status = NumberController.NUMBER_STATUS.MOVING;
        if (gm.turnStatus != GameMaster.TURN_STATUS.MOVEING_NUMBER)
        {
            gm.turnStatus = GameMaster.TURN_STATUS.MOVEING_NUMBER;
        }

        // The held number is moved to the arriving number's square first, then the arriving one is
        // set here.
        toNc.GetSquare().SetNumber(numbercontroller, false, false);
        SetNumber(toNc);

        // Clearing the target keeps Update from exchanging again on the next frame.
        toNc = null;
    }
}
