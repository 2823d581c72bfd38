/*
 * Vertical drag scrolling for the parents' corner text. A press on this object records a drag
 * start and the text root's position. While the button is held, each frame averages the pointer's
 * world-space movement into m_DeltaDrag, and after release that delta decays to zero within about
 * a second, which gives momentum. While a drag start is set, the root moves by twice the delta's y
 * each frame and is kept at or above 0, and at most 180 for the credits or 0 for the guide and the
 * privacy policy. Bt_PCTab clears these fields to stop scrolling when tabs switch.
 */
using TalreLin.Geometry.Menus.Levels;
using TalreLin.Geometry.Utilities;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Windows : MonoBehaviour
    {
        //GAMEOBJECT
        public GameObject m_TextRoot;

        //VARIABLE
        private Vector3 m_TextRootNewPos = Vector3.zero;
        public Vector3 m_DragStartPos = Vector3.zero;
        public Vector3 m_DeltaDrag = Vector3.zero;
        public Vector3 m_LastPos = Vector3.zero;
        public Vector3 m_Pos = Vector3.zero;

        bool m_DragDown = false;

        public float TimeLastTouch = 0f;

        //MENU
        public GameObject Guide;
        public GameObject PrivacyPolicy;
        public GameObject Credit;





        void Update()
        {

            //INIT

            if (m_DragDown)
            {
                m_Pos = Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);

                // A zero m_LastPos marks the first frame of a drag, so that frame adds no
                // movement.
                if (m_LastPos == Vector3.zero)
                {
                    m_LastPos = m_Pos;
                }

                if (m_DeltaDrag == Vector3.zero)
                {
                    m_DeltaDrag = m_Pos - m_LastPos;
                }
                else
                {
                    // Averaging with the previous delta smooths jitter; a previous 0.4 and a new
                    // 0.2 give 0.3.
                    m_DeltaDrag = (m_DeltaDrag + (m_Pos - m_LastPos)) / 2f;
                }

                m_LastPos = m_Pos;

                TimeLastTouch = Time.time;
            }
            else
            {

                // t rises from 0 to 1 over the first second after release, so each Lerp shrinks
                // the delta harder until it reaches zero at one second.
                float t = Mathf.Clamp01(Time.time - TimeLastTouch);

                m_DeltaDrag = Vector3.Lerp(m_DeltaDrag, Vector3.zero, t);
            }



            // A zero drag start means no press since the last reset, so the root stays where it
            // is.
            if (m_DragStartPos != Vector3.zero)
            {

                m_TextRootNewPos.y += m_DeltaDrag.y * 2f;
                // The factor 2 doubles the pointer movement, and the lower clamp keeps the content
                // from scrolling past its top.
                m_TextRootNewPos.y = Mathf.Max(0f, m_TextRootNewPos.y);

                if (Credit.activeInHierarchy)
                {
                    m_TextRootNewPos.y = Mathf.Min(m_TextRootNewPos.y, 180f);
                }

                if (Guide.activeInHierarchy)
                {
                    m_TextRootNewPos.y = Mathf.Min(m_TextRootNewPos.y, 0f);
                }

                if (PrivacyPolicy.activeInHierarchy)
                {
                    m_TextRootNewPos.y = Mathf.Min(m_TextRootNewPos.y, 0f);
                }



                m_TextRoot.transform.position = m_TextRootNewPos;
            }

            // The release is read from global input rather than OnMouseUp, so lifting the button
            // outside the collider still ends the drag.
            if (UnityEngine.Input.GetMouseButtonUp(0))
            {
                m_DragDown = false;
            }


        }


        void OnMouseDown()
        {
            m_DragDown = true;

            // Clears the previous drag's delta and positions so no momentum carries over, and
            // starts from wherever the root is now.
            m_DragStartPos = Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            m_DeltaDrag = Vector3.zero;
            m_LastPos = Vector3.zero;
            m_Pos = Vector3.zero;
            m_TextRootNewPos = m_TextRoot.transform.position;
        }
    };
}
