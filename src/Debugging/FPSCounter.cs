/*
 * Measures frames per second with a coroutine and shows the value while help is active. Start
 * deactivates the object in production builds, so this runs only outside production.
 */
using TalreLin.Geometry;
using TalreLin.LegacyGUIElements;
using System.Collections;
using UnityEngine;


namespace TalreLin.Geometry.Debugging
{
    [RequireComponent(typeof(GUITextReplacement))]
    public class FPSCounter : MonoBehaviour
    {
        public float frequency = 0.5f;
        public int FramesPerSec { get; protected set; }
        private Rect m_RLabel;
        void Start()
        {
            if (App.AppStatusManager.m_ProdVersion)
            {
                gameObject.SetActive(false);
                return;
            }

            StartCoroutine(FPS());
            // Placed 50 pixels above the bottom, using the screen height at start.
            m_RLabel = new Rect(0, Screen.height - 50, 200, 80);
        }
        private IEnumerator FPS()
        {
            while (true)
            {
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;
                // WaitForSeconds follows scaled time, but the span is measured in real time: 30
                // frames over 0.5 real seconds gives 60.
                yield return new WaitForSeconds(frequency);
                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;
                FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            }
        }
        void OnGUI()
        {
            if (Core.Help.HelpManager.GetActive())
                TalreLin.Geometry.Display.FontManager.Instance.GUILabel(m_RLabel, FramesPerSec.ToString() + " fps", 3, TextAnchor.MiddleCenter);
        }
    }
}
