/*
 * A button on the intro scene. At start it may relabel itself with the selected profile's
 * nickname, and a click hands off to ScIntro's about handler.
 */
using TalreLin.Geometry.App;
using TalreLin.Geometry.Menus.Intro;
using Kahoot.Profiles;
using UnityEngine;
using Zenject;

namespace TalreLin.Geometry.Menus.About {
    public class AboutButton : MonoBehaviour {
        [Inject]
        private IAppContextServiceLayer appContextServiceLayer;

        [SerializeField]
        private TextMesh text;

        void Start(){
            if (appContextServiceLayer.UsesExternalParentGate){
                // Only when the external parent gate is in use; a blank or whitespace nickname
                // falls back to the fixed label.
                text.text = string.IsNullOrWhiteSpace(appContextServiceLayer.SelectedProfile.Nickname)
                    ? "Parents Zone"
                    : appContextServiceLayer.SelectedProfile.Nickname;
            }
        }

        void OnMouseUpAsButton() {
            ScIntro.instance.OnClickLoadAboutMenu();
        }
    }
}
