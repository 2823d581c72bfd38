/*
 * Hit flash for the boss. When the static isHurt flag is raised, it shrinks the object to 85% and
 * tints all child renderers reddish. On later frames it eases both scale and tint back.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
	public class BossHurt : MonoBehaviour
	{
		public Renderer[] RendererTab;

		/// <summary>
		/// Static, so one raise is consumed by whichever instance updates first.
		/// </summary>
		public static bool isHurt;

		public Color CommunColor;

		public Vector3 m_OriScale = Vector3.zero;

		private void Start()
		{
			m_OriScale = base.transform.localScale;
			isHurt = false;
			RendererTab = GetComponentsInChildren<Renderer>();
		}

		private void Update()
		{
			if (isHurt)
			{
				isHurt = false;
				CommunColor = new Color(1f, 0.5f, 0.5f, 0.5f);
				base.transform.localScale = 0.85f * m_OriScale;
			}
			else
			{
				// Each frame closes one sixth of the gap: from 0.85 the scale goes to 0.875, then
				// to about 0.896.
				base.transform.localScale = (base.transform.localScale * 5f + m_OriScale) / 6f;
				CommunColor = (CommunColor * 5f + new Color(0.5f, 0.5f, 0.5f, 0.5f)) / 6f;
			}
			for (int i = 0; i < RendererTab.Length; i++)
			{
				RendererTab[i].material.SetColor("_TintColor", CommunColor);
			}
		}
	}
}
