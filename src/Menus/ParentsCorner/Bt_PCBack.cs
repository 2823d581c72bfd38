/*
 * Returns to the Intro level when the button is clicked or when Escape is pressed.
 */
using TalreLin.Geometry.Menus.Intro;
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_PCBack : MonoBehaviour
    {
        void OnMouseUpAsButton()
        {
            ScBase.m_ScBaseInst.LoadLevel("Intro", true);
        }
        void Update()
        {

            // Escape is also what Unity reports for the Android back key, and it reuses the click
            // handler.
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
            {
                OnMouseUpAsButton();
            }

        }



    };
}
