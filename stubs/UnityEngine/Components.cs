// Stand-in for the Unity engine (UnityEngine): camera, 2D physics, renderers, sprites, animator, audio and particles, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public static Camera main => EngineHost.Live<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
		float Unit => orthographicSize * 2f / Screen.height;
		/// <summary>
		/// Assumes an orthographic, unrotated camera, unlike Unity, which also handles perspective
		/// and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3((p.x - c.x) / Unit + Screen.width / 2f, (p.y - c.y) / Unit + Screen.height / 2f, p.z - c.z);
		}
	}

	public class Collider2D : Behaviour
	{
		/// <summary>
		/// Any collider other than BoxCollider2D never contains a point here, so Physics2D never
		/// finds it, unlike Unity.
		/// </summary>
		internal virtual bool Contains(Vector2 p) => false;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;
		internal override bool Contains(Vector2 p)
		{
			Vector2 l = (Vector2)transform.InverseTransformPoint(p) - offset;
			return Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
		}
	}

	public static class Physics2D
	{
		// Newest collider first, so OverlapPoint gives the one created last.
		public static Collider2D[] OverlapPointAll(Vector2 point) =>
			EngineHost.Live<Collider2D>().Where(c => c.enabled && c.Contains(point)).OrderByDescending(c => c.id).ToArray();
		public static Collider2D OverlapPoint(Vector2 point) => OverlapPointAll(point).FirstOrDefault();
	}

	public class Sprite : Object
	{
		public Vector2 size = Vector2.one;
		public static Sprite Create(string name, float width = 1f, float height = 1f) => new Sprite { name = name, size = new Vector2(width, height) };
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public override Bounds bounds
		{
			get
			{
				var s = sprite ? sprite.size : Vector2.zero;
				var l = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(s.x * Math.Abs(l.x), s.y * Math.Abs(l.y), 0));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		/// <summary>
		/// The withChildren argument is ignored here, while Unity also plays child systems by
		/// default.
		/// </summary>
		public void Play(bool withChildren = true) => isPlaying = true;
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name) => new AudioClip { name = name };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;
		public readonly List<AudioClip> oneShots = new List<AudioClip>(); // every one-shot since the host last read them, in call order
		public void Play() => isPlaying = clip;
		public void Stop() => isPlaying = false;
		/// <summary>
		/// Records the clip and ignores volumeScale without playing sound, unlike Unity, which
		/// mixes the clip in at that volume.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShots.Add(clip);
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	[Serializable]
	public class AnimationEvent
	{
		public string trigger; // null: runs when the animator's object is activated
		public float delay;
		public string method;
	}

	public class Animator : Behaviour
	{
		public string lastTrigger;
		public List<AnimationEvent> events = new List<AnimationEvent>();
		internal int gen;
		public void AddTriggerEvent(string trigger, float delay, string method) => events.Add(new AnimationEvent { trigger = trigger, delay = delay, method = method });
		public void AddActivationEvent(float delay, string method) => events.Add(new AnimationEvent { delay = delay, method = method });
		public void SetTrigger(string name)
		{
			lastTrigger = name;
			if (isActiveAndEnabled) Schedule(name);
		}
		internal override void Activated() => Schedule(null);
		void Schedule(string trigger)
		{
			foreach (var e in events)
				if (e.trigger == trigger) EngineHost.animEvents.Add((this, gen, EngineHost.now + e.delay, e.method));
		}
	}
}
