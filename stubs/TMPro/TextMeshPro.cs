// Stand-in for TextMesh Pro's 3D text: a plain stand-in so the game's scripts run here.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = "";
	}
}
