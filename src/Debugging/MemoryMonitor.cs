/*
 * Outside production builds, rewrites the text of the required GUITextReplacement every frequency
 * seconds with a fixed prefix followed by the current Time.time. In production the coroutine never
 * starts.
 */
using TalreLin.Geometry;
using TalreLin.LegacyGUIElements;
using System.Collections;
using UnityEngine;

namespace TalreLin.Geometry.Debugging
{
    [RequireComponent(typeof(GUITextReplacement))]
    public class MemoryMonitor : MonoBehaviour {
        public float frequency = 0.5f;
        public int FramesPerSec { get; protected set; }
        void Start() {
            if (!App.AppStatusManager.m_ProdVersion)
            {
                StartCoroutine(DumpMemory());
            }
        }
        private IEnumerator DumpMemory() {
            while (true) {
                yield return new WaitForSeconds(frequency);

                string lMemInfo = "";
                lMemInfo = "MEM: 1000000/FAKE/" + Time.time;

                // The component is looked up again on every pass.
                gameObject.GetComponent<TalreLin.LegacyGUIElements.GUITextReplacement>().text =
                    lMemInfo;
            }
        }
    }
}
