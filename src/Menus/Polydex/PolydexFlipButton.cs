/*
 * Clicking this object as a button makes the level's Polydex flip its badge, using the Polydex
 * taken from the level controller at start.
 */
using UnityEngine;
using TalreLin.Geometry.Core.Levels;

namespace TalreLin.Geometry.Menus.Polydex
{
    public class PolydexFlipButton : MonoBehaviour
    {
        private TalreLin.Geometry.Menus.Polydex.Polydex m_Polydex;

        // Use this for initialization
        void Start()
        {
            // The reference is filled only when it is still unset and both the controller and its
            // Polydex exist.
            if(m_Polydex == null && LevelController.instance != null && LevelController.instance.Polydex != null)
            {
                m_Polydex = LevelController.instance.Polydex;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnMouseUpAsButton()
        {
            m_Polydex.FlipBadge();
        }
    }
}
