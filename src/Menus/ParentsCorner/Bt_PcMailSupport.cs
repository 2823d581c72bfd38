/*
 * On click, plays the click sound and opens a mailto link to the support address with a prefilled
 * subject and no body.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PcMailSupport : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {

            ScBase.PlayClickButtonSound();

            SendEmail();

        }

        void SendEmail()
        {
            string email = "support@game-studio.example";
            string subject = MyEscapeURL("TalreLin Elements: ");

            Application.OpenURL("mailto:" + email + "?subject=" + subject);
        }

        /// <summary>
        /// The same escaping as the share mail, so the subject's spaces arrive as spaces.
        /// </summary>
        string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

    };
}
