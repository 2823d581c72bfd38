using UnityEngine;

namespace TalreLin.Geometry.Display
{
	/// <summary>
	/// A label (such as the name of a shape just made) that fades out over m_Duration seconds,
	/// then removes its object.
	/// </summary>
	public class TextFadeAnimator : MonoBehaviour
	{
		public TextMesh m_ShapeName;
		public float m_Duration = 1.5f;

		private float m_StartTime;

		private void Start()
		{
			m_StartTime = Time.time;
		}

		private void Update()
		{
			float t = (Time.time - m_StartTime) / m_Duration;
			if (t >= 1f)
			{
				Destroy(gameObject);
				return;
			}
			Color color = m_ShapeName.color;
			color.a = 1f - t;
			m_ShapeName.color = color;
		}
	}
}
