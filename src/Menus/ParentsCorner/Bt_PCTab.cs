/*
 * One tab out of a group of three that exclude each other. A click moves the shared text root back
 * to y=0 and clears the drag state on the "Wind" Windows component. It then shows this tab's text
 * and underline with its label at full opacity. The two linked tabs are set to half alpha and
 * their content is hidden.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PCTab : MonoBehaviour
    {
        //GAMEOBJECT
        public GameObject m_TextToActive;
        public GameObject m_TextRoot;
        public GameObject m_TextBt;

        /// <summary>
        /// The other two tabs in the group; both must be assigned, since Active calls UnActive on
        /// each.
        /// </summary>
        public Bt_PCTab m_BtToLock1;
        public Bt_PCTab m_BtToLock2;
        public GameObject m_Souligne;

        public void Active()
        {
            m_TextBt.GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 1f);

            m_Souligne.SetActive(true);
            m_TextToActive.SetActive(true);


            m_BtToLock1.UnActive();

            m_BtToLock2.UnActive();

            
        }

        public void UnActive()
        {

            m_TextBt.GetComponent<TextMesh>().color = new Color(1f, 1f, 1f, 0.5f);


            m_Souligne.SetActive(false);
            m_TextToActive.SetActive(false);

        }

        public void OnMouseUpAsButton()
        {

            // y=0 is the top of the scroll range, since Windows never lets the root go below 0.
            Vector3 v = m_TextRoot.transform.position;
            v.y = 0;
            m_TextRoot.transform.position = v;

            Windows Windows_scr = GameObject.Find("Wind").GetComponent<Windows>();

            // Zeroing m_DragStartPos stops Windows from moving the text root until the next press,
            // and zeroing m_DeltaDrag drops any leftover momentum.
            Windows_scr.m_DragStartPos = Vector3.zero;
            Windows_scr.m_DeltaDrag = Vector3.zero;

            Active();

        }




		
	};
}
