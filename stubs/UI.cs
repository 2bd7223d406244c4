// Stand-in for Unity's UI (UnityEngine.UI): Image, Text, Button (with host-filled click actions), Dropdown, ScrollRect as plain components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace UnityEngine.UI
{
	public class Image : MonoBehaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1f;
	}

	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Dropdown : MonoBehaviour
	{
		public int value;
	}

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition;
	}

	// One click action, as Unity's inspector stores it: a target object, a method name and an optional argument.
	[Serializable]
	public class ButtonCall
	{
		public Object target;
		public string method;
		public string arg;

		public void Invoke()
		{
			if (target == null) return;
			GameObject go = target as GameObject;
			if (go != null)
			{
				if (method == "SetActive") { go.SetActive(arg == "true"); return; }
				// On a GameObject target this calls the method on every MonoBehaviour that has
				// one, while Unity binds each call to a single object.
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Call(mb);
			}
			else Call(target);
		}

		void Call(object o)
		{
			int n = arg == null ? 0 : 1;
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != method || ps.Length != n) continue;
					object[] args = new object[n];
					if (n == 1)
					{
						Type pt = ps[0].ParameterType;
						args[0] = pt == typeof(string) ? arg : pt.IsEnum ? Enum.Parse(pt, arg) : Convert.ChangeType(arg, pt, CultureInfo.InvariantCulture);
					}
					m.Invoke(o, args);
					return;
				}
			}
		}
	}

	public class Button : MonoBehaviour
	{
		public bool interactable = true;
		/// <summary>
		/// A plain list here, unlike Unity's ButtonClickedEvent, so AddListener is not available.
		/// </summary>
		public List<ButtonCall> onClick = new List<ButtonCall>();

		public void AddClick(Object target, string method, string arg = null)
		{
			onClick.Add(new ButtonCall { target = target, method = method, arg = arg });
		}

		public void Click()
		{
			if (!interactable || !enabled || !gameObject.activeInHierarchy) return;
			foreach (ButtonCall c in onClick.ToArray()) c.Invoke();
		}
	}
}
