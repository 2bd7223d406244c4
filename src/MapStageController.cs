/*
 * Builds the stage-select map for the map named by the static mapId, or for the first map when
 * that id is unset or unknown. Saved progress is read from the "MapStageClear" PlayerPrefs JSON
 * and decides which stages are cleared, which one is next and which are locked. Nodes are placed
 * into a chain of map prefabs, and the cat character is put on the next playable node. Choosing a
 * stage saves it as this map's current stage before the map's scene loads. The static fields carry
 * this state between scenes and are also read and changed by other screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MapStageController : MonoBehaviour
{
	/// <summary>
	/// Static, so it survives scene loads; MakeMap overwrites it with the first map's id when no
	/// map matches.
	/// </summary>
	public static string mapId = null;	//Mapsから飛んできたときには、どのMapに飛べばいいかわからない( ゜д゜)
	/// <summary>
	/// Must be set before LoadGame, because SaveStageNowNo stores it; NextStage increments it.
	/// </summary>
	public static int selectedStageNo;	//セレクトされたステージ番号
	/// <summary>
	/// Written by MakeMap; NextStage compares against it to hide itself on the last stage.
	/// </summary>
	public static int stageLength;
	Map map;
	public Transform contents;
	public ScrollRect scroll;
	public Sprite[] nodeSprites;
	List<GameObject> stageNodes = new List<GameObject>();

	CoinMaster cm = null;
	int totalcoinCount;
	public Text TotalCoinText;
	public Text totalStarCountText;
	public Text getStarCountText;

	//ネコキャラ写真v
	public GameObject character;
	/// <summary>
	/// When true, the cat starts on the previous node and jumps to the next playable one; it is
	/// cleared after one use.
	/// </summary>
	public static bool playCharacterAnime;
	/// <summary>
	/// Local offset of the cat inside the node it is parented to.
	/// </summary>
	Vector2 nekoLocalPos = new Vector2(33f, 18f);

	//Item獲得時の描画
	public static Item gettingRewardItem;
	public GameObject getRewardPanel;

	public Anima2D.SpriteMeshInstance[] spriteMeshs;

	/// <summary>
	/// MakeMap must run before SetCharacter and the reward panel, because it creates the nodes the
	/// cat is parented to.
	/// </summary>
	void Start()
	{
		cm = FindObjectOfType<CoinMaster>();
		totalcoinCount = cm.GetCoinCount();
		TotalCoinText.text = totalcoinCount.ToString();

		MakeMap();  //マップを構成する

		if(gettingRewardItem != null)
		{
			DispGetRewardPanel();
			gettingRewardItem = null;
		}
		else
		{
			getRewardPanel.SetActive(false);
		}

		SetCharacter();
	}

	void Update()
	{
	}

	/// <summary>
	/// The design number is formatted with two digits, so 3 loads "Animation/03/face" and so on;
	/// spriteMeshs needs at least four entries, in the order face, body, armL, armR.
	/// </summary>
	void SetCharacter()
	{
		int designNo = PlayerPrefs.GetInt("NumberDesign", 0);
		spriteMeshs[0].spriteMesh = Resources.Load<Anima2D.SpriteMesh>("Animation/" + designNo.ToString("00") + "/face");
		spriteMeshs[1].spriteMesh = Resources.Load<Anima2D.SpriteMesh>("Animation/" + designNo.ToString("00") + "/body");
		spriteMeshs[2].spriteMesh = Resources.Load<Anima2D.SpriteMesh>("Animation/" + designNo.ToString("00") + "/armL");
		spriteMeshs[3].spriteMesh = Resources.Load<Anima2D.SpriteMesh>("Animation/" + designNo.ToString("00") + "/armR");
	}

	void DispGetRewardPanel()
	{
		getRewardPanel.SetActive(true);
		GameObject panel = getRewardPanel.transform.GetChild(0).Find("ItemName").gameObject;
		panel.GetComponent<Text>().text = gettingRewardItem.itemName;
	}

	void MakeMap()
	{
		MapList mapList = new MapList();
		// Array.Find returns null when no map has this id, which triggers the fallback below.
		map = Array.Find(mapList.maps, c => c.mapId == mapId);
		if(map == null)
		{
			map = mapList.maps[0];
			mapId = mapList.maps[0].mapId;
		}
		stageLength = map.stages.Length;
		//ボタンを押したマップのデータを持たせたマップを2D情報で作る
		SetStageButtons(map);	//MapのStagesの情報から描画の類をする
	}

	/// <summary>
	/// Loads the saved list or starts an empty one, updates or adds the entry for this map, then
	/// writes the whole list back as JSON.
	/// </summary>
	void SaveStageNowNo()
	{
		MapStageClearList list = LoadStageClearList();
		if (list == null)
		{
			list = new MapStageClearList();
		}
		MapStageClear stageClear = list.mapStageClear.Find(c => c.mapStageId == map.mapId);
		if (list.mapStageClear.Count == 0 || stageClear == null)
		{
			MapStageClear stageClear_n = new MapStageClear(map.mapId, -1, selectedStageNo);
			list.mapStageClear.Add(stageClear_n);
		}
		else
		{
			stageClear.nowNo = selectedStageNo;
		}

		var json = JsonUtility.ToJson(list);
		PlayerPrefs.SetString("MapStageClear", json);
	}

	public void LoadGame()
	{
		SaveStageNowNo();

		StartLoading();
	}

	void StartLoading()
	{
		StartCoroutine(Loading());
	}

	/// <summary>
	/// Scene activation is held back for half a second so the loading canvas is visible; the final
	/// yield waits until loading finishes.
	/// </summary>
	IEnumerator Loading()
	{
		var async = SceneManager.LoadSceneAsync(map.mapSceneName);

		var loading = Instantiate(Resources.Load<GameObject>("LoadingCanvas"));

		async.allowSceneActivation = false;

		yield return new WaitForSeconds(0.5f);

		async.allowSceneActivation = true;

		yield return async;
	}

	/// <summary>
	/// Each map prefab has slots StagePos_0, StagePos_1 and so on. When slot Y is missing, a new
	/// Map prefab is appended and Y restarts at 0, while N keeps counting stages across all
	/// prefabs.
	/// </summary>
	void SetStageButtons(Map map)
	{//mapPrefabをresourcesから指定して目的データから情報入力

		// This loading canvas covers the build and is destroyed at the end of this method.
		var loading = Instantiate(Resources.Load<GameObject>("LoadingCanvas"));
		this.map = map;
		MapStageClear stageClear = GetClearNo();//マップ構造体から現在のクリアを呼ぶ
		int clearNo = -1;
		if (stageClear != null)
			clearNo = stageClear.clearNo;

		int Y = 0;	//Nodeの生成位置
		int N = 0;	//ノード番号記録ようのカウント
		int mapNo = 0;	//新たなMapを生成するごとに次のマップリソースへ参照をかえるために桁を数えている
		int maxStar = 0;
		int getStar = 0;
		Transform found;
		GameObject node;
		StageNode nodeScript;
		Sprite[] sprites = Resources.LoadAll<Sprite>("MapStage/" + map.mapId + "/MapSprites/loopmap");

		GameObject mapObj = Instantiate(Resources.Load<GameObject>("MapStage/" + map.mapId + "/StartMap"));
		mapObj.transform.SetParent(contents, false);

		GameObject nekoParent = null;

		foreach (Stage s in map.stages)
		{
			found = mapObj.transform.Find("MapPositions").Find("StagePos_" + Y);


			if (found == null)
			{
				mapObj = Instantiate(Resources.Load<GameObject>("MapStage/" + map.mapId + "/Map"));
				mapObj.transform.SetParent(contents, false);

				mapNo++;
				// mapNo is incremented first, so with 3 loop sprites the appended maps use sprites
				// 1, 2, 0, 1 and so on.
				mapObj.transform.Find("MapImage").GetComponent<Image>().sprite = sprites[mapNo % sprites.Length];

				Y = 0;
				found = mapObj.transform.Find("MapPositions").Find("StagePos_" + Y);
			}

			//NodeをCanvasが生成したマップにセットする
			node = Instantiate(Resources.Load<GameObject>("MapStage/" + map.mapId + "/StageNode"));
			node.transform.SetParent(found, false);

			nodeScript = node.GetComponent<StageNode>();

			// With clearNo 2, stages 0 to 2 are cleared, stage 3 is the next playable one and
			// stage 4 onward are locked; each released stage adds 3 to maxStar.
			if(N <= clearNo)
			{
				nodeScript.isReleased = true;
				maxStar += 3;
				if (stageClear.GetStar(N) != null)
				{
					getStar += stageClear.GetStar(N).starCount;
					nodeScript.SetStar(stageClear.GetStar(N).starCount);
				}
				else
					nodeScript.SetStar(0);
				nodeScript.SetStageNo(N, nodeSprites[0]);
			}
			else if (N == clearNo + 1)
			{
				nodeScript.isReleased = true;
				maxStar += 3;
				nodeScript.SetStar(0);
				nodeScript.SetStageNo(N, nodeSprites[1]);
				// The cat becomes a child of the current node, but nekoParent records the previous
				// node so the cat can later be moved there and jump back.
				if (playCharacterAnime)
				{
					character.transform.SetParent(nodeScript.transform);
					nekoParent = stageNodes[stageNodes.Count - 1];
					playCharacterAnime = false;
				}
				else
				{
					character.transform.SetParent(nodeScript.transform);
					character.transform.localPosition = nekoLocalPos;
				}

				NormalMapStage temp = (NormalMapStage)s;
				// A rewardItemId below 0 means the stage has no reward item; otherwise the node
				// shows the item's name.
				if (temp.rewardItemId >= 0)
				{
					ItemMaster master = FindObjectOfType<ItemMaster>();
					nodeScript.SetPresent(master.GetItem(temp.rewardItemId).itemName);
				}
			}
			else
			{
				nodeScript.isReleased = false;
				nodeScript.SetStageNo(N, nodeSprites[2]);
				nodeScript.Setlock();

				NormalMapStage temp = (NormalMapStage)s;
				if (temp.rewardItemId >= 0)
				{
					ItemMaster master = FindObjectOfType<ItemMaster>();
					nodeScript.SetPresent(master.GetItem(temp.rewardItemId).itemName);
				}
			}
				stageNodes.Add(node);

			Y++;
			N++;
		}

		// Y is now the first unused slot in the last prefab; its road image and every later one
		// are removed until a lookup finds none.
		found = mapObj.transform.Find("MapPositions").Find("StagePos_" + Y);

		//最後のマップの途中で終了することになってでていなかった道を隠す
		if (found)
		{
			while (true)
			{
				Transform nonRoad = mapObj.transform.Find("RoadImages").Find("RoadImage_" + Y);

				if (nonRoad)
				{
					Destroy(nonRoad.gameObject);
					Y++;
				}
				else
				{
					break;
				}
			}
		}

		//最後のマップ生成後MapImageをEndに変更する
		Image endMapImage = mapObj.transform.Find("MapImage").GetComponent<Image>();
		RectTransform rect = mapObj.transform.Find("MapImage").GetComponent<RectTransform>();
		endMapImage.sprite = Resources.Load<Sprite>("MapStage/" + map.mapId + "/EndMapSprite");
		//Pos調整
		rect.pivot = new Vector2(0.5f, 1f);
		rect.anchoredPosition = Vector2.zero;
		rect.anchorMax = new Vector2(0.5f, 1f);
		rect.anchorMin = new Vector2(0.5f, 1f);
		//Posから逆算してなんとなくやってみる

		scroll.verticalNormalizedPosition = (float)clearNo / stageNodes.Count;

		totalStarCountText.text = maxStar.ToString();
		getStarCountText.text = getStar.ToString();

		//インスタンスを猫に移すと、猫のアニメーションリセット？
		if(nekoParent)
		{
			StartCoroutine(CharacterJump()) ;
			character.transform.position = nekoParent.transform.position; 
		}

		Destroy(loading);
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the cat makes 1 to 3 jumps of height 30
	/// over 1 second, and the Animator on its first child is triggered in parallel.
	/// </summary>
	IEnumerator CharacterJump()
	{
		yield return new WaitForSeconds(0.5f);
		character.transform.DOLocalJump(nekoLocalPos, 30f, UnityEngine.Random.Range(1, 4), 1f, false);
		character.transform.GetChild(0).GetComponent<Animator>().SetTrigger("Jump");
	}

	/// <summary>
	/// Returns null when nothing is saved or when this map has no entry, which SetStageButtons
	/// treats as clearNo -1.
	/// </summary>
	MapStageClear GetClearNo()
	{
		MapStageClearList list = LoadStageClearList();
		if (list != null)
		{
			return list.mapStageClear.Find(c => c.mapStageId == map.mapId);
		}
		return null;
	}

	/// <summary>
	/// An absent key reads as an empty string, so the method returns null instead of parsing.
	/// </summary>
	MapStageClearList LoadStageClearList()
	{
		MapStageClearList list = null;
		string jsonstr = PlayerPrefs.GetString("MapStageClear", string.Empty);
		if (jsonstr != string.Empty)
		{
			list = JsonUtility.FromJson<MapStageClearList>(jsonstr);
		}

		return list;
	}
}
