/*
 * Shows goal bubbles: each draws a pulsing bubble texture with m_Count copies of a combo-type icon
 * circling inside it. In the InGame state it also draws a pointer texture aimed back at a center
 * point. Instances register in one of two static lists, chosen by constructor, and share the
 * static m_NbrBubble, which drives each bubble's index, layout slot and scale. StartAction loads
 * textures, computes center, position and scale, and starts an elastic scale-in. Update_LL then
 * recomputes the rects each tick and OnGUI draws them. DecreaseGoalType animates one icon away; at
 * zero the bubble shrinks, leaves the main list, and the bubbles that remain renumber and glide to
 * new slots.
 */
using System;
using System.Collections.Generic;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Core.Progression;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Core.Actions
{
    public class ActionBulleGoal : ActionBase
    {
        /// <summary>
        /// InGame lays bubbles on a half-circle around m_CenterPerso at global scale 1; Intro puts
        /// them in fixed screen slots with a larger global scale chosen by bubble count.
        /// </summary>
        public enum BubbleState
        {
            InGame,
            Intro
        }

        /// <summary>
        /// Shared bubble count: both constructors increment it, and StopBubble resets it to
        /// m_LGoalBubble.Count. It is the divisor for the arc angle and ComputeScale, and it
        /// selects the Intro layout table.
        /// </summary>
        public static int m_NbrBubble;
        /// <summary>
        /// Bubbles built by the first constructor; GetActGoalFromType, RefreshIndex, RefreshBubbles
        /// and StopBubble walk this list.
        /// </summary>
        public static List<ActionBulleGoal> m_LGoalBubble = new List<ActionBulleGoal>();
        /// <summary>
        /// Bubbles built with an explicit center; they share m_NbrBubble for their index but are
        /// not counted when StopBubble resets it.
        /// </summary>
        public static List<ActionBulleGoal> m_LGoalBubblePolydex = new List<ActionBulleGoal>();
        private readonly TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType comboType = TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType.Tri;
        /// <summary>
        /// Center the InGame arc is built around and the pointer aims at; Vector2.zero means
        /// ComputeCenterPerso derives it from the screen size and handedness.
        /// </summary>
        private Vector2 m_CenterPerso = Vector2.zero;
        private float m_Angle;
        private float m_AnglePic;
        private Texture2D m_BubbleTex;
        private int m_Count;
        private bool m_DoAction = true;
        private bool m_DrawBubblePic = true;
        private Rect m_DrawRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        private float m_GlobalScale = 1f;

        /// <summary>
        /// Radius, relative icon size and angular gap of the circling icons;
        /// ComputeInBubbleGoalSizepos sets them and ComputeActionDecrease animates them.
        /// </summary>
        private float m_GoalDst = 1f;
        private float m_GoalScale = 1f;
        private float m_GoalStep;
        /// <summary>
        /// 1-based slot among all bubbles, taken from m_NbrBubble after it is incremented, so the
        /// first bubble gets 1; RefreshIndex lowers it when an earlier bubble stops.
        /// </summary>
        public int m_Index;
        private readonly bool m_IsDroitier;
        /// <summary>
        /// Glide targets; ComputeBubbleEffect lerps from m_PosPrec and m_ScalePrec toward them,
        /// starting at m_TimeStamp.
        /// </summary>
        private Vector2 m_NextPos = Vector2.zero;
        private float m_NextScale = 1f;
        private Texture2D m_PicBubbleTex;
        private Vector2 m_PosPrec = Vector2.zero;
        private Rect m_RctBubble = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        private Rect m_RctPicBubble = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Per-bubble scale, animated up from 0 in StartAction and down to 0 in StopBubble; every
        /// rect size multiplies it by m_GlobalScale.
        /// </summary>
        private float m_Scale = 1f;
        private float m_ScalePrec = 1f;
        private Rect m_SecondRect = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
        public BubbleState m_State = BubbleState.Intro;
        private float m_StartTime;
        private Texture2D m_TexType;
        /// <summary>
        /// Current bubble center in standard-screen coordinates; the bubble, pointer and icon rects
        /// are all built around it.
        /// </summary>
        private Vector2 m_TexPosCenter = Vector2.zero;
        private Vector2 m_TexSize = Vector2.zero;
        private float m_TimeStamp;

        /// <summary>
        /// Registers in the main list and reads handedness from the progression status; handedness
        /// mirrors both the default center and the arc direction.
        /// </summary>
        public ActionBulleGoal(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType _type, int _count,
                               BubbleState _state = BubbleState.Intro)
        {
            comboType = _type;
            m_Count = _count;
            m_NbrBubble++;
            m_Index = m_NbrBubble;
            m_LGoalBubble.Add(this);
            m_IsDroitier = ProgressionStatusManager.Instance.Status.IsRightHanded;
            m_State = _state;
        }

        /// <summary>
        /// Registers in the polydex list with a caller-given center and handedness fixed to false,
        /// so its arc runs in the left-handed direction.
        /// </summary>
        public ActionBulleGoal(TalreLin.Geometry.Core.Combos.ComboGoalManager.ComboType _type, int _count, Vector2 _centerP, BubbleState _state = BubbleState.Intro)
        {
            comboType = _type;
            m_Count = _count;
            m_NbrBubble++;
            m_Index = m_NbrBubble;
            m_LGoalBubblePolydex.Add(this);
            m_IsDroitier = false;
            m_CenterPerso = _centerP;
            m_State = _state;
        }

        /// <summary>
        /// Maps the bubble rect's center to screen coordinates with AdaptToScreen, then through
        /// AdaptScreenToReal.
        /// </summary>
        public Vector2 GetRealBubbleCenter()
        {
            return TalreLin.Geometry.Utilities.GUIUtility.AdaptScreenToReal(
                TalreLin.Geometry.Utilities.GUIUtility.AdaptToScreen(m_RctBubble.center));
        }

        /// <summary>
        /// Order matters: m_TexSize comes from the bubble texture and feeds the layout, and the
        /// center must exist before ComputePosFromIndex uses it for InGame slots.
        /// </summary>
        public override void StartAction()
        {
            m_DoAction = true;

            m_BubbleTex = (Texture2D)Resources.Load("Images/Bulle");
            m_PicBubbleTex = (Texture2D)Resources.Load("Images/PicBulle");
            m_TexSize.x = m_BubbleTex.width;
            m_TexSize.y = m_BubbleTex.height;
            m_TexType =
                (Texture2D)
                Resources.Load(ComboGoalManager.ImageNameFromType(comboType, "inZeGame"));
            m_StartTime = Time.time;
            
            ComputeCenterPerso();
            ComputeScale();
            m_TexPosCenter = ComputePosFromIndex(m_Index);

            // Setting the targets equal to the current values means no glide runs until
            // ChangeState or RecomputePosRct sets new ones.
            m_NextPos = m_TexPosCenter;
            m_GlobalScale = ComputeGlobalScale();
            m_NextScale = m_GlobalScale;

            m_RctBubble = new Rect(m_TexPosCenter.x, m_TexPosCenter.y, m_TexSize.x, m_TexSize.y);
            // Rects are built once here so OnGUI has sized rects even before the first Update_LL.
            ComputeBubbleEffect();
            ComputeBubblePic();
            // The value from ComputeScale is captured as the end value, and m_Scale then grows
            // from 0 to it over 1.5 s; for one bubble that is 0 to 0.8.
            ActionInterpolate ActI = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseOut, 0.0f, m_Scale
                                                           , 1.5f);
            ActI.updateValueCallback += () => { m_Scale = ActI.GetValue(); };
            LevelController.instance.actionManager.Add(ActI);
            ComputeInBubbleGoalSizepos();
        }

        /// <summary>
        /// The default center is 80% of the standard size on both axes, with x moved to 20% for
        /// right-handed players. On any ratio other than 4:3, x is pushed outward to 16% or 84%.
        /// </summary>
        private void ComputeCenterPerso()
        {
            Vector2 _center = ScreenManager.ScreenStandard.GetSize() * 0.8f;
            if (m_IsDroitier)
            {
                _center.x = ScreenManager.ScreenStandard.GetSize().x * 0.2f;
            }

            if (ScreenManager.m_Ratio != ScreenManager.RATIO.Ratio_4_3)
            {
                if (m_IsDroitier)
                {
                    _center.x = ScreenManager.ScreenStandard.GetSize().x * 0.16f;
                }
                else
                {
                    _center.x = ScreenManager.ScreenStandard.GetSize().x * 0.84f;
                }
            }

            // A center given to the second constructor is kept and the computed one is discarded.
            if (m_CenterPerso != Vector2.zero)
            {
                _center = m_CenterPerso;
                return;
            }
            m_CenterPerso = _center;
        }

        /// <summary>
        /// Scale is 2/n capped at 0.8: n=1 gives 2 capped to 0.8, n=2 gives 0.8 after the cap, n=3
        /// gives 0.667 and n=5 gives 0.4.
        /// </summary>
        private void ComputeScale()
        {
            m_Scale = 1.0f / (m_NbrBubble * 0.5f);
            m_Scale = Mathf.Min(0.8f, m_Scale);
        }

        /// <summary>
        /// Starts a glide from the current position and scale to those of the new state. The
        /// pointer is hidden until ComputeBubbleEffect sees the position settle.
        /// </summary>
        public void ChangeState(BubbleState _state)
        {
            m_TimeStamp = Time.time;
            m_PosPrec = m_TexPosCenter;
            m_State = _state;
            m_NextPos = ComputePosFromIndex(m_Index);
            m_ScalePrec = m_GlobalScale;
            m_NextScale = ComputeGlobalScale();
            m_DrawBubblePic = false;
        }

        /// <summary>
        /// Used after the bubble count changes: it restarts the position glide to the slot for the
        /// current index. m_Scale jumps to the new value rather than animating.
        /// </summary>
        public void RecomputePosRct()
        {
            m_TimeStamp = Time.time;
            m_PosPrec = m_TexPosCenter;
            ComputeScale();
            m_NextPos = ComputePosFromIndex(m_Index);
        }

        /// <summary>
        /// InGame slots sit on a half-circle of radius 0.9 times the texture width, spaced PI/n
        /// apart. Left-handed angles are PI + step*index; right-handed angles are 2PI - step*index.
        /// With n=2, left-handed slots are at 3PI/2 and 2PI, and right-handed slots at 3PI/2 and
        /// PI.
        /// </summary>
        private Vector2 ComputePosFromIndex(int _index)
        {
            Vector2 _pos = Vector2.zero;
            if (m_State == BubbleState.InGame)
            {
                _pos = m_CenterPerso;
                float _angle = Mathf.PI / m_NbrBubble;
                if (m_IsDroitier)
                {
                    _pos.x += Mathf.Cos(-_angle * _index + Mathf.PI * 2f) * (m_TexSize.x * 0.9f);
                    _pos.y += Mathf.Sin(-_angle * _index + Mathf.PI * 2f) * (m_TexSize.x * 0.9f);
                }
                else
                {
                    _pos.x += Mathf.Cos(_angle * _index + Mathf.PI) * (m_TexSize.x * 0.9f);
                    _pos.y += Mathf.Sin(_angle * _index + Mathf.PI) * (m_TexSize.x * 0.9f);
                }
            }
            else
            {
                // Intro slots come from the fixed table for the current count; when the index is
                // past the table, for example with more than five bubbles, the position stays
                // zero.
                var _lPos = GetLPosBubble(m_NbrBubble);
                if (m_Index - 1 < _lPos.Count)
                {
                    _pos = _lPos[m_Index - 1];
                }
            }

            return _pos;
        }

        /// <summary>
        /// InGame is always 1. Intro enlarges by count: 4, 2, 2, 3 and 3.5 for one to five bubbles,
        /// and 1 for any other count.
        /// </summary>
        private float ComputeGlobalScale()
        {
            float _scale = 1.0f;
            if (m_State == BubbleState.InGame)
            {
                _scale = 1.0f;
                return _scale;
            }
            switch (m_NbrBubble)
            {
                case 1:
                    _scale = 4.0f;
                    break;

                case 2:
                    _scale = 2.0f;
                    break;

                case 3:
                    _scale = 2.0f;
                    break;

                case 4:
                    _scale = 3.0f;
                    break;

                case 5:
                    _scale = 3.5f;
                    break;
            }
            return _scale;
        }

        /// <summary>
        /// Fixed Intro layouts for one to five bubbles, as fractions of the standard screen:
        /// dividing by 1.7 gives about 59% and by 2.3 about 43%. Any other count returns an empty
        /// list.
        /// </summary>
        private List<Vector2> GetLPosBubble(int _count)
        {
            List<Vector2> _lRes = new List<Vector2>();
            switch (_count)
            {
                case 1:
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2f,
                             ScreenManager.ScreenStandard.height / 2f));
                    break;
                case 2:
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.7f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.3f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    break;
                case 3:
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.7f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.3f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    break;
                case 4:
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.7f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.3f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.3f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.6f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    break;
                case 5:
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.7f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.3f,
                             ScreenManager.ScreenStandard.height / 1.7f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.95f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 2.75f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    _lRes.Add
                        (
                        new Vector2
                            (ScreenManager.ScreenStandard.width / 1.5f,
                             ScreenManager.ScreenStandard.height / 2.3f));
                    break;
            }
            return _lRes;
        }

        /// <summary>
        /// Once m_DoAction is cleared by Abort or StopBubble, the action ends and returns false.
        /// The pointer is recomputed only while the bubble is not gliding.
        /// </summary>
        public override bool Update_LL()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            ComputeBubbleEffect();
            if (m_DrawBubblePic)
            {
                ComputeBubblePic();
            }
            return true;
        }

        /// <summary>
        /// Time wraps every 3 s. The width factor eases from 1.3 by -0.1 and the height factor from
        /// 1.1 by +0.2, so the bubble squashes and stretches. The rect is centered on
        /// m_TexPosCenter and zoomed by m_Scale*m_GlobalScale.
        /// </summary>
        private void ComputeBubbleEffect()
        {
            float _x = 1.0f, _y = 1.0f;
            float _EffectDuration = 1.5f;
            float _time = Mathf.Repeat(Time.time - m_StartTime, 2.0f * _EffectDuration);

            if (_time < _EffectDuration)
            {
                _x = InterpolationUtility.QuadEaseOut(_time, 1.3f, -0.1f, _EffectDuration);
                _y = InterpolationUtility.QuadEaseOut(_time, 1.1f, 0.2f, _EffectDuration);
            }
            else if (_time < 2.0f * _EffectDuration)
            {
                _x = InterpolationUtility.QuadEaseOut(_time, 1.3f, -0.1f, _EffectDuration);
                _y = InterpolationUtility.QuadEaseOut(_time, 1.1f, 0.2f, _EffectDuration);
            }
            Vector2 _ssize = new Vector2(m_TexSize.x * _x, m_TexSize.y * _y);
            m_RctBubble.width = _ssize.x;
            m_RctBubble.height = _ssize.y;
            m_RctBubble.x = m_TexPosCenter.x - _ssize.x / 2f;
            m_RctBubble.y = m_TexPosCenter.y - _ssize.y / 2f;
            m_RctBubble = m_RctBubble.ZoomRect(m_Scale * m_GlobalScale);
            // The factor 2.5 makes each glide last 0.4 s from m_TimeStamp, after which Lerp holds
            // the target.
            if (m_NextScale != m_GlobalScale)
            {
                m_GlobalScale = Mathf.Lerp(m_ScalePrec, m_NextScale, (Time.time - m_TimeStamp) * 2.5f);
            }
            if (m_NextPos != m_TexPosCenter)
            {
                m_TexPosCenter = Vector2.Lerp(m_PosPrec, m_NextPos, (Time.time - m_TimeStamp) * 2.5f);
                m_DrawBubblePic = false;
                // While moving, the pointer is hidden and the icon layout is refit to the changing
                // global scale.
                ComputeInBubbleGoalSizepos();
            }
            else
            {
                m_DrawBubblePic = true;
            }
        }

        /// <summary>
        /// The pointer sits on the line from m_CenterPerso to the bubble center, at a fraction
        /// 0.4/(m_Scale*m_GlobalScale) of that distance; with 0.8 and 1 that fraction is 0.5. The
        /// angle is atan2 of the direction plus 90 degrees, in degrees for RotateAroundPivot.
        /// </summary>
        public void ComputeBubblePic()
        {
            Vector2 _pos = m_CenterPerso +
                           (m_RctBubble.center - m_CenterPerso) * (0.4f / (m_Scale * m_GlobalScale));
            m_RctPicBubble.x
                = _pos.x - m_PicBubbleTex.width / 2f;
            m_RctPicBubble.y
                = _pos.y - m_PicBubbleTex.height / 2f;
            m_RctPicBubble.width = m_PicBubbleTex.width;
            m_RctPicBubble.height = m_PicBubbleTex.height;
            m_RctPicBubble = m_RctPicBubble.ZoomRect(m_Scale * m_GlobalScale);
            Vector2 _dir = m_RctBubble.center - m_CenterPerso;
            m_AnglePic = Mathf.Atan2(_dir.y, _dir.x);
            m_AnglePic += Mathf.PI / 2f;
            m_AnglePic *= Mathf.Rad2Deg;
        }

        /// <summary>
        /// Removes the bubble from both lists but leaves m_NbrBubble and the other indices
        /// unchanged.
        /// </summary>
        public override void EndAction()
        {
            m_LGoalBubble.Remove(this);
            m_LGoalBubblePolydex.Remove(this);
        }

        /// <summary>
        /// Rotation advances 0.005 rad per OnGUI call, so spin speed follows the GUI call rate.
        /// Icon i is placed m_GoalDst from the bubble center, at m_Angle plus i times m_GoalStep.
        /// </summary>
        private void DrawGoalInBubble()
        {
            m_Angle += 0.005f;
            for (int i = 0; i < m_Count; i++)
            {
                float _tmpangle = m_Angle + (m_GoalStep * i);
                Rect _r
                    = new Rect
                          (m_TexPosCenter.x - m_TexSize.x / 2.0f, m_TexPosCenter.y - m_TexSize.y / 2.0f,
                           m_TexSize.x, m_TexSize.y);
                _r = _r.ZoomRect(1.0f * m_GoalScale * (m_Scale * m_GlobalScale));
                _r.x += Mathf.Cos(_tmpangle) * m_GoalDst;
                _r.y += Mathf.Sin(_tmpangle) * m_GoalDst;
                GUI.DrawTexture(_r.AdaptToScreenR(), m_TexType);
            }
        }

        /// <summary>
        /// The rotation is undone after the pointer is drawn so later GUI drawing is not rotated;
        /// the pointer is drawn only InGame, once the bubble has settled.
        /// </summary>
        public override bool OnGUI()
        {
            GUI.DrawTexture(m_RctBubble.AdaptToScreenR(), m_BubbleTex);
            Rect _tmpR = m_RctPicBubble.AdaptToScreenR();
            if (m_DrawBubblePic && m_State == BubbleState.InGame)
            {
                UnityEngine.GUIUtility.RotateAroundPivot(m_AnglePic, _tmpR.center);
                GUI.DrawTexture(_tmpR, m_PicBubbleTex);
                UnityEngine.GUIUtility.RotateAroundPivot(-m_AnglePic, _tmpR.center);
            }
            DrawGoalInBubble();
            return true;
        }

        /// <summary>
        /// Clearing the flag makes the next Update_LL call EndAction and return false.
        /// </summary>
        public override void Abort()
        {
            m_DoAction = false;
            base.Abort();
        }

        /// <summary>
        /// Icon scale is 2/(n+1), gap 2PI/n, and radius texW/(2(n+1))*(n-1) times the bubble scale.
        /// For n=1 that is scale 1 and radius 0, a single centered icon; for n=3 it is scale 0.5
        /// and radius texW/4.
        /// </summary>
        public void ComputeInBubbleGoalSizepos()
        {
            m_GoalScale = 1.0f / Mathf.Max(1, m_Count + 1);
            m_GoalScale *= 2.0f;
            m_GoalStep = Mathf.PI * 2 / Mathf.Max(0, m_Count);
            m_GoalDst = m_TexSize.x * 1.0f / (2.0f * (m_Count + 1)) * (Mathf.Max
                                                                       (0, m_Count - 1));
            m_GoalDst *= m_Scale * m_GlobalScale;
        }

        /// <summary>
        /// Over 0.5 s, animates the icon layout to fit one fewer icon, or the current count when
        /// refresh is set. A following step then decrements m_Count. With one icon left, it instead
        /// collapses the icon scale to 0 over 0.3 s.
        /// </summary>
        public void ComputeActionDecrease(bool refresh = false)
        {
            ActionSerie _A
                = new ActionSerie();
            ActionParallel _aP = new ActionParallel();
            if (m_Count > 1 || refresh)
            {
                // For example m_Count=3 targets two icons: scale 2/3, gap PI and radius texW/6
                // times m_Scale.
                int _no = refresh ? m_Count : m_Count - 1;
                float _tmpGoalScale = 1.0f / Mathf.Max(1, _no + 1);
                _tmpGoalScale *= 2.0f;
                float _tmpGoalStep = Mathf.PI * 2 / Mathf.Max(0, _no);
                float _tmpGoalDst = m_TexSize.x * 1.0f / (2.0f * (_no + 1)) * (Mathf.Max(0, _no - 1));
                _tmpGoalDst *= m_Scale;

                ActionInterpolate _ActInt0
                    = new ActionInterpolate
                          (InterpolationUtility.Equations.Linear, m_GoalScale, _tmpGoalScale, 0.5f);
                _ActInt0.updateValueCallback += () => { m_GoalScale = _ActInt0.GetValue(); };
                ActionInterpolate _ActInt1
                    = new ActionInterpolate
                          (InterpolationUtility.Equations.Linear, m_GoalStep, _tmpGoalStep, 0.5f);
                _ActInt1.updateValueCallback += () => { m_GoalStep = _ActInt1.GetValue(); };
                ActionInterpolate _ActInt2
                    = new ActionInterpolate
                          (InterpolationUtility.Equations.Linear, m_GoalDst, _tmpGoalDst, 0.5f);
                _ActInt2.updateValueCallback += () => { m_GoalDst = _ActInt2.GetValue(); };
                _aP.AddAction(_ActInt0);
                _aP.AddAction(_ActInt1);
                _aP.AddAction(_ActInt2);
                _A.AddAction(_aP);
            }
            else if (m_Count == 1)
            {
                ActionInterpolate _ActInt
                    = new ActionInterpolate
                          (InterpolationUtility.Equations.ElasticEaseIn, m_GoalScale, 0f, 0.3f);
                _ActInt.updateValueCallback += () => { m_GoalScale = _ActInt.GetValue(); };
                _A.AddAction(_ActInt);
            }
            // A refresh only re-lays the icons; without it, the count drops after the animation,
            // and reaching zero stops the bubble.
            if (!refresh)
            {
                ActionDelegate _actD = new ActionDelegate();
                _actD.StartActionEvent += () =>
                                          {
                                              m_Count--;
                                              if (m_Count <= 0)
                                              {
                                                  StopBubble();
                                              }
                                          };
                _A.AddAction(_actD);
            }
            LevelController.instance.actionManager.Add(_A);
        }

        /// <summary>
        /// Shrinks m_Scale to 0 over 0.5 s, then stops the action. If the bubble is in the main
        /// list, it is removed, the count is reset to the list size, higher indices are shifted
        /// down, and every bubble glides to its new slot.
        /// </summary>
        public void StopBubble()
        {
            ActionSerie _A
                = new ActionSerie();
            ActionInterpolate _ActI
                = new ActionInterpolate(InterpolationUtility.Equations.ElasticEaseIn, m_Scale, 0.0f, 0.5f);
            _ActI.updateValueCallback += () => { m_Scale = _ActI.GetValue(); };
            ActionDelegate _actD = new ActionDelegate();
            _actD.StartActionEvent += () =>
                                      {
                                          m_DoAction = false;
                                          if (m_LGoalBubble.Contains(this))
                                          {
                                              m_LGoalBubble.Remove(this);
                                              m_NbrBubble = m_LGoalBubble.Count;
                                              RefreshIndex(m_Index);
                                              RefreshBubbles();
                                          }
                                      };
            _A.AddAction(_ActI);
            _A.AddAction(_actD);
            LevelController.instance.actionManager.Add(_A);
            m_DrawBubblePic = false;
        }


        /// <summary>
        /// Returns the first main-list bubble whose combo type matches, or null.
        /// </summary>
        public static ActionBulleGoal GetActGoalFromType(ComboGoalManager.ComboType _type)
        {
            for (int i = 0; i < m_LGoalBubble.Count; i++)
            {
                if (m_LGoalBubble[i].comboType == _type)
                {
                    return m_LGoalBubble[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup over the polydex list.
        /// </summary>
        public static ActionBulleGoal GetActPolydexGoalFromType(ComboGoalManager.ComboType _type)
        {
            for (int i = 0; i < m_LGoalBubblePolydex.Count; i++)
            {
                if (m_LGoalBubblePolydex[i].comboType == _type)
                {
                    return m_LGoalBubblePolydex[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Both lists are checked, so a matching main bubble and a matching polydex bubble each
        /// lose one icon.
        /// </summary>
        public static void DecreaseGoalType(ComboGoalManager.ComboType _type)
        {
            ActionBulleGoal _act = GetActGoalFromType(_type);
            if (_act != null)
            {
                _act.ComputeActionDecrease();
            }

            ActionBulleGoal _actpoly = GetActPolydexGoalFromType(_type);
            if (_actpoly != null)
            {
                _actpoly.ComputeActionDecrease();
            }
        }

        /// <summary>
        /// Restarts the position glide of every bubble in both lists; null entries are skipped.
        /// </summary>
        public static void RefreshBubbles()
        {
            for (int i = 0; i < m_LGoalBubble.Count; i++)
            {
                if (m_LGoalBubble[i] != null)
                {
                    m_LGoalBubble[i].RecomputePosRct();
                }
            }
            for (int i = 0; i < m_LGoalBubblePolydex.Count; i++)
            {
                if (m_LGoalBubblePolydex[i] != null)
                {
                    m_LGoalBubblePolydex[i].RecomputePosRct();
                }
            }
        }

        /// <summary>
        /// Closes the gap left by index _i: with indices 1, 2 and 3, removing 2 turns 3 into 2 in
        /// both lists.
        /// </summary>
        public static void RefreshIndex(int _i)
        {
            for (int i = 0; i < m_LGoalBubble.Count; i++)
            {
                if (m_LGoalBubble[i].m_Index > _i)
                {
                    m_LGoalBubble[i].m_Index--;
                }
            }
            for (int i = 0; i < m_LGoalBubblePolydex.Count; i++)
            {
                if (m_LGoalBubblePolydex[i].m_Index > _i)
                {
                    m_LGoalBubblePolydex[i].m_Index--;
                }
            }
        }
    }
}
