// The start, a stand-in for the Unity player: the prefabs, resources and blank placeholder sprites
// that the scenes and scripts load, built in code on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Anima2D;
using Object = UnityEngine.Object;

static class Prefabs
{
	/// <summary>
	/// Sprites handed out by Sp, keyed by name only, so every caller asking for one name gets the
	/// same Sprite object.
	/// </summary>
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// The first call for a name fixes the sprite's size: Sp("board", 5, 5) followed by Sp("board")
	/// returns the 5x5 sprite, and a later Sp("board", 2, 2) still returns it.
	/// </summary>
	public static Sprite Sp(string name, float w = 1f, float h = 1f)
	{
		if (!sprites.TryGetValue(name, out var s)) sprites[name] = s = Sprite.Create(name, w, h);
		return s;
	}

	/// <summary>
	/// Each name goes through Sp with the default 1x1 size, so a name already cached keeps its
	/// earlier size.
	/// </summary>
	public static Sprite[] Sps(params string[] names) => Array.ConvertAll(names, n => Sp(n));

	// parent: a GameObject or a component of one, or null.
	public static GameObject Obj(string name, Object parent = null, bool active = true)
	{
		var g = new GameObject(name);
		// `if (parent)` uses Unity's Object truth test. SetParent with false keeps the new
		// object's local position at zero under the parent rather than keeping its world position.
		if (parent) g.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
		// The object is made active and only then switched off, so a hidden child is still created
		// and linked like any other.
		if (!active) g.SetActive(false);
		return g;
	}

