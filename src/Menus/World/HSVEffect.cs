/*
 * Keeps tweening the material's _TintColor toward a target chosen from the weather state, the
 * tower's chapter position and game completion. Init dispatches on FXType. Each init method calls
 * Begin with the last target as the start color, picks a new target, adds a 2-second linear tween
 * via AddState, and queues it with End. Update advances the manager and calls Init again once the
 * series' Update_LL returns false, so the target is re-evaluated after every tween. The scene
 * needs an object named Tower with a ChapterSelect.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Core.Progression;

namespace TalreLin.Geometry.Menus.World
{
    public class HSVEffect : MonoBehaviour
    {
        /// <summary>
        /// Despite the names, h, s, v and a hold the r, g, b and a of a Color: the color the next
        /// tween starts from.
        /// </summary>
        private class HSVEffectState
        {
            public float h = 0;
            public float s = 1;
            public float v = 0;
            public float a = 1;
            public float t = 0;
        }
        public enum HSVEffectTarget
        {
            Tower,
            BG,
            Rain
        }

        private readonly ActionManager mAManager = new ActionManager();
        private ActionSerie m_Serie;
        /// <summary>
        /// These raw 128 values are not passed through UseColor, so the first tween starts from
        /// them as they are.
        /// </summary>
        public Color LastTargetColor = new Color(128f, 128f, 128f, 128f);
        public HSVEffectTarget FXType;

        private HSVEffectState m_Last;
        private void Start()
        {
            Init();
        }

        private void Init()
        {
            switch (FXType)
            {        
                case HSVEffectTarget.BG:
                    initBG();
                    break;
                case HSVEffectTarget.Tower:
                    initTower();
                    break;
                    case HSVEffectTarget.Rain:
                    initRain();
                    break;

            }
        }

        /// <summary>
        /// Maps 0–255 channels to Unity's 0–1 range; e.g. (214, 167, 96, 128) gives about (0.839,
        /// 0.655, 0.376, 0.502).
        /// </summary>
        public Color UseColor(float r, float g, float b, float a)
        {
            return new Color(r / 255f , g / 255f, b / 255f, a / 255f);
        }
        /// <summary>
        /// Sets the tint at once to a near-black, half-transparent color and stores it as the start
        /// state, so the next Init fades from it.
        /// </summary>
        public void FadeInFromBlack()
        {
            LastTargetColor = new Color(0.05f, 0.05f, 0.05f, 0.5f);
            m_Last = new HSVEffectState();
            m_Last.h = LastTargetColor.r;
            m_Last.s = LastTargetColor.g;
            m_Last.v = LastTargetColor.b;
            m_Last.a = LastTargetColor.a;
            m_Last.t = 10f;
            gameObject.GetComponent<Renderer>().material.SetColor("_TintColor", LastTargetColor);
        }
        private void initBG()
        {
            Begin(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a);
            AmbientMeteoTimeline.MeteoState meteoState = AudioAmbientManager.Instance.GetAmbientMeteoTimeline.GetCurrentState();
            // MeteoState.None keeps the previous LastTargetColor, so the tween runs from a color
            // to itself.
            switch (meteoState)
            {
                case AmbientMeteoTimeline.MeteoState.Evening:
                    LastTargetColor = UseColor(214, 167, 96, 128); ;
                    break;
                case AmbientMeteoTimeline.MeteoState.Midday:
                    LastTargetColor = UseColor(128, 128, 128, 0);
                    break;
                case AmbientMeteoTimeline.MeteoState.Morning:
                    LastTargetColor = UseColor(127, 201, 167, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Night:
                    LastTargetColor = UseColor(29, 57, 66, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Rain:
                    LastTargetColor = UseColor(103, 126, 115, 128); 
                    break;
                case AmbientMeteoTimeline.MeteoState.None:
                    break;
            }
            ChapterSelect jtower = GameObject.Find("Tower").GetComponent<ChapterSelect>();
            // Later checks overwrite earlier ones: game-finished beats the tower test, which beats
            // weather. Here the last two targets count; with 10 entries, Target 8 or 9 gives
            // neutral gray.
            if (jtower.Target >= (jtower.LTarget.Count - 2))
            {
                LastTargetColor = UseColor(128, 128, 128, 128);
            }

            if (ProgressionStatusManager.Instance.Status.IsGameFinished)
            {
                LastTargetColor = UseColor(128, 128, 128, 0);
            }
            AddState(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a, 2f, InterpolationUtility.Equations.Linear);
            End();
        }

        private void initTower()
        {
            Begin(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a);
            AmbientMeteoTimeline.MeteoState meteoState = AudioAmbientManager.Instance.GetAmbientMeteoTimeline.GetCurrentState();
            switch (meteoState)
            {
                case AmbientMeteoTimeline.MeteoState.Evening:
                    LastTargetColor = UseColor(169, 148, 103, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Midday:
                    LastTargetColor = UseColor(149, 163, 163, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Morning:
                    LastTargetColor = UseColor(180, 167, 179, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Night:
                    LastTargetColor = UseColor(29, 57, 66, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.Rain:
                    LastTargetColor = UseColor(125, 141, 137, 128);
                    break;
                case AmbientMeteoTimeline.MeteoState.None:
                    break;
            }
            ChapterSelect jtower = GameObject.Find("Tower").GetComponent<ChapterSelect>();
            // For the tower, only the last target forces the night color.
            if (jtower.Target == (jtower.LTarget.Count - 1))
            {
                LastTargetColor = UseColor(29, 57, 66, 128);
            }

            if (ProgressionStatusManager.Instance.Status.IsGameFinished)
            {
                LastTargetColor = UseColor(149, 163, 163, 128);
            }

            AddState(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a, 2f, InterpolationUtility.Equations.Linear);
            End();
        }

        private void initRain()
        {
            Begin(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a);
            // Rain shows at half alpha only in the rain state; otherwise, on the last tower target
            // or once the game is finished, alpha is zero.
            if (AudioAmbientManager.Instance.GetAmbientMeteoTimeline.GetCurrentState() == AmbientMeteoTimeline.MeteoState.Rain)
            {
                LastTargetColor = UseColor(128, 128, 128, 128);
            }
            else
            {
                LastTargetColor = UseColor(128, 128, 128, 0);
            }
            ChapterSelect jtower = GameObject.Find("Tower").GetComponent<ChapterSelect>();
            if (jtower.Target == (jtower.LTarget.Count - 1))
            {
                LastTargetColor = UseColor(128, 128, 128, 0);
            }
            if (ProgressionStatusManager.Instance.Status.IsGameFinished)
            {
                LastTargetColor = UseColor(128, 128, 128, 0);
            }

            AddState(LastTargetColor.r, LastTargetColor.g, LastTargetColor.b, LastTargetColor.a, 2f, InterpolationUtility.Equations.Linear);
            End();
        }
        /// <summary>
        /// Must come before AddState, which reads m_Last and appends to the m_Serie created here.
        /// </summary>
        private void Begin(float h, float _s, float v, float a)
        {
            m_Last = new HSVEffectState();
            m_Last.h = h;
            m_Last.s = _s;
            m_Last.v = v;
            m_Last.a = a;

            m_Serie = new ActionSerie();
        }

        private void End()
        {
            mAManager.Add(m_Serie);
        }

        private void AddState(float _h, float _s, float _v, float _alpha, float _duration, InterpolationUtility.Equations _equation)
        {
            // Each tween starts where the previous one ended, because m_Last is replaced with this
            // target after the tween is built.
            m_Serie.AddAction(new ActionInterpolateTintColor(mAManager, gameObject, new Color(m_Last.h, m_Last.s, m_Last.v, m_Last.a), new Color(_h, _s, _v, _alpha), _duration, _equation));
            m_Last = new HSVEffectState();
            m_Last.h = _h;
            m_Last.s = _s;
            m_Last.v = _v;
            m_Last.a = _alpha;
            m_Last.t = _duration;
        }

        void Update()
        {
            mAManager.Update();

            // m_Serie is first set by Begin during Start, which Unity runs before the first
            // Update.
            if (!m_Serie.Update_LL())
            {
                Init();
            }
        }
    }
}
