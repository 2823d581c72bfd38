/*
 * A direction marker placed at a point, with a direction and a group ID. It is drawn either as a
 * texture rotated to its direction or through a character object made for it. The textures are
 * static and loaded on the first Draw by any instance. That first Draw, detected by m_TimeStamp
 * being 0, also builds the material, angle, rectangle and character. Later calls rebuild only the
 * rectangle. Two markers are in the same place when they lie on one line with parallel directions.
 * Serialization adds the point, direction and group ID to the base data.
 */
using TalreLin.Geometry.Core.Elements.Characters;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using VectorExtensions = TalreLin.Geometry.Utilities.VectorExtensions;

namespace TalreLin.Geometry.Core.Elements
{
    public class ElementMacaron : ElementBase
    {
        /// <summary>
        /// Loaded lazily by the first Draw of any instance and then shared. DrawMe and
        /// DrawCollision read these fields and do no loading of their own.
        /// </summary>
        public static Texture2D m_Tex;
        public static Texture2D m_ColTex;

        public Vector2 m_Pnt = Vector2.zero;
        public Vector2 m_Direction = Vector2.zero;
        /// <summary>
        /// Square rectangle centred on m_Pnt in level coordinates. Its side is the texture width,
        /// scaled by ZoomRect. It is converted to screen space only at draw time.
        /// </summary>
        public Rect m_Rct = new Rect(0, 0, 0, 0);
        /// <summary>
        /// Rotation in degrees. It stays 0 until ComputeAngle runs during the first Draw, and a
        /// value of 0 skips the GUI rotation.
        /// </summary>
        public float m_Angle;

        public Material m_Material;

        public ElementMacaron()
        {

        }

        public ElementMacaron(Vector2 _pnt, Vector2 _dir) : base()
        {
            m_Direction = _dir;
            m_Pnt = _pnt;
        }

        /// <summary>
        /// Direction is taken from the line at m_P1. The point starts at m_P2 and moves toward m_P1
        /// by dist/r, with r random in [1, 5]. So it lands between one fifth and the full length
        /// away from m_P2; for a length of 100 and r = 4 it is 25 units from m_P2.
        /// </summary>
        public ElementMacaron(ElementLineBase _line)
        {
            m_Direction = _line.GetDirection(_line.m_P1);

            float dist = Vector2.Distance(_line.m_P1, _line.m_P2);
            m_Pnt = _line.m_P2 + ((_line.m_P1 - _line.m_P2).normalized) * ((dist) / (UnityEngine.Random.Range(1f, 5f)));
        }

        public Material GetMaterial()
        {
            return m_Material;
        }

        /// <summary>
        /// Projects the position onto the line through m_Pnt along m_Direction. The marker can only
        /// slide along its own line, and its previous spot along that line does not affect the
        /// result.
        /// </summary>
        public void SetPos(Vector2 _pos)
        {
            m_Pnt = ElementFunction.PntProjectedOnLine(_pos, m_Pnt, m_Pnt + m_Direction * 10);
        }

        public override ElementBase Clone()
        {
            ElementMacaron cloned = new ElementMacaron();
            cloned.Copy(this);

            return cloned;
        }

        /// <summary>
        /// Casts the source to ElementMacaron. Beyond the base state, only the point and direction
        /// are copied; the angle, rectangle and material are not.
        /// </summary>
        public override void Copy(ElementBase _Src)
        {
            ElementMacaron src = (ElementMacaron)_Src;

            base.Copy(_Src);

            this.m_Pnt = src.m_Pnt;
            this.m_Direction = src.m_Direction;
        }

        /// <summary>
        /// Ignores the position and always snaps to the marker's own point.
        /// </summary>
        public override Vector2 Snap(Vector2 _pos)
        {
            return m_Pnt;
        }

        /// <summary>
        /// Atan2 returns radians in (-π, π], which are converted to degrees. For example, a
        /// direction of (0, 1) gives 90 and (-1, 0) gives 180.
        /// </summary>
        void ComputeAngle()
        {
            m_Angle = Mathf.Atan2(m_Direction.y, m_Direction.x);
            m_Angle = (m_Angle * 180 / Mathf.PI);
        }

