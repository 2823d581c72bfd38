/*
 * Collects debugging state in static fields and draws it as an on-screen overlay. Recent mouse
 * events, touch counts, the blocked-input ID, the last card position and the last exception text
 * are held in bounded queues and strings. OnGUI reads them on each GUI pass and draws more or less
 * of them depending on the overlay level. The level cycles through Nothing, All and LevelOnly,
 * either with the D key outside production builds or, for callers of CheckToggleDebug, when the
 * last four releases alternate between the bottom corners. Clear empties most of the recorded
 * data.
 */
using System;
using UnityEngine;
using TalreLin.Geometry.Core.Levels;
using TalreLin.Geometry.Display;
using TalreLin.Geometry.Display.Buttons;
using TalreLin.Geometry.Input;
using TalreLin.Geometry.Menus;
using TalreLin.Geometry.Skins;
using TalreLin.Geometry.Utilities;
using TalreLin.LegacyGUIElements;
using TalreLin.Geometry.Core.Display;
using TalreLin.Geometry.Core.Elements.Characters;
using System.Collections;

namespace TalreLin.Geometry.Debugging
{
    public class DebugManager
    {
        private static Vector2 m_LastCardPos;

        /// <summary>
        /// Max counts the real levels and serves as the modulus in ToggleDebug; it is not a level
        /// of its own.
        /// </summary>
        public enum ShowDebugStatus
        {
            Nothing = 0,
            All,
            LevelOnly,
            Max
        }

        /// <summary>
        /// Any value other than Nothing here overrides m_ShowDebug in every OnGUI call.
        /// </summary>
        private static readonly ShowDebugStatus FORCE_DEBUG = ShowDebugStatus.Nothing;
        
        private static readonly float DebugTriggerWithinSeconds = 10f;
        private static readonly float CornerSize = 30f;
        /// <summary>
        /// The corner rects are computed from the screen size once, when the class is first
        /// initialized. They do not follow later resolution changes.
        /// </summary>
        private static readonly Rect BottomLeft = new Rect(0f,
            Screen.height - CornerSize, CornerSize, CornerSize);
        private static readonly Rect BottomRight = new Rect(Screen.width - CornerSize,
            Screen.height - CornerSize, CornerSize, CornerSize);

        public static ShowDebugStatus m_ShowDebug = ShowDebugStatus.Nothing;

        private static readonly Queue m_LastMouseEvents = new Queue();
        private static readonly Queue m_LastMouseAfterFirstUpEvents = new Queue();
        private static readonly int m_MaxMouseEvents = 20;

        private static string m_LastExceptionAsString;

        private static readonly Queue m_LastTouchCounts = new Queue();
        private static readonly int m_MaxTouchCounts = 40;

        private static string m_BlockedInputID;

        private DebugManager()
        {
        }

        private static void RecordClick(MouseController.Evt _Evt)
        {
            // Only events in the AfterFirstUp state are kept, and only the last four, which is
            // exactly the window CheckToggleDebug inspects.
            if (_Evt.m_State == MouseController.State.AfterFirstUp)
            {
                QueueWithMax(m_LastMouseAfterFirstUpEvents, _Evt, 4);
            }
        }

        public static bool CheckToggleDebug()
        {
            // ToArray lists the queue oldest first, so the decrementing index walks back from the
            // newest event. The four newest events, from oldest to newest, must fall bottom-left,
            // bottom-right, bottom-left, bottom-right, each within the last 10 seconds. Any miss
            // short-circuits to false.
            object[] lArray = m_LastMouseAfterFirstUpEvents.ToArray();
            if (lArray.Length >= 4)
            {
                int lMin = 1;
                int lMax = lArray.Length;
                var b = lMin != 0
                    && DebugManager.IsWithinAreaAndLessOldThan((MouseController.Evt)lArray[--lMax], BottomRight, DebugTriggerWithinSeconds)
                    && DebugManager.IsWithinAreaAndLessOldThan((MouseController.Evt)lArray[--lMax], BottomLeft, DebugTriggerWithinSeconds)
                    && DebugManager.IsWithinAreaAndLessOldThan((MouseController.Evt)lArray[--lMax], BottomRight, DebugTriggerWithinSeconds)                    
                    && DebugManager.IsWithinAreaAndLessOldThan((MouseController.Evt)lArray[--lMax], BottomLeft, DebugTriggerWithinSeconds);
                return b;
            }
            return false;
        }

        public static void ToggleDebug()
        {
            // Steps to the next level and wraps around. LevelOnly is 2, and (2 + 1) % 3 gives 0,
            // which is Nothing.
            m_ShowDebug = (ShowDebugStatus)(((int)m_ShowDebug + 1) % ((int)ShowDebugStatus.Max));
        }
            
        private static bool IsLessOldThan(MouseController.Evt _Evt, float _seconds)
        {
            // Compares against Time.time, so the event's m_Time must be on the same clock.
            return Time.time - _Evt.m_Time < _seconds;
        }

