/*
 * On click, plays the click sound and opens a Facebook share dialog built from a fixed picture,
 * title, description, caption and response page.
 */
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Social;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PCFB : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {
            ScBase.PlayClickButtonSound();

            // Construct image url
            const string pictureUrl = "http://game-studio.example/fb/img/Elements_Screenshot_en-US_1.jpg";

            // Construct the FB dialog link
            const string ititle = "I recently discovered TalreLin Elements,";
            const string idescription = "a game that secretly teaches geometry";
            const string icaption = "It's perfect for giving young children a head start in mathematics.";
            const string urlData = @"http://www.game-studio.example/fbresponse.php";

            // These strings are fixed English and are not run through TextManager.
            Facebook.OpenFacebookShare("YOUR_FACEBOOK_APP_ID", "http://game-studio.example/", pictureUrl, ititle, idescription, icaption, urlData);

        }



    };
}
