/*
 * Each frame enables this object's collider only while the linked age gate is open, so a mouse
 * press here, which resets the gate, can only happen while the gate is showing.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.AgeGate
{
    // ReSharper disable once CheckNamespace
    public class AgeGateLocker : MonoBehaviour
    {
        public AgeGatePopUp m_AgeGate;

        public Collider m_Collider;

        // Update is called once per frame
        void Update()
        {
            if (m_AgeGate == null)
            {
                Debug.LogError("null age gate");
            }

            if (m_Collider == null)
            {
                Debug.LogError("null age Collider");
            }

            m_Collider.enabled = m_AgeGate.IsOpened;
        }

        void OnMouseDown()
        {
            m_AgeGate.Reset();
        }
    }
}