	public static Text Txt(Object parent, string name, string text = "")
	{
		var t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Img(Object parent, string name, string sprite = null)
	{
		var i = Obj(name, parent).AddComponent<Image>();
		if (sprite != null) i.sprite = Sp(sprite);
		return i;
	}

	public static SpriteRenderer Sr(GameObject g, string sprite, float w = 1f, float h = 1f)
	{
		var r = g.AddComponent<SpriteRenderer>();
		r.sprite = Sp(sprite, w, h);
		return r;
	}

	// A button with its label (if any) on the same object; the click calls method on target.
	public static Button Btn(Object parent, string name, string label, Object target = null, string method = null, string arg = null)
	{
		var g = Obj(name, parent);
		// Every button shares the one cached "button" sprite.
		g.AddComponent<Image>().sprite = Sp("button");
		if (label != null) g.AddComponent<Text>().text = label;
		var b = g.AddComponent<Button>();
		// Without a target the button has no click yet; LoadBtn and the scenes add clicks
		// afterwards.
		if (target) b.AddClick(target, method, arg);
		return b;
	}

	// A button whose LoadScene opens the named scene.
	public static Button LoadBtn(Object parent, string name, string label, string scene)
	{
		var b = Btn(parent, name, label);
		// The LoadScene component sits on the button's own object and the click calls its Load, so
		// the scene name travels with the button.
		var ls = b.gameObject.AddComponent<LoadScene>();
		ls.sceneName = scene;
		b.AddClick(ls, "Load");
		return b;
	}

	public static AudioSource Audio(GameObject g, string clip)
	{
		var a = g.AddComponent<AudioSource>();
		// The clip is named after the argument, which is the name the host later prints when the
		// sound plays.
		a.clip = AudioClip.Create(clip);
		return a;
	}

	// Gives every empty public AudioClip field a placeholder clip named after the field.
	public static T Clips<T>(T mb) where T : Component
	{
		// Only public instance fields whose type is exactly AudioClip are touched. A field already
		// set keeps its clip, and a new clip takes the field's name, so the sounds printed after a
		// frame read as the field names.
		foreach (var f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(AudioClip) && f.GetValue(mb) == null) f.SetValue(mb, AudioClip.Create(f.Name));
		return mb;
	}

	public static RectTransform Rect(GameObject g, float w = 100f, float h = 100f)
	{
		// An existing RectTransform is reused and one is added only when missing; either way the
		// size is overwritten.
		var r = g.GetComponent<RectTransform>() ?? g.AddComponent<RectTransform>();
		r.sizeDelta = new Vector2(w, h);
		return r;
	}

	/// <summary>
	/// These stay null until Register runs, and Scenes.Play copies them into GameMaster, so
	/// Register must come before any scene is built, as Program.Main does.
	/// </summary>
	public static GameObject Square, Number, NumberGroup, Obstacle, Dynamite, RandomChange, Move, Fall, Exchange, DeleteIcon, Fireworks;

	// Builds the prefab assets and registers what the scripts load through Resources.
	public static void Register()
	{
		// Only the move and fall kinds get an arrow child; the plain, random-change and exchange
		// squares have none.
		Square = SquareKind<SquareController>("Square", "square", false);
		RandomChange = SquareKind<RandomChangeSquareController>("RandomChangeSquare", "square_random", false);
		Move = SquareKind<MoveSquareController>("MoveSquare", "square_move", true);
		Fall = SquareKind<FallSquareController>("FallSquare", "square_fall", true);
		Exchange = SquareKind<ExchangeWithNeighborSquareController>("ExchangeSquare", "square_exchange", false);
		Number = EngineHost.Asset(() =>
		{
			var g = Piece<NumberController>("Number", null);
			// The number tile's collider starts disabled, while the stone and dynamite tiles below
			// keep theirs enabled.
			g.AddComponent<BoxCollider2D>().enabled = false;
			var nc = g.GetComponent<NumberController>();
			// The frame is a child with its own sprite renderer, so it can be switched separately
			// from the tile.
			nc.frameObj = Obj("Frame", g.transform);
			Sr(nc.frameObj, "frame");
			return g;
		});
		Obstacle = EngineHost.Asset(() =>
		{
			var g = Piece<ObstacleController>("Obstacle", "stone");
			g.AddComponent<BoxCollider2D>();
			// The unbreakable look is a second sprite kept on the controller; the renderer starts
			// with "stone".
			g.GetComponent<ObstacleController>().notBreakSp = Sp("stone_unbreakable");
			return g;
		});
		Dynamite = EngineHost.Asset(() =>
		{
			var g = Piece<DynamiteController>("Dynamite", "dynamite");
			g.AddComponent<BoxCollider2D>();
			return g;
		});
		NumberGroup = EngineHost.Asset(() =>
		{
			var g = Obj("NumberGroup");
			// A 2x2 collider covers a whole group, and the "group" child is the transform handed
			// to the controller.
			g.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			g.AddComponent<NumberGroupController>().group = Obj("group", g.transform).transform;
			return g;
		});
		DeleteIcon = EngineHost.Asset(() => Obj("DeleteIcon").AddComponent<Image>().gameObject);
		// The sprite is set on the object that Asset returned, after the builder has run.
		DeleteIcon.GetComponent<Image>().sprite = Sp("delete_icon_off");
		Fireworks = EngineHost.Asset(() => Obj("Fireworks").AddComponent<ParticleSystem>().gameObject);

		EngineHost.AddResource("LoadingCanvas", EngineHost.Asset(() =>
		{
			var g = Obj("LoadingCanvas");
			Txt(g.transform, "Text", "Loading...");
			return g;
		}));
		EngineHost.AddResource("MovieLoadingCanvas", EngineHost.Asset(() =>
		{
			var g = Obj("MovieLoadingCanvas");
			Txt(g.transform, "Text", "Loading video...");
			Txt(g.transform, "FailedPanel", "The video could not be loaded.");
			return g;
		}));

		// Number designs: one sheet per item id, sprite k shows number k.
		for (int id = 0; id < 20; id++)
		{
			string sheet = "square_" + id.ToString("00");
			var list = new Sprite[7];
			// These sprites are made directly rather than through Sp, so they stay out of the name
			// cache.
			for (int k = 0; k < list.Length; k++) list[k] = Sprite.Create(sheet + "_" + k, 1f, 1f);
			EngineHost.AddResources("SquareDesign/" + sheet, list);
			foreach (var part in new[] { "face", "body", "armL", "armR" })
			{
				string path = "Animation/" + id.ToString("00") + "/" + part;
				EngineHost.AddResource(path, new SpriteMesh(path));
			}
		}

		// The map: a start piece and a repeating piece with four stage positions each, and the node.
		const string map = "MapStage/Normal/";
		// StartMap gets the "startmap" image; the repeating Map piece leaves its image blank, and
		// the three loopmap sprites are registered separately.
		EngineHost.AddResource(map + "StartMap", EngineHost.Asset(() => MapPiece("StartMap", "startmap")));
		EngineHost.AddResource(map + "Map", EngineHost.Asset(() => MapPiece("Map", null)));
		EngineHost.AddResources(map + "MapSprites/loopmap", Sps("loopmap_0", "loopmap_1", "loopmap_2"));
		EngineHost.AddResource(map + "EndMapSprite", Sp("endmap"));
		// One Present asset, shared by reference through every stage node's presentObj.
		var present = EngineHost.Asset(() =>
		{
			var g = Obj("Present");
			var box = Img(g.transform, "Box", "present");
			Txt(box, "ItemName");
			return g;
		});
		EngineHost.AddResource(map + "StageNode", EngineHost.Asset(() =>
		{
			var g = Obj("StageNode");
			var node = g.AddComponent<StageNode>();
			node.btnImage = g.AddComponent<Image>();
			// The node's own Button calls StageNode.OnClick.
			g.AddComponent<Button>().AddClick(node, "OnClick");
			node.stageNoText = Txt(g.transform, "StageNoText");
			node.starImg = new Image[3];
			// All three stars start with the empty sprite; the filled, empty and lock sprites are
			// kept on the node for later swaps.
			for (int i = 0; i < 3; i++) node.starImg[i] = Img(g.transform, "Star" + i, "star_empty");
			node.getStarSp = Sp("star");
			node.getEmptyStarSp = Sp("star_empty");
			node.getlocksp = Sp("lock");
			node.presentObj = present;
			return g;
		}));
	}

	static GameObject MapPiece(string name, string sprite)
	{
		var g = Obj(name);
		var img = Obj("MapImage", g.transform);
		// The map image is 1080 by 1920.
		Rect(img, 1080f, 1920f);
		img.AddComponent<Image>().sprite = sprite == null ? null : Sp(sprite);
		var pos = Obj("MapPositions", g.transform);
		var roads = Obj("RoadImages", g.transform);
		// StagePos_i and RoadImage_i are made in pairs, so index i matches between the two
		// parents.
		for (int i = 0; i < 4; i++)
		{
			Obj("StagePos_" + i, pos.transform);
			Img(roads, "RoadImage_" + i, "road");
		}
		return g;
	}

	// A board square kind (asset): tagged "Square", with a collider the drop test finds, and an arrow child for move and fall.
	static GameObject SquareKind<T>(string name, string sprite, bool arrow) where T : SquareController => EngineHost.Asset(() =>
	{
		var g = Obj(name);
		g.tag = "Square";
		Sr(g, sprite);
		// A 1x1 collider, one board square in size.
		g.AddComponent<BoxCollider2D>().size = Vector2.one;
		var sc = g.AddComponent<T>();
		if (arrow)
		{
			var a = Obj("Arrow", g.transform);
			Sr(a, "arrow");
			// The arrow transform is kept as moveImage; the host's board print reads its z
			// rotation to show the direction.
			if (sc is MoveSquareController m) m.moveImage = a.transform;
			if (sc is FallSquareController f) f.moveImage = a.transform;
		}
		return g;
	});

	// A number, stone or dynamite tile: sprite, animator, the number text and a hidden target icon.
	static GameObject Piece<T>(string name, string sprite) where T : NumberController
	{
		var g = Obj(name);
		var sr = g.AddComponent<SpriteRenderer>();
		// A null sprite leaves the renderer empty, as for the number tile.
		if (sprite != null) sr.sprite = Sp(sprite);
		g.AddComponent<Animator>();
		var nc = g.AddComponent<T>();
		var t = Obj("Text", g.transform);
		t.AddComponent<MeshRenderer>();
		// The number is drawn by a TextMeshPro on a child, next to a MeshRenderer added first.
		nc.numberText = t.AddComponent<TextMeshPro>();
		// The target icon is created inactive, so it is hidden and left out of the printed object
		// tree until switched on.
		nc.targetIcon = Obj("Target", g.transform, false);
		Sr(nc.targetIcon, "target");
		return g;
	}
}
