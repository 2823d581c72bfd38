/*
 * A hold-to-confirm gate: Open stores a callback and shows the popup, and a press held on it for
 * three seconds runs that callback once. Releasing or leaving the popup early calls Reset, which
 * hides it and drops the callback. ScIntro also calls its Update directly from its own update
 * loop.
 */
using TalreLin.Geometry.Menus.Intro;
using UnityEngine;

namespace TalreLin.Geometry.Menus.AgeGate {
    // ReSharper disable once CheckNamespace
    public class AgeGatePopUp : MonoBehaviour {
        public delegate void PassThroughAction();

        private event PassThroughAction m_Action;

        private const float m_InputDuration = 3f;
        /// <summary>
        /// Time.time of the current press; zero means no press is being timed.
        /// </summary>
        private float m_StartInputTime;
        private bool m_IsOpened;
        public bool IsOpened => m_IsOpened;

        public static AgeGatePopUp Instance;

        private void Start() {
            Instance = this;
        }

        public void Open(PassThroughAction _Action) {
            m_Action = _Action;
            m_IsOpened = true;
        }

        public void Update() {
            GetComponent<Collider>().enabled = IsOpened;
            var renders = GetComponent<Renderer>();
            renders.enabled = IsOpened;
            var childs = GetComponentsInChildren<Renderer>();

            foreach (var child in childs) {
                child.enabled = IsOpened;
            }

            // Example: pressed at Time.time 10, the callback fires on the first frame after 13,
            // and the Reset that follows makes it fire only once.
            if (m_StartInputTime != 0 && m_StartInputTime + m_InputDuration < Time.time) {
                m_Action.Invoke();
                Reset();
            }
        }

        public void Reset() {
            m_IsOpened = false;
            m_StartInputTime = 0;
            m_Action = null;
        }

        private void OnMouseUp() {
            Reset();
        }

        private void OnMouseExit() {
            if (m_StartInputTime != 0) {
                Reset();
            }
        }

        private void OnMouseDown() {
            if (ScIntro.DisableGUI) {
                return;
            }

            if (m_StartInputTime == 0) {
                m_StartInputTime = Time.time;
            }
        }
    }
}
