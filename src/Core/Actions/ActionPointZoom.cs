/*
 * Animates a point's effect zoom in two phases, from a start scale to a peak and then to a rest
 * scale, replaying the pair until a total duration passes. The constructor can apply a preset,
 * StartAction takes the element's current zoom as the start, Update_LL runs ChangeZoom until time
 * is up, and EndAction leaves the element at the rest scale.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions {
  public class ActionPointZoom : Geometry.Actions.ActionBase {
    public ElementPoint element;
    protected InterpolationUtility.Equations m_EquationPart1 = InterpolationUtility.Equations.BounceEaseOut;
    protected InterpolationUtility.Equations m_EquationPart2 = InterpolationUtility.Equations.BounceEaseOut;
    protected float m_StartTime;
    protected float m_TimeLengthComplete = 1f;
    protected float m_TimeLengthPart1 = 1f;
    protected float m_TimeLengthPart2 = 1f;
    protected UnityEngine.Vector2 m_Zoom0 = new UnityEngine.Vector2(1f, 1f);
    protected UnityEngine.Vector2 m_ZoomPart1 = new UnityEngine.Vector2(2f, 2f);
    protected UnityEngine.Vector2 m_ZoomPart2 = new UnityEngine.Vector2(1f, 1f);

    /// <summary>
    /// Custom keeps the field defaults: 1 s per phase but only 1 s in total, so just the first
    /// phase, 1 to 2, plays before EndAction sets the zoom back to 1.
    /// </summary>
    public ActionPointZoom(ElementPoint element, FxType _FxType = FxType.Custom) {
      this.element = element;

      switch (_FxType) {
        case FxType.Creation:
          SetParameterFxTypeCreation();
          break;
        case FxType.Selected:
          SetParameterFxTypeSelected();
          break;
        case FxType.Custom:
          break;
        default:
          break;
      }
    }

    private void SetParameterFxTypeCreation() {
      m_TimeLengthPart1 = 0.6f;
      m_TimeLengthPart2 = 0.4f;
      // One pass of 1 s: 0.6 s up to 2, then 0.4 s down to 1.
      m_TimeLengthComplete = m_TimeLengthPart1 + m_TimeLengthPart2;
      m_Zoom0 = new UnityEngine.Vector2(0f, 0f);
      m_ZoomPart1 = new UnityEngine.Vector2(2f, 2f);
      m_ZoomPart2 = new UnityEngine.Vector2(1f, 1f);
      m_EquationPart1 = InterpolationUtility.Equations.BounceEaseOut;
      m_EquationPart2 = InterpolationUtility.Equations.BounceEaseOut;
    }

    private void SetParameterFxTypeSelected() {
      m_TimeLengthPart1 = 1f;
      m_TimeLengthPart2 = 1f;
      // Cycles of 2 s repeated for 200 s, that is 100 up-and-down cycles.
      m_TimeLengthComplete = (m_TimeLengthPart1 + m_TimeLengthPart2) * 100f;
      m_Zoom0 = new UnityEngine.Vector2(1f, 1f);
      m_ZoomPart1 = new UnityEngine.Vector2(2f, 2f);
      m_ZoomPart2 = new UnityEngine.Vector2(1f, 1f);
      m_EquationPart1 = InterpolationUtility.Equations.BounceEaseOut;
      m_EquationPart2 = InterpolationUtility.Equations.BounceEaseOut;
    }

    public override void StartAction() {
      m_StartTime = UnityEngine.Time.time;
      // Replaces the preset start, so the Creation preset's zero start never takes effect; the
      // first phase begins from whatever zoom the element already has.
      m_Zoom0 = element.m_FxZoom;
    }

    public override bool Update_LL() {
      // On the first frame past the total time the zoom is snapped to m_ZoomPart2 instead of being
      // interpolated.
      if (UnityEngine.Time.time > m_StartTime + m_TimeLengthComplete) {
        EndAction();
        return false;
      }

      ChangeZoom();
      return true;
    }

    private void ChangeZoom() {
      // Time within the current cycle: with 1 s and 1 s phases, 3.5 s elapsed maps to 1.5 s, which
      // falls in the second phase 0.5 s in.
      float LengthDeb = UnityEngine.Mathf.Repeat(UnityEngine.Time.time - m_StartTime, m_TimeLengthPart1 + m_TimeLengthPart2);

      if (LengthDeb < m_TimeLengthPart1) {
        // Passes the start value and the difference to the peak rather than the peak itself.
        element.m_FxZoom.x = InterpolationUtility.Interpol(m_EquationPart1, LengthDeb, m_Zoom0.x, m_ZoomPart1.x - m_Zoom0.x, m_TimeLengthPart1);
        element.m_FxZoom.y = InterpolationUtility.Interpol(m_EquationPart1, LengthDeb, m_Zoom0.y, m_ZoomPart1.y - m_Zoom0.y, m_TimeLengthPart1);
        return;
      }

      if (LengthDeb < m_TimeLengthPart1 + m_TimeLengthPart2) {
        element.m_FxZoom.x = InterpolationUtility.Interpol(m_EquationPart2, LengthDeb - m_TimeLengthPart1, m_ZoomPart1.x, m_ZoomPart2.x - m_ZoomPart1.x, m_TimeLengthPart2);
        element.m_FxZoom.y = InterpolationUtility.Interpol(m_EquationPart2, LengthDeb - m_TimeLengthPart1, m_ZoomPart1.y, m_ZoomPart2.y - m_ZoomPart1.y, m_TimeLengthPart2);
      }
    }

    public override void EndAction() {
      element.m_FxZoom.x = m_ZoomPart2.x;
      element.m_FxZoom.y = m_ZoomPart2.y;
    }

    public enum FxType {
      Creation,
      Selected,
      Custom
    }
  }
}
