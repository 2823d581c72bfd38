/*
 * Runs a tutorial animation built from queued texture and text descriptions. Callers or subclasses
 * queue items with AddTexture, AddTextureMoveCircle and AddText, usually in a PrepareAction
 * override before calling the base. StartAction then has PrepareAction wrap each item in its own
 * ActionSerie, made of an optional wait and the show action, and gather those series and an
 * optional sound into m_ActionParallel for a private ActionManager. Update_LL advances that
 * manager and reports completion once it has no actions left or m_TimeEnd seconds have passed
 * since StartAction. OnGUI draws through the same manager.
 */
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Tutorials.Anims
{
    public class TutoShowTexture : ActionBase
    {
        /// <summary>
        /// Picks the icon that TutoMoveHandAnim loads.
        /// </summary>
        public enum HandState
        {
            Point,
            Drag,
            Click,
            PinchIn,
            PinchOut,
            TranslateStart,
            TranslateMove,
        }

        /// <summary>
        /// Describes one text item, which PrepareActionText turns into an ActionShowText.
        /// </summary>
        internal class Text
        {
            public string m_Texte;
            public Rect m_TexteRect = new Rect(0f, 0f, 600f, 200f);
            public float m_TexteAlpha = -3f;
            public Color m_TextColor;
            public FontManager.Type m_SkinType = FontManager.Type.Tuto;
            public int m_SkinSize = 3;
            public float m_Delay;
            public bool m_LetterByLetter = true;
        }

        /// <summary>
        /// Describes one texture item; its fields decide which ActionShowTexture constructor
        /// PrepareActionTexture uses. Timing is split into an idle phase at the start position, a
        /// movement or fade phase, and an idle phase at the end position.
        /// </summary>
        internal class ShowTexture
        {
            internal readonly Rect m_Where;

            internal Texture2D m_Tex;
            internal Vector2 m_Zoom = Vector2.one;
            internal float m_DelayBeforeAction;
            internal Vector2 m_StartPos = Vector2.zero;
            internal Vector2 m_EndPos = Vector2.zero;
            internal Vector2 m_CenterPos = Vector2.zero;
            internal float m_StartAlpha = 1f;
            internal float m_EndAlpha = 1f;
            internal float m_Phase1IdleDuration;
            /// <summary>
            /// Defaults to FOREVER, so a texture queued through the plain Rect constructor is meant
            /// to stay up for the whole animation.
            /// </summary>
            internal float m_Phase2MvtDuration = FOREVER;
            internal float m_Phase3IdleDuration;
            internal bool m_IsPingPong;
            internal float m_CircleRadius;
            internal float m_CircleAngle = Mathf.PI;
            internal float m_StartAngle;

            internal ShowTexture(Rect _Where, Texture2D _Tex, float _Delay)
            {
                m_Where = _Where;
                m_Tex = _Tex;
                m_DelayBeforeAction = _Delay;
            }

            /// <summary>
            /// Straight movement. m_Where takes its size from the texture, so _Tex must not be
            /// null.
            /// </summary>
            internal ShowTexture(Vector2 _StartPos, Vector2 _EndPos, float _Phase2MvtDuration, Texture2D _Tex,
                                 float _DelayBeforeAction,
                                 float _Phase1IdleDuration = 0f, float _Phase3IdleDuration = 0f, bool _IsPingPong = false)
            {
                m_Where = new Rect(_StartPos.x, _StartPos.y, _Tex.width, _Tex.height);
                m_Tex = _Tex;
                m_DelayBeforeAction = _DelayBeforeAction;
                m_StartPos = _StartPos;
                m_EndPos = _EndPos;
                m_Phase1IdleDuration = _Phase1IdleDuration;
                m_Phase2MvtDuration = _Phase2MvtDuration;
                m_Phase3IdleDuration = _Phase3IdleDuration;
                m_IsPingPong = _IsPingPong;
            }

            /// <summary>
            /// Same as the straight version, with the circle parameters added.
            /// </summary>
            internal ShowTexture(Vector2 _StartPos, Vector2 _EndPos, Vector2 _CenterPos, float _Phase2MvtDuration, Texture2D _Tex, float _DelayBeforeAction,
                                 float _Phase1IdleDuration = 0f, float _Phase3IdleDuration = 0f, float _CircleRadius = 0f, float _CircleAngle = Mathf.PI, float _StartAngle = 0f, bool _IsPingPong = false)
            {
                m_Where = new Rect(_StartPos.x, _StartPos.y, _Tex.width, _Tex.height);
                m_Tex = _Tex;
                m_DelayBeforeAction = _DelayBeforeAction;
                m_StartPos = _StartPos;
                m_EndPos = _EndPos;
                m_CenterPos = _CenterPos;
                m_Phase1IdleDuration = _Phase1IdleDuration;
                m_Phase2MvtDuration = _Phase2MvtDuration;
                m_Phase3IdleDuration = _Phase3IdleDuration;
                m_CircleRadius = _CircleRadius;
                m_CircleAngle = _CircleAngle;
                m_StartAngle = _StartAngle;
                m_IsPingPong = _IsPingPong;
            }

            /// <summary>
            /// Fade in place. Start and end positions are both the rect's corner, so
            /// PrepareActionTexture treats the item as a fade whenever the alphas differ.
            /// </summary>
            internal ShowTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _Phase2MvtDuration, Texture2D _Tex, float _DelayBeforeAction,
                                 float _Phase1IdleDuration = 0f, float _Phase3IdleDuration = 0f, bool _IsPingPong = false)
            {
                m_Where = _Where;
                m_Tex = _Tex;
                m_DelayBeforeAction = _DelayBeforeAction;
                m_StartAlpha = _StartAlpha;
                m_EndAlpha = _EndAlpha;
                m_Phase2MvtDuration = _Phase2MvtDuration;
                m_StartPos = new Vector2(_Where.x, _Where.y);
                m_EndPos = new Vector2(_Where.x, _Where.y);
                m_Phase1IdleDuration = _Phase1IdleDuration;
                m_Phase3IdleDuration = _Phase3IdleDuration;
                m_IsPingPong = _IsPingPong;
            }

            /// <summary>
            /// Returns the top-left corner that centres the texture on m_Where. Example: a texture
            /// 100 wide on a rect at x 50 that is 60 wide gives x = 50 - (100 - 60) / 2 = 30.
            /// </summary>
            internal Vector2 GetPosition()
            {
                return new Vector2(m_Where.x - ((m_Tex.width - m_Where.width) / 2f), m_Where.y - ((m_Tex.height - m_Where.height) / 2f));
            }
        }

        /// <summary>
        /// Duration in seconds for items meant to last the whole animation. With the default
        /// m_TimeEnd of 5 seconds, Update_LL stops them long before this.
        /// </summary>
        protected static readonly float FOREVER = 3000f;

        public ActionParallel m_ActionParallel;
        /// <summary>
        /// Applied by subclasses to hand icon positions.
        /// </summary>
        public Vector2 m_TutoHandOffset = new Vector2(-37f, -35f);
        /// <summary>
        /// Seconds after StartAction at which Update_LL clears the manager and marks the animation
        /// finished, even if actions remain.
        /// </summary>
        public float m_TimeEnd = 5f;
        public float m_TimeLength = 15f;

        private ActionManager mActionManager;
        public float m_StartTime;
        public float m_StartStepTime;
        /// <summary>
        /// Added to every positive delay, for textures and texts alike. Example: a delay of 0.5
        /// gives a 1.2-second wait, while a delay of 0 adds no wait at all, so this value is
        /// skipped too.
        /// </summary>
        internal float m_WaitBeforeText = 0.7f;
        public bool m_IsFinished;

        private Texture2D m_GauffreTex;

        /// <summary>
        /// Once set, every queued texture is built as a circular movement in PrepareActionTexture,
        /// not just the one that set the flag.
        /// </summary>
        internal bool m_IsCircleMotion;

        internal List<Text> m_LText = new List<Text>();

        internal List<ShowTexture> m_LTexture = new List<ShowTexture>();
        /// <summary>
        /// Action of the last texture built by PrepareActionTexture; TutoMoveHandAnim reads its
        /// position for the swipe trail.
        /// </summary>
        public ActionShowTexture m_CurrentActionShowTexture;
        /// <summary>
        /// An empty name adds no sound action.
        /// </summary>
        internal string m_SoundName = "";

        public TutoShowTexture()
        {
            mActionManager = new ActionManager();
        }

        /// <summary>
        /// PrepareAction must run before the manager receives m_ActionParallel, since PrepareAction
        /// is what creates that object. The timestamps set here are the reference for the m_TimeEnd
        /// check.
        /// </summary>
        public override void StartAction()
        {
            base.StartAction();
            m_StartTime = m_StartStepTime = Time.time;
            m_IsFinished = false;
            PrepareAction();
            mActionManager.Start();
            mActionManager.Add(m_ActionParallel);
        }

        /// <summary>
        /// A null m_ActionParallel means the animation was never started or already ran out, so it
        /// reports done at once. Example of the timeout: with m_TimeEnd at 5, a texture shown for
        /// FOREVER is cleared on the first update more than 5 seconds after StartAction.
        /// </summary>
        public override bool Update_LL()
        {
            if (m_ActionParallel == null) return false;
            mActionManager.Update();
            if (mActionManager.GetNbAction() == 0)
            {
                m_ActionParallel = null;
                m_IsFinished = true;
                return false;
            }

            if (Time.time - m_StartTime > m_TimeEnd)
            {
                mActionManager.Clear();
                m_IsFinished = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses Color.clear as the text colour.
        /// </summary>
        internal void AddText(string _Texte, Rect _TexteRect, // position of texte on the texture
                              float _TexteAlpha,
                              FontManager.Type _SkinType, int _SkinSize,
                              float _Delay = 0f, bool _LetterByLetter = false)
        {
            AddText(_Texte, _TexteRect, _TexteAlpha, _SkinType, _SkinSize, Color.clear, _Delay, _LetterByLetter);
        }

        /// <summary>
        /// Texts are kept in call order, and each becomes its own series in PrepareActionText.
        /// </summary>
        internal void AddText(string _Texte, Rect _TexteRect, // position of texte on the texture
                              float _TexteAlpha,
                              FontManager.Type _SkinType, int _SkinSize, Color _TextColor,
                              float _Delay = 0f, bool _LetterByLetter = false)
        {
            Text ntext = new Text();
            ntext.m_Texte = _Texte;
            ntext.m_TexteRect = _TexteRect;
            ntext.m_TexteAlpha = _TexteAlpha;
            ntext.m_SkinType = _SkinType;
            ntext.m_SkinSize = _SkinSize;
            ntext.m_Delay = _Delay;
            ntext.m_TextColor = _TextColor;
            ntext.m_LetterByLetter = _LetterByLetter;

            m_LText.Add(ntext);
        }

        internal void AddTexture(Rect _Where, Texture2D _Tex, float Delay = 0f)
        {
            ShowTexture ntex = new ShowTexture(_Where, _Tex, Delay);
            m_LTexture.Add(ntex);
        }

        internal void AddTexture(Vector2 _StartPos, Vector2 _EndPos, float _MvtDuration, Texture2D _Tex, float _Delay, bool _IsPingPong = false)
        {
            ShowTexture ntex = new ShowTexture(_StartPos, _EndPos, _MvtDuration, _Tex, _Delay, 0f, 0f, _IsPingPong);
            m_LTexture.Add(ntex);
        }

        /// <summary>
        /// The two idle values become the pauses before and after the movement.
        /// </summary>
        internal void AddTexture(Vector2 _StartPos, Vector2 _EndPos, float _Phase2MvtDuration, Texture2D _Tex,
                                 float _Delay,
                                 float _Phase2IdleDuration, float _Phase3IdleDuration)
        {
            ShowTexture ntex = new ShowTexture(_StartPos, _EndPos, _Phase2MvtDuration, _Tex, _Delay, _Phase2IdleDuration, _Phase3IdleDuration);
            m_LTexture.Add(ntex);
        }

        internal void AddTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _MvtDuration, Texture2D _Tex, float _Delay, bool _IsPingPong = false)
        {
            ShowTexture ntex = new ShowTexture(_Where, _StartAlpha, _EndAlpha, _MvtDuration, _Tex, _Delay, 0f, 0f, _IsPingPong);
            m_LTexture.Add(ntex);
        }

        internal void AddTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _Phase2MvtDuration, Texture2D _Tex,
                                 float _Delay,
                                 float _Phase1IdleDuration, float _Phase3IdleDuration = 0f)
        {
            ShowTexture ntex = new ShowTexture(_Where, _StartAlpha, _EndAlpha, _Phase2MvtDuration, _Tex, _Delay, _Phase1IdleDuration, _Phase3IdleDuration);
            m_LTexture.Add(ntex);
        }

        /// <summary>
        /// A zero radius leaves m_IsCircleMotion untouched, so the texture moves in a straight line
        /// unless an earlier call set the flag.
        /// </summary>
        internal void AddTextureMoveCircle(Vector2 _StartPos, Vector2 _EndPos, Vector2 _CenterPos, float _Radius, float _Angle, float _StartAngle,
                                           float _Phase2MvtDuration, Texture2D _Tex, float _Delay, float _Phase2IdleDuration, float _Phase3IdleDuration)
        {
            if (_Radius != 0.0f)
                m_IsCircleMotion = true;
            ShowTexture ntex = new ShowTexture(_StartPos, _EndPos, _CenterPos, _Phase2MvtDuration, _Tex, _Delay, _Phase2IdleDuration, _Phase3IdleDuration, _Radius, _Angle, _StartAngle);
            m_LTexture.Add(ntex);
        }

        /// <summary>
        /// Drops the texture references, both queues and every action held by the manager.
        /// </summary>
        public void Clear()
        {
            m_LText.Clear();
            foreach (var t in m_LTexture)
            {
                t.m_Tex = null;
            }

            m_LTexture.Clear();

            mActionManager.Clear();
        }

        /// <summary>
        /// Builds the keyframe list of position targets at cumulative times, adding one only for
        /// each phase longer than zero. Example: idle 0.5, move 1 and idle 2 give targets at 0 and
        /// 0.5 on the start position and at 1.5 and 3.5 on the end position, with m_TotalDuration
        /// 3.5. All-zero phases leave only the start target and a total of 0.
        /// </summary>
        private void CreateMovementPosTargets(ref ActionShowTexture _AShowTexture, ShowTexture _ST)
        {
            _AShowTexture.m_LPosTarget = new List<PosTarget>();
            _AShowTexture.m_TotalDuration = 0f;
            PosTarget PT = new PosTarget(_ST.m_StartPos, _AShowTexture.m_Zoom, 0f, 1f, 0f);
            _AShowTexture.m_LPosTarget.Add(PT);

            if (_ST.m_Phase1IdleDuration > 0f)
            {
                _AShowTexture.m_TotalDuration += _ST.m_Phase1IdleDuration;
                PT = new PosTarget(_ST.m_StartPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f, 0f);
                _AShowTexture.m_LPosTarget.Add(PT);
            }

            if (_ST.m_Phase2MvtDuration > 0f)
            {
                _AShowTexture.m_TotalDuration += _ST.m_Phase2MvtDuration;
                PT = new PosTarget(_ST.m_EndPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f, 0f);
                _AShowTexture.m_LPosTarget.Add(PT);
            }

            if (_ST.m_Phase3IdleDuration > 0f)
            {
                _AShowTexture.m_TotalDuration += _ST.m_Phase3IdleDuration;
                PT = new PosTarget(_ST.m_EndPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f, 0f);
                _AShowTexture.m_LPosTarget.Add(PT);
            }
        }

        /// <summary>
        /// Needs m_ActionParallel already created, as PrepareAction does. Each texture gets its own
        /// series, so its delay does not hold back the others.
        /// </summary>
        public void PrepareActionTexture()
        {
            foreach (ShowTexture t in m_LTexture)
            {
                ActionSerie ASer = new ActionSerie();
                if (t.m_DelayBeforeAction > 0f)
                {
                    ASer.AddAction(new ActionWait(m_WaitBeforeText + t.m_DelayBeforeAction));
                }

                ActionShowTexture AShowTexture = null;

                // Branch order decides the action type: the circle flag wins, differing positions
                // give a straight move, differing alphas give a fade. Anything else is a static
                // texture at m_Where for m_Phase2MvtDuration, with no keyframes.
                if (m_IsCircleMotion)
                {
                    AShowTexture = new ActionShowTexture(t.m_StartPos, t.m_EndPos, t.m_CenterPos, t.m_CircleRadius, t.m_CircleAngle, t.m_StartAngle, Vector2.one,
                                                         t.m_Tex, t.m_Phase2MvtDuration, t.m_IsPingPong);

                    CreateMovementPosTargets(ref AShowTexture, t);
                    AShowTexture.SetAlphaValues(t.m_StartAlpha, t.m_EndAlpha);
                }
                else if (t.m_StartPos != t.m_EndPos)
                {
                    AShowTexture = new ActionShowTexture(t.m_StartPos, t.m_EndPos, Vector2.one, t.m_Tex,t.m_Phase2MvtDuration, t.m_IsPingPong);

                    CreateMovementPosTargets(ref AShowTexture, t);
                    AShowTexture.SetAlphaValues(t.m_StartAlpha, t.m_EndAlpha);
                }
                else if (t.m_StartAlpha != t.m_EndAlpha)
                {
                    AShowTexture = new ActionShowTexture(t.m_StartPos, Vector2.one, t.m_StartAlpha, t.m_EndAlpha, t.m_Tex, t.m_Phase2MvtDuration, t.m_IsPingPong);

                    CreateMovementPosTargets(ref AShowTexture, t);
                    AShowTexture.SetAlphaValues(t.m_StartAlpha, t.m_EndAlpha);
                }
                else
                {
                    AShowTexture = new ActionShowTexture(t.m_Where, t.m_Tex, t.m_Phase2MvtDuration, Color.white);
                }

                ASer.AddAction(AShowTexture);
                m_ActionParallel.AddAction(ASer);
                // Overwritten on each pass, so it ends as the last texture's action; it keeps its
                // old value when no textures are queued.
                m_CurrentActionShowTexture = AShowTexture;
            }
        }

        public void PrepareActionText()
        {
            foreach (Text t in m_LText)
            {
                ActionSerie ASer2 = new ActionSerie();
                if (t.m_Delay > 0f)
                {
                    ASer2.AddAction(new ActionWait(m_WaitBeforeText + t.m_Delay));
                }

                // Every text is shown for FOREVER, and its alpha is copied onto the action after
                // construction.
                ActionShowText AShowText = new ActionShowText(t.m_TexteRect, t.m_SkinSize, t.m_Texte, FOREVER, t.m_TextColor, t.m_LetterByLetter, "Slappy");
                AShowText.m_TexteAlpha = t.m_TexteAlpha;
                ASer2.AddAction(AShowText);
                m_ActionParallel.AddAction(ASer2);
            }
        }

        /// <summary>
        /// The sound runs in parallel with the series, with no delay.
        /// </summary>
        public void PrepareActionSound()
        {
            if (m_SoundName != string.Empty)
            {
                m_ActionParallel.AddAction(ActionPlaySound.CreatePlaySoundDefault(m_SoundName));
            }
        }

        /// <summary>
        /// Replaces m_ActionParallel with a new one each time, then adds textures, texts and sound
        /// in that order. Overrides queue their items before calling this.
        /// </summary>
        public virtual void PrepareAction()
        {
            m_ActionParallel = new ActionParallel();

            PrepareActionTexture();
            PrepareActionText();
            PrepareActionSound();
        }

        /// <summary>
        /// Draws through the manager and always reports true.
        /// </summary>
        public override bool OnGUI()
        {
            mActionManager.OnGUI();
            return true;
        }

        /// <summary>
        /// Clears after the base end so that the queues and the manager are empty for the next run.
        /// </summary>
        public override void EndAction()
        {
            base.EndAction();
            Clear();
        }
    }
}
