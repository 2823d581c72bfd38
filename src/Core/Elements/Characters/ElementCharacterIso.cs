/*
 * Face for an isosceles triangle that also draws, behind the body, a two-frame firefly joined to
 * the triangle's face by a textured line. The constructor computes the firefly rect and the line
 * ends once from the element's iso point and face rect, so they do not follow later SetPosition
 * calls. DrawBehind, which Draw calls only for level characters, draws the line through the static
 * DrawLine helper and then a firefly frame chosen from Time.time.
 */
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    public class ElementCharacterIso : ElementCharacterBase
    {
        protected Texture2D m_TexFirefly1;
        protected Texture2D m_TexFirefly2;
        protected Texture2D m_TexQueue;
        protected Rect m_RFirefly;
        protected Vector2 m_PntQueue1;
        protected Vector2 m_PntQueue2;

        public ElementCharacterIso(ElementShapeTriIso elementIso) : base(elementIso)
        {
            m_EyeWidth = 8;

            m_AssetPath = "Skin/ShapesHead/inZeGame/TriangleIso/";
            m_TexBody = Resources.Load<Texture2D>(m_AssetPath + "Body");
            m_TexEye = Resources.Load<Texture2D>(m_AssetPath + "Eye");
            m_TexPupil = Resources.Load<Texture2D>(m_AssetPath + "Pupil");

            m_Behavior.AddState(CharacterBehaviour.StateName.Sleeping, new CharacterBehaviourStateSleep());
            m_Behavior.AddState(CharacterBehaviour.StateName.Idle, new CharacterBehaviourStateIdle());
            m_Behavior.AddState(CharacterBehaviour.StateName.Interact, new CharacterBehaviourStateInteract());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpToPos, new CharacterBehaviourStateJumpToPos());
            m_Behavior.AddState(CharacterBehaviour.StateName.JumpWin, new CharacterBehaviourStateJumpWin());

            m_Behavior.GoToState(CharacterBehaviour.StateName.Sleeping);

            m_TexFirefly1 = Resources.Load<Texture2D>("Skin/ShapesHead/Firefly/Luciole1");
            m_TexFirefly2 = Resources.Load<Texture2D>("Skin/ShapesHead/Firefly/Luciole2");
            m_TexQueue = Resources.Load<Texture2D>("Skin/ShapesHead/Firefly/Queue");

            var isoPoint = elementIso.GetIsoPoint();
            var rctFace = elementIso.GetRctFace();
            var ratio = 0.33f;
            // The firefly sits a third of the way from the iso point toward the face rect's
            // corner, at a third of its size. Example: iso point (0,0) and face rect (30,60,90,60)
            // give (9.9,19.8,29.7,19.8).
            m_RFirefly.x = isoPoint.x + (rctFace.x - isoPoint.x) * ratio;
            m_RFirefly.y = isoPoint.y + (rctFace.y - isoPoint.y) * ratio;
            m_RFirefly.width = rctFace.width * ratio;
            m_RFirefly.height = rctFace.height * ratio;

            m_PntQueue1 = rctFace.center;
            m_PntQueue2 = m_RFirefly.center;
        }

        protected override void DrawBehind()
        {
            // The line is a tenth as thick as it is long, e.g. 5 units for a 50-unit gap.
            var lenght = Vector2.Distance(m_PntQueue1, m_PntQueue2);

            // Queue
            DrawLine(m_PntQueue1, m_PntQueue2, lenght / 10, Color.white, m_TexQueue);

            // Firefly anim
            if (((int)(Time.time * 10) % 2) == 0)
            {
                // The frame depends on whether the whole number of tenths in Time.time is even, so
                // frames alternate every 0.1 s; t = 1.23 gives 12, which selects the first frame.
                Graphics.DrawTexture(m_RFirefly.AdaptRealToScreen(), m_TexFirefly1);
            }
            else
            {
                Graphics.DrawTexture(m_RFirefly.AdaptRealToScreen(), m_TexFirefly2);
            }
        }

        /// <summary>
        /// Draws _Tex stretched from _P1 to _P2, _Width thick and tinted _col. The rect starts at
        /// _P1 lying along +x and is rotated about _P1 by the segment's angle; for example, (0,0)
        /// to (0,10) gives a rect 10 long turned 90 degrees.
        /// </summary>
        public static void DrawLine(Vector2 _P1, Vector2 _P2, float _Width, Color _col, Texture2D _Tex)
        {
            var length = Vector2.Distance(_P1, _P2);
            var angle = Mathf.Atan2(_P2.y - _P1.y, _P2.x - _P1.x) * Mathf.Rad2Deg;
            var r = new Rect(_P1.x, _P1.y - _Width / 2, length, _Width);
            r = r.AdaptRealToScreen();

            var pivotPoint = _P1.AdaptRealToScreen();

            if (angle != 0f)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(angle, pivotPoint);
            }

            var restoreColor = GUI.color;
            GUI.color = _col;
            GUI.DrawTexture(r, _Tex);

            // Both the rotation and GUI.color are put back so later drawing is unaffected.
            if (angle != 0f)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(-angle, pivotPoint);
            }

            GUI.color = restoreColor;
        }
    }
}
