// Stand-in for UnityEngine.WWW: the URL escaping the game uses to build links (no download is made).
using System.Text;
using System.Web;

namespace UnityEngine
{
    public class WWW
    {
        /// <summary>Escapes a string for a URL as Unity does: UTF-8, spaces as '+', other reserved characters as %xx.</summary>
        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);

        public static string EscapeURL(string s, Encoding e) => s == null ? null : HttpUtility.UrlEncode(s, e);
    }
}
