/*
 * Slides a Polydex flip button 75 units along its local z axis over m_Duration seconds, out from
 * the hidden position with a bounce when appearing, or back to it with a quint ease when
 * disappearing. StartAction sets the starting point and direction, and Update_LL moves the button
 * from elapsed time and snaps it to the end position once time runs out.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Menus.Polydex;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions {
  public class ActionPolydexFlipButton : ActionBase {
    public float m_Duration = 0.5f;
    private readonly InterpolationUtility.Equations m_Equation;
    private readonly GameObject m_FlipBtGO;
    public bool m_IsPlaying = false;
    private readonly bool m_IsAppearing = true;
    private Vector3 m_Pos = Vector3.zero;
    private Vector3 m_StartPos = Vector3.zero;
    private float m_StartTime;
    private float m_WantedOffset = 75;

    public ActionPolydexFlipButton(GameObject _FlipBtGO, bool _IsAppearing) {
      m_FlipBtGO = _FlipBtGO;
      m_IsAppearing = _IsAppearing;

      m_Equation = InterpolationUtility.Equations.QuintEaseOut;
      if (m_IsAppearing)
        m_Equation = InterpolationUtility.Equations.BounceEaseOut;
    }

    public override void StartAction() {
      m_StartTime = Time.time;
      m_IsPlaying = true;

      if (m_IsAppearing) {
        m_StartPos = m_Pos = Polydex.m_FlipBtHiddenPos;
      } else {
        // A disappearing button starts at the shown position and the offset is then negated, so it
        // travels back to the hidden position.
        m_StartPos = m_Pos = Polydex.m_FlipBtHiddenPos + new Vector3(0, 0, m_WantedOffset);
      }

      if (!m_IsAppearing)
        m_WantedOffset = -m_WantedOffset;
    }

    public override bool Update_LL() {
      var timeElapsed = Time.time - m_StartTime;
      m_IsPlaying = timeElapsed < m_Duration;

      if (m_IsPlaying) {
        float newPosZ = InterpolationUtility.Interpol(m_Equation, timeElapsed, 0, m_WantedOffset, m_Duration);

        m_Pos.z = m_StartPos.z + newPosZ;

        m_FlipBtGO.transform.localPosition = m_Pos;
      } else {
        // After the duration the button is placed exactly at start plus offset, whatever the
        // ease's final value.
        m_FlipBtGO.transform.localPosition = m_StartPos + new Vector3(0, 0, m_WantedOffset);
      }

      return m_IsPlaying;
    }

    /// <summary>
    /// Clears the flag but leaves the button wherever it currently is.
    /// </summary>
    public override void Abort() {
      base.Abort();
      m_IsPlaying = false;
    }

    public override void EndAction() { }
  }
}
