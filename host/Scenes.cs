// The start, a stand-in for the Unity player: builds each scene's objects in code, with the components,
// field links, button clicks and animation events that the game's scripts look up.
using UnityEngine;
using UnityEngine.UI;
using Anima2D;
using static Prefabs;

/// <summary>
/// Each builder makes a fresh scene's objects and is registered with EngineHost under the scene
/// name that LoadScene, LoadBtn and the scripts use.
/// </summary>
static class Scenes
{
	// The endless game's scene, opened by the title's second button; GameMaster saves it by this name.
	public const string Endless = "main";
	/// <summary>
	/// Static across scene loads: a second load of init skips the objects it has already marked
	/// DontDestroyOnLoad, so there is never a second SeController or NumberDesignMaster.
	/// </summary>
	static bool kept;

	public static void AddAll()
	{
		EngineHost.AddScene("init", Init);
		EngineHost.AddScene("title", Title);
		EngineHost.AddScene("map", Map);
		// stageMain and the endless scene share one builder; the flag picks StageGameMaster and
		// the stage-only UI, or plain GameMaster.
		EngineHost.AddScene("stageMain", () => Play(true));
		EngineHost.AddScene(Endless, () => Play(false));
	}

	public static void MakeStageScene()
	{
		// The makestage scene has just a camera and MakeStage; Program runs it for a single frame.
		Cam();
		Obj("MakeStage").AddComponent<MakeStage>();
	}

	static void Cam()
	{
		var g = Obj("Main Camera");
		// The tag lets Camera.main find it, and the host turns world points into pointer positions
		// through Camera.main.
		g.tag = "MainCamera";
		g.transform.position = new Vector3(0f, 0f, -10f);
		// An orthographic size of 5 makes the view 10 world units tall, enough for the board at y
		// 0.5 and the slots at y -3.5.
		g.AddComponent<Camera>().orthographicSize = 5f;
	}

	static void Controllers(RefreshController rc)
	{
		// rc is null in init and map, which have no confirm dialog.
		Obj("MainController").AddComponent<MainController>().rc = rc;
		Obj("GAManager").AddComponent<GAManager>();
	}

	// The confirm dialog that the back key opens: yes runs its event, no closes it.
	static RefreshController Dialog(GameObject ui)
	{
		// The dialog starts hidden and carries its own click sound.
		var d = Obj("RefreshDialog", ui, false);
		Audio(d, "click");
		var rc = d.AddComponent<RefreshController>();
		rc.txt = Txt(d, "Message");
		// Yes calls RefreshExecute and No calls Close on the same RefreshController.
		Btn(d, "YesButton", "Yes", rc, "RefreshExecute");
		Btn(d, "NoButton", "No", rc, "Close");
		return rc;
	}

	static void Init()
	{
		Cam();
		Obj("InitializeMaster").AddComponent<InitializeMaster>();
		Obj("ItemMaster").AddComponent<ItemMaster>();
		Obj("CoinMaster").AddComponent<CoinMaster>();
		var bgm = Obj("BgmController");
		Audio(bgm, "bgm").loop = true;
		bgm.AddComponent<BgmController>();
		var ad = Obj("GoogleMobileAdManager").AddComponent<GoogleMobileAdManager>();
		ad.ApplicationAndroidId = ad.ApplicationIosId = "host-app";
		ad.BannerAndroidAdId = ad.BannerIosAdId = ad.BannerOtherAdId = "host-banner";
		ad.InterstitialAndroidAdId = ad.InterstitialIosAdId = ad.InterstitialOtherAdId = "host-interstitial";
		ad.MovieRewardAndroidAdId = ad.MovieRewardIosAdId = "host-reward";
		Controllers(null);
		// Sound effects and the number design are found by scripts in every later scene: made once, kept.
		if (!kept)
		{
			kept = true;
			var se = Obj("SeController");
			Audio(se, "se");
			// The SeController's empty clip fields each get a placeholder named after the field.
			Clips(se.AddComponent<SeController>());
			Object.DontDestroyOnLoad(se);
			Object.DontDestroyOnLoad(Obj("NumberDesignMaster").AddComponent<NumberDesignMaster>());
		}
	}

