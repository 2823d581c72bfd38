/*
 * Rotates a card object half a turn about its z axis with a quadratic ease-out, and swaps which
 * face's name and description renderers are visible partway through. StartAction must run before
 * Update_LL, because it stores the start time and the current rotation that the interpolation
 * starts from, and it plays the flip sound. When the duration has passed, Update_LL sets a fixed
 * final orientation, turns all four renderers back on and returns false.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
	public class ActionFlipPolydexCard : ActionBase
	{
		public float m_Duration = 0.333f;
		public bool m_IsPlaying;
		private readonly bool m_IsRecto = true;

		private readonly GameObject m_CardGO;
		private float m_OrigRot;
		private readonly MeshRenderer m_RectoDescRenderer;
		private readonly MeshRenderer m_RectoNameRenderer;
		private Vector3 m_Rot;
		private float m_StartTime;
		private readonly float m_WantedRot = 180f;
		private readonly MeshRenderer m_VersoDescRenderer;

		private readonly MeshRenderer m_VersoNameRenderer;

		public ActionFlipPolydexCard(GameObject _CardGO, bool _IsRecto)
		{
			m_CardGO = _CardGO;
			m_IsRecto = _IsRecto;

			// The card needs these four child paths. If one is missing, Find returns null and the
			// GetComponent call on it fails in the constructor.
			m_RectoDescRenderer = m_CardGO.transform.Find("CardRecto/CardContent").GetComponent<MeshRenderer>();
			m_VersoDescRenderer = m_CardGO.transform.Find("CardVerso/CardContent").GetComponent<MeshRenderer>();
			m_RectoNameRenderer = m_CardGO.transform.Find("CardRecto/CardName").GetComponent<MeshRenderer>();
			m_VersoNameRenderer = m_CardGO.transform.Find("CardVerso/CardName").GetComponent<MeshRenderer>();
		}

		public override void StartAction()
		{
			m_StartTime = Time.time;
			m_IsPlaying = true;
			AudioManager.PlayClip2D("Sounds/Polydex/retourCarte", 1f, false);

			m_Rot = m_CardGO.transform.rotation.eulerAngles;
			m_OrigRot = m_Rot.z;
		}

		public override bool Update_LL()
		{
			float NewTime = Time.time - m_StartTime;

			m_IsPlaying = NewTime < m_Duration;
			if (m_IsPlaying)
			{
				// The z angle runs from m_OrigRot to m_OrigRot + 180 over m_Duration. For example,
				// starting at z = 0, it reaches 180 at 0.333 s, and most of the turn happens early
				// because of the ease-out.
				float NewZ = InterpolationUtility.Interpol(InterpolationUtility.Equations.QuadEaseOut,
												NewTime,
												m_OrigRot,
												m_OrigRot + m_WantedRot,
												m_Duration);
				m_Rot.z = NewZ;
				m_CardGO.transform.rotation = Quaternion.Euler(m_Rot);

				// After a third of the duration (about 0.111 s by default), a recto flip shows
				// only the recto texts and a verso flip shows only the verso texts. These flags
				// are reapplied on every later frame.
				if (NewTime > m_Duration/3)
				{
					m_RectoDescRenderer.enabled = m_IsRecto;
					m_VersoDescRenderer.enabled = !m_IsRecto;
					m_RectoNameRenderer.enabled = m_IsRecto;
					m_VersoNameRenderer.enabled = !m_IsRecto;
				}
			}
			else
			{
				// The final rotation does not depend on m_OrigRot: it is (90, 0, 0) for recto and
				// (90, 0, 180) for verso.
				Vector3 rot = new Vector3(90, 0, 0);
						if (!m_IsRecto)
							rot = new Vector3(90, 0, 180);
						m_CardGO.transform.rotation = Quaternion.Euler(rot);
						m_RectoDescRenderer.enabled = true;
						m_VersoDescRenderer.enabled = true;
						m_RectoNameRenderer.enabled = true;
				m_VersoNameRenderer.enabled = true;
			}

			return m_IsPlaying;
		}

		public override void Abort()
		{
			base.Abort();
			m_IsPlaying = false;
		}

		public override void EndAction()
		{
		}
	}
}
