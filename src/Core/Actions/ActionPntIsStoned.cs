/*
 * Animates a point while its skin reports it as stoned: its zoom wobbles on a half-second cycle
 * and whirlpool effects are spawned around it every 0.3 s, alternating spin direction. Update_LL
 * drives the wobble and decides when to stop, OnGUI draws and retires whirlpools and then the
 * point itself at 1.4 times its effect zoom, and EndAction drops the list and restores a zoom of
 * 1.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions {
  public class ActionPntIsStoned : Geometry.Actions.ActionBase {
    public ElementPoint element;

    protected bool m_FlipFlop = true;
    private List<ActionWhirlpool> m_LActionWhirpool = new List<ActionWhirlpool>();
    protected float m_StartTime;
    protected float m_StartTime2;
    protected float m_StartTimeWP;

    public ActionPntIsStoned(ElementPoint element) {
      this.element = element;
    }

    public override void StartAction() {
      m_StartTime = UnityEngine.Time.time;
      AddWhirlpool();
    }

    public void AddWhirlpool() {
      m_StartTimeWP = UnityEngine.Time.time;
      m_LActionWhirpool.Add(new ActionWhirlpool(element.m_Pos));
      m_LActionWhirpool[m_LActionWhirpool.Count - 1].StartAction();
      // The flag starts true, so the first whirlpool keeps its spin and every second one is
      // reversed.
      m_FlipFlop = !m_FlipFlop;
      if (m_FlipFlop) {
        m_LActionWhirpool[m_LActionWhirpool.Count - 1].m_SpeedRotate *= -1f;
      }
    }

    public override bool Update_LL() {
      ChangeZoom();

      // The action lasts as long as the skin says the point is stoned; the cast expects a point
      // skin.
      return ((SkinPntBase)element.m_SkinBase).GetIsStoned();
    }

    public override bool OnGUI() {
      // Newer whirlpools draw first, in reverse order of creation, and the oldest is drawn last
      // below.
      for (int i = m_LActionWhirpool.Count - 1; i >= 1; i--) {
        if (m_LActionWhirpool[i] != null) {
          m_LActionWhirpool[i].OnGUI();
        }
      }

      // At most one whirlpool, the oldest, is removed per frame, once its OnGUI reports it is
      // finished.
      if (m_LActionWhirpool[0] != null && !m_LActionWhirpool[0].OnGUI()) {
        m_LActionWhirpool.RemoveAt(0);
      }

      if (UnityEngine.Time.time > m_StartTimeWP + 0.3f) {
        AddWhirlpool();
      }

      ((SkinPntBase)element.m_SkinBase).Draw(element.m_Pos, element.m_FxZoom * 1.4f);

      return true;
    }

    private void ChangeZoom() {
      float LengthPart1 = 0.25f;
      float LengthDeb = UnityEngine.Mathf.Repeat(UnityEngine.Time.time - m_StartTime, 2f * LengthPart1);

      element.m_FxZoom.x = 1f;
      element.m_FxZoom.y = 1f;
      if (LengthDeb < LengthPart1) {
        // The first quarter-second starts at x 1.3, y 1.1 with changes −0.1 and +0.2; the second
        // quarter starts from those ends (1.2, 1.3) with the opposite changes, so each cycle
        // returns to its starting scale.
        element.m_FxZoom.x = InterpolationUtility.QuadEaseOut(LengthDeb, 1.3f, -0.1f, LengthPart1);
        element.m_FxZoom.y = InterpolationUtility.QuadEaseOut(LengthDeb, 1.1f, 0.2f, LengthPart1);
        return;
      }

      if (LengthDeb < 2f * LengthPart1) {
        element.m_FxZoom.x = InterpolationUtility.BounceEaseOut(LengthDeb - LengthPart1, 1.2f, 0.1f, LengthPart1);
        element.m_FxZoom.y = InterpolationUtility.BounceEaseOut(LengthDeb - LengthPart1, 1.3f, -0.2f, LengthPart1);
      }
    }

    public override void EndAction() {
      m_LActionWhirpool = null;
      element.m_FxZoom.x = 1f;
      element.m_FxZoom.y = 1f;
    }
  }
}