        /// <summary>
        /// The manager only registers a character when CreateCharacter returned one.
        /// </summary>
        protected override void CreateAndAddCharacter()
        {
            m_Character = CreateCharacter();
            if (m_Character != null)
            {
                ElementCharacterManager.Instance.AddCharacter(m_Character);
            }
        }

        public override void Draw()
        {
            if (m_Tex == null)
            {
                m_Tex = (Texture2D)Resources.Load("Skin/ShapesHead/inZeGame/Parallele");
                m_ColTex = (Texture2D)Resources.Load("Skin/Picmin/macaronPCol");
            }

            // One-time setup. ComputeAngle has to run before CreateAndAddCharacter, because
            // CreateCharacter orients the character with m_Angle and sizes it from m_Rct.
            if (m_TimeStamp == 0)
            {
                m_Material = m_HSV.CreateHSVMaterial();
                ComputeAngle();

                // Both sides use the texture width, while the vertical offset uses its height. The
                // rectangle is then scaled by half the level's macaron zoom.
                m_Rct.width = m_Rct.height = m_Tex.width;
                m_Rct.x = m_Pnt.x - m_Tex.width / 2f;
                m_Rct.y = m_Pnt.y - m_Tex.height / 2f;
                m_Rct = Utilities.GeometryUtility.ZoomRect(m_Rct, 0.5f * LevelController.instance.level.zoomMacaron);

                CreateAndAddCharacter();
            }

            base.Draw();

            m_TimeStamp = Time.time;
            if (m_DrawElt)
            {
                // Rebuilt on every draw, so a point moved by SetPos or a changed level zoom shows
                // up right away.
                m_Rct.width = m_Rct.height = m_Tex.width;
                m_Rct.x = m_Pnt.x - m_Tex.width / 2f;
                m_Rct.y = m_Pnt.y - m_Tex.height / 2f;

                m_Rct = Utilities.GeometryUtility.ZoomRect(m_Rct, 0.5f * LevelController.instance.level.zoomMacaron);

                // The texture is drawn only when the marker has no character.
                if (m_Character == null)
                {
                    // RotateAroundPivot changes the GUI matrix, so the same rotation is undone
                    // with -m_Angle right after drawing. This keeps later GUI drawing unrotated.
                    if (m_Angle != 0) UnityEngine.GUIUtility.RotateAroundPivot(m_Angle, Utilities.GUIUtility.AdaptRealToScreen(m_Rct.center));
                    Graphics.DrawTexture(Utilities.GUIUtility.AdaptRealToScreen(GetDrawRect(m_Rct)), m_Tex, m_Material);
                    if (m_Angle != 0) UnityEngine.GUIUtility.RotateAroundPivot(-m_Angle, Utilities.GUIUtility.AdaptRealToScreen(m_Rct.center));
                }
            }
        }

        /// <summary>
        /// Draws at any given point without touching m_Rct, using the stored angle and material.
        /// The zoom here is 0.75 instead of Draw's 0.5. It needs m_Tex to be loaded already, which
        /// happens in Draw.
        /// </summary>
        public void DrawMe(Vector2 _pnt)
        {
            Rect mRct = new Rect(0, 0, 0, 0);
            mRct.width = mRct.height = m_Tex.width;
            mRct.x = _pnt.x - m_Tex.width / 2f;
            mRct.y = _pnt.y - m_Tex.height / 2f;

            mRct = Utilities.GeometryUtility.ZoomRect(mRct, 0.75f * LevelController.instance.level.zoomMacaron);

            if (m_Angle != 0) UnityEngine.GUIUtility.RotateAroundPivot(m_Angle, Utilities.GUIUtility.AdaptRealToScreen(mRct.center));
            Graphics.DrawTexture(Utilities.GUIUtility.AdaptRealToScreen(GetDrawRect(mRct)), m_Tex, m_Material);
            if (m_Angle != 0) UnityEngine.GUIUtility.RotateAroundPivot(-m_Angle, Utilities.GUIUtility.AdaptRealToScreen(mRct.center));
        }

