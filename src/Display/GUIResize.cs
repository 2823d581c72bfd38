using UnityEngine;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// Fits a textured object to its texture's proportions: its height stays and its width follows.
	/// Call Init again after changing the texture.
	/// </summary>
	public class GUIResize : MonoBehaviour
	{
		public void Init()
		{
			Texture tex = GetComponent<Renderer>().material.mainTexture;
			Vector3 scale = transform.localScale;
			scale.x = scale.y * tex.width / tex.height;
			transform.localScale = scale;
		}
	}
}
