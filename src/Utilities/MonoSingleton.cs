using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
/// <summary>
/// Base of the scene's one-of-a-kind behaviours: Instance is the live T of the scene, looked up
/// on first use and again once it is destroyed; null while the scene has none. Subclasses keep
/// their own Awake.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T	m_Instance;

	public static T	Instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance	=	FindObjectOfType<T>();
			return m_Instance;
		}
	}
}

}
