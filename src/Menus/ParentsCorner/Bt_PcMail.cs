/*
 * On click, plays the click sound and opens the default mail client through a mailto link with a
 * fixed subject and body that recommend the game.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PcMail : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {

            ScBase.PlayClickButtonSound();

            SendEmail();

        }

        void SendEmail()
        {
            string email = "afriend@example.com";
            string subject = MyEscapeURL("Try TalreLin Elements!");
            // Lines are joined with CRLF, the line break that mail bodies use.
            string body = MyEscapeURL("Hello\r\n"
                               + "I recently discovered TalreLin Elements, a game that secretly teaches geometry. It's perfect for giving young children a head start in mathematics. It's also a good puzzle game for adults!\r\n"
                               + "TalreLin Elements: http://game-studio.example/products/elements\r\n"
                               + "Check it out!");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

    };
}