	static void Title()
	{
		Cam();
		var ui = Obj("Canvas");
		LoadBtn(ui, "MapButton", "Stages", "map");
		LoadBtn(ui, "EndlessButton", "Endless", Endless);
		var dd = Obj("ColCountDropdown", ui);
		dd.AddComponent<Dropdown>();
		Audio(dd, "click");
		// The dropdown has its own click sound and a ColCountController on the same object.
		dd.AddComponent<ColCountController>();
		Controllers(Dialog(ui));
	}

	static void Map()
	{
		Cam();
		var ui = Obj("Canvas");
		var ms = Obj("MapStageController").AddComponent<MapStageController>();
		ms.TotalCoinText = Txt(ui, "CoinText");
		ms.totalStarCountText = Txt(ui, "StarTotalText");
		ms.getStarCountText = Txt(ui, "StarCountText");
		ms.scroll = Obj("Scroll", ui).AddComponent<ScrollRect>();
		// Contents hangs under the ScrollRect's object, and the character under Contents, so the
		// character moves with the scrolled map.
		ms.contents = Obj("Contents", ms.scroll).transform;
		ms.nodeSprites = Sps("node_cleared", "node_open", "node_locked");
		ms.character = Obj("Character", ms.contents);
		var neko = Obj("Neko", ms.character);
		neko.AddComponent<Animator>().AddTriggerEvent("Jump", 0.1f, "Jump");
		Clips(neko.AddComponent<NekoAnim>());
		string[] parts = { "face", "body", "armL", "armR" };
		ms.spriteMeshs = new SpriteMeshInstance[4];
		// The four parts follow the same order as the Animation/NN part resources registered in
		// Prefabs.
		for (int i = 0; i < 4; i++) ms.spriteMeshs[i] = Obj(parts[i], neko).AddComponent<SpriteMeshInstance>();
		ms.getRewardPanel = Obj("RewardPanel", ui);
		var win = Obj("Window", ms.getRewardPanel);
		Txt(win, "Title", "New design!");
		Txt(win, "ItemName");
		// OK hides the reward panel by calling SetActive with "false".
		Btn(win, "CloseButton", "OK", ms.getRewardPanel, "SetActive", "false");
		LoadBtn(ui, "BackButton", "Title", "title");
		Controllers(null);
	}

