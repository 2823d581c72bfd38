using TalreLin.Geometry.Core.Tutorials;
using UnityEngine;
using UnityEngine.Serialization;

namespace TalreLin.Geometry.Menus.Polydex
{
    /// <summary>
    /// This script will init the 3d badges options. Badges are made up of 3 GameObjects:
    /// they all have the to be set in the editor
    /// 1. background: the background of the card + the character
    /// 2. shadow: partial shadow around the card
    /// 3. foreground: Gold or metallic
    /// </summary>
    public class BadgeView : MonoBehaviour
    {
        [FormerlySerializedAs("m_BadgeOmbre")]
        public GameObject shadow;
        [FormerlySerializedAs("m_BadgeBack")]
        public GameObject background;
        [FormerlySerializedAs("m_BadgeFore")]
        public GameObject foreground;

        public TutorialBank.BadgeInfo info;

        void Start()
        {


            if (info == null)
            {
                return;
            }

            // Set the right Material on the renderer
            var texture = (Texture2D) Resources.Load(info.GetFullPath());
            background.GetComponent<Renderer>().material.mainTexture = texture;

            //Foreground
            var foreTexture = (Texture2D) Resources.Load(info.m_BadgeTexPath);
            foreground.GetComponent<Renderer>().material.mainTexture = foreTexture;

            // Use the power shadow otherwise use the card one
            if (info.m_Category == TutorialBank.BadgeInfo.Category.Power)
            {
                // Power badges get a 2.5 times larger shadow; others keep the prefab scale.
                shadow.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
            }
        }
    }
}
