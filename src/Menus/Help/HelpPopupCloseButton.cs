/*
 * A click closes the help popup by going through the HelpManager rather than calling the popup's
 * Close directly.
 */
using TalreLin.Geometry.Core.Help;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.Geometry.Menus.Help
{
    // ReSharper disable once CheckNamespace
    public class HelpPopupCloseButton : MonoBehaviour
    {
        [FormerlySerializedAs("m_PopUpHelp")]
        public HelpPopup helpPopup;

        void OnMouseUpAsButton()
        {
            helpPopup.helpManager.Close();
        }
    }
}
