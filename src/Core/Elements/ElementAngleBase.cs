/*
 * Models an angle marker, a vertex plus two side vectors, and turns it into a textured fan mesh.
 * Init picks a texture by state and PostInit derives scaled texture sizes from it, after which the
 * angle value and snap radius follow; subclasses override Init to fix the angle value and offsets
 * and call PostInit again. Draw builds the mesh once under a chain of transforms that
 * SetLocalScale and SetLocalPosition later adjust. Colors come from a static table shared by all
 * angle elements, keyed by the rounded angle value. Serialization stores only vertex, sides and
 * group ID and rebuilds the rest through Init.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Json;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Geometry.Utilities.GUIUtility;


namespace TalreLin.Geometry.Core.Elements
{
    public class ElementAngleBase : ElementBase
    {
        /// <summary>
        /// The sides are direction vectors relative to this vertex, so m_Pnt + m_Seg1 is a point on
        /// the first side.
        /// </summary>
        public Vector2 m_Pnt; //Anom
        public Vector2 m_Seg1; //Anod
        public Vector2 m_Seg2; //Anog
        public Texture2D m_Texture;

        protected Vector2 m_TexOffset = Vector2.zero; //9, 8 default for 90° //5, 5 for 45
        /// <summary>
        /// The offset actually used: m_TexOffset scaled by m_TexRatio with y negated, set in
        /// PostInit.
        /// </summary>
        protected Vector2 m_CrtTexOffset = Vector2.zero;
        /// <summary>
        /// Pivot as a fraction of the scaled texture size; PostInit multiplies it out into
        /// m_TexPivot.
        /// </summary>
        protected Vector2 m_TexPivotRatio = new Vector2(0f, -1f); //0 -1 default //0 -0.5 for flat angle
        protected Vector2 m_TexPivot = Vector2.zero;
        protected float m_TexRotAngle;
        protected Rect m_TexRect;
        protected float m_TexRatio = 0.4f;

        protected float m_TexWidth;
        protected float m_TexHeight;
        public float m_AngleValue;

        /// <summary>
        /// Rotation of the first side in degrees with y flipped, written by GetPntShape and applied
        /// to the AngleRot transform in Draw.
        /// </summary>
        public float m_AngleFromAxe_Deg;

        /// <summary>
        /// Perpendicular distance from GetMidPos to the first side, recomputed in Init; Snap puts
        /// points on a circle of this radius.
        /// </summary>
        private float m_SnapRadius = 10f;
        /// <summary>
        /// Transform of the built mesh, null until Draw creates it.
        /// </summary>
        private Transform m_Transform;

        public static int CurrentIndexColor = 0;
        public GameObject m_GO;
        /// <summary>
        /// Color per group key, shared by every angle element so that a key keeps one color.
        /// </summary>
        public static Dictionary<int, HSV> m_AssignedColor = new Dictionary<int, HSV>();

        public ElementAngleBase()
        {
        }

        /// <summary>
        /// The fields are set before Init, which is virtual, so a subclass override already sees
        /// vertex, sides and state.
        /// </summary>
        public ElementAngleBase(Vector2 _Pnt, Vector2 _Seg1, Vector2 _Seg2, State _State)
        {
            m_Pnt = _Pnt;
            m_Seg1 = _Seg1;
            m_Seg2 = _Seg2;
            m_State = _State;

            m_PntSize = 20;
            m_DrawElt = true;

            Init();
        }

        protected virtual void Init()
        {
            // Resources.Load yields null for a missing asset, and PostInit would then fail on its
            // width.
            if (m_State == State.Contextible)
                m_Texture = Resources.Load("Skin/Night/EltAngle/gris") as Texture2D;
            else
                m_Texture = Resources.Load("Skin/Night/EltAngle/grisRuban") as Texture2D;

            m_TexOffset = Vector2.zero; //9, 8 default for 90° //5, 5 for 45

            // Must precede the snap radius, because GetMidPos uses m_TexHeight.
            PostInit();

            m_AngleValue = MathUtility.GetAngle(m_Seg1, m_Seg2, true);

            // m_Pnt + m_Seg1 * 10 is only a second point on the first side's line; the result is
            // the mid position's distance from that line.
            m_SnapRadius = Vector2.Distance(GetMidPos(),
                ElementFunction.PntProjectedOnLine(GetMidPos(), m_Pnt, m_Pnt + m_Seg1 * 10));
        }


        /// <summary>
        /// Derives drawn sizes from the current texture, ratio and offsets; rerun after changing
        /// any of them. E.g. height 100 with pivot ratio (0, -1) gives m_TexHeight 40 and
        /// m_TexPivot.y -40.
        /// </summary>
        protected virtual void PostInit()
        {
            m_TexWidth = m_Texture.width * m_TexRatio;
            m_TexHeight = m_Texture.height * m_TexRatio;
            m_TexPivot.x = m_TexWidth * m_TexPivotRatio.x;
            m_TexPivot.y = m_TexHeight * m_TexPivotRatio.y;

            m_CrtTexOffset = m_TexOffset * m_TexRatio;
            m_CrtTexOffset.y *= -1f;
        }

        public override ElementBase Clone()
        {
            var _Elt = new ElementAngleBase();
            _Elt.Copy(this);
            return _Elt;
        }

        /// <summary>
        /// Init runs last, so texture, sizes and angle value are rebuilt from the copied sides by
        /// the copy's own class.
        /// </summary>
        public void Copy(ElementAngleBase _Src)
        {
            base.Copy(_Src);
            m_Pnt = _Src.m_Pnt;
            m_Seg1 = _Src.m_Seg1;
            m_Seg2 = _Src.m_Seg2;

            Init();
        }

        /// <summary>
        /// True only for another angle with the same vertex whose sides point the same ways, in
        /// either order, so swapped sides still match.
        /// </summary>
        public override bool IsSamePlace(ElementBase _Src)
        {
            if (_Src is ElementAngleBase)
            {
                var _Angle = (ElementAngleBase) _Src;

                if (!EqualityUtility.AreSamePoint(_Angle.m_Pnt, m_Pnt))
                    return false;

                if (ElementFunction.IsSameDirection(_Angle.m_Seg1, m_Seg1) &&
                    ElementFunction.IsSameDirection(_Angle.m_Seg2, m_Seg2))
                    return true;

                if (ElementFunction.IsSameDirection(_Angle.m_Seg2, m_Seg1) &&
                    ElementFunction.IsSameDirection(_Angle.m_Seg1, m_Seg2))
                    return true;

                return false;
            }

            return false;
        }

        /// <summary>
        /// Sum of the unit sides: along the bisector but not unit length, e.g. (1, 0) and (0, 1)
        /// give (1, 1); opposite sides give zero.
        /// </summary>
        public Vector2 GetBissecDir()
        {
            return m_Seg1.normalized + m_Seg2.normalized;
        }

        /// <summary>
        /// Also sets m_PntSize to 50, then returns a point 100 times the bisector sum from the
        /// vertex; sides (1, 0) and (0, 1) give m_Pnt + (100, 100).
        /// </summary>
        protected Vector2 GetVisiblePnt()
        {
            var _D1 = m_Seg1 / m_Seg1.magnitude;
            var _D2 = m_Seg2 / m_Seg2.magnitude;
            var _DBissec = _D1 + _D2;

            m_PntSize = 50f;

            _DBissec *= 2 * m_PntSize;
            return m_Pnt + _DBissec;
        }

        public override bool DoTouch(Vector2 _P, float _Dist)
        {
            if (Vector2.Distance(_P, GetVisiblePnt()) <= _Dist)
                return true;

            return false;
        }

        public bool LineIsAlongOneSide(Vector2 _P1, Vector2 _P2)
        {
            if (ElementFunction.AreLinesSame(m_Pnt, m_Pnt + m_Seg1, _P1, _P2))
                return true;

            if (ElementFunction.AreLinesSame(m_Pnt, m_Pnt + m_Seg2, _P1, _P2))
                return true;

            return false;
        }

        /// <summary>
        /// Rounds the magnitude, so -29.6 and 30.2 both map to 30.
        /// </summary>
        private int SimplifyAngle(float _a)
        {
            return Mathf.RoundToInt(Mathf.Abs(_a));
        }

        /// <summary>
        /// Builds a fresh material on each call. A new key takes the current palette index, which
        /// then advances modulo 9, so the tenth distinct key reuses the first color.
        /// </summary>
        public Material GetGroupMaterial(int _groupID)
        {
            Material mat;

            if (m_AssignedColor.ContainsKey(_groupID))
            {
                var _Color = m_AssignedColor[_groupID];
                mat = HSV.CreateHSVMaterial(_Color.h, _Color.s);
            }
            else
            {
                var _Color = ColorManager.GetColorHSV((ColorManager.ColorEnumHSV) CurrentIndexColor);

                CurrentIndexColor++;
                CurrentIndexColor %= 9;

                m_AssignedColor.Add(_groupID, _Color);
                mat = HSV.CreateHSVMaterial(_Color.h, _Color.s);
            }

            return mat;
        }

        public HSV GetHSVAngle()
        {
            // Throws KeyNotFoundException until GetGroupMaterial has registered this rounded
            // angle, as Draw does.
            return m_AssignedColor[SimplifyAngle(m_AngleValue)];
        }

        public override void CreateSkin()
        {
            m_SkinBase = SkinManager.Instance.GetNewSkinAngle();
            m_SkinBase.element = this;
        }

        /// <summary>
        /// Builds the mesh only while m_TimeStamp is still 0; later calls only refresh the stamp.
        /// </summary>
        public override void Draw()
        {
            if (!m_DrawElt)
                return;

            if (m_TimeStamp == 0)
            {
                m_SkinBase.SetSkinInfoFromState(m_State);

                // Keyed by the rounded angle, not m_GroupID, so all angles of one size share a
                // color.
                var mat = GetGroupMaterial(SimplifyAngle(m_AngleValue));
                m_HSV.h = mat.GetFloat("_DecalHue");
                m_HSV.s = mat.GetFloat("_DecalChroma");

                mat.mainTexture = m_Texture;
                m_SkinBase.SetMaterial(mat);

                // The fan shape and the UVs from GetLUV pair up index by index.
                m_GO = ShapeManager.Instance.CreateShapeMeshFromSkin(
                    m_SkinBase, m_SkinBase.GetLPntShape(), GetLUV(), m_Pnt);

                if (m_GO != null)
                {
                    // Holder at the vertex; the mesh is reset to local zero below, so position,
                    // rotation and zoom each sit on their own level.
                    var pParent = new GameObject(m_GO.name);
                    pParent.transform.parent = m_GO.transform.parent;

                    pParent.transform.localPosition = GUIUtility.V2ToV3(m_Pnt);
                    pParent.transform.localScale = new Vector3(1, 1, 1);
                    pParent.transform.localEulerAngles = new Vector3(0, 0, 0);

                    var rotatorParent = new GameObject("AngleRot");
                    rotatorParent.transform.parent = pParent.transform;

                    rotatorParent.transform.localPosition = new Vector3(0, 0, 0);
                    rotatorParent.transform.localScale = new Vector3(1, 1, 1);
                    // Turns the fan, built with its first side along x, to the first side's
                    // direction.
                    rotatorParent.transform.localEulerAngles = new Vector3(0, 0, m_AngleFromAxe_Deg);

                    float scale = LevelController.instance.level.zoomAngle;

                    var scaler = new GameObject("RotForAndScale");
                    scaler.transform.parent = rotatorParent.transform;

                    scaler.transform.localPosition = new Vector3(0, 0, 0);
                    scaler.transform.localScale = new Vector3(scale, scale, scale);
                    scaler.transform.localEulerAngles = new Vector3(0, 0, 0);

                    m_GO.transform.parent = scaler.transform;

                    m_GO.transform.localPosition = new Vector3(0, 0, 0);
                    m_GO.transform.localScale = new Vector3(1, 1, 1);
                    m_GO.transform.localEulerAngles = new Vector3(0, 0, 0);

                    // SetLocalScale uses the parent (the scaler) and SetLocalPosition uses
                    // parent.parent.parent (the holder).
                    m_Transform = m_GO.transform;

                    float layer = LevelController.instance.elementLayerManager.GetDefaultLayer(this);
                    m_SkinBase.SetEltMeshLayer(layer);
                    m_SkinBase.SetSkinInfoFromState(m_State);
                }
            }

            m_TimeStamp = Time.time;
        }

        /// <summary>
        /// Does nothing before Draw has built the mesh. If _Direction matches the first side's
        /// direction taken from m_AngleFromAxe_Deg, only the scale changes.
        /// </summary>
        public void SetLocalScale(Vector3 _Scale, Vector3 _Direction)
        {
            if (m_Transform == null || m_Transform.parent == null)
                return;

            var changeRotation = true;
            if (EqualityUtility.AreSameDirection(_Direction, new Vector2(
                Mathf.Cos(-m_AngleFromAxe_Deg * Mathf.Deg2Rad), Mathf.Sin(-m_AngleFromAxe_Deg * Mathf.Deg2Rad))))
                changeRotation = false;

            // The mesh's +m_AngleValue and its parent's -m_AngleValue cancel, so the mesh keeps
            // its orientation while the parent's scale axes turn by the angle.
            if (changeRotation)
                m_Transform.localEulerAngles = new Vector3(0, 0, m_AngleValue);

            // Multiplied by the level zoom, as in Draw, so the zoom survives a rescale.
            m_Transform.parent.localScale = _Scale * LevelController.instance.level.zoomAngle;

            if (changeRotation)
                m_Transform.parent.localEulerAngles = new Vector3(0, 0, -m_AngleValue);
        }

        public void SetLocalPosition(Vector3 _Pos)
        {
            // Updated even when no mesh exists yet; the conversion to Vector2 drops z.
            m_Pnt = _Pos;

            if (m_Transform == null)
                return;

            m_Transform.parent.parent.parent.localPosition = GUIUtility.V2ToV3(_Pos);
        }


        /// <summary>
        /// A missing group ID becomes -1. Init is virtual, so a subclass restores its own texture
        /// and angle value.
        /// </summary>
        public override ElementBase Deserialize(Dictionary<string, object> data)
        {
            base.Deserialize(data);

            JsonRequest request = new JsonRequest(data);

            m_Pnt = request.DecodeType<Vector2>("m_Pnt");
            m_Seg1 = request.DecodeType<Vector2>("m_Seg1");
            m_Seg2 = request.DecodeType<Vector2>("m_Seg2");

            SetGroupID(request.DecodeOptionalInt("m_GroupID", -1));

            Init();

            return this;
        }

        public override Dictionary<string, object> GetData()
        {
            Dictionary<string, object> res = base.GetData();

            res.Add("m_Pnt", m_Pnt.ToJson());
            res.Add("m_Seg1", m_Seg1.ToJson());
            res.Add("m_Seg2", m_Seg2.ToJson());

            res.Add("m_GroupID", m_GroupID);

            return res;
        }

        public override string Serialize()
        {
            return Json.Json.Serialize(GetData());
        }

        /// <summary>
        /// Lies along the normalized sum of the sides, a third of the scaled texture height from
        /// the vertex; m_TexHeight 60 puts it 20 units out. Opposite sides sum to zero and give the
        /// vertex.
        /// </summary>
        public Vector2 GetMidPos()
        {
            var dir = (m_Seg1 + m_Seg2).normalized;
            var pos = m_Pnt + dir * m_TexHeight / 3;
            return pos;
        }

        /// <summary>
        /// Moves _pos onto the circle of radius m_SnapRadius around GetMidPos, keeping its
        /// direction from that center.
        /// </summary>
        public override Vector2 Snap(Vector2 _pos)
        {
            var texPos = GetMidPos();

            var retSnapPos = Vector2.zero;
            retSnapPos = _pos - texPos;
            retSnapPos = retSnapPos.normalized;

            //Angle with horizon
            var angle = Vector2.Angle(retSnapPos, new Vector2(1f, 0f));
            // Vector2.Angle is unsigned, 0 to 180; above the center it becomes 360 - angle, and
            // the later negation restores the sign. Straight above: 90 → 270 → -270°, sine 1, so r
            // above the center.
            if (_pos.y > texPos.y) //Le point est au dessus
                angle += (180f - angle) * 2f;

            //We go to Radian
            angle = -(angle * Mathf.PI) / 180f;
            retSnapPos.x = texPos.x + Mathf.Cos(angle) * m_SnapRadius;
            retSnapPos.y = texPos.y + Mathf.Sin(angle) * m_SnapRadius;

            return retSnapPos;
        }

        /// <summary>
        /// The vertex, then 11 points on an arc of radius 70 that starts at 0 rad in a local frame,
        /// not at the first side's angle; Draw rotates the mesh into place.
        /// </summary>
        public override List<Vector2> GetPntShape()
        {
            var _LPnt = new List<Vector2>();

            var _Radius = 70;

            _LPnt.Add(m_Pnt);

            var Angle1 = Mathf.Atan2(m_Seg1.y, m_Seg1.x);
            var Angle2 = Mathf.Atan2(m_Seg2.y, m_Seg2.x);

            for (int i = 0; i <= 10; i++)
            {
                // LerpAngle takes the short way, so a 270° difference sweeps -90°.
                var Angle = Mathf.LerpAngle(0, (Angle2 - Angle1) * Mathf.Rad2Deg, i / 10f) *
                            Mathf.Deg2Rad;
                _LPnt.Add(m_Pnt + new Vector2(Mathf.Cos(Angle), Mathf.Sin(Angle)) * _Radius);
            }

            // Side (0, 1) gives -90, because y is negated.
            m_AngleFromAxe_Deg = Mathf.Atan2(-m_Seg1.y, m_Seg1.x) * Mathf.Rad2Deg;

            return _LPnt;
        }

        /// <summary>
        /// Twelve UVs matching GetPntShape: the corner (0, 0), then a unit quarter circle from (1,
        /// 0) to (0, 1), so any arc span maps onto the same quarter of the texture.
        /// </summary>
        private List<Vector2> GetLUV()
        {
            var _LPnt = new List<Vector2>();

            _LPnt.Add(new Vector2(0, 0));

            for (int i = 0; i <= 10; i++)
                _LPnt.Add(new Vector2(Mathf.Cos(Mathf.PI / 2f * i / 10f),
                    Mathf.Sin(Mathf.PI / 2 * i / 10f)));

            return _LPnt;
        }

        public override void DrawCollision(Material _mat, Color _col)
        {
        }

        public override void ComputeCollisionMaterial()
        {
            base.ComputeCollisionMaterial();
            AssignColorID();

            var mat = GetColorID();
            m_CollisionMaterial.SetColor("_Color", mat);

            m_CollisionMaterial.mainTexture =
                (Texture2D) Resources.Load("Images/AngleCollisionMask");
        }
    }
}
