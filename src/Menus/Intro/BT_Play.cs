/*
 * Shows a localized "Play" label and, when clicked, has the intro scene open the chapter menu
 * forced to book 1.
 */
using UnityEngine;
using TalreLin.Geometry.Localization;

namespace TalreLin.Geometry.Menus.Intro
{
    public class BT_Play : MonoBehaviour
    {
        public TextMesh m_PlayText;

        // Use this for initialization
        private void Start()
        {
            m_PlayText.text = TextManager.Get("Play");
        }

        void OnMouseUpAsButton()
        {
            ScIntro.instance.OnClickLoadChapterMenu_ForceBook1();
        }
    }
}
