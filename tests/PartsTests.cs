// Jobs 13-21 (endless game, device, services, coins and items, stage generator, unused parts) and the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace PartsTests
{
	// Whole games: the built host as a child process.
	public class GameRuns
	{
		// A saved endless game ("main", mode 0 unless given, 5x5) one move from its end: rows 1-4 alternate 2 and 3,
		// row 0 is ". . 1 1 2"; slot 0 holds [1 1] (or nothing), slots 1 and 2 hold L groups, 7 coins earned.
		// Dropping [1 1] on 0 0 clears the four 1s (40 points) and leaves a straight gap no L fits.
		static Save Endless(int mode = 0, int hitpoint = 3, bool pair = true)
		{
			// Each entry is x, y, number: row 0 gets 1 at x 2 and x 3 and 2 at x 4, and x 0 and x
			// 1 stay empty.
			var board = new List<int[]> { new[] { 2, 0, 1 }, new[] { 3, 0, 1 }, new[] { 4, 0, 2 } };
			// (x + y) % 2 + 2 gives 3 at (0, 1) and 2 at (1, 1), so squares side by side in rows
			// 1-4 always differ.
			for (int x = 0; x < 5; x++)
				for (int y = 1; y < 5; y++)
					board.Add(new[] { x, y, (x + y) % 2 + 2 });
			// Stage number 0 is only a placeholder for StageSave; with pair false, slot 0 is null
			// and starts empty.
			var s = GameRun.StageSave(0, board.ToArray(), new[] { pair ? new[] { 1, 1 } : null, new[] { 1, 2, 3 }, new[] { 2, 3, 1 } });
			// StageSave builds a stage turn in stageMain, so the scene name and these fields are
			// overwritten to make it the endless scene's save.
			s.sceneName = "main";
			s.mode = mode;
			s.hitpoint = hitpoint;
			s.coin = 7;
			return s;
		}

		/// <summary>
		/// GameRun.Play returns standard error after standard output, so any exception or error
		/// report from the host fails every game test here.
		/// </summary>
		static string Play(GameRun run, string script, string arg = null)
		{
			var o = run.Play(script, arg);
			Assert.DoesNotContain("Exception", o);
			Assert.DoesNotContain("\nerror: ", o);
			return o;
		}

		/// <summary>
		/// Each call starts a fresh run with its own folder and prefs file.
		/// </summary>
		static string Play(JObject prefs, string script) => Play(new GameRun(prefs), script);

		// Each part appears after the one before it.
		static void InOrder(string text, params string[] parts)
		{
			// at moves past the end of each match, so the parts must appear in this order without
			// overlap: for "ab", "b", "a" it fails once "a" is not found after position 2.
			int at = 0;
			foreach (var p in parts)
			{
				int i = text.IndexOf(p, at, StringComparison.Ordinal);
				Assert.True(i >= 0, "missing \"" + p + "\" after position " + at + " in:\n" + text);
				at = i + p.Length;
			}
		}

		// The output that follows each line `> marker`, in order (index 0 is what came before the first).
		static string[] After(string o, string marker) => o.Split("> " + marker + "\n");

		/// <summary>
		/// Regex.Escape makes part match literally, and the matches counted do not overlap.
		/// </summary>
		static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

		[Fact]
		public void Job13_EndlessGameOpensFromTitleWithTheBestOfItsModeAndSize()
		{
			// High scores are keyed by mode and board size: only HighScore0_5 fits mode 0 on 5x5,
			// so 120 must show while 999 (mode 1) and 555 (size 4) must not.
			var prefs = GameRun.Returning();
			prefs["HighScore0_5"] = 120;
			prefs["HighScore1_5"] = 999;
			prefs["HighScore0_4"] = 555;
			var run = new GameRun(prefs);
			var o = Play(run, "wait 0.5; tap EndlessButton; wait 1.5; show");
			InOrder(o, "scene: title", "> tap EndlessButton", "scene: main", "board 5x5  score 0  turns 0  level 1  turn NONE  playing",
				"HighScoreText \"120\"");
			Assert.Matches(@"waiting  0:\[.+\]   1:\[.+\]   2:\[.+\]", o);
			Assert.DoesNotContain("Hearts", o);
			Assert.DoesNotContain("TimerBar", o);
			// Opening one game counts as one play.
			Assert.Equal(1, (int)run.Prefs["PlayCount"]);
		}

		// No room for a waiting group ends the game: result panel, coins banked, play logged; the best score is kept
		// under its mode and size, and only a new best is logged and reported to the leaderboard. Retry starts afresh.
		[Theory]
		[InlineData(0)]
		[InlineData(100)]
		public void EndlessGameEndsWhenNoGroupFits(int best)
		{
			// Without a CoinCount key of its own, the save's 7 coins are added to the 5 set here,
			// so 12 is expected after the end.
			var prefs = GameRun.WithSaves(Endless());
			prefs["CoinCount"] = 5;
			prefs["HighScore1_5"] = 999;
			prefs["HighScore0_4"] = 777;
			if (best > 0)
				prefs["HighScore0_5"] = best;
			var run = new GameRun(prefs);
			var o = Play(run, "wait 1.2; drag 0 0 0; wait 3; show FinishPanel; tap RetryButton; wait 1.5; show Canvas");
			// With no best (0) the 40 just scored is kept; with 100 the old best stays, so kept is
			// 40 or 100.
			int kept = Math.Max(best, 40);
			// Index 1 is everything after the show FinishPanel line up to the next marker.
			var finish = After(o, "show FinishPanel")[1];
			InOrder(finish, "score 40  turns 1  level 1  turn NONE  finished", " 0 |    .    .    .    .    2", "FinishPanel anim Finish",
				"ResultBestText \"" + kept + "\"", "RetryButton \"Retry\" [button] (button)", "TitleButton \"Title\" [button] (button)");
			Assert.Contains("analytics: event post_score (character=0, level=1, score=40)", o);
			// Only a score above the old best is logged as HighScore and sent to the leaderboard:
			// true for best 0, false for best 100.
			if (best < 40)
			{
				Assert.Contains("analytics: event HighScore (Mode=0, Level=1, Play_Count=0, score=40)", o);
				Assert.Contains("leaderboard: YOUR_LEADERBOARD_ID_ENDLESS_5 40", o);
			}
			else
			{
				Assert.DoesNotContain("event HighScore", o);
				Assert.DoesNotContain("leaderboard:", o);
			}
			// Retry opens a fresh game that shows the kept best and the banked coins.
			var retry = After(o, "tap RetryButton")[1];
			InOrder(retry, "scene: main", "score 0  turns 0", "HighScoreText \"" + kept + "\"", "CoinText \"12\"");
			var p = run.Prefs;
			Assert.Equal(12, (int)p["CoinCount"]);
			Assert.Equal(kept, (int)p["HighScore0_5"]);
			// Keys of other modes and sizes must not be touched by the endless game's end.
			Assert.Equal(999, (int)p["HighScore1_5"]);
			Assert.Equal(777, (int)p["HighScore0_4"]);
			Assert.Equal(1, (int)p["PlayCount"]);
		}

		// Speed mode (a save with mode 1): 5.8 s for the first turn, then 5 s; at 0 a heart is lost and the board shakes;
		// the game ends at 0 hearts.
		[Fact]
		public void SpeedModeLosesAHeartEachTimeTheTimerRunsOut()
		{
			var run = new GameRun(GameRun.WithSaves(Endless(mode: 1, hitpoint: 2)));
			// The four shows fall after 6, 6.5, 11.2 and 11.7 seconds of waiting, after the 5.8 s
			// first turn and after the 5 s second turn have run out.
			var o = Play(run, "wait 6; show; wait 0.5; show; wait 4.7; show; wait 0.5; show");
			// Each entry after 0 holds one show's output plus the wait that follows it, which is
			// why the sound of a lost heart is looked for in s[1].
			var s = After(o, "show");
			Assert.DoesNotContain("damageSe", s[0]);
			Assert.DoesNotContain("damageSe", s[2]);
			InOrder(s[1], "playing", "Board [board]\n", "TimerBar [timer_bar] fill", "Heart0 [heart]", "Heart1 [heart]", "Heart2 [heart_empty]");
			Assert.Contains("sound: damageSe", s[1]);
			InOrder(s[2], "playing", "Board [board] anim Shake", "Heart0 [heart]", "Heart1 [heart_empty]", "Heart2 [heart_empty]");
			InOrder(s[3], "playing", "Heart0 [heart]", "Heart1 [heart_empty]");
			InOrder(s[4], "finished", "Heart0 [heart_empty]", "Heart1 [heart_empty]", "FinishPanel anim Finish");
			// The game's end is logged before the next show reports it finished.
			Assert.Contains("analytics: event post_score (character=1, level=1, score=0)", s[3]);
			// Ending the game removes the saved game, while the 7 coins earned are banked.
			Assert.False(run.Prefs.ContainsKey("Save"));
			Assert.Equal(7, (int)run.Prefs["CoinCount"]);
		}

		[Fact]
		public void Job14_BackKeyInAGameAsksThenYesRoutesOnFromTheFirstScene()
		{
			// Yes restarts from the first scene, which routes straight back to the saved game, so
			// slot 0 still holds [1 1].
			var o = Play(GameRun.WithSaves(Endless()), "wait 1.2; back; show RefreshDialog; tap YesButton; wait 0.5; show Board");
			InOrder(o, "scene: main", "> back", "RefreshDialog", "Message \"This game will be reset.\\n Is it OK ？\"", "YesButton \"Yes\" [button] (button)",
				"> tap YesButton", "sound: click", "scene: init", "scene: main", "> show Board", "waiting  0:[1 1]");
		}

		[Fact]
		public void BackKeyOnTheFirstSceneQuitsTheApp()
		{
			var o = Play(GameRun.Returning(), "back; wait 1; show");
			InOrder(o, "scene: init", "> back", "app: quit");
			// The app quits before the wait line is read, so it is never echoed.
			Assert.DoesNotContain("> wait", o);
		}

		[Fact]
		public void BackKeyDialogNoClosesIt()
		{
			var o = Play(GameRun.Returning(), "wait 0.5; back; show RefreshDialog; tap NoButton; wait 0.5; show RefreshDialog");
			var s = After(o, "show RefreshDialog");
			InOrder(s[1], "NoButton \"No\" [button] (button)", "> tap NoButton", "sound: click");
			// No answer closes the dialog on the title without reloading the first scene.
			InOrder(s[2], "scene title", "nothing active named RefreshDialog");
			Assert.DoesNotContain("scene: init", s[1] + s[2]);
		}

		[Fact]
		public void BackKeyWithoutADialogLoadsTheFirstScene()
		{
			var o = Play(GameRun.Returning(), "wait 0.5; tap MapButton; wait 1; back; wait 0.5");
			// From the map, back goes through the first scene, which routes on to the title.
			InOrder(o, "scene: map", "> back", "scene: init", "scene: title");
			Assert.DoesNotContain("RefreshDialog", o);
		}

		// Resume 1 is skipped, then every third call shows (resume 4); resume 5 follows that ad and is skipped,
		// so the next one shows on resume 8.
		[Fact]
		public void Job15_ResumeShowsAnInterstitialExceptTheFirstTimeAndAfterAnAd()
		{
			// Twelve pause and resume pairs; entry 0 of the split is the text before the first
			// resume, so index i is the output after resume number i.
			var o = Play(GameRun.Returning(), "wait 0.5" + string.Concat(Enumerable.Repeat("; pause; resume", 12)));
			var shown = After(o, "resume").Select((s, i) => (s, i)).Where(x => x.s.Contains("ads: interstitial shown")).Select(x => x.i);
			Assert.Equal(new[] { 4, 8, 12 }, shown);
		}

		[Fact]
		public void ResumeAfterARewardedVideoShowsNoInterstitial()
		{
			// pair false leaves slot 0 empty so AddButton 0 has a slot to fill; resume 1 comes
			// before the video and resumes 2-5 after it.
			var o = Play(GameRun.WithSaves(Endless(pair: false)),
				"wait 1.2; pause; resume; tap AddButton 0; wait 1" + string.Concat(Enumerable.Repeat("; pause; resume", 4)));
			Assert.Contains("ads: rewarded video closed", After(o, "tap AddButton 0")[1]);
			var shown = After(o, "resume").Select((s, i) => (s, i)).Where(x => x.s.Contains("ads: interstitial shown")).Select(x => x.i);
			// Without the video the first interstitial would come on resume 4, as in the test
			// above; here the only one comes on resume 5.
			Assert.Equal(new[] { 5 }, shown);
		}

		[Fact]
		public void InterstitialShowsOnEveryThirdTitleToMapCall()
		{
			// Three taps on MapButton; taps[3] is the output after the third.
			var o = Play(GameRun.Returning(), "wait 0.5; tap MapButton; wait 1; tap BackButton; wait 1; tap MapButton; wait 1; tap BackButton; wait 1; tap MapButton; wait 1");
			var taps = After(o, "tap MapButton");
			// Exactly one interstitial in the whole run, and it comes with the third trip to the
			// map.
			Assert.Equal(1, Count(o, "ads: interstitial shown"));
			Assert.Contains("ads: interstitial shown", taps[3]);
			Assert.Contains("scene: map", taps[3]);
		}

		[Fact]
		public void Job16_RewardedVideoReloadsAfterUseAndOtherAdsLoad()
		{
			var o = Play(GameRun.WithSaves(Endless(pair: false)), "wait 1.2; tap AddButton 0; wait 1; show Board");
			// before[0] is the start-up before the tap, before[1] the tap and the second that
			// follows.
			var before = After(o, "tap AddButton 0");
			Assert.Contains("ads: banner loaded", before[0]);
			Assert.Contains("ads: interstitial loaded", before[0]);
			// A single rewarded video load at start, so the load after closing is a reload and not
			// a second start-up load.
			Assert.Equal(1, Count(before[0], "ads: rewarded video loaded"));
			InOrder(before[1], "ads: rewarded video shown", "ads: rewarded video rewarded reward 1", "ads: rewarded video closed", "ads: rewarded video loaded");
			// The reward fills the empty slot 0 with a group.
			Assert.Matches(@"waiting  0:\[.+\]", before[1]);
		}

		[Fact]
		public void NoAdsKeyStopsBannerAndInterstitialButNotTheVideo()
		{
			var prefs = GameRun.Returning();
			prefs["NoAds"] = 1;
			var o = Play(prefs, "wait 1");
			Assert.Contains("ads: rewarded video loaded", o);
			// With NoAds set, banner and interstitial are not even loaded, so neither word
			// appears.
			Assert.DoesNotContain("banner", o);
			Assert.DoesNotContain("interstitial", o);
		}

		[Fact]
		public void Job17_EachSceneSendsItsScreen()
		{
			var o = Play(GameRun.Returning(), "wait 0.5; tap MapButton; wait 1");
			InOrder(o, "scene: init", "analytics: screen init", "scene: title", "analytics: screen title", "scene: map", "analytics: screen map");
		}

		[Fact]
		public void Job18_MusicStartsWithTheSavedVolumeAndEffectsPlay()
		{
			var prefs = GameRun.WithSaves(Endless());
			prefs["BgmVolume"] = 0.4f;
			var o = Play(prefs, "wait 1.2; show BgmController; rotate 1; drag 0 0 0");
			InOrder(o, "scene main  volume 0.4", "BgmController playing bgm", "> rotate 1", "sound: rotateSe", "> drag 0 0 0", "sound: putSe");
		}

		[Fact]
		public void MusicVolumeDefaultsToOneAndIsSaved()
		{
			var run = new GameRun(GameRun.Returning());
			var o = Play(run, "wait 0.5; show BgmController");
			InOrder(o, "scene title  volume 1", "BgmController playing bgm");
			// With no BgmVolume key the volume 1 is used and written back to the prefs.
			Assert.Equal(1f, (float)run.Prefs["BgmVolume"]);
		}

		[Fact]
		public void Job20_MakeStageAppendsStages3To300()
		{
			var run = new GameRun();
			// GameRun points DATA_PATH at the data folder under its own directory, so this is the
			// file the host writes.
			var file = Path.Combine(run.Dir, "data", "StageData.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// The existing line must stay at the head, as new stages are appended after it.
			File.WriteAllText(file, "//kept\n");
			var o = Play(run, "", "makestage");
			Assert.Contains("makestage: appended to " + file, o);
			var text = File.ReadAllText(file);
			Assert.StartsWith("//kept\n//Stage3\nnew NormalMapStage(new Conditions(Conditions.CLEAR_TYPE.DELETE_COUNT, ", text);
			var stages = Regex.Matches(text, @"^//Stage(\d+)$", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value));
			// Enumerable.Range(3, 298) is 3 through 300, each header once and in order, with one
			// NormalMapStage per stage.
			Assert.Equal(Enumerable.Range(3, 298), stages);
			Assert.Equal(298, Count(text, "new NormalMapStage("));
			// Stages 11-14 bring in the exchange square, then dynamite.
			foreach (var (no, type) in new[] { (11, "EXCHANGE"), (12, "EXCHANGE"), (13, "DYNAMITE"), (14, "DYNAMITE") })
				Assert.Contains("SQUARE_TYPE." + type, Regex.Match(text, "//Stage" + no + "\n[^/]*").Value);
		}
	}

	// Classes that need no scene, on the stand-in engine in this process. The engine's state is static, so every
	// in-process test lives in this one class (its tests run one at a time).
	public class InProcess
	{
		static InProcess()
		{
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Directory.CreateTempSubdirectory("parts").FullName, "prefs.json"));
			Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
		}

		// Design sheets 0 and 5, registered before the item master loads them.
		static readonly Sprite[] sheet0 = Sheet("square_00"), sheet5 = Sheet("square_05");
		static ItemMaster im;
		static SeController se;

		/// <summary>
		/// Seven sprites named like square_05_3, stored under SquareDesign/ plus the sheet name.
		/// </summary>
		static Sprite[] Sheet(string name)
		{
			var a = Enumerable.Range(0, 7).Select(k => Sprite.Create(name + "_" + k)).ToArray();
			EngineHost.AddResources("SquareDesign/" + name, a);
			return a;
		}

		static ItemMaster Items() => im ??= Object.FindObjectOfType<ItemMaster>() ?? new GameObject("ItemMaster").AddComponent<ItemMaster>();

		/// <summary>
		/// Made once and cached, with the AudioSource added first so it is already present when the
		/// SeController is added and woken.
		/// </summary>
		static SeController Se()
		{
			if (se != null)
				return se;
			var go = new GameObject("SeController");
			go.AddComponent<AudioSource>();
			se = go.AddComponent<SeController>();
			se.allEraseSe = AudioClip.Create("allEraseSe");
			return se;
		}

		static T Make<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

		/// <summary>
		/// A number design costing 100, which GaPurchaseItem later reports as value=100.
		/// </summary>
		static Item Design(int id, string name) => new Item(id, Item.ITEM_TYPE.NUMBER_DESIGN, Item.ITEM_EFFECT.NONE, name, name, "", "", 100);

		[Fact]
		public void Job19_CoinsItemsAndInventory()
		{
			var items = Items();
			var designs = items.GetItemList(Item.ITEM_TYPE.NUMBER_DESIGN);
			// The master lists 20 number designs and no use items.
			Assert.Equal(20, designs.Count);
			Assert.Empty(items.GetItemList(Item.ITEM_TYPE.USE_ITEM));
			Assert.Equal("SHINSENGUMI", items.GetItem(12).itemName);
			Assert.Equal("ONMYOJI", items.GetItemName(5));
			Assert.Same(sheet5[0], items.GetItemSprite(5));
			// An unknown id gives null for both name and sprite.
			Assert.Null(items.GetItemName(99));
			Assert.Null(items.GetItemSprite(99));

			// The inventory key is removed so counts start from nothing, as the prefs file is
			// shared by every test in this class.
			PlayerPrefs.DeleteKey("Inventory");
			var inv = new InventoryController(designs);
			inv.IncreaseItem(items.GetItem(5), 2);
			inv.TakeFromWarehouse(12, 1);
			Assert.True(inv.CheckUseItem(items.GetItem(5), 2));
			Assert.False(inv.CheckUseItem(items.GetItem(12), 2));
			// A new controller reads the counts back from PlayerPrefs, so each change is stored at
			// once.
			var reloaded = new InventoryController(designs);
			Assert.Equal(2, reloaded.GetItemCount(items.GetItem(5)));
			Assert.Equal(1, reloaded.GetItemCount(items.GetItem(12)));
			Assert.Equal(0, reloaded.GetItemCount(items.GetItem(6)));

			// 10 + 25 gives 35; using 15 leaves 20, which is also written to CoinCount.
			PlayerPrefs.SetInt("CoinCount", 10);
			var cm = Make<CoinMaster>("CoinMaster");
			cm.AddCoin(25);
			Assert.Equal(35, cm.GetCoinCount());
			Assert.True(cm.UseCoin(15));
			Assert.Equal(20, cm.GetCoinCount());
			Assert.Equal(20, PlayerPrefs.GetInt("CoinCount"));
		}

		[Fact]
		public void CoinsAreRefusedWhenTooFew()
		{
			PlayerPrefs.SetInt("CoinCount", 5);
			var cm = Make<CoinMaster>("CoinMaster");
			// With 5 coins a request for 6 is refused and nothing is taken; 5 is allowed and
			// leaves 0, after which even 1 is refused.
			Assert.False(cm.CheckUse(6));
			Assert.False(cm.UseCoin(6));
			Assert.Equal(5, cm.GetCoinCount());
			Assert.True(cm.CheckUse(5));
			Assert.True(cm.UseCoin(5));
			Assert.Equal(0, PlayerPrefs.GetInt("CoinCount"));
			Assert.False(cm.UseCoin(1));
			Assert.Equal(0, cm.GetCoinCount());
		}

		[Fact]
		public void InventoryCountsNeverGoBelowZeroAndTypedListsSkipEmptyOnes()
		{
			PlayerPrefs.DeleteKey("Inventory");
			Item a = Design(5, "A"), b = Design(6, "B");
			var undo = new Item(30, Item.ITEM_TYPE.USE_ITEM, Item.ITEM_EFFECT.TURN_BACK, "U", "U", "", "", 50);
			var list = new List<Item> { a, b, undo };
			var inv = new InventoryController(list);
			// A count of 0 cannot go down; with 1 held, taking 2 fails and leaves it at 1.
			Assert.False(inv.DecreaseItem(a, 1));
			inv.IncreaseItem(a, 1);
			Assert.False(inv.DecreaseItem(a, 2));
			Assert.Equal(1, inv.GetItemCount(a));
			Assert.True(inv.DecreaseItem(a, 1));
			Assert.False(inv.DecreaseItem(a, 1));
			Assert.False(inv.CheckUseItem(a, 1));
			inv.IncreaseItem(b, 1);
			inv.IncreaseItem(undo, 2);

			// The full list keeps all three items, a at 0, while a typed list leaves out items
			// whose count is 0.
			var all = inv.GetList();
			Assert.Equal(3, all.Count);
			Assert.Equal(0, all[a]);
			Assert.Equal(new[] { b }, inv.GetList(Item.ITEM_TYPE.NUMBER_DESIGN).Keys);
			Assert.Equal(2, inv.GetList(Item.ITEM_TYPE.USE_ITEM)[undo]);
			Assert.Equal(0, new InventoryController(list).GetItemCount(a));
		}

		[Fact]
		public void ProbabilityAtZeroAndHundredPercent()
		{
			// Repeated 300 times so a random draw would surely show up at the 0 and 100 percent
			// edges, in both the int and the float overloads.
			for (int i = 0; i < 300; i++)
			{
				Assert.False(ProbabilityCalclator.DetectFromPercent(0));
				Assert.False(ProbabilityCalclator.DetectFromPercent(0f));
				Assert.True(ProbabilityCalclator.DetectFromPercent(100));
				Assert.True(ProbabilityCalclator.DetectFromPercent(100f));
			}
		}

		[Fact]
		public void ItemDetailShowsAnItemAndCloseHidesItsPanel()
		{
			var items = Items();
			var item = items.GetItem(5);
			// The inventory is shared with earlier tests, so the count held is read first and 2
			// added to it.
			int held = items.inventory.GetItemCount(item);
			items.inventory.TakeFromWarehouse(5, 2);
			var panel = new GameObject("Panel");
			var d = Make<ItemDetailController>("Detail");
			d.transform.SetParent(panel.transform);
			d.nameText = Make<Text>("Name");
			d.contents = Make<Text>("Contents");
			d.inventoryCount = Make<Text>("Count");
			d.inventoryCountTitle = Make<Text>("CountTitle");
			d.image = Make<Image>("Image");
			d.contents.text = "old";
			d.SetItemDetail(item);
			// Checked only after a frame, so the assertions hold whether the texts are written at
			// once or on the next frame.
			EngineHost.Frame();
			Assert.Equal("ONMYOJI", d.nameText.text);
			Assert.Equal("", d.contents.text);
			Assert.Equal((held + 2).ToString(), d.inventoryCount.text);
			Assert.Equal("Possesion:", d.inventoryCountTitle.text);
			Assert.Same(sheet5[0], d.image.sprite);
			// Close hides the parent panel, not just the detail object.
			d.Close();
			Assert.False(panel.activeSelf);
		}

		// Text shadows take the text's sorting layer, one order behind; SetNum writes both texts.
		[Fact]
		public void ComboTextSetsItsNumberAndShadows()
		{
			var go = new GameObject("Combo");
			// The object stays inactive while its fields are set, so the component's waking code
			// runs only at SetActive(true), with every field in place.
			go.SetActive(false);
			var mr = go.AddComponent<MeshRenderer>();
			mr.sortingLayerName = "Effect";
			mr.sortingOrder = 5;
			var c = go.AddComponent<ComboText>();
			c.shadow = Make<MeshRenderer>("Shadow");
			c.shadow2 = Make<MeshRenderer>("Shadow2");
			c.comboNumText = Make<TextMesh>("Num");
			c.comboShadowNumText = Make<TextMesh>("NumShadow");
			go.SetActive(true);
			// The shadows copy the text's layer and sit one order behind: 5 gives 4.
			Assert.Equal(("Effect", 4), (c.shadow.sortingLayerName, c.shadow.sortingOrder));
			Assert.Equal(("Effect", 4), (c.shadow2.sortingLayerName, c.shadow2.sortingOrder));
			c.SetNum(12);
			Assert.Equal("12", c.comboNumText.text);
			Assert.Equal("12", c.comboShadowNumText.text);
		}

		[Fact]
		public void CrossTextPutsItsShadowBehind()
		{
			var go = new GameObject("Cross");
			go.SetActive(false);
			var mr = go.AddComponent<MeshRenderer>();
			mr.sortingLayerName = "Effect";
			mr.sortingOrder = 3;
			var c = go.AddComponent<CrossText>();
			c.shadow = Make<MeshRenderer>("Shadow");
			go.SetActive(true);
			// Order 3 gives the shadow 2.
			Assert.Equal(("Effect", 2), (c.shadow.sortingLayerName, c.shadow.sortingOrder));
		}

		// The line grows from pos1 to pos2 in 0.3 s and stops there; a horizontal line turns its end marker -90°.
		[Fact]
		public void LineGrowsFromItsStartToItsEnd()
		{
			var go = new GameObject("Line", typeof(LineRenderer));
			var line = go.AddComponent<LineController>();
			line.startPoint = new GameObject("Start");
			line.endPoint = new GameObject("End");
			var lr = go.GetComponent<LineRenderer>();
			line.SetLine(new Vector2(1f, 2f), new Vector2(4f, 2f));
			Assert.Equal(new Vector3(1f, 2f, 0f), lr.GetPosition(1));
			Assert.Equal(new Vector3(1f, 2f, 0f), line.startPoint.transform.position);
			Assert.Equal(new Vector3(1f, 2f, 0f), line.endPoint.transform.position);
			// Halfway through the 0.3 s growth, the end is at 1 + (4 - 1) * 0.5 = 2.5.
			EngineHost.Run(0.15f);
			Assert.Equal(2.5f, lr.GetPosition(1).x, 2);
			// 0.65 s in all, past the 0.3 s, so the line must have stopped at pos2.
			EngineHost.Run(0.5f);
			Assert.Equal(new Vector3(4f, 2f, 0f), lr.GetPosition(1));
			Assert.Equal(new Vector3(4f, 2f, 0f), line.endPoint.transform.position);
			Assert.Equal(270f, line.endPoint.transform.localEulerAngles.z);
		}

		[Fact]
		public void BonusControllerPlaysItsTwoSounds()
		{
			var go = new GameObject("Bonus");
			var au = go.AddComponent<AudioSource>();
			var b = go.AddComponent<BonusController>();
			b.bonusSe = AudioClip.Create("bonus");
			b.bonusSe2 = AudioClip.Create("bonusTrans");
			// One frame lets the controller start before its sounds are played.
			EngineHost.Frame();
			b.PlayBonusSe();
			Assert.Same(b.bonusSe, au.oneShots.Last());
			b.PlayBonusTransSe();
			Assert.Same(b.bonusSe2, au.oneShots.Last());
		}

		[Fact]
		public void AllEraseEffectPlaysItsParticlesAndSound()
		{
			var seAudio = Se().GetComponent<AudioSource>();
			// The SeController outlives the test, so earlier sounds are cleared first.
			seAudio.oneShots.Clear();
			var fx = Make<AllEraseEffect>("AllErase");
			fx.ps = fx.gameObject.AddComponent<ParticleSystem>();
			fx.playPs();
			Assert.True(fx.ps.isPlaying);
			Assert.Equal("allEraseSe", seAudio.oneShots.Last().name);
		}

		// NormaSum asks the scene's GameMaster to show its goals again in the chosen design, and plays its sound.
		[Fact]
		public void NormaSumRedisplaysTheGoals()
		{
			Items();
			PlayerPrefs.SetInt("NumberDesign", 0);
			Make<NumberDesignMaster>("NumberDesignMaster");
			var gm = Make<GameMaster>("GameMaster");
			gm.enabled = false;
			try
			{
				gm.normaImages = Enumerable.Range(0, 4).Select(i => Make<Image>("Goal" + i)).ToArray();
				// normas is private, so it is set by reflection; colours 2, 0, 3 and 1 are
				// expected to map to the sprites of the same index in design sheet 0.
				typeof(GameMaster).GetField("normas", BindingFlags.NonPublic | BindingFlags.Instance)
					.SetValue(gm, new[] { new Norma(2, 3), new Norma(0, 3), new Norma(3, 4), new Norma(1, 5) });
				var n = Make<NormaSum>("NormaSum");
				n.audioS = n.gameObject.AddComponent<AudioSource>();
				n.nextNumSe = AudioClip.Create("nextNum");
				n.SetNextSum();
				Assert.Equal(new[] { sheet0[2], sheet0[0], sheet0[3], sheet0[1] }, gm.normaImages.Select(i => i.sprite));
				n.PlayNextNumSe();
				Assert.Same(n.nextNumSe, n.audioS.oneShots.Last());
			}
			finally
			{
				gm.gameObject.SetActive(false);
			}
		}

		// SetHeart waits one frame, then fills the first `life` hearts and empties the rest.
		[Fact]
		public void HeartControllerShowsTheLivesLeft()
		{
			Sprite full = Sprite.Create("heart"), empty = Sprite.Create("heart_empty");
			var h = Make<HeartController>("Hearts");
			h.heartSprites = new[] { full, empty };
			h.heartObjs = Enumerable.Range(0, 3).Select(i => new GameObject("Heart" + i, typeof(Image))).ToArray();
			var images = h.heartObjs.Select(g => g.GetComponent<Image>()).ToArray();
			// Before the frame no image has a sprite; after it, life 1 gives one full heart and
			// two empty ones.
			h.SetHeart(1);
			Assert.All(images, i => Assert.Null(i.sprite));
			EngineHost.Frame();
			Assert.Equal(new[] { full, empty, empty }, images.Select(i => i.sprite));
			h.SetHeart(0);
			EngineHost.Frame();
			Assert.All(images, i => Assert.Same(empty, i.sprite));
		}

		[Fact]
		public void ColCountChangeClicksFromTheSecondCallOn()
		{
			var go = new GameObject("ColCountDropdown");
			go.AddComponent<Dropdown>();
			var au = go.AddComponent<AudioSource>();
			au.clip = AudioClip.Create("click");
			var c = go.AddComponent<ColCountController>();
			// The first Change plays nothing and the second plays the AudioSource's clip.
			c.Change();
			Assert.Empty(au.oneShots);
			c.Change();
			Assert.Same(au.clip, au.oneShots.Last());
		}

		// A temporary message shows the next time the dialog opens; after closing, the default comes back.
		[Fact]
		public void RefreshDialogShowsATemporaryMessageOnce()
		{
			var go = new GameObject("RefreshDialog");
			go.SetActive(false);
			go.AddComponent<AudioSource>().clip = AudioClip.Create("click");
			var rc = go.AddComponent<RefreshController>();
			rc.txt = Make<Text>("Message");
			// Set while the dialog is inactive, so it is used when the dialog next opens.
			rc.SetTempMessage("Retry?");
			go.SetActive(true);
			EngineHost.Frame();
			Assert.Equal("Retry?", rc.txt.text);
			rc.Close();
			// Closing is checked after 0.4 s of frames rather than at once.
			EngineHost.Run(0.4f);
			Assert.False(go.activeSelf);
			go.SetActive(true);
			// On reopening, the default message is back in place of the temporary one.
			Assert.Equal("This game will be reset.\n Is it OK ？", rc.txt.text);
		}

		[Fact]
		public void BgmStopMusicStopsThePlayingMusic()
		{
			var go = new GameObject("Bgm");
			var au = go.AddComponent<AudioSource>();
			au.clip = AudioClip.Create("bgm");
			var bgm = go.AddComponent<BgmController>();
			// The music starts within the first frame.
			EngineHost.Frame();
			Assert.True(au.isPlaying);
			bgm.stopMusic();
			Assert.False(au.isPlaying);
		}

		[Fact]
		public void GAManagerOtherCallsLogTheirEvents()
		{
			var ga = Make<GAManager>("GAManager");
			// Disabled at once; PlayCount 4 is read into the Adseed_Page event.
			ga.enabled = false;
			PlayerPrefs.SetInt("PlayCount", 4);
			var old = Console.Out;
			var sw = new StringWriter();
			// Console output is captured into sw and restored in finally, so a failing call cannot
			// leave the console redirected for later tests.
			Console.SetOut(sw);
			try
			{
				ga.GaRankingViewLog();
				ga.GaShareLog();
				ga.GaAdseedPageLog();
				ga.GaPurchaseItem(Design(7, "MARSHAL"));
				ga.GaPurchaseNoads();
			}
			finally
			{
				Console.SetOut(old);
			}
			// The lines are compared in call order after dropping empty lines and trailing
			// carriage returns, so the check works with either line ending.
			Assert.Equal(new[]
			{
				"analytics: event RankignVew",
				"analytics: event share (content_type=English)",
				"analytics: event Adseed_Page (Langage=English, Play_Count=4)",
				"analytics: event ecommerce_purchase (item_id=7, value=100)",
				"analytics: event ecommerce_purchase (item_id=NoAds, value=420)",
			}, sw.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')));
		}
	}
}
