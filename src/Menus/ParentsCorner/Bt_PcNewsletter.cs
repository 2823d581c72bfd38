/*
 * On click, plays the click sound and opens the newsletter page in the system browser.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;


namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PcNewsletter : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {
            ScBase.PlayClickButtonSound();
            Application.OpenURL("http://game-studio.example/newsletter/");
        }

    };
}