        /// <summary>
        /// Scales each axis by m_FxZoom and the level macaron zoom while keeping the centre.
        /// Example: a 40×40 rectangle with m_FxZoom (1, 1) and zoom 1.5 becomes 60×60, with x moved
        /// by 20 − 30 = −10. This zoom is applied on top of the one already used in ZoomRect.
        /// </summary>
        public Rect GetDrawRect(Rect _rct)
        {
            Rect rct = _rct;
            float fullScl = LevelController.instance.level.zoomMacaron;
            rct.width = m_FxZoom.x * rct.width * fullScl;
            rct.height = m_FxZoom.y * rct.height * fullScl;

            rct.x = rct.x + _rct.width / 2f - rct.width / 2f;
            rct.y = rct.y + _rct.height / 2f - rct.height / 2f;

            return rct;
        }

        /// <summary>
        /// Same calculation as the overload above, applied to m_Rct.
        /// </summary>
        public Rect GetDrawRect()
        {
            Rect rct = m_Rct;
            float fullScl = LevelController.instance.level.zoomMacaron;
            rct.width = m_FxZoom.x * rct.width * fullScl;
            rct.height = m_FxZoom.y * rct.height * fullScl;

            rct.x = rct.x + m_Rct.width / 2f - rct.width / 2f;
            rct.y = rct.y + m_Rct.height / 2f - rct.height / 2f;

            return rct;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> output = base.GetData();

            output.Add("m_Pnt", m_Pnt.ToJson());
            output.Add("m_Direction", m_Direction.ToJson());
            output.Add("m_GroupID", m_GroupID);
            return output;
        }

        /// <summary>
        /// m_GroupID is optional and falls back to -1 when absent. It goes through SetGroupID
        /// instead of being assigned directly.
        /// </summary>
        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);

            JsonRequest json = new JsonRequest(data);
            m_Pnt = json.DecodeType<Vector2>("m_Pnt");
            m_Direction = json.DecodeType<Vector2>("m_Direction");
            SetGroupID(json.DecodeOptionalInt("m_GroupID", -1));
            return this;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData(), true);
        }

        /// <summary>
        /// Only another macaron can match. For it, the result is IsOnSameLine.
        /// </summary>
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementMacaron)
            {
                if (IsOnSameLine((ElementMacaron)_Src))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Two tests. The other point must pass LineTouchPnt with tolerance 1 against the line
        /// through this point along this direction, which is built as m_Pnt + m_Direction·10. The
        /// directions must also match within 0.001 in either sense, so opposite arrows on one line
        /// count as the same line.
        /// </summary>
        public bool IsOnSameLine(ElementMacaron _mac)
        {
            bool isOnSameLine = ElementFunction.LineTouchPnt(_mac.m_Pnt, this.m_Pnt, this.m_Pnt + this.m_Direction * 10f, 1f); ;
            bool isParallel = EqualityUtility.AreSameDirection(_mac.m_Direction, this.m_Direction, 0.001f) || EqualityUtility.AreSameDirection(_mac.m_Direction, -1 * this.m_Direction, 0.001f);

            if (isOnSameLine && isParallel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses m_Rct as it is, not GetDrawRect, so FxZoom scaling does not apply. The GUI tint is
        /// put back afterwards so later GUI drawing keeps its colour.
        /// </summary>
        public override void DrawCollision(Material _mat, Color _col)
        {
            var tempCol = GUI.color;

            GUI.color = _col;
            GUI.DrawTexture(Utilities.GUIUtility.AdaptRealToScreen(m_Rct), m_ColTex);

            GUI.color = tempCol;
        }

        /// <summary>
        /// The character is centred on the drawn rectangle, sized by its width and turned by
        /// m_Angle. These values come from whatever m_Rct and the angle hold when this is called.
        /// </summary>
        public override ElementCharacterBase CreateCharacter()
        {
            var character = new Elements.Characters.ElementCharacterMac(this);

            Rect drawRect = GetDrawRect();
            Vector2 pos = drawRect.center;
            float size = drawRect.width;

            character.Init(pos, size);
            character.SetOrientation(m_Angle);

            return character;
        }
    }
}
