/*
 * Plays a horizontal sprite sheet inside a rectangle, advancing one frame every m_FrameDuration
 * seconds and stopping once the last frame has been reached m_NbrLoop times. Update_LL picks the
 * frame from elapsed time and counts loops, ComputeRctCropFromIndex turns the frame into a
 * normalized texture rectangle, and OnGUI draws that part of the sheet.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace TalreLin.Geometry.Core.Actions {
  public class ActionPlaySpriteSheet : ActionBase {
    private readonly float m_FrameDuration = 0.25f;
    private int m_CurrentIndex;
    public bool m_DoAction;
    private int m_LoopCount;
    private readonly int m_NbrFrame;
    private readonly int m_NbrLoop;
    private int m_OldIndex;
    private readonly RealRect m_Rct;
    private readonly Texture2D m_SpriteSheet;
    private float m_StartTime;
    private Rect m_RctCrop = new Rect(0, 0, 0, 0);
    private readonly Vector2 m_SizeFrame = Vector2.zero;

    public ActionPlaySpriteSheet(ref RealRect _rct, Texture2D _texture, float _duration, int _NbrFrame, int _NbrLoop) {
      m_SpriteSheet = _texture;
      m_FrameDuration = _duration;
      m_NbrLoop = _NbrLoop;
      m_NbrFrame = _NbrFrame;
      m_SizeFrame.y = m_SpriteSheet.height;
      // Integer division: a 500-pixel-wide sheet with 3 frames gives 166-pixel frames.
      m_SizeFrame.x = m_SpriteSheet.width / m_NbrFrame;
      m_Rct = _rct;
    }

    public override void StartAction() {
      m_DoAction = true;
      m_StartTime = Time.time;
      m_CurrentIndex = (int)((Time.time - m_StartTime) / m_FrameDuration);
      m_CurrentIndex %= m_NbrFrame;
      ComputeRctCropFromIndex(m_CurrentIndex);
    }

    public override bool Update_LL() {
      m_CurrentIndex = (int)((Time.time - m_StartTime) / m_FrameDuration);
      m_CurrentIndex %= m_NbrFrame;

      // Counts a loop only on the update that first lands on the last frame, so staying there over
      // several updates adds just one; with 4 frames of 0.25 s the first loop counts at 0.75 s.
      if (m_CurrentIndex == m_NbrFrame - 1 && m_OldIndex != m_CurrentIndex)
        m_LoopCount++;

      m_OldIndex = m_CurrentIndex;

      ComputeRctCropFromIndex(m_CurrentIndex);
      // Stops as soon as the final loop reaches its last frame.
      m_DoAction = m_LoopCount < m_NbrLoop;
      if (!m_DoAction)
        EndAction();
      return m_DoAction;
    }

    private void ComputeRctCropFromIndex(int _index) {
      m_RctCrop.width = 1f / m_NbrFrame;
      m_RctCrop.height = 1f;
      m_RctCrop.y = 0;
      // Crop uses texture coordinates from 0 to 1: with a 512-pixel sheet of 4 frames, index 2
      // gives x = 2·128/512 = 0.5 and width 0.25.
      m_RctCrop.x = _index * m_SizeFrame.x / m_SpriteSheet.width;
    }


    public override bool OnGUI() {
      Graphics.DrawTexture(m_Rct.ScreenRect, m_SpriteSheet, m_RctCrop, 0, 0, 0, 0);
      if (!m_DoAction)
        EndAction();
      return m_DoAction;
    }
  }
}
