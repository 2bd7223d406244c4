// Stand-in for Anima2D: the SpriteMesh asset (a named object) and the SpriteMeshInstance component that shows one.
using UnityEngine;

namespace Anima2D
{
	public class SpriteMesh : Object
	{
		public SpriteMesh(string name) { this.name = name; }
	}

	public class SpriteMeshInstance : MonoBehaviour
	{
		public SpriteMesh spriteMesh;
	}
}
