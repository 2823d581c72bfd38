/*
 * Shows two particle emitters that start at the point on a circle nearest the current mouse
 * position and each sweep one full turn around it within one second, one counterclockwise and one
 * clockwise. The constructor copies the circle's center and radius, StartAction instantiates both
 * emitters under the "Shapes" object, Update_LL moves them each frame and reports when the second
 * is over, and EndAction destroys them.
 */
using TalreLin.Geometry.Core.Elements;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;
using Mathf = UnityEngine.Mathf;

namespace TalreLin.Geometry.Core.Actions {
  public class ActionParticleAroundCircle : Geometry.Actions.ActionBase {
    /// <summary>
    /// Shared by all instances; the first constructor that finds it null loads it, and later ones
    /// reuse it.
    /// </summary>
    public static GameObject PrefabCircle = null;

    private float m_AlphaStart;
    private readonly Vector2 m_Center;
    private GameObject m_ParticleCircle;
    private GameObject m_ParticleCircle2;
    private readonly float m_Radius;
    private float StartTime;

    /// <summary>
    /// With a null circle the center and radius stay zero and the prefab is not loaded.
    /// </summary>
    public ActionParticleAroundCircle(ElementCircle circle) {
      if (circle == null) {
        return;
      }
      m_Radius = circle.m_Radius;
      m_Center = circle.m_Center;

      if (PrefabCircle == null) {
        PrefabCircle = Resources.Load<GameObject>("Skin/ShapesHead/SelectionCercle2");
      }
    }

    private void CreateParticle(ref GameObject _Part, Vector2 _where) {
      _Part = Object.Instantiate(PrefabCircle);
      _Part.GetComponent<ParticleSystem>().startSpeed *= GUIUtility.zoomFactor;
      _Part.GetComponent<ParticleSystem>().startSize *= GUIUtility.zoomFactor;

      _Part.transform.position = GUIUtility.V2RealToV3Cam(_where);
      // Scale grows with zoom and screen aspect; at 4:3 the aspect term is exactly 1, so a zoom
      // factor of 2 gives 2/16 = 0.125.
      float size = 1f / 16f * GUIUtility.zoomFactor;
      size *= (float)Screen.width / Screen.height * 3f / 4f;
      _Part.transform.localScale = new Vector3(size, size, size);

      _Part.transform.parent = GameObject.Find("Shapes").transform;
    }

    public override void StartAction() {
      Vector2 v1 = Geometry.Input.MouseController.Instance.m_CurrentEvt.m_RealPos - m_Center;
      // Angle in radians of the mouse relative to the center, so both emitters begin under the
      // cursor.
      m_AlphaStart = Mathf.Atan2(v1.y, v1.x);

      StartTime = Time.time;

      CreateParticle(ref m_ParticleCircle, WhereIsPart(0f, 0));
      CreateParticle(ref m_ParticleCircle2, WhereIsPart(0f, 1));
    }

    private Vector2 WhereIsPart(float t, int which) {
      float sign = 1f;
      if (which > 0)
        sign = -1f;

      // One full turn (2π) per second since StartAction: after 0.25 s emitter 0 sits at start +
      // π/2 and emitter 1 at start − π/2.
      float theAlpha = m_AlphaStart + sign * (Time.time - StartTime) * (2 * Mathf.PI);
      return m_Center + new Vector2(Mathf.Cos(theAlpha), Mathf.Sin(theAlpha)) * m_Radius;
    }

    public override bool Update_LL() {
      float t = Time.time - StartTime;

      m_ParticleCircle.transform.position = GUIUtility.V2RealToV3Cam(WhereIsPart(t, 0));
      m_ParticleCircle2.transform.position = GUIUtility.V2RealToV3Cam(WhereIsPart(t, 1));
      // Keeps running for one second after StartAction.
      return (Time.time - StartTime < 1f);
    }

    public override void EndAction() {
      Object.Destroy(m_ParticleCircle);
      Object.Destroy(m_ParticleCircle2);
    }
  }
}
