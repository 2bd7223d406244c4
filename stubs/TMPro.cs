// Stand-in for TextMesh Pro (TMPro): TextMeshPro as a plain text component.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
	}
}
