/*
 * On click, plays the click sound and opens the Twitter web intent with a fixed message, passing
 * the text and the language as escaped query parameters.
 */
using TalreLin.Geometry.Audio;
using UnityEngine;


namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PcTweeter : MonoBehaviour
    {
        const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
        const string TWEET_LANGUAGE = "en";

        void OnMouseUpAsButton()
        {
            ScBase.PlayClickButtonSound();
            ShareToTwitter("#TalreLin Elements: The geometry game I wished I had when I was in school. http://game-studio.example/products/elements");
        }

        void ShareToTwitter(string textToDisplay)
        {
            // Here the "+" that EscapeURL produces is left alone, because a web query string
            // decodes "+" as a space.
            Application.OpenURL(TWITTER_ADDRESS +
                                "?text=" + WWW.EscapeURL(textToDisplay) +
                                "&lang=" + WWW.EscapeURL(TWEET_LANGUAGE));

        }
    };
}
