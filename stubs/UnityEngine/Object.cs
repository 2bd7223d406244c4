// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Transform, Behaviour and MonoBehaviour, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public int order;
		public DefaultExecutionOrder(int order) { this.order = order; }
	}

	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }
		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// Gives the bare name, where Unity appends the type in brackets.
		/// </summary>
		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineHost.Clone(original, position, rotation);
		public static void Destroy(Object obj, float t = 0f) { if (obj) EngineHost.destroys.Add((obj, EngineHost.now + t)); }
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy, so a child keeps its whole tree; Unity acts only on
			// root objects and warns for others.
			if (go) go.transform.root.gameObject.kept = true;
		}
		public static T FindObjectOfType<T>() where T : Object => EngineHost.Live<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.Live<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal Transform tr;
		internal bool asset, kept, active = true;
		/// <summary>
		/// Any string is taken as a tag, where Unity throws for a tag not defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = EngineHost.assetMode > 0;
			EngineHost.objects.Add(this);
			tr = new Transform { go = this, id = ++EngineHost.ids };
			comps.Add(tr);
			foreach (var t in components) AddComponent(t);
		}
		public Transform transform => tr;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.par == null || tr.par.go.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			EngineHost.ActiveChanged(this, was);
		}
		public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			c.id = ++EngineHost.ids;
			if (c is Transform nt)
			{
				// A RectTransform takes the place of the plain Transform, as in Unity.
				nt.localPosition = tr.localPosition; nt.localRotation = tr.localRotation; nt.localScale = tr.localScale;
				nt.par = tr.par; nt.kids = tr.kids;
				if (nt.par != null) nt.par.kids[nt.par.kids.IndexOf(tr)] = nt;
				foreach (var k in nt.kids) k.par = nt;
				tr.destroyed = true;
				comps[0] = tr = nt;
				return nt;
			}
			comps.Add(c);
			if (c is MonoBehaviour mb) EngineHost.behaviours.Add(mb);
			if (!asset && EngineHost.building == 0 && activeInHierarchy) EngineHost.Wake(c);
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal int id;
		internal bool live;
		public GameObject gameObject => go;
		public Transform transform => go.tr;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		// Engine components hear of their activation here (Animator's activation events).
		internal virtual void Activated() { }
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (!value) live = false;
				else if (!go.asset && EngineHost.building == 0 && go.activeInHierarchy) EngineHost.Wake(this);
			}
		}
		public bool isActiveAndEnabled => on && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCo(this, routine);
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = EngineHost.Method(GetType(), methodName, value == null ? 0 : 1);
			// A missing method throws here, where Unity logs an error instead.
			if (m == null) throw new MissingMethodException(GetType().Name, methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
		}
	}

	public class Transform : Component
	{
		internal Transform par;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get => par; set => SetParent(value); }
		public Transform root => par == null ? this : par.root;
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/')) { t = t.kids.FirstOrDefault(k => k.name == part); if (t == null) return null; }
			return t;
		}
		public Vector3 localEulerAngles { get => new Vector3(0, 0, localRotation.z); set => localRotation = Quaternion.Euler(value); }
		public Quaternion rotation
		{
			get => Quaternion.Euler(0, 0, localRotation.z + (par == null ? 0 : par.rotation.z));
			set => localRotation = Quaternion.Euler(0, 0, value.z - (par == null ? 0 : par.rotation.z));
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale
		{
			get { var p = par == null ? Vector3.one : par.lossyScale; return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z); }
		}
		public Vector3 position
		{
			get => par == null ? localPosition : par.TransformPoint(localPosition);
			set => localPosition = par == null ? value : par.InverseTransformPoint(value);
		}
		public Vector3 TransformPoint(Vector3 p)
		{
			var q = localPosition + Turn(new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z), localRotation.z);
			return par == null ? q : par.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = Turn((par == null ? p : par.InverseTransformPoint(p)) - localPosition, -localRotation.z);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		static Vector3 Turn(Vector3 v, float deg)
		{
			double r = deg * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
			return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}
		/// <summary>
		/// Only the z angle is added and x and y are ignored, unlike Unity, which turns about all
		/// three axes.
		/// </summary>
		public void Rotate(float x, float y, float z) => localRotation = Quaternion.Euler(0, 0, localRotation.z + z);
		public void Rotate(Vector3 euler) => Rotate(euler.x, euler.y, euler.z);
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == par) return;
			for (var t = p; t != null; t = t.par) if (t == this) return;
			bool was = go.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			float rot = rotation.z;
			par?.kids.Remove(this);
			par = p;
			p?.kids.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = Quaternion.Euler(0, 0, rot);
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineHost.ActiveChanged(go, was);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 anchoredPosition;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
	}
}
