// Jobs 1-12 (launch, title, map, playing a stage) and the rules they rest on, run through the built host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StageTests
{
	/// <summary>
	/// Gimmick names used to build the "GimmickTutorial" + name pref keys; Stage sets every key
	/// except the `unseen` ones, so only those gimmicks' panels can still open.
	/// </summary>
	static readonly string[] Gimmicks = { "STONE", "NOT_BREAK_STONE", "RANDOM_CHANGE", "MOVE", "FALL", "EXCHANGE", "DYNAMITE" };

	/// <summary>
	/// A plain board cell as {x, y, number}; x is the column and y the row that Row reads, so N(4,
	/// 4, 2) shows as ". . . . 2" in row 4.
	/// </summary>
	static int[] N(int x, int y, int n) => new[] { x, y, n };
	/// <summary>
	/// A stone cell gets a fourth element of 1, and a fifth when `target` is set; in Job07 the
	/// target stone at (3, 1) shows as S12*, while the plain stone at (2, 2) shows as X.
	/// </summary>
	static int[] Stone(int x, int y, int v, bool target = false) => target ? new[] { x, y, v, 1, 1 } : new[] { x, y, v, 1 };
	/// <summary>
	/// B and W only gather their arguments; a null group in W leaves that waiting slot empty, which
	/// the waiting line shows as "-".
	/// </summary>
	static int[][] B(params int[][] cells) => cells;
	static int[][] W(params int[][] groups) => groups;

	// A returning player whose saved stage turn is this one; gimmick panels already seen except `unseen`.
	static JObject Stage(int stageNo, int[][] board, int[][] waiting, int turns = 0, Action<Save> edit = null, params string[] unseen)
	{
		// Builds the stage save with the board, the waiting groups and the turn count; `edit` then
		// changes fields such as score or coin before the save goes into the prefs.
		var s = GameRun.StageSave(stageNo, board, waiting, turns);
		edit?.Invoke(s);
		var p = GameRun.WithSaves(s);
		// Any name passed in `unseen` keeps its key unset, so that gimmick's panel can open on
		// launch.
		foreach (var g in Gimmicks.Except(unseen))
			p["GimmickTutorial" + g] = 1;
		return p;
	}

	// MapStageClear progress of the Normal map: stages up to clearNo cleared, best stars per stage.
	static string Progress(int clearNo, params int[] stars)
	{
		// clearNo is passed for both number arguments.
		var m = new MapStageClear("Normal", clearNo, clearNo);
		// Stage i gets stars[i] as its best, so Progress(1, 3, 2) gives stage 0 three stars and
		// stage 1 two, which Job04 reads back as StarCountText "5".
		for (int i = 0; i < stars.Length; i++)
			m.SetStar(i, stars[i]);
		var list = new MapStageClearList();
		list.mapStageClear.Add(m);
		// Serialised with JsonUtility, in the form the game reads back from the MapStageClear
		// pref.
		return JsonUtility.ToJson(list);
	}

	static string Play(GameRun run, string script)
	{
		var o = run.Play(script);
		// Every script run through Play also fails the test if any exception text was printed.
		Assert.DoesNotContain("Exception", o);
		return o;
	}

	// The output of each `show`, in order.
	static List<string> Shows(string o) => o.Split("\n> ").Where(c => c.StartsWith("show")).ToList();

	// Board row y of a `show` as "1 . S8* . ."; the status line as "score S  turns T  level L".
	static string Row(string show, int y) =>
		string.Join(" ", Regex.Match(show, "^ ?" + y + " \\|(.*)$", RegexOptions.Multiline).Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries));
	static string Status(string show) => Regex.Match(show, "score -?\\d+  turns \\d+  level -?\\d+").Value;
	/// <summary>
	/// Returns the whole line that begins with "waiting", or an empty string when the show printed
	/// none.
	/// </summary>
	static string Waiting(string show) => Regex.Match(show, "^waiting.*$", RegexOptions.Multiline).Value;
	/// <summary>
	/// Gives the quoted text of the first line where the name follows only leading spaces; an empty
	/// string when there is no such line.
	/// </summary>
	static string Text(string show, string name) => Regex.Match(show, "^ *" + name + " \"([^\"]*)\"", RegexOptions.Multiline).Groups[1].Value;
	/// <summary>
	/// Unlike Status, only a score with no minus sign matches, and int.Parse throws when the show
	/// has no score.
	/// </summary>
	static int Score(string show) => int.Parse(Regex.Match(show, "score (\\d+)").Groups[1].Value);

	/// <summary>
	/// Needs the Save pref to be set; Job03 and the clear tests check that it is null instead of
	/// calling this.
	/// </summary>
	static JArray Saves(GameRun run) => (JArray)JObject.Parse((string)run.Prefs["Save"])["saves"];
	/// <summary>
	/// Progress writes only the Normal map, so its entry is the first one in the list.
	/// </summary>
	static JObject Cleared(GameRun run) => (JObject)JObject.Parse((string)run.Prefs["MapStageClear"])["mapStageClear"][0];
	/// <summary>
	/// First throws when no star record exists for stageNo.
	/// </summary>
	static int Stars(GameRun run, int stageNo) => (int)Cleared(run)["starCounts"].First(s => (int)s["stageNo"] == stageNo)["starCount"];
	/// <summary>
	/// A design id with no inventory item counts as 0.
	/// </summary>
	static int DesignCount(GameRun run, int id) =>
		(int?)JObject.Parse((string)run.Prefs["Inventory"])["items"].FirstOrDefault(i => (int)i["id"] == id)?["count"] ?? 0;

	// ---- one test per job ----

	[Fact]
	public void Job01_FirstLaunchOpensStageOneAndTheTutorialStartsPlay()
	{
		// No prefs at all, so this is a first launch.
		var run = new GameRun();
		// At one second the panel is not yet up; one second later it is, and tapping OK starts
		// play.
		var o = Play(run, "wait 1; show TutorialPanel; wait 1; show TutorialPanel; tap TutorialOkButton; show Board");
		var s = Shows(o);
		Assert.Contains("scene: stageMain", o);
		Assert.Contains("nothing active named TutorialPanel", s[0]);
		Assert.Contains("TutorialOkButton \"OK\" [button] (button)", s[1]);
		// The state line of the second show must not say "playing" until OK is tapped.
		Assert.DoesNotContain("playing", s[1].Split('\n')[1]);
		Assert.Equal(". S8* . . .", Row(s[2], 3));
		Assert.Contains("turn NONE  playing", s[2]);
		Assert.Equal(1, (int)run.Prefs["Tutorial"]);
	}

	[Fact]
	public void Job02_LaterLaunchGrantsDesignZeroAndResumesTheSavedStage()
	{
		// Stage 1 resumes at turn 4 with score 37; slot 1 is empty, and slot 2 holds a group of
		// three numbers.
		var p = Stage(1, B(N(0, 0, 1), N(4, 4, 2), N(2, 2, 0)), W(new[] { 1, 2 }, null, new[] { 0, 1, 2 }), 4,
			s => { s.score = 37; s.deleteCounts = new[] { 2, 5, 0, 0 }; });
		// With the design pref gone, the launch itself has to set NumberDesign to 0 and add one
		// design-0 item.
		p.Remove("NumberDesign");
		var run = new GameRun(p);
		var o = Play(run, "wait 1; show");
		var s = Shows(o)[0];
		Assert.Contains("Debug: Auth Success: True", o);
		Assert.Contains("scene stageMain", s);
		Assert.StartsWith("score 37  turns 4  ", Status(s));
		Assert.Equal(". . . . 2", Row(s, 4));
		Assert.Equal(". R. . . .", Row(s, 3));
		Assert.Equal(". . 0 . .", Row(s, 2));
		Assert.Equal("1 . . . .", Row(s, 0));
		Assert.Equal("waiting  0:[2 1]   1:-   2:[1 0/_ 2]", Waiting(s));
		Assert.Matches("Goal0 \\[\\w+\\]\\s+Count \"4\"\\s+Goal1 \\[\\w+\\]\\s+Count \"1\"", s);
		// Turns left are 30 minus the turns played: 30 - 4 = 26.
		Assert.Equal("26", Text(s, "TurnsLeftText"));
		// Stage index 1 is shown as 第2面.
		Assert.Equal("第2面", Text(s, "StageNoText"));
		Assert.Equal(0, (int)run.Prefs["NumberDesign"]);
		Assert.Equal(1, DesignCount(run, 0));
	}

	[Fact]
	public void Job03_TitleMapButtonDropsTheSaveOpensTheMapAndEveryThirdCallShowsAnAd()
	{
		var p = GameRun.Returning();
		// A save whose sceneName is "title", so the launch lands on the title screen instead of
		// resuming the stage.
		var s = GameRun.StageSave(0, B(N(0, 0, 1)), W(new[] { 1, 2 }, null, null));
		s.sceneName = "title";
		p["Save"] = JsonUtility.ToJson(new SaveGroup { saves = { s } });
		var run = new GameRun(p);
		// MapButton is tapped three times, each followed by a return to the title, and
		// EndlessButton is tapped last.
		var o = Play(run, "wait 0.2; show ColCountDropdown; tap MapButton; show LoadingCanvas; wait 0.45; show; wait 0.1; "
			+ "tap BackButton; wait 0.6; tap MapButton; wait 0.6; tap BackButton; wait 0.6; tap MapButton; wait 0.6; "
			+ "tap BackButton; wait 0.6; tap EndlessButton; wait 0.6");
		var sh = Shows(o);
		Assert.Contains("ColCountDropdown value 1", sh[0]);
		Assert.Contains("Loading...", sh[1]);
		Assert.Contains("scene title", sh[2]);
		Assert.Equal(3, Regex.Matches(o, "scene: map").Count);
		// Of three map openings only one interstitial appears, and it comes after the third
		// MapButton tap.
		Assert.Single(Regex.Matches(o, "ads: interstitial shown"));
		Assert.True(o.IndexOf("ads: interstitial shown") > o.LastIndexOf("> tap MapButton"));
		Assert.True(o.IndexOf("scene: main") > o.IndexOf("> tap EndlessButton"));
		// Opening the map from the title removes the Save pref.
		Assert.Null(run.Prefs["Save"]);
	}

	/// <summary>
	/// Stages 0 and 1 are cleared with 3 and 2 stars, and the player has 120 coins; Job04 and Job05
	/// share this state.
	/// </summary>
	static JObject MapPrefs()
	{
		var p = GameRun.Returning();
		p["MapStageClear"] = Progress(1, 3, 2);
		p["CoinCount"] = 120;
		return p;
	}

	[Fact]
	public void Job04_MapShowsClearedOpenAndLockedNodesWithStarsCoinsPresentsAndTheCharacter()
	{
		var o = Play(new GameRun(MapPrefs()), "wait 0.2; tap MapButton; wait 0.6; show");
		var s = Shows(o)[0];
		Assert.Equal("120", Text(s, "CoinText"));
		Assert.Equal("9", Text(s, "StarTotalText"));
		Assert.Equal("5", Text(s, "StarCountText"));
		// Text before the first node is skipped, so nodes[i] is stage node i.
		var nodes = s.Split("StageNode(Clone)").Skip(1).ToArray();
		Assert.Equal(6, nodes.Length);
		Assert.Contains("[node_cleared]", nodes[0]);
		Assert.Equal(3, Regex.Matches(nodes[0], "\\[star\\]").Count);
		Assert.Contains("[node_cleared]", nodes[1]);
		Assert.Equal(2, Regex.Matches(nodes[1], "\\[star\\]").Count);
		Assert.Contains("[node_open]", nodes[2]);
		// The character stands on the open node, which is the first stage not yet cleared.
		Assert.Contains("Character", nodes[2]);
		Assert.Contains("ItemName \"ANIMALS\"", nodes[2]);
		for (int i = 3; i < 6; i++)
			Assert.Contains("[node_locked]", nodes[i]);
		Assert.Contains("Star1 [lock]", nodes[3]);
		Assert.Contains("ItemName \"FARMERS\"", nodes[5]);
	}

	[Fact]
	public void Job05_TappingTheOpenNodeAfterOneSecondRecordsAndLoadsItLockedNodeDoesNothing()
	{
		var run = new GameRun(MapPrefs());
		// The first tap on node 2 comes 0.6 s after the map opens and leaves the map up; the
		// locked node 3 does nothing; the later tap on node 2 loads the stage.
		var o = Play(run, "wait 0.2; tap MapButton; wait 0.6; tap StageNode 2; wait 0.6; show Contents; wait 0.5; tap StageNode 3; wait 0.6; show Contents; "
			+ "tap StageNode 2; wait 0.6; show StageNoText");
		var s = Shows(o);
		Assert.Contains("scene map", s[0]);
		Assert.Contains("scene map", s[1]);
		Assert.Single(Regex.Matches(o, "scene: stageMain"));
		Assert.Contains("StageNoText \"第3面\"", s[2]);
		// nowNo records the chosen stage, and clearNo stays at 1.
		Assert.Equal(2, (int)Cleared(run)["nowNo"]);
		Assert.Equal(1, (int)Cleared(run)["clearNo"]);
	}

	[Fact]
	public void Job06_ADroppedGroupMakingFourEqualNumbersClearsScoresAndCountsTheGoal()
	{
		// Two 0s at (0, 0) and (1, 0); dropping slot 0's {0, 0} at (2, 0) makes four in a row.
		var run = new GameRun(Stage(1, B(N(0, 0, 0), N(1, 0, 0)), W(new[] { 0, 0 }, new[] { 1, 2 }, new[] { 2, 1 })));
		var o = Play(run, "wait 1; drag 0 2 0; wait 1.5; show");
		var s = Shows(o)[0];
		Assert.Contains("sound: putSe", o);
		Assert.Contains("sound: eraseSe", o);
		// A clear of four numbers scores 4 points.
		Assert.StartsWith("score 4  turns 1  ", Status(s));
		Assert.Equal(". . . . .", Row(s, 0));
		Assert.Matches("Goal0 \\[\\w+\\]\\s+Count \"2\"\\s+Goal1 \\[\\w+\\]\\s+Count \"6\"", s);
		Assert.Equal("29", Text(s, "TurnsLeftText"));
		Assert.Contains("StarBar [star_bar] fill 0.03", s);
	}

	[Fact]
	public void Job07_StoneBesideAClearBreaksScoringItsValueUnbreakableStaysAndThePanelShowsOncePerDevice()
	{
		// Dropping {1, 1} at (0, 1) clears four 1s; the target stone at (1, 3) is next to the
		// cleared 1 at (1, 2), so it breaks and the score is 4 + 8 = 12.
		var run = new GameRun(Stage(0, B(Stone(1, 3, 8, true), Stone(3, 1, 12, true), Stone(2, 2, 99), N(0, 2, 1), N(1, 2, 1)),
			W(new[] { 1, 1 }, new[] { 0, 2 }, null), 0, null, "STONE", "NOT_BREAK_STONE"));
		var o = Play(run, "wait 1; show GimmickPanel; tap GimmickOkButton; drag 0 0 1; wait 1.5; show Board");
		var s = Shows(o);
		Assert.Contains("GimmickText \"It does not break and does not move.\"", s[0]);
		Assert.Equal(". . . . .", Row(s[1], 3));
		// The 99 stone at (2, 2) also touches the clear but stays.
		Assert.Equal(". . X . .", Row(s[1], 2));
		// The stone at (3, 1) touches no cleared square and stays.
		Assert.Equal(". . . S12* .", Row(s[1], 1));
		Assert.Equal(12, Score(s[1]));
		Assert.Contains("sound: breakobstSe", o);
		Assert.Equal(1, (int)run.Prefs["GimmickTutorialSTONE"]);
		Assert.Equal(1, (int)run.Prefs["GimmickTutorialNOT_BREAK_STONE"]);
		// The prefs carry over between Play calls on the same run, so no gimmick panel opens a
		// second time.
		var again = Play(run, "wait 1; show GimmickPanel");
		Assert.Contains("nothing active named GimmickPanel", again);
	}

	[Fact]
	public void Job08_ClearPaysBonusStarsAndCoinsSavesProgressDropsTheSaveAndNextStageOpens()
	{
		// The drop clears four 1s and breaks the 8 stone: 60 + 4 + 8 = 72 on turn 26.
		var p = Stage(0, B(N(0, 0, 1), N(1, 0, 1), Stone(2, 1, 8, true), Stone(2, 2, 99)), W(new[] { 1, 1 }, new[] { 2, 0 }, null), 25,
			s => s.score = 60);
		p["CoinCount"] = 100;
		var run = new GameRun(p);
		var o = Play(run, "wait 1; drag 0 2 0; wait 3.5; show Canvas; tap NextStageButton; wait 0.6; show StageNoText");
		var s = Shows(o);
		// 72 plus 4 unused turns at 6 points each gives 96.
		Assert.Equal("96", Text(s[0], "ScoreText"));
		Assert.Contains("ClearStar0 [star]", s[0]);
		Assert.Contains("ClearStar1 [star]", s[0]);
		Assert.DoesNotContain("ClearStar2", s[0]);
		Assert.Contains("NextStageButton \"Next stage\" [button] (button)", s[0]);
		Assert.Contains("MapButton \"Map\" [button] (button)", s[0]);
		Assert.Equal(0, (int)Cleared(run)["clearNo"]);
		Assert.Equal(2, Stars(run, 0));
		// Starting from 100, the clear leaves 125 coins.
		Assert.Equal(125, (int)run.Prefs["CoinCount"]);
		Assert.Contains("StageNoText \"第2面\"", s[1]);
		Assert.Null(run.Prefs["Save"]);
	}

	/// <summary>
	/// A stage-0 save carrying 15 stage coins, with 50 coins in the prefs; tests set the turn count
	/// and the board.
	/// </summary>
	static JObject LastTurn(int turns, int[][] board)
	{
		var p = Stage(0, board, W(new[] { 1, 0 }, new[] { 0, 1 }, new[] { 2, 2 }), turns, s => s.coin = 15);
		p["CoinCount"] = 50;
		return p;
	}

	[Fact]
	public void Job09_ReachingTheTurnLimitEndsInGameOverAndDropsTheStageCoins()
	{
		// At turn 29, one more drop reaches the limit of 30.
		var run = new GameRun(LastTurn(29, B(Stone(1, 3, 8, true))));
		var o = Play(run, "wait 1; drag 0 0 0; wait 1; show FinishPanel; wait 2.5; show FinishPanel; tap MapButton; wait 0.6; show CoinText");
		var s = Shows(o);
		Assert.Contains("sound: failSe", o);
		Assert.Contains("turns 30  level 1  turn NONE  finished", s[0]);
		Assert.Contains("GameOverPanel anim Failed", s[0]);
		// One second after the drop the failed panel is animating and its content is not shown
		// yet.
		Assert.DoesNotContain("GameOverContent", s[0]);
		Assert.Contains("MapButton \"Map\" [button] (button)", s[1]);
		Assert.Contains("CoinText \"50\"", s[2]);
		// The stage's 15 coins are not added to the 50.
		Assert.Equal(50, (int)run.Prefs["CoinCount"]);
	}

	[Fact]
	public void Job10_EveryFinishedTurnIsSavedAndOnlyTheTwoNewestAreKept()
	{
		// The launch save is turn 0; two drops add turns 1 and 2, and turn 0 is dropped.
		var run = new GameRun(Stage(0, B(Stone(3, 3, 5, true)), W(new[] { 1, 0 }, new[] { 0, 1 }, new[] { 2, 2 })));
		Play(run, "wait 1; drag 0 0 0; wait 1; drag 1 3 0; wait 1");
		var saves = Saves(run);
		Assert.Equal(new[] { 1, 2 }, saves.Select(x => (int)x["turnCount"]));
		var newest = saves[1]["numbersInBoard"];
		Assert.Contains(newest, n => (int)n["X"] == 4 && (int)n["Y"] == 0 && (int)n["number"] == 0);
		Assert.Contains(newest, n => (int)n["X"] == 3 && (int)n["Y"] == 0 && (int)n["number"] == 1);
		// Slot 1 was placed on turn 2, so the newest save holds it empty.
		Assert.Empty(saves[1]["numbersInReserveSc"][1]["numbers"]);
	}

	[Fact]
	public void Job11_UndoAfterTheVideoBringsBackTheTurnBeforeAndNeedsTwoSaves()
	{
		// The stage resumes at turn 3 with a single save, so undo starts switched off.
		var run = new GameRun(Stage(0, B(N(0, 0, 1), Stone(2, 2, 99), Stone(3, 3, 5, true)), W(new[] { 2, 0 }, new[] { 0, 1 }, null), 3));
		var o = Play(run, "wait 1; show UndoButton; drag 0 3 0; wait 1; show UndoButton; tap UndoButton; wait 0.5; show UndoButton");
		var s = Shows(o);
		Assert.Contains("UndoButton \"Undo\" [button] (button off)", s[0]);
		Assert.Contains("UndoButton \"Undo\" [button] (button)", s[1]);
		// The drop fills (3, 0) and (4, 0) on turn 4, and a second save makes undo available.
		Assert.Equal("1 . . 0 2", Row(s[1], 0));
		Assert.Contains("ads: rewarded video rewarded", o);
		Assert.Equal("1 . . . .", Row(s[2], 0));
		Assert.Equal(Waiting(s[0]), Waiting(s[2]));
		Assert.Contains("turns 3", s[2]);
		Assert.Contains("UndoButton \"Undo\" [button] (button off)", s[2]);
		// After the undo only the turn-3 save is left.
		Assert.Equal(3, (int)Saves(run).Single()["turnCount"]);
	}

	[Fact]
	public void Job12_AddButtonOnAnEmptySlotGivesAGroupAfterTheVideoAndSavesAtOnce()
	{
		// Slot 0 is filled and slot 2 is empty.
		var run = new GameRun(Stage(0, B(Stone(3, 3, 5, true)), W(new[] { 2, 0 }, new[] { 0, 1 }, null), 3));
		var o = Play(run, "wait 1; tap AddButton 0; wait 0.5; show Board; tap AddButton 2; wait 0.5; show Board");
		var s = Shows(o);
		// Tapping add on the filled slot 0 leaves slot 2 empty and plays no video.
		Assert.EndsWith("2:-", Waiting(s[0]));
		Assert.Single(Regex.Matches(o, "ads: rewarded video rewarded"));
		Assert.Matches("2:\\[.+\\]$", Waiting(s[1]));
		var saved = Saves(run).Single();
		// The added group is saved at once without a new turn, so turnCount stays 3.
		Assert.Equal(3, (int)saved["turnCount"]);
		Assert.InRange(((JArray)saved["numbersInReserveSc"][2]["numbers"]).Count, 2, 3);
	}

	// ---- the rules the jobs rest on ----

	[Fact]
	public void DropGoesBackUnlessEveryTileFindsAnEmptySquareAndNoTurnRuns_ATapTurnsTheGroup()
	{
		// Slot 1's {0, 2} dropped at (3, 4) runs into the 2 at (4, 4); at (4, 0) it goes back as
		// well; and it goes back a third time when dropped at (0, 3) just 0.5 s after a clearing
		// drop.
		var run = new GameRun(Stage(0, B(N(0, 0, 1), N(1, 0, 1), N(4, 4, 2), Stone(3, 3, 5, true)), W(new[] { 1, 1 }, new[] { 0, 2 }, new[] { 2, 0 })));
		// After the wait no turn is running; rotate turns the group to [2/0], and the same drop
		// then lands at (0, 3) and (0, 4).
		var o = Play(run, "wait 1; drag 1 3 4; drag 1 4 0; drag 0 2 0; wait 0.5; drag 1 0 3; wait 1.5; show Board; rotate 1; show Board; drag 1 0 3; wait 1; show Board");
		var s = Shows(o);
		Assert.Equal(3, Regex.Matches(o, "the group went back to slot 1").Count);
		Assert.Equal(". . . . 2", Row(s[0], 4));
		Assert.Equal(". . . S5* .", Row(s[0], 3));
		Assert.Contains("1:[2 0]", Waiting(s[0]));
		Assert.Contains("1:[2/0]", Waiting(s[1]));
		Assert.Equal("0 . . S5* .", Row(s[2], 3));
		Assert.Equal("2 . . . 2", Row(s[2], 4));
	}

	[Fact]
	public void ThreeConnectedEqualNumbersStayFourConnectedInAnLClear()
	{
		// The first drop makes three 2s in row 0, which stay; the second drop puts a 2 at (0, 1),
		// making an L of four 2s that clears for 4 points.
		var run = new GameRun(Stage(0, B(N(0, 0, 2), Stone(4, 4, 5, true)), W(new[] { 2, 2 }, new[] { 0, 2 }, new[] { 1, 1 })));
		var o = Play(run, "wait 1; drag 0 1 0; wait 1; show Board; drag 1 0 1; wait 1.5; show Board");
		var s = Shows(o);
		Assert.Equal("2 2 2 . .", Row(s[0], 0));
		Assert.Equal(0, Score(s[0]));
		Assert.Equal(". 0 . . .", Row(s[1], 1));
		Assert.Equal(". . . . .", Row(s[1], 0));
		Assert.Equal(4, Score(s[1]));
	}

	[Fact]
	public void NewGroupsComeOnlyWhenAllThreeSlotsAreEmpty()
	{
		// Slot 2 starts empty, so new groups come only after slots 0 and 1 are used as well.
		var run = new GameRun(Stage(0, B(Stone(4, 4, 5, true)), W(new[] { 1, 0 }, new[] { 0, 1 }, null)));
		var o = Play(run, "wait 1; drag 0 0 0; wait 1; show Board; drag 1 3 0; wait 1; show Board");
		var s = Shows(o);
		Assert.Equal("waiting  0:-   1:[1 0]   2:-", Waiting(s[0]));
		Assert.Matches("0:\\[.+\\]   1:\\[.+\\]   2:\\[.+\\]$", Waiting(s[1]));
	}

	[Fact]
	public void TurnCounterWarnsAtFiveLeftAndTheLevelRisesAfterThreeClearingTurns()
	{
		// At turn 24 there are 6 turns left; with levelUpCountDown at 2, this clearing turn raises
		// the level from 1 to 2.
		var run = new GameRun(Stage(0, B(N(0, 0, 1), N(1, 0, 1), Stone(4, 4, 5, true)), W(new[] { 1, 1 }, new[] { 0, 2 }, null), 24,
			s => s.levelUpCountDown = 2));
		var o = Play(run, "wait 1; show Canvas; drag 0 2 0; wait 1.5; show Canvas");
		var s = Shows(o);
		Assert.Equal("6", Text(s[0], "TurnsLeftText"));
		Assert.DoesNotContain("TurnLimitEffect", s[0]);
		Assert.Contains("level 1", s[0]);
		Assert.Equal("5", Text(s[1], "TurnsLeftText"));
		Assert.Contains("TurnLimitEffect [turn_limit_effect]", s[1]);
		Assert.Contains("level 2", s[1]);
	}

	// A turn that takes a stage-1 game from 56 to 90 points (two stars): four 1s cleared beside a stone worth 30.
	static string TwoStarTurn(GameRun run) => Shows(Play(run, "wait 1; drag 0 2 0; wait 1.5; show Canvas"))[0];
	static JObject TwoStarSave(int bestStars)
	{
		// The drop clears four 1s for 4 points and breaks the 30 stone beside them: 56 + 4 + 30 =
		// 90.
		var p = Stage(0, B(N(0, 0, 1), N(1, 0, 1), Stone(2, 1, 30), Stone(4, 4, 5, true)), W(new[] { 1, 1 }, new[] { 0, 2 }, null), 0, s => s.score = 56);
		p["MapStageClear"] = Progress(0, bestStars);
		return p;
	}

	[Fact]
	public void StarCoinsArePaidOnlyForMoreStarsThanTheSavedBest()
	{
		// With a saved best of 2 stars, reaching two stars again pays 0 coins; with a best of 1 it
		// pays 10.
		var same = TwoStarTurn(new GameRun(TwoStarSave(2)));
		Assert.Contains("score 90", same);
		Assert.Contains("Star1 [star]", same);
		Assert.Equal("0 ネコイン獲得！", Text(same, "GettingCoinText"));
		var better = TwoStarTurn(new GameRun(TwoStarSave(1)));
		Assert.Equal("10 ネコイン獲得！", Text(better, "GettingCoinText"));
	}

	[Fact]
	public void ReplayOfTheLastStageKeepsTheBestStarsPaysNoClearRewardAndHidesNextStage()
	{
		// Stage 5 is the last node; every stage already has 3 stars, and 100 coins are held.
		var p = Stage(5, B(N(0, 0, 2), N(1, 0, 2)), W(new[] { 2, 2 }, new[] { 0, 1 }, null), 34, s => s.deleteCounts = new[] { 7, 6, 0, 0 });
		p["MapStageClear"] = Progress(5, 3, 3, 3, 3, 3, 3);
		p["CoinCount"] = 100;
		var run = new GameRun(p);
		var s = Shows(Play(run, "wait 1; drag 0 2 0; wait 3; show ClearContent"))[0];
		Assert.Contains("Title \"Clear!\"", s);
		Assert.DoesNotContain("NextStageButton", s);
		Assert.Contains("MapButton", s);
		Assert.Equal(5, (int)Cleared(run)["clearNo"]);
		Assert.Equal(3, Stars(run, 5));
		// Coins, the chosen design and design 2's count all stay as they were.
		Assert.Equal(100, (int)run.Prefs["CoinCount"]);
		Assert.Equal(0, (int)run.Prefs["NumberDesign"]);
		Assert.Equal(0, DesignCount(run, 2));
	}

	[Fact]
	public void FirstClearOfARewardStageAddsAndChoosesTheDesignAndTheMapNamesItOnce()
	{
		// Stage 2 is the first uncleared stage (clearNo 1), and no coin pref is set.
		var p = Stage(2, B(N(0, 0, 2), N(1, 0, 2)), W(new[] { 2, 2 }, new[] { 0, 1 }, null), 20, s => s.deleteCounts = new[] { 6, 5, 0, 0 });
		p["MapStageClear"] = Progress(1, 3, 2);
		var run = new GameRun(p);
		// The map shows the reward panel and the character jump; after closing it, going back and
		// reopening the map shows no panel.
		var o = Play(run, "wait 1; drag 0 2 0; wait 3.5; tap MapButton; wait 1.5; show RewardPanel; show StagePos_3; "
			+ "tap CloseButton; tap BackButton; wait 0.6; tap MapButton; wait 0.6; show RewardPanel");
		var s = Shows(o);
		Assert.Contains("ItemName \"ANIMALS\"", s[0]);
		Assert.Contains("sound: jumpClip", o);
		Assert.Contains("[node_open]", s[1]);
		Assert.Contains("Neko anim Jump", s[1]);
		Assert.Contains("face {Animation/01/face}", s[1]);
		Assert.Contains("nothing active named RewardPanel", s[2]);
		Assert.Equal(1, (int)run.Prefs["NumberDesign"]);
		Assert.Equal(1, DesignCount(run, 1));
		Assert.Equal(2, (int)Cleared(run)["clearNo"]);
		// With no coin pref set, the first clear leaves the player with 10 coins.
		Assert.Equal(10, (int)run.Prefs["CoinCount"]);
	}

	[Fact]
	public void LeftTurnBonusTicksSixPointsATurnAndHoldingThePointerSkipsTheCount()
	{
		// The clear on turn 10 scores 4 + 8 = 12 and leaves 20 turns for the bonus.
		var run = new GameRun(Stage(0, B(N(0, 0, 1), N(1, 0, 1), Stone(2, 1, 8, true)), W(new[] { 1, 1 }, new[] { 0, 2 }, null), 9));
		var o = Play(run, "wait 1; drag 0 2 0; wait 1.9; show Board; rotate 1; show Canvas");
		var s = Shows(o);
		// 1.9 s after the drop the bonus is still counting up, so the score lies between the base
		// and the total.
		Assert.InRange(Score(s[0]), 13, 100);
		// Holding the pointer jumps to the final score of 12 + 20 × 6 = 132 and sets the turns
		// left to 0.
		Assert.Equal(12 + 20 * 6, Score(s[1]));
		Assert.Equal("0", Text(s[1], "TurnsLeftText"));
	}

	// The board after one drop onto (or beside) the stage's gimmick, with its panel shown first.
	static List<string> Gimmick(int stageNo, string gimmick, int[][] board, string drag) =>
		Shows(Play(new GameRun(Stage(stageNo, board, W(new[] { 1, 0 }, new[] { 2, 1 }, null), 0, null, gimmick)),
			"wait 1; show GimmickPanel; tap GimmickOkButton; " + drag + "; wait 1.5; show Board"));

	[Fact]
	public void RandomChangeSquareTurnsANumberIntoAnotherOne()
	{
		// The 0 lands at (0, 3) and the 1 lands on the R square at (1, 3), which then holds 0 or
		// 2.
		var s = Gimmick(1, "RANDOM_CHANGE", B(N(4, 4, 2)), "drag 0 0 3");
		Assert.Contains("GimmickText \"It will be another number randomly.\"", s[0]);
		Assert.Matches("^0 R[02] . . .$", Row(s[1], 3));
	}

	[Fact]
	public void MoveSquareMovesItsNumberOneSquareTheArrowWay()
	{
		// The 1 dropped on the arrow square at (1, 1) moves one square up to (1, 2).
		var s = Gimmick(2, "MOVE", B(N(4, 4, 2)), "drag 0 0 1");
		Assert.Contains("GimmickText \"It moves in the direction shown.\"", s[0]);
		Assert.Equal(". 1 . . .", Row(s[1], 2));
		Assert.Equal("0 M^. . . .", Row(s[1], 1));
	}

	[Fact]
	public void FallSquareDropsItsNumberUntilItMeetsAnother()
	{
		// The 1 dropped on the F square at (1, 4) falls until it meets the 2 at (1, 1), stopping
		// at (1, 2).
		var s = Gimmick(3, "FALL", B(N(1, 1, 2)), "drag 0 0 4");
		Assert.Contains("GimmickText \"Fall until the bottom or hits another panel.\"", s[0]);
		Assert.Equal("0 F. . F. .", Row(s[1], 4));
		Assert.Equal(". 1 . . .", Row(s[1], 2));
		Assert.Equal(". 2 . . .", Row(s[1], 1));
	}

	[Fact]
	public void ExchangeSquareSwapsItsNumberWithOneDroppedBesideIt()
	{
		// The 1 dropped at (1, 1) beside the E square swaps with its 2, giving "0 2 E1".
		var s = Gimmick(4, "EXCHANGE", B(N(2, 1, 2)), "drag 0 0 1");
		Assert.Contains("GimmickText \"It will be replaced with a panel set next to it.\"", s[0]);
		Assert.Equal("0 2 E1 . .", Row(s[1], 1));
	}

	[Fact]
	public void DynamiteBesideAClearBlowsTheNumbersAroundItAndShakesTheBoard()
	{
		// The raw cell {2, 2, 9, 2} shows as D9; dropping {1, 1} at (0, 3) clears four 1s beside
		// it.
		var run = new GameRun(Stage(5, B(N(0, 2, 1), N(1, 2, 1), N(3, 3, 0), N(3, 1, 2), N(2, 1, 0), N(4, 4, 2), new[] { 2, 2, 9, 2 }),
			W(new[] { 1, 1 }, new[] { 2, 1 }, null), 0, null, "DYNAMITE"));
		var o = Play(run, "wait 1; show GimmickPanel; tap GimmickOkButton; show Board; drag 0 0 3; wait 1.5; show Board");
		var s = Shows(o);
		Assert.Contains("GimmickText \"When destroying it destroys the panels in all directions.\"", s[0]);
		Assert.Equal("1 1 D9 . .", Row(s[1], 2));
		// The four cleared 1s score 4 and the dynamite adds its 9, giving 13.
		Assert.Equal(4 + 9, Score(s[2]));
		Assert.Equal(". . . . 2", Row(s[2], 4));
		for (int y = 0; y < 4; y++)
			Assert.Equal(". . . . .", Row(s[2], y));
		Assert.Contains("Board [board] anim Shake", s[2]);
		Assert.Contains("sound: dynamiteSe", o);
	}

	[Fact]
	public void NoRoomForAWaitingGroupEndsTheStageWithTurnsLeft()
	{
		// Every free square except (0, 0) and (1, 0) gets (x + 2y) mod 3; for example (3, 0) gets
		// 0.
		var board = new List<int[]> { Stone(1, 3, 8, true), Stone(3, 1, 12, true), Stone(2, 2, 99) };
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 5; y++)
				if ((y > 0 || x > 1) && !board.Any(c => c[0] == x && c[1] == y))
					board.Add(N(x, y, (x + 2 * y) % 3));
		// The one drop fills the last two squares, so no waiting group has room and the game ends
		// at turn 1.
		var s = Shows(Play(new GameRun(LastTurn(0, board.ToArray())), "wait 1; drag 0 0 0; wait 1; show Canvas"))[0];
		Assert.Contains("turns 1  level 1  turn NONE  finished", s);
		Assert.Equal("0 1 2 0 1", Row(s, 0));
		Assert.Contains("GameOverPanel anim Failed", s);
		Assert.Equal("29", Text(s, "TurnsLeftText"));
	}

	[Fact]
	public void ASavedBoardIsRestoredAsItWasOnTheNextLaunch()
	{
		var run = new GameRun(Stage(0, B(N(0, 0, 1), N(1, 0, 1), Stone(3, 1, 12, true), Stone(1, 3, 8, true), Stone(2, 2, 99), N(4, 4, 0)),
			W(new[] { 1, 1 }, new[] { 0, 2 }, new[] { 2, 1, 0 })));
		// Rotate slot 2 and clear four 1s beside the 12 stone: 4 + 12 = 16.
		var before = Shows(Play(run, "wait 1; rotate 2; drag 0 2 0; wait 2; show Board"))[0];
		Assert.Equal(16, Score(before));
		Assert.EndsWith("2:[_ 1/0 2]", Waiting(before));
		// The second Play call is a fresh launch that reads the save the first one wrote.
		var after = Shows(Play(run, "wait 1; show Board"))[0];
		Assert.Contains("scene stageMain", after);
		for (int y = 0; y < 5; y++)
			Assert.Equal(Row(before, y), Row(after, y));
		Assert.Equal(Status(before), Status(after));
		Assert.Equal(Waiting(before), Waiting(after));
	}

	// A stage's coins count once. The first commit pays them again on a resume (StageGameMaster.SetAll and Start
	// reset the star record) and on an undo (GameMaster.TurnsBack keeps `coin` and adds the save's on top).
	static JObject OneStarAway() =>
		Stage(0, B(N(0, 0, 1), N(1, 0, 1), N(2, 2, 0), N(3, 3, 0), N(4, 3, 0), Stone(0, 4, 5, true)), W(new[] { 1, 1 }, new[] { 0, 2 }, null), 0,
			s => s.score = 66);

	[Fact]
	public void ResumingAGameDoesNotPayItsStarCoinsAgain()
	{
		// The stage stands at score 66; the clear of four 1s brings it to 70, which pays 5 coins.
		var run = new GameRun(OneStarAway());
		var played = Shows(Play(run, "wait 1; drag 0 2 0; wait 1.5; show Canvas"))[0];
		Assert.Contains("score 70", played);
		Assert.Equal("5 ネコイン獲得！", Text(played, "GettingCoinText"));
		// The relaunch resumes at 70, and a further clear to 74 still reports 5 coins.
		var resumed = Shows(Play(run, "wait 1; show Canvas; drag 1 1 3; wait 1.5; show Canvas"));
		Assert.Contains("score 70", resumed[0]);
		Assert.Contains("score 74", resumed[1]);
		Assert.Equal("5 ネコイン獲得！", Text(resumed[0], "GettingCoinText"));
		Assert.Equal("5 ネコイン獲得！", Text(resumed[1], "GettingCoinText"));
	}

	[Fact]
	public void UndoDoesNotCountTheStageCoinsTwice()
	{
		var run = new GameRun(OneStarAway());
		// The second drop is undone, which brings back turn 1 at score 70.
		var s = Shows(Play(run, "wait 1; drag 0 2 0; wait 1.5; drag 1 0 2; wait 1; tap UndoButton; wait 0.5; show Canvas"))[0];
		Assert.Contains("score 70  turns 1", s);
		Assert.Equal("5 ネコイン獲得！", Text(s, "GettingCoinText"));
		// Only one save remains, and it records the 5 coins a single time.
		Assert.Equal(5, (int)Saves(run).Single()["coin"]);
	}
}