	// stageMain (stage = true, StageGameMaster) and the endless scene (GameMaster): board, prefabs and UI.
	static void Play(bool stage)
	{
		Cam();
		var gmObj = Obj("GameMaster");
		// The GimmickTutorial exists only on stages; gt is used only after the endless branch has
		// returned.
		var gt = stage ? gmObj.AddComponent<GimmickTutorial>() : null;
		GameMaster gm = stage ? gmObj.AddComponent<StageGameMaster>() : gmObj.AddComponent<GameMaster>();
		Audio(gmObj, "bonus_count");
		gm.square = Square;
		gm.number = Number;
		gm.numberGroup = NumberGroup;
		gm.obstacle = Obstacle;
		gm.board = Obj("Board");
		gm.board.transform.position = new Vector3(0f, 0.5f, 0f);
		Sr(gm.board, "board", 5f, 5f);
		gm.board.AddComponent<Animator>();
		gm.reserveSquare = new ReserveSquareController[3];
		for (int i = 0; i < 3; i++)
		{
			var r = Obj("Reserve" + i);
			// The three slots sit at x -1.8, 0 and 1.8 below the board. Y is -1, outside the
			// board's rows, which start at 0.
			r.transform.position = new Vector3(-1.8f + 1.8f * i, -3.5f, 0f);
			var rs = gm.reserveSquare[i] = r.AddComponent<ReserveSquareController>();
			rs.X = i;
			rs.Y = -1;
		}
		// The clear ball starts hidden and is linked only on stages.
		var ball = Obj("ClearBall", null, false);
		Sr(ball, "clear_ball");

		var ui = Obj("Canvas");
		gm.scoreText = Txt(ui, "ScoreText", "0");
		// A stage keeps no high score and shows no result score: their texts are linked but out of sight.
		var unused = stage ? Obj("Unused", ui, false) : ui;
		gm.highScoreText = Txt(unused, "HighScoreText");
		gm.TotalCoinText = Txt(ui, "CoinText");
		gm.gettingcoinText = Txt(ui, "GettingCoinText");
		var goals = Obj("Goals", ui);
		gm.normaAnim = goals.AddComponent<Animator>();
		var mission = Obj("MissionPanel", ui, false);
		// Stages get eight goal entries and the endless game four. Entries 0 to 3 go under Goals
		// and entries 4 to 7 under MissionPanel, named by i % 4, so entry 5 is MissionPanel's
		// "Goal1".
		int n = stage ? 8 : 4;
		gm.normaImages = new Image[n];
		gm.normaTexts = new Text[n];
		for (int i = 0; i < n; i++)
		{
			gm.normaImages[i] = Img(i < 4 ? goals : mission, "Goal" + i % 4);
			gm.normaTexts[i] = Txt(gm.normaImages[i], "Count");
		}
		gm.timerBar = Img(Obj("TimerBarFrame", ui), "TimerBar", "timer_bar");
		var hearts = Obj("Hearts", ui, false);
		var hc = gm.lifeSpeedControler = hearts.AddComponent<HeartController>();
		hc.heartSprites = Sps("heart", "heart_empty");
		hc.heartObjs = new GameObject[3];
		// All three hearts start full and sit under a hidden Hearts object.
		for (int i = 0; i < 3; i++) hc.heartObjs[i] = Img(hearts, "Heart" + i, "heart").gameObject;

		Obj("MovieReward").AddComponent<MovieRewardController>();
		var undo = Btn(ui, "UndoButton", "Undo");
		// Undo's click plays a reward movie through RewardBackButton.
		undo.AddClick(undo.gameObject.AddComponent<RewardBackButton>(), "PlayMovie");
		for (int i = 0; i < 3; i++)
		{
			// The three AddButtons share one name, one per slot i, so the host's "tap AddButton N"
			// picks slot N's button.
			var add = Btn(ui, "AddButton", null);
			var rcb = add.gameObject.AddComponent<RewardChangeButton>();
			rcb.sc = gm.reserveSquare[i];
			rcb.addButton = true;
			add.AddClick(rcb, "PlayMovie");
		}

		var finish = gm.finishPanel = Obj("FinishPanel", ui, false);
		finish.AddComponent<Image>();
		gm.finishAnim = finish.AddComponent<Animator>();
		// The endless finish panel ends here, with its result texts, Retry reopening the endless
		// scene, and the dialog.
		if (!stage)
		{
			gm.resultScoreText = Txt(finish, "ResultScoreText");
			gm.resultBestText = Txt(finish, "ResultBestText");
			LoadBtn(finish, "RetryButton", "Retry", Endless);
			LoadBtn(finish, "TitleButton", "Title", "title");
			Controllers(Dialog(ui));
			return;
		}

		var sg = (StageGameMaster)gm;
		sg.randomChangeSquare = RandomChange;
		sg.moveSquare = Move;
		sg.fallSquare = Fall;
		sg.exchangeSquare = Exchange;
		sg.dynamite = Dynamite;
		sg.clearBall = ball;
		sg.stageNoText = Txt(ui, "StageNoText");
		sg.goalText = Txt(ui, "GoalText");
		sg.turnLimitTxt = Txt(ui, "TurnsLeftText");
		sg.turnLimitEffect = Img(ui, "TurnLimitEffect", "turn_limit_effect").gameObject;
		sg.turnLimitEffect.SetActive(false);
		sg.targetCountText = Txt(ui, "TargetCountText", "0");
		sg.starBar = Img(ui, "StarBar", "star_bar");
		Rect(sg.starBar.gameObject, 400f, 40f);
		sg.starPos = new GameObject[2];
		// Two 10x40 star marks sit inside the 400x40 star bar.
		for (int i = 0; i < 2; i++) Rect(sg.starPos[i] = Obj("StarMark" + i, sg.starBar), 10f, 40f);
		sg.starSprite = Sps("star_empty", "star");
		sg.starSrs = new Image[3];
		for (int i = 0; i < 3; i++) sg.starSrs[i] = Img(ui, "Star" + i, "star_empty");
		sg.deleteCountContent = Obj("DeleteIcons", ui).transform;
		sg.deleteCountIcon = DeleteIcon;
		sg.deleteCountSprite = Sp("delete_icon_on");
		sg.missionStageNoText = Txt(mission, "StageNoText");

		var tut = sg.tutorialPanel = Obj("TutorialPanel", ui, false);
		Txt(tut, "Text", "Drag a group onto the board. Tap it to turn it. Join equal numbers to clear them.");
		// OK both hides the tutorial panel and calls StartGameAfterTutorial.
		Btn(tut, "TutorialOkButton", "OK", tut, "SetActive", "false").AddClick(sg, "StartGameAfterTutorial");

		var gp = gt.tutorialPanel = Obj("GimmickPanel", ui, false);
		gt.img = Img(gp, "GimmickImage");
		gt.txt = Txt(gp, "GimmickText");
		Btn(gp, "GimmickOkButton", "OK", gp, "SetActive", "false");
		// Seven gimmick sprites, in a fixed order: stone, unbreakable, random, move, fall,
		// exchange, dynamite.
		gt.gimmickImages = Sps("gimmick_stone", "gimmick_unbreakable", "gimmick_random", "gimmick_move", "gimmick_fall", "gimmick_exchange", "gimmick_dynamite");

		// The clear panel: its clip starts the turn bonus when it shows, and its "Clear" state shows the stars.
		var clear = sg.clearPanel = Obj("ClearPanel", finish, false);
		var ca = sg.clearanim = clear.AddComponent<Animator>();
		ca.AddActivationEvent(0.5f, "ClearPlayAnim");
		ca.AddTriggerEvent("Clear", 0.5f, "DispStar");
		var fx = clear.AddComponent<StageClearEffect>();
		fx.anim = ca;
		fx.finishPanel = finish;
		fx.FireworksParticle = Fireworks;
		fx.stars = new GameObject[3];
		// The three clear stars start hidden.
		for (int i = 0; i < 3; i++) (fx.stars[i] = Img(clear, "ClearStar" + i, "star").gameObject).SetActive(false);
		var cc = sg.clearPanelContent = Obj("ClearContent", clear, false);
		Txt(cc, "Title", "Clear!");
		sg.clearStageNoText = Txt(cc, "StageNoText");
		// On stages the result score text sits under the hidden Unused object.
		gm.resultScoreText = Txt(unused, "ResultScoreText");
		var next = Btn(cc, "NextStageButton", "Next stage");
		// Next stage uses a NextStage component, unlike the map buttons, which open a scene by
		// name.
		next.AddClick(next.gameObject.AddComponent<NextStage>(), "Load");
		LoadBtn(cc, "MapButton", "Map", "map");

		var over = sg.gameoverPanel = Obj("GameOverPanel", finish, false);
		over.AddComponent<Animator>();
		var oc = sg.gameoverPanelContent = Obj("GameOverContent", over, false);
		Txt(oc, "Title", "Failed");
		sg.gameoverStageNoText = Txt(oc, "StageNoText");
		LoadBtn(oc, "MapButton", "Map", "map");
		Controllers(Dialog(ui));
	}
}
