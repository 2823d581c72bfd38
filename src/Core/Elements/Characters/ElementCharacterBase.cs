/*
 * Lays out and draws a character face (body, eye and pupil textures) for an ElementBase, either in
 * level coordinates or in a HUD screen rect. Init or InitHUD must run before Update or Draw do
 * anything. They size the body, derive the texture scale ratio, then place the eye, the pupil
 * inside it and the gravity pivot, each step reading what the previous one wrote, and then start
 * the CharacterBehaviour. Subclass constructors load the default textures and register behaviour
 * states after this constructor has run. Draw stacks rotations and scales on GUI.matrix and
 * restores it afterwards, and the setters change what the next Draw uses.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Elements.Characters.Behaviour;
using TalreLin.Geometry.Core.Elements.Shapes;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Elements.Characters
{
    public class ElementCharacterBase
    {
        /// <summary>
        /// Resource folder for the textures; each subclass constructor replaces it with its own
        /// folder before loading.
        /// </summary>
        protected string m_AssetPath = "Skin/ShapesHead/inZeGame/";

        protected ElementBase element;

        protected Texture2D m_TexBody;

        public Rect m_RBody;

        protected Texture2D m_TexEye;
        protected Rect m_REye;

        protected Texture2D m_TexPupil;
        protected Rect m_RPupil;

        protected Vector2 m_Center = Vector2.zero;

        /// <summary>
        /// Eye radius in body-texture pixels; ComputeEyeRect multiplies it by m_SizeRatio to get
        /// m_EyeRadius, the distance a pupil offset of 1 moves the pupil.
        /// </summary>
        protected float m_EyeWidth = 10f;

        /// <summary>
        /// Drawn body width divided by body texture width. Every eye and pupil size is its texture
        /// size times this, so all parts grow or shrink together.
        /// </summary>
        protected float m_SizeRatio = 1f;

        protected float m_EyeRadius = 1f;

        /// <summary>
        /// The eye rect starts (1 - this) of its width and height before the center point, so the
        /// default 0.5 centers the eye on it.
        /// </summary>
        protected Vector2 m_EyeRatioPos = new Vector2(0.5f,0.5f);

        /// <summary>
        /// Chooses whether GetBodyPivot returns the lowered gravity point or the plain body center;
        /// in Draw it only moves the pivot of the global scale.
        /// </summary>
        private bool m_UseGravityPivot = true;

        protected Vector2 m_BodyGravity = Vector2.zero;

        protected Vector2 m_EyeCenter = Vector2.zero;

        protected Vector2 m_PupilCenter = Vector2.zero;

        protected Material m_Material;

        /// <summary>
        /// Textures actually drawn. Init and InitHUD reset them to the loaded defaults, and the
        /// world draw methods skip a null one.
        /// </summary>
        protected Texture2D m_CrtTexBody;

        protected Texture2D m_CrtTexEye;

        protected Texture2D m_CrtTexPupil;

        /// <summary>
        /// Scale applied to the whole face around the body pivot; SetGlobalScale animates it.
        /// </summary>
        protected Vector2 m_GlobalScale = Vector2.one;

        protected Vector2 m_BodyScale = Vector2.one;

        protected Vector2 m_EyeScale = Vector2.one;

        protected Vector2 m_PupilScale = Vector2.one;

        /// <summary>
        /// Pupil offset in units of m_EyeRadius; see ComputePupilRect.
        /// </summary>
        protected Vector2 m_PupilPos = Vector2.zero;

        protected float m_Size;
        protected float m_Orientation;

        /// <summary>
        /// Set by InitHUD and cleared by Init. It selects screen-rect conversions (AdaptToScreen)
        /// over level conversions (AdaptRealToScreen), skips DrawBehind and ignores the element's
        /// draw flags.
        /// </summary>
        protected bool m_IsHUD;

        protected bool m_IsInitialized;

        /// <summary>
        /// Created in the constructor with this instance, so it exists before subclasses add
        /// states; Init or InitHUD start it and OnRemove stops it.
        /// </summary>
        protected CharacterBehaviour m_Behavior;

        private readonly HSV m_HSV = new HSV();

        public Vector2 GetCenter()
        {
            return m_Center;
        }

        public float GetSize()
        {
            return m_Size;
        }

        public bool IsHUD()
        {
            return m_IsHUD;
        }

        public void UseGravityPivot(bool _value)
        {
            m_UseGravityPivot = _value;
        }

        public CharacterBehaviour GetBehavior()
        {
            return m_Behavior;
        }

        public ElementBase GetEltBase()
        {
            return element;
        }

        public ElementCharacterBase(ElementBase element)
        {
            this.element = element;
            m_Behavior = new CharacterBehaviour(this);
            var el = this.element as ElementShapeBase;
            if (el!=null)
                m_Material = el.GetMaterial();
            else
            {
                var mac = this.element as ElementMacaron;
                if (mac!=null)
                    m_Material = mac.GetMaterial();
                else
                    m_Material = m_HSV.CreateHSVMaterial();
            }
        }

        public string GetAssetPath()
        {
            return m_AssetPath;
        }

        public void SetOrientation(float _Angle)
        {
            m_Orientation = _Angle;
        }

        public void SetGlobalScale(Vector2 _Scale)
        {
            // Animates linearly from the current scale to _Scale over 0.15 s through the level's
            // action manager, writing each step into m_GlobalScale. The value only changes once
            // that manager runs the action.
            ActionInterpolateVec ActIntV = new ActionInterpolateVec(InterpolationUtility.Equations.Linear, m_GlobalScale, _Scale, 0.15f, null);
            ActIntV.m_UpdateValue += () => { m_GlobalScale = ActIntV.GetValue(); };
            LevelController.instance.actionManager.Add(ActIntV);
        }

        public Vector2 GetGlobalScale()
        {
            return m_GlobalScale;
        }

        public void SetBodyScale(Vector2 _Scale)
        {
            m_BodyScale = _Scale;
        }

        public void SetEyeScale(Vector2 _Scale)
        {
            m_EyeScale = _Scale;
        }

        public void SetPupilScale(Vector2 _Scale)
        {
            m_PupilScale = _Scale;
        }

        public void SetPupilPos(Vector2 _Pos)
        {
            m_PupilPos = _Pos;
            // Only the pupil rect is recomputed, because the eye rect and radius it reads do not
            // depend on the pupil offset.
            ComputePupilRect();
        }

        public void SetCrtTexBody(Texture2D _Tex)
        {
            m_CrtTexBody = _Tex;
        }

        public void SetCrtTexEye(Texture2D _Tex)
        {
            m_CrtTexEye = _Tex;
        }

        public void SetCrtTexPupil(Texture2D _Tex)
        {
            m_CrtTexPupil = _Tex;
        }

        public Texture2D GetCrtTexBody()
        {
            return m_CrtTexBody;
        }

        public Texture2D GetCrtTexEye()
        {
            return m_CrtTexEye;
        }

        public Texture2D GetCrtTexPupil()
        {
            return m_CrtTexPupil;
        }

        public void SetDefaultTexBody()
        {
            // The SetDefault methods undo SetCrtTex calls by pointing the drawn texture back at
            // the one the subclass loaded.
            m_CrtTexBody = m_TexBody;
        }

        public void SetDefaultTexEye()
        {
            m_CrtTexEye = m_TexEye;
        }

        public void SetDefaultTexPupil()
        {
            m_CrtTexPupil = m_TexPupil;
        }

        public virtual ElementCharacterBase Clone()
        {
            // Builds a plain ElementCharacterBase over the same element, then Copy re-runs Init
            // with the source's center and size. Scales, orientation, pupil offset and swapped
            // textures are not carried over, and the clone gets its own new behaviour.
            var e = new ElementCharacterBase(element);
            e.Copy(this);
            return e;
        }

        public virtual void Copy(ElementCharacterBase _Src)
        {
            Init(_Src.GetCenter(), _Src.GetSize());
        }

        public void InitHUD(Rect _R)
        {
            // The body takes _R as given, so unlike in Init it may be non-square. Example: a
            // 200-wide rect over a 400-wide body texture gives m_Size 100 and m_SizeRatio 0.5, so
            // a 60x40 eye texture becomes a 30x20 eye rect, and an m_EyeWidth of 8 gives
            // m_EyeRadius 4. The three default textures must be loaded, since their widths are
            // read.
            m_RBody = new Rect(_R);
            // The eye and pupil copies only seed the rects; ComputeEyeRect and ComputePupilRect
            // replace their size and position.
            m_REye = new Rect(_R);
            m_RPupil = new Rect(_R);
            m_Center = m_RBody.center;
            m_Size = m_RBody.width / 2;
            m_SizeRatio = m_RBody.width / m_TexBody.width;
            ComputeEyeRect(m_Center);
            ComputePupilRect();
            ComputeGravityCenter();
            m_CrtTexBody = m_TexBody;
            m_CrtTexEye = m_TexEye;
            m_CrtTexPupil = m_TexPupil;

            m_IsHUD = true;
            m_IsInitialized = true;
            m_Behavior.Start();
        }

        public virtual void Init(Vector2 _Center, float _Size)
        {
            m_Center = _Center;
            m_Size = _Size;
            // The body is a square of side 2 * _Size centered on _Center. The compute calls must
            // keep this order: the eye needs m_SizeRatio, the pupil needs m_REye and m_EyeRadius,
            // and the gravity point needs m_RBody.
            ComputeBodyRect(m_Center, m_Size);
            ComputeEyeRect(m_Center);
            ComputePupilRect();
            ComputeGravityCenter();
            m_CrtTexBody = m_TexBody;
            m_CrtTexEye = m_TexEye;
            m_CrtTexPupil = m_TexPupil;

            m_IsHUD = false;
            m_IsInitialized = true;
            m_Behavior.Start();
        }

        public void SetPosition(Vector2 _Pos)
        {
            // Moves the whole face to _Pos at the current size, recomputing every rect and pivot
            // as Init does, without restarting the behaviour or resetting textures.
            m_Center = _Pos;
            ComputeBodyRect(m_Center, m_Size);
            ComputeEyeRect(m_Center);
            ComputePupilRect();
            ComputeGravityCenter();
        }

        protected void UpdateBodyRectPos()
        {
            // These RectPos helpers move a rect to the current center with the same formulas as
            // the Compute methods but keep its size and leave m_EyeCenter and m_PupilCenter as
            // they were. The pupil one reads m_REye, so it belongs after the eye one.
            m_RBody.SetPosition(new Vector2(m_Center.x - m_RBody.width / 2, m_Center.y - m_RBody.height / 2));
        }

        protected void UpdateEyeRectPos()
        {
            m_REye.SetPosition(new Vector2(m_Center.x - m_REye.width * (1f - m_EyeRatioPos.x), m_Center.y - m_REye.height * (1f - m_EyeRatioPos.y)));
        }

        protected void UpdatePupilRectPos()
        {
            m_RPupil.SetPosition(new Vector2(m_REye.center.x - m_RPupil.width / 2 + m_EyeRadius * m_PupilPos.x, m_REye.center.y - m_RPupil.height / 2 + m_EyeRadius * (m_PupilPos.y + 0.5f)));
        }

        protected void ComputeBodyRect(Vector2 _Center, float _Size)
        {
            m_RBody.width = m_RBody.height = _Size * 2;
            m_RBody.x = _Center.x - m_RBody.width / 2;
            m_RBody.y = _Center.y - m_RBody.height / 2;
            // Recomputed here because the drawn width has just changed; the eye and pupil sizes
            // derive from it.
            m_SizeRatio = m_RBody.width / m_TexBody.width;
        }

        protected void ComputeEyeRect(Vector2 _Center)
        {
            m_REye.width = m_TexEye.width * m_SizeRatio;
            m_REye.height = m_TexEye.height * m_SizeRatio;
            m_REye.x = _Center.x - m_REye.width * (1f - m_EyeRatioPos.x);
            m_REye.y = _Center.y - m_REye.height * (1f - m_EyeRatioPos.y);
            m_EyeCenter = m_REye.center;
            m_EyeRadius = m_EyeWidth * m_SizeRatio;
        }

        protected void ComputePupilRect()
        {
            // Centers the pupil on the eye, then offsets it by m_EyeRadius times m_PupilPos, plus
            // half a radius along y. Example: radius 4 and offset (0,0) place it 2 units along +y;
            // offset (1,-0.5) moves it 4 along +x and 0 along y.
            m_RPupil.width = m_TexPupil.width * m_SizeRatio;
            m_RPupil.height = m_TexPupil.height * m_SizeRatio;
            m_RPupil.x = m_REye.center.x - m_RPupil.width / 2 + m_EyeRadius * m_PupilPos.x;
            m_RPupil.y = m_REye.center.y - m_RPupil.height / 2 + m_EyeRadius * (m_PupilPos.y + 0.5f);
            m_PupilCenter = m_RPupil.center;
        }

        protected virtual void ComputeGravityCenter()
        {
            // The pivot sits 0.45 of the body height from the center along +y, which is 5% of the
            // height inside the edge; a 100-high body centered at y 50 gives 95.
            m_BodyGravity = m_RBody.center;
            m_BodyGravity.y += m_RBody.height * 0.45f;
        }

        public void OnRemove()
        {
            m_Behavior.Stop();
        }

        //Draw
        public Vector2 GetBodyPivot()
        {
            // HUD rects are already in screen space and only need AdaptToScreen, while level
            // positions go through AdaptRealToScreen.
            if (m_IsHUD)
            {
                if (m_UseGravityPivot)
                {
                    return m_BodyGravity.AdaptToScreen();
                }
                else
                {
                    return m_RBody.center.AdaptToScreen();
                }
            }
            else
            {
                if (m_UseGravityPivot)
                {
                    return m_BodyGravity.AdaptRealToScreen();
                }
                else
                {
                    return m_RBody.center.AdaptRealToScreen();
                }
            }
        }

        protected virtual void DrawBehind()
        {
        }

        protected void DrawBody()
        {
            if (m_CrtTexBody == null)
                return;
            var pivot = m_RBody.center.AdaptRealToScreen();
            // Rotation is skipped for 0; otherwise it is undone afterwards with the opposite angle
            // around the same pivot.
            if (m_Orientation != 0)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(m_Orientation, pivot);
            }

            // The body scale stays on GUI.matrix after this method returns, so the eye and pupil
            // drawn next are scaled by it too; Draw restores the matrix at the end.
            UnityEngine.GUIUtility.ScaleAroundPivot(m_BodyScale, pivot);
            Graphics.DrawTexture(m_RBody.AdaptRealToScreen(), m_CrtTexBody, m_Material);

            if (m_Orientation != 0)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(-m_Orientation, pivot);
            }
        }


        protected void DrawEye()
        {
            if (m_CrtTexEye == null)
                return;
            var pivot = m_EyeCenter.AdaptRealToScreen();
            // The eye scale likewise stays on GUI.matrix and so also scales the pupil. Unlike the
            // body, the eye and pupil draw without m_Material.
            UnityEngine.GUIUtility.ScaleAroundPivot(m_EyeScale, pivot);
            Graphics.DrawTexture(m_REye.AdaptRealToScreen(), m_CrtTexEye);
        }

        protected void DrawPupil()
        {
            if (m_CrtTexPupil == null)
                return;
            if (m_PupilScale != Vector2.one)
            {
                var pivot = m_PupilCenter.AdaptRealToScreen();
                UnityEngine.GUIUtility.ScaleAroundPivot(m_PupilScale, pivot);
            }
            Graphics.DrawTexture(m_RPupil.AdaptRealToScreen(), m_CrtTexPupil);
        }

        protected void DrawBodyHUD()
        {
            // HUD variant: there is no rotation, and rects go through AdaptToScreenR instead of
            // AdaptRealToScreen.
            var pivot = m_RBody.center.AdaptToScreen();
            UnityEngine.GUIUtility.ScaleAroundPivot(m_BodyScale, pivot);
            // Unlike DrawBody, this draws even when m_CrtTexBody is null.
            Graphics.DrawTexture(m_RBody.AdaptToScreenR(), m_CrtTexBody,
                m_Material
                );
        }

        protected void DrawEyeHUD()
        {
            if (m_CrtTexEye == null)
                return;
            var pivot = m_EyeCenter.AdaptToScreen();
            UnityEngine.GUIUtility.ScaleAroundPivot(m_EyeScale, pivot);
            Graphics.DrawTexture(m_REye.AdaptToScreenR(), m_CrtTexEye);
        }

        protected void DrawPupilHUD()
        {
            if (m_CrtTexPupil == null)
                return;
            if (m_PupilScale != Vector2.one)
            {
                var pivot = m_PupilCenter.AdaptToScreen();
                UnityEngine.GUIUtility.ScaleAroundPivot(m_PupilScale, pivot);
            }
            Graphics.DrawTexture(m_RPupil.AdaptToScreenR(), m_CrtTexPupil);
        }

        public virtual bool Update()
        {
            // Returns false until Init or InitHUD has run, which lets overrides skip their
            // per-frame work; otherwise it ticks the behaviour once.
            if (!m_IsInitialized)
                return false;
            m_Behavior.Update();

            return true;
        }

        protected bool CanDraw()
        {
            // Level characters also need the element's m_DrawElt and m_DrawCharacter flags, while
            // HUD characters ignore them.
            if (!m_IsHUD)
            {
                if (!element.m_DrawElt
                    || !element.m_DrawCharacter)
                    return false;
            }

            return m_IsInitialized && element != null;
        }

        public void Draw()
        {
            if (!CanDraw())
                return;

            // DrawBehind runs before GUI.matrix is saved, so an override must undo its own matrix
            // changes.
            if (!m_IsHUD)
            {
                DrawBehind();
            }

            var restoreMatrix = GUI.matrix;

            var pivot = GetBodyPivot();
            // A zero global scale skips scaling, so the face draws at normal size. Any other value
            // scales the body, eye and pupil together around the pivot from GetBodyPivot.
            if ((m_GlobalScale) != Vector2.zero)
            {
                UnityEngine.GUIUtility.ScaleAroundPivot(m_GlobalScale, pivot);
            }

            if (m_IsHUD)
            {
                DrawBodyHUD();
                DrawEyeHUD();
                DrawPupilHUD();
            }
            else
            {
                DrawBody();
                DrawEye();
                DrawPupil();
            }
            // Drops every scale left by the Draw methods so it does not carry over into whatever
            // is drawn next.
            GUI.matrix = restoreMatrix;
        }
    }
}
