/*
 * Serializable snapshot of a game in progress, stored with JsonUtility. Save holds the scene,
 * score, counters and map selection. Board pieces are stored as SaveNumber entries and reserve
 * groups as SaveNumberGroup entries. SaveGroup keeps the list of saves, which InitializeMaster
 * reads from the newest end.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Save {
	[SerializeField]
	public string sceneName;
	public int colCount;
	public int mode;
	public int score;
	public int comboCount;
	public bool isHighScore;
	[SerializeField]
	public Norma[] normas;
	public int deleteCount;
	public int levelUpCountDown;
	public int level;
	public int salvationCountDown;
	/// <summary>
	/// The initialized arrays give a new Save fixed lengths; JsonUtility overwrites them with the
	/// stored arrays when it loads.
	/// </summary>
	public int[] RandomiseColor =new int[6];
	public float playTime;
	public int crossCount;
	public int allEraseCount;
	public int[] deleteCounts = new int[4];
	public List<SaveNumber> numbersInBoard = new List<SaveNumber> ();
	[SerializeField]
	public SaveNumberGroup[] numbersInReserveSc = new SaveNumberGroup[3];
	public int starcount;
	public int turnCount;

	public int coin;
	public int selectedStageNo;
	public string selectedMapId;
	public int hitpoint;
}
[System.Serializable]
public class SaveNumberGroup{
	public int X;
	public float rotate;
	public SaveNumber[] numbers = new SaveNumber[2];

	public SaveNumberGroup(int x, float rotate,SaveNumber[] numbers){
		this.X = x;
		this.rotate = rotate;
		this.numbers = numbers;
	}
}
[System.Serializable]
public class SaveNumber {
	public int X;
	public int Y;
	public int number;
	/// <summary>
	/// JsonUtility stores the enum as its integer value, so NUMBER, OBSTACLE or DYNAMITE survives
	/// the round trip.
	/// </summary>
	public NumberController.NUMBER_TYPE Type;
	public bool isTarget;

	public SaveNumber(int x, int y, int n, NumberController.NUMBER_TYPE t, bool it){
		this.X = x;
		this.Y = y;
		this.number = n;
		this.Type = t;
		this.isTarget = it;
	}
}
[System.Serializable]
public class SaveGroup{
	[SerializeField]
	public List<Save> saves = new List<Save>();
}
