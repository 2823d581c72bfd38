/*
 * On click, plays the shared click sound and opens the address in m_Lien through ScIntro.OpenUrl.
 */
using TalreLin.Geometry.Menus.Intro;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PBHyperLien : MonoBehaviour
    {
        /// <summary>
        /// Each instance sets its own target address.
        /// </summary>
        public string m_Lien = "";
        void OnMouseUpAsButton()
        {

            ScBase.PlayClickButtonSound();

            ScIntro.OpenUrl(m_Lien, "", true);

		}
	};
}