        private static bool Within(MouseController.Evt _Evt, Rect _Rect)
        {
            // Only x and y are tested; z is set to 0 and Rect.Contains ignores it.
            return _Rect.Contains(new Vector3(_Evt.m_MousePos.x, _Evt.m_MousePos.y, 0));
        }

        private static bool IsWithinAreaAndLessOldThan(MouseController.Evt _Evt, Rect _Area, float _Seconds)
        {
            return Within(_Evt, _Area) && IsLessOldThan(_Evt, _Seconds);
        }

        public static void RegisterIPhoneTouch(int count)
        {
            QueueWithMax(m_LastTouchCounts, count, m_MaxTouchCounts);
        }

        private static void QueueWithMax<T>(Queue _Queue, T elt, int max)
        {
            _Queue.Enqueue(elt);
            // Each call adds one element and drops at most one, the oldest. A queue filled only
            // through here therefore never holds more than max.
            if (_Queue.Count > max)
            {
                _Queue.Dequeue();
            }
        }

        public static void NotifyBlockInput(bool _BlockedInput, string _ID)
        {
            if (_BlockedInput)
            {
                m_BlockedInputID = _ID;
            }
            else
            {
                // Unblocking stores an empty string, so the overlay prints the label with no ID.
                m_BlockedInputID = "";
            }
        }

        private static void HandleKeyPresses()
        {
            if (UnityEngine.Input.GetKeyDown(KeyCode.D))
                ToggleDebug();

            if (UnityEngine.Input.GetKeyDown(KeyCode.L))
                TalreLin.Geometry.App.AppStatusManager.NextLanguage();
        }

        private static ShowDebugStatus GetShowDebug()
        {
            if (FORCE_DEBUG != ShowDebugStatus.Nothing)
                return FORCE_DEBUG;

            return m_ShowDebug;
        }

        /// <summary>
        /// Keyboard shortcuts work whenever the build is not flagged as production, even with the
        /// overlay hidden. OnGUI runs once per GUI event, so they are read on the repaint alone:
        /// one press, one step.
        /// </summary>
        public static void OnGUI()
        {
            if (!App.AppStatusManager.m_ProdVersion && Event.current.type == EventType.Repaint)
                HandleKeyPresses();

            if (GetShowDebug() == ShowDebugStatus.Nothing)
                return;


            // A zero card position counts as unset and is skipped. LevelOnly shows this line
            // alone.
            if (m_LastCardPos != Vector2.zero)
                FontManager.Instance.GUILabel(new Rect(5, Screen.height - 60, 200, 25), "Card Pos = " + m_LastCardPos.ToString());

            if (GetShowDebug() == ShowDebugStatus.LevelOnly)
                return;
            FontManager.Instance.GUILabel(new Rect(5, Screen.height - 90, 300, 25), "BlockedInput = " + m_BlockedInputID);

            if (m_LastExceptionAsString != null)
            {
                FontManager.Instance.GUILabel(new Rect(250, Screen.height - 300, 600, 300), "Error=" + m_LastExceptionAsString);
            }
            object[] lArray = m_LastMouseEvents.ToArray();
            FontManager.Instance.GUILabel(new Rect(80, 8, 300, 20), "Last Mouse events:");
            for (int i = 0; i < lArray.Length; ++i)
            {                
                // Rows are 12 pixels apart starting at y 20. The mouse-up list below starts at
                // 400, so its four entries end at 436.
                FontManager.Instance.GUILabel(new Rect(80, 20 + i * 12, 300, 20), lArray[i].ToString());
            }
            lArray = m_LastMouseAfterFirstUpEvents.ToArray();
            FontManager.Instance.GUILabel(new Rect(80, 388, 300, 20), "Last mouse up:");
            for (int i = 0; i < lArray.Length; ++i)
            {
                FontManager.Instance.GUILabel(new Rect(80, 400 + i * 12, 300, 20), lArray[i].ToString());
            }
            FontManager.Instance.GUILabel(new Rect(Screen.width / 2 + 80, 388, 300, 60), "Sound:" + Audio.AudioManager.m_Instance);
            if (m_LastTouchCounts.Count > 0)
            {
                FontManager.Instance.GUILabel(
                    new Rect(400, Screen.height - 30, Screen.width - 210, 30),
                    "TouchCounts=" + DebugManager.GetTouchCountAsString());
            }
        }

        public static void Clear()
        {
            // The AfterFirstUp queue and the blocked-input ID are left as they are, so a corner
            // sequence in progress survives a clear.
            m_LastTouchCounts.Clear();
            m_LastExceptionAsString = null;
            m_LastCardPos = Vector2.zero;
            m_LastMouseEvents.Clear();
        }

        private static string GetTouchCountAsString()
        {
            // Counts are listed oldest first, each preceded by a space: a queue holding 2, 1, 0
            // prints " 2 1 0".
            var lArray = m_LastTouchCounts.ToArray();
            System.Text.StringBuilder lBuilder = new System.Text.StringBuilder();
            foreach (var item in lArray)
            {
                lBuilder.Append(" ").Append(item);
            }
            return lBuilder.ToString();
        }
    }
}
