/*
 * Destroys the numbers on the eight squares around this obstacle when it breaks, then awards
 * points, plays the break animation and sound, and shakes the board a quarter second later through
 * a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ダイナマイトスクエアコントローラー
/// </summary>
public class DynamiteController : ObstacleController
{
	private void Awake()
	{
		seC = FindObjectOfType<SeController>();
	}

	/// <summary>
	/// 障害物を破壊
	/// </summary>
	public override void BreakObstacle()
	{
		SquareController[] scs = {
			gm.GetSquare(X + 1, Y),
			gm.GetSquare(X - 1, Y),
			gm.GetSquare(X, Y + 1),
			gm.GetSquare(X, Y - 1),
			gm.GetSquare(X + 1, Y + 1),
			gm.GetSquare(X + 1, Y - 1),
			gm.GetSquare(X - 1, Y + 1),
			gm.GetSquare(X - 1, Y - 1)
		};

		foreach (var sc in scs)
		{
			// Null lookups, squares without a number and non-NUMBER pieces are skipped, so only
			// ordinary numbers are destroyed.
			if (sc && sc.GetNumberController() && sc.GetNumberController().Type == NumberController.NUMBER_TYPE.NUMBER)
			{
				gm.DestroyNumber(sc.GetNumberController(), false);
			}
		}

		gm.GetPoint(obstacleBaseNum);
		GetComponent<Animator>().SetTrigger("Break");
		StartCoroutine(Shake());

		seC.PlayDynamiteSe();
	}

	/// <summary>
	/// シェイク
	/// </summary>
	/// <returns></returns>
	IEnumerator Shake()
	{
		yield return new WaitForSeconds(.25f);
		gm.ShakeBoard();
	}
}
