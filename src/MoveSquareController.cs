/*
 * Pushes a number that lands on this square one step in the square's arrow direction. SetDirect
 * fixes the direction and turns the arrow image. SetNumber marks an arriving number MOVING and
 * sets the turn to moving numbers. Update then finds the neighbour with GetDistination and, if it
 * is free and the path check passes, hands the number over through Move; otherwise it clears
 * MOVING.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 移動スクエアコントローラー
/// </summary>
public class MoveSquareController : SquareController
{

	/// <summary>
	/// ゲーム管理者
	/// </summary>
	private StageGameMaster gm;

	/// <summary>
	/// 移動先スクエア
	/// </summary>
	private SquareController dist;

	/// <summary>
	/// 移動方向矢印イメージ
	/// </summary>
	public Transform moveImage;

	/// <summary>
	/// 停止フラグ（移動できなかった時にtrue）
	/// </summary>
	private bool notMove;

	/// <summary>
	/// サウンドエフェクトコントローラー
	/// </summary>
	private SeController seC;

	/// <summary>
	/// 移動方向
	/// </summary>
	private DIRECT direct;
	/// <summary>
	/// Declared order matters: SetDirect matches its int argument to these values, so 0 is UP, 1
	/// DOWN, 2 LEFT and 3 RIGHT.
	/// </summary>
	public enum DIRECT
	{
		UP,
		DOWN,
		LEFT,
		RIGHT
	};

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		gm = FindObjectOfType<StageGameMaster>();
		seC = FindObjectOfType<SeController>();
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// 移動中の場合
		if (numbercontroller && numbercontroller.status == NumberController.NUMBER_STATUS.MOVING && !numbercontroller.movingToSc)
		{
			// 移動先取得
			dist = GetDistination();

			// 移動可否
			if (!numbercontroller.CheckPath(dist))
			{
				dist = null;
			}

			if (dist)
			{
				// 移動状態を停止しておく（移動済み）
				numbercontroller.movingToSc = true;
				Move(dist, numbercontroller);

				seC.PlayMoveSe();
            }
			else
			{
				// 動かない形に設定しておく。
				numbercontroller.status = NumberController.NUMBER_STATUS.NONE;
			}
		}
	}

	/// <summary>
	/// 移動方向の設定
	/// </summary>
	/// <param name="dir">移動方向（画面指定）</param>
	public void SetDirect(int dir)
	{
		// The arrow needs no turn for UP; DOWN turns it 180 degrees, LEFT 90 and RIGHT -90. Rotate
		// adds to the current rotation. An unmatched value leaves direct at its default, UP.
		switch (dir)
		{
			case (int)DIRECT.UP:
				direct = DIRECT.UP;
				break;
			case (int)DIRECT.DOWN:
				direct = DIRECT.DOWN;
				// 画像の回転
				moveImage.Rotate(0, 0, 180);
				break;
			case (int)DIRECT.LEFT:
				direct = DIRECT.LEFT;
				moveImage.Rotate(0, 0, 90);
				break;
			case (int)DIRECT.RIGHT:
				direct = DIRECT.RIGHT;
				moveImage.Rotate(0, 0, -90);
				break;
		}
	}

	/// <summary>
	/// 数字の設定
	/// </summary>
	/// <param name="fromCreateAll">指定したフィールドで設定するかどうか</param>
	/// <param name="changePos">ナンバーの位置を変更するかどうか</param>
	public override void SetNumber(NumberController num, bool fromCreateAll = false, bool changePos = true)
	{
		// ステージゲームマスターの存在確認
		if (!gm)
		{
			gm = FindObjectOfType<StageGameMaster>();
		}

		base.SetNumber(num, fromCreateAll, changePos);

		if (num && !fromCreateAll)
		{
			numbercontroller.status = NumberController.NUMBER_STATUS.MOVING;

			// 移動中へ状態をセット
			if(gm.turnStatus != GameMaster.TURN_STATUS.MOVEING_NUMBER)
			{
				gm.turnStatus = GameMaster.TURN_STATUS.MOVEING_NUMBER;
			}
		}
    }

	/// <summary>
	/// 移動先を取得する
	/// </summary>
	/// <returns>移動先のスクエアコントローラー</returns>
	public SquareController GetDistination()
	{
		SquareController dist = null;

		// Only the one adjacent square is looked at; for example, RIGHT from (2, 3) gives (3, 3).
		switch (direct)
		{
			case DIRECT.UP:
				dist = gm.GetSquare(X, Y + 1);
				break;
			case DIRECT.DOWN:
				dist = gm.GetSquare(X, Y - 1);
				break;
			case DIRECT.RIGHT:
				dist = gm.GetSquare(X + 1, Y);
				break;
			case DIRECT.LEFT:
				dist = gm.GetSquare(X - 1, Y);
				break;
		}

		// An occupied neighbour counts as no destination, so the number stops rather than pushing
		// it.
		if (dist && dist.GetNumberController())
		{
			return null;
		}

		return dist;
	}

	/// <summary>
	/// ナンバーの移動
	/// </summary>
	/// <param name="distination">移動先</param>
	/// <param name="num">移動する数字のナンバーコントローラー</param>
	private void Move(SquareController distination, NumberController num)
	{
		num.status = NumberController.NUMBER_STATUS.MOVING;
		// Clearing this square before the destination takes the number keeps it owned by one
		// square at a time.
		SetNumber(null);
		distination.SetNumber(num, false, false);

		// 移動中へ状態をセット
		if(gm.turnStatus != GameMaster.TURN_STATUS.MOVEING_NUMBER)
        {
			gm.turnStatus = GameMaster.TURN_STATUS.MOVEING_NUMBER;
		}

		num.SetMovePath(distination);
	}
}
