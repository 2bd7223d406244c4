// The start, a stand-in for the Unity player: builds the game's scenes in code on the engine stand-in (stubs/),
// runs the frame loop, turns typed commands into taps, drags and keys, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Anima2D;
using Object = UnityEngine.Object;

static class Program
{
	static int Main(string[] args)
	{
		EngineHost.SceneLoaded += name => Console.WriteLine("scene: " + name);
		Prefabs.Register();
		if (args.Length > 0 && args[0] == "makestage")
		{
			EngineHost.AddScene("makestage", Scenes.MakeStageScene);
			EngineHost.Start();
			Step();
			Console.WriteLine("makestage: appended to " + Application.dataPath + "/StageData.txt");
			EngineHost.Quit();
			return 0;
		}
		Scenes.AddAll();
		EngineHost.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (a[0] == "quit") break;
			try { Command(a); }
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
			if (EngineHost.QuitRequested)
			{
				Console.WriteLine("app: quit");
				break;
			}
		}
		EngineHost.Quit();
		return 0;
	}

	// One frame, then the one-shot sounds (effects) it played.
	static void Step()
	{
		EngineHost.Frame();
		foreach (var au in Object.FindObjectsOfType<AudioSource>())
		{
			foreach (var clip in au.oneShots)
				Console.WriteLine("sound: " + clip.name);
			au.oneShots.Clear();
		}
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Command(string[] a)
	{
		switch (a[0])
		{
			case "wait": for (int n = (int)Math.Ceiling(F(a[1]) * 60f - 1e-3f); n > 0; n--) Step(); break;
			case "tap": Tap(a[1], a.Length > 2 ? int.Parse(a[2]) : 0); break;
			case "drag": Drag(int.Parse(a[1]), F(a[2]), F(a[3])); break;
			case "rotate": Rotate(int.Parse(a[1])); break;
			case "back":
				EngineHost.SetKey(KeyCode.Escape, true);
				Step();
				EngineHost.SetKey(KeyCode.Escape, false);
				Step();
				break;
			case "pause": EngineHost.Pause(true); break;
			case "resume": EngineHost.Pause(false); Step(); break;
			case "show": Show(a.Length > 1 ? a[1] : null); break;
			default: Console.WriteLine("commands: wait S | tap NAME [N] | drag SLOT X Y | rotate SLOT | back | pause | resume | show [NAME] | quit"); break;
		}
	}

	// Every active object of the scene (and the kept ones), parents before children.
	static IEnumerable<GameObject> All(IEnumerable<GameObject> roots)
	{
		foreach (var g in roots)
		{
			if (!g.activeInHierarchy) continue;
			yield return g;
			var kids = new List<GameObject>();
			for (int i = 0; i < g.transform.childCount; i++) kids.Add(g.transform.GetChild(i).gameObject);
			foreach (var k in All(kids)) yield return k;
		}
	}

	static bool Named(GameObject g, string name) => g.name == name || g.name == name + "(Clone)";

	static void Tap(string name, int n)
	{
		var b = All(EngineHost.SceneObjects()).Where(g => Named(g, name) && g.GetComponent<Button>()).Skip(n).FirstOrDefault();
		if (b == null) { Console.WriteLine("no active button " + name + " " + n); return; }
		b.GetComponent<Button>().Click();
		Step();
	}

	static Vector3 ToScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	static void Press(bool held, Vector3 world)
	{
		EngineHost.SetMouse(held, ToScreen(world));
		Step();
	}

	// Presses on the waiting group, moves the pointer over the board to square X Y in ten frames and lets go.
	static void Drag(int slot, float x, float y)
	{
		var gm = Playing();
		if (!gm) return;
		var grp = gm.reserveSquare[slot].GetNumberGroup();
		if (!grp) { Console.WriteLine("slot " + slot + " is empty"); return; }
		Vector3 from = grp.transform.position;
		// A hair off the exact point, so that no tile sits on the edge between two squares.
		Vector3 to = gm.GetSquare(0, 0).transform.position + new Vector3(x + 0.02f, y + 0.02f, 0f) * gm.numberDistance;
		Press(true, from);
		for (int i = 1; i <= 10; i++) Press(true, Vector3.Lerp(from, to, i / 10f));
		Press(false, to);
		Console.WriteLine(grp ? "the group went back to slot " + slot : "placed");
	}

	// A short tap where the group waits (it turns the group; also holds the pointer for one frame).
	static void Rotate(int slot)
	{
		var gm = Playing();
		if (!gm) return;
		var at = gm.reserveSquare[slot].transform.position;
		Press(true, at);
		Press(false, at);
	}

	// The scene's GameMaster once its board is made, else null (and a note).
	static GameMaster Playing()
	{
		var gm = Object.FindObjectOfType<GameMaster>();
		if (gm && gm.numberDistance > 0f) return gm;
		Console.WriteLine("no board");
		return null;
	}

	static void Show(string under)
	{
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name + "  volume " + AudioListener.volume.ToString(CultureInfo.InvariantCulture));
		var gm = Object.FindObjectOfType<GameMaster>();
		if (gm && gm.numberDistance > 0f) Board(gm);
		var roots = under == null ? EngineHost.SceneObjects() : All(EngineHost.SceneObjects()).Where(g => Named(g, under)).ToList();
		if (!roots.Any()) Console.WriteLine("nothing active named " + under);
		foreach (var r in roots)
			foreach (var l in Tree(r, 0)) Console.WriteLine(l);
	}

	// The board read through GameMaster: numbers, stones (S, X unbreakable), dynamite (D), targets (*),
	// special squares (R random change, M^ Mv M< M> move, F fall, E exchange), then the waiting groups.
	static void Board(GameMaster gm)
	{
		int n = GameMaster.colCount;
		Console.WriteLine("board " + n + "x" + n + "  score " + gm.GetScore() + "  turns " + gm.GetTurnCount() + "  level " + gm.GetLevel()
			+ "  turn " + gm.turnStatus + (gm.isPlaying ? "  playing" : "") + (gm.isFinished ? "  finished" : ""));
		for (int y = n - 1; y >= 0; y--)
		{
			var sb = new StringBuilder(y.ToString().PadLeft(2) + " |");
			for (int x = 0; x < n; x++) sb.Append(Cell(gm.GetSquare(x, y)).PadLeft(5));
			Console.WriteLine(sb);
		}
		Console.WriteLine("    " + string.Concat(Enumerable.Range(0, n).Select(x => x.ToString().PadLeft(5))));
		var slots = gm.reserveSquare.Select((r, i) => i + ":" + (r.GetNumberGroup() ? Shape(r.GetNumberGroup()) : "-"));
		Console.WriteLine("waiting  " + string.Join("   ", slots));
	}

	static string Cell(SquareController sc)
	{
		if (!sc) return "?";
		string s = sc is RandomChangeSquareController ? "R" : sc is FallSquareController ? "F" : sc is ExchangeWithNeighborSquareController ? "E" : "";
		if (sc is MoveSquareController m)
		{
			int z = (((int)Math.Round(m.moveImage.localEulerAngles.z / 90f) % 4) + 4) % 4;
			s = "M" + "^<v>"[z];
		}
		var nc = sc.GetNumberController();
		if (!nc) return s + ".";
		string v = nc.Type == NumberController.NUMBER_TYPE.NUMBER ? nc.GetNumber().ToString()
			: nc.Type == NumberController.NUMBER_TYPE.DYNAMITE ? "D" + nc.GetNumber()
			: nc.GetNumber() >= 99 ? "X" : "S" + nc.GetNumber();
		return s + v + (nc.GetTarget() ? "*" : "");
	}

	// A waiting group as it lies: rows top to bottom split by "/", "_" for a gap, e.g. [3 1/_ 2].
	static string Shape(NumberGroupController grp)
	{
		var nums = grp.GetNumbers();
		Func<float, int> sign = f => f > 0.01f ? 1 : f < -0.01f ? -1 : 0;
		var cells = nums.Select(nc => (x: sign(nc.transform.position.x - grp.transform.position.x), y: sign(nc.transform.position.y - grp.transform.position.y), v: nc.GetNumber())).ToList();
		var xs = cells.Select(c => c.x).Distinct().OrderBy(v => v).ToList();
		var ys = cells.Select(c => c.y).Distinct().OrderByDescending(v => v);
		return "[" + string.Join("/", ys.Select(y => string.Join(" ", xs.Select(x =>
			cells.Where(k => k.x == x && k.y == y).Select(k => k.v.ToString()).FirstOrDefault() ?? "_")))) + "]";
	}

	// Active objects with something to show (text, sprite, button, ...) and their parents; identical
	// neighbours fold into one line with "xN"; board squares and waiting slots are left to the grid.
	static List<string> Tree(GameObject g, int depth)
	{
		var res = new List<string>();
		if (!g.activeInHierarchy || g.GetComponent<SquareController>()) return res;
		var kids = new List<string>();
		string prev = null;
		int times = 0;
		for (int i = 0; i < g.transform.childCount; i++)
		{
			var sub = Tree(g.transform.GetChild(i).gameObject, depth + 1);
			if (sub.Count == 1 && sub[0] == prev)
			{
				kids[kids.Count - 1] = prev + " x" + ++times;
				continue;
			}
			prev = sub.Count == 1 ? sub[0] : null;
			times = 1;
			kids.AddRange(sub);
		}
		string info = Info(g);
		if (info == "" && kids.Count == 0) return res;
		res.Add(new string(' ', depth * 2) + g.name + info);
		res.AddRange(kids);
		return res;
	}

	static string Info(GameObject g)
	{
		var sb = new StringBuilder();
		foreach (var t in g.GetComponents<Text>())
			if (t.enabled && t.text != "") sb.Append(" \"" + t.text.Replace("\n", "\\n") + "\"");
		foreach (var t in g.GetComponents<TextMeshPro>())
			if (t.enabled && t.text != "") sb.Append(" \"" + t.text + "\"");
		foreach (var i in g.GetComponents<Image>())
			if (i.enabled && i.sprite && i.color.a > 0f) sb.Append(" [" + i.sprite.name + "]" + (i.fillAmount < 1f ? " fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""));
		foreach (var r in g.GetComponents<SpriteRenderer>())
			if (r.enabled && r.sprite && r.color.a > 0f) sb.Append(" [" + r.sprite.name + "]");
		foreach (var m in g.GetComponents<SpriteMeshInstance>())
			if (m.spriteMesh) sb.Append(" {" + m.spriteMesh.name + "}");
		foreach (var d in g.GetComponents<Dropdown>()) sb.Append(" value " + d.value);
		foreach (var b in g.GetComponents<Button>()) sb.Append(b.interactable && b.enabled ? " (button)" : " (button off)");
		foreach (var an in g.GetComponents<Animator>())
			if (an.lastTrigger != null) sb.Append(" anim " + an.lastTrigger);
		foreach (var au in g.GetComponents<AudioSource>())
			if (au.isPlaying && au.clip) sb.Append(" playing " + au.clip.name);
		return sb.ToString();
	}
}
