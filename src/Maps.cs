/*
 * Plain data types describing maps, their stages, each stage's clear conditions and its preset
 * board squares. A Map holds its stages and picks a display name at construction. Stage is an
 * empty base type; NormalMapStage adds the conditions and an optional reward item id.
 */
using UnityEngine;


public class Map
{
	public string mapId;
	public string mapSceneName;
	public string mapName;
	public Stage[] stages;			//そのマップに入るクリア情報(通常集結ステージ)

	/// <summary>
	/// Japanese systems get mapName_jp; every other system language gets mapName_en.
	/// </summary>
	public Map(string id, string sceneName, string mapName_jp, string mapName_en, Stage[] stages)
	{
		this.mapId = id;
		this.mapSceneName = sceneName;

		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			this.mapName = mapName_jp;
		}
		else
		{
			this.mapName = mapName_en;
		}
		this.stages = stages;
	}
}

//これ自体はInstanceにしない
public class Stage
{
}

/// <summary>
/// Clear rules for one stage: clear type, turn limit, star thresholds, starting board, four
/// colour/amount combo pairs and the combo line rate.
/// </summary>
public class Conditions
{
	public CLEAR_TYPE type;	//クリアタイプ
	public int value;			//クリアに必要な値
	public int subValue;		//使わない可能性高い
	public int[] starPoints;	//星を１，２，３つける条件値
	public DefaultSquare[] defaultSquares;  //基本盤面
	public int turnLimit;   //制限ターン

	//コンボ条件
	public int normacolorA;
	public int normavalueA;
	public int normacolorB;
	public int normavalueB;
	public int normacolorC;
	public int normavalueC;
	public int normacolorD;
	public int normavalueD;
	public float group3Rate;	//コンボラインの生成割合

	//stageの情報が入ったClear条件を保持、生成
	public Conditions(CLEAR_TYPE type, int turnLimit, int[] starPoints, DefaultSquare[] squares, 
		int normacolorA = 1, int normavalueA = 1,
		int normacolorB = 1, int normavalueB = 0,
		int normacolorC = 1, int normavalueC = 0,
		int normacolorD = 1, int normavalueD = 0,
		float group3Rate = 0.5f)
	{
		// value and subValue are not assigned here, so they keep 0.
		this.type = type;
		this.starPoints = starPoints;
		this.turnLimit = turnLimit;
		this.defaultSquares = squares;
		this.normacolorA = normacolorA;
		this.normavalueA = normavalueA;
		this.normacolorB = normacolorB;
		this.normavalueB = normavalueB;
		this.normacolorC = normacolorC;
		this.normavalueC = normavalueC;
		this.normacolorD = normacolorD;
		this.normavalueD = normavalueD;
		this.group3Rate = group3Rate;
	}

	void MakeDefaultSquares()
	{

	}

	public enum CLEAR_TYPE
	{
		LEVEL,      //累計Point over checkPoint
		STONE_BREAK,//Break Stone //Stage 1
		MAKE_NUMBER,//Exsistence　Need Spawn Group2
		COMBO,      //Need Line Stage 3
		CROSS,      //Need Point of Cross Line
		TARGET,		//Need target set on the Stage
		DELETE_COUNT,   //Need Delete Count over 20
		
	}
}

/// <summary>
/// One preset board cell at X, Y; value defaults to 0 and isTarget to false.
/// </summary>
public class DefaultSquare
{
	public int X;
	public int Y;
	public int value;
	public SQUARE_TYPE type;
	public bool isTarget;

	public DefaultSquare(int X, int Y, SQUARE_TYPE type, int value = 0, bool isTarget = false)
	{
		this.X = X;
		this.Y = Y;
		this.type = type;
		this.value = value;
		this.isTarget = isTarget;
	}

	public enum SQUARE_TYPE
	{
		NORMAL_NUMBER,
		STONE,
		NOT_BREAK_STONE,	//stage 1
		RANDOM_CHANGE,		//stage2
		MOVE,				//stage3
		FALL,				//stage4
		EXCHANGE,			//stage5
		DYNAMITE,			//stage6
	}
}

public class NormalMapStage : Stage
{
	public Conditions conditions;
	public int rewardItemId;
	/// <summary>
	/// The default of -1 is what MapStageController reads as "no reward item".
	/// </summary>
	public NormalMapStage(Conditions conditions, int rewardItemId = -1)
	{
		this.conditions = conditions;
		this.rewardItemId = rewardItemId;
	}
}
