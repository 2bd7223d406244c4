// Stand-in for DOTween (DG.Tweening): Transform.DOLocalJump, run by a coroutine on a hidden runner component.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
	internal class TweenRunner : MonoBehaviour
	{
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// Returns nothing here, unlike DOTween, where DOLocalJump returns a Sequence that can be
		/// chained or killed.
		/// </summary>
		public static void DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			TweenRunner r = t.gameObject.GetComponent<TweenRunner>();
			if (r == null) r = t.gameObject.AddComponent<TweenRunner>();
			r.StartCoroutine(Jump(t, t.localPosition, endValue, jumpPower, numJumps, duration, snapping));
		}

		static IEnumerator Jump(Transform t, Vector3 start, Vector3 end, float power, int jumps, float duration, bool snapping)
		{
			float time = 0f;
			while (true)
			{
				yield return null;
				if (t == null) yield break;
				time += Time.deltaTime;
				float p = duration > 0f ? Mathf.Min(1f, time / duration) : 1f;
				float f = p * Mathf.Max(1, jumps);
				f -= Mathf.Floor(f);
				Vector3 v = start + (end - start) * p;
				if (p < 1f) v.y += 4f * power * f * (1f - f);
				if (snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
				t.localPosition = v;
				if (p >= 1f) yield break;
			}
		}
	}
}
