/*
 * Quit button for the intro menu that asks ScIntro for quit confirmation on click, ignoring clicks
 * while the GUI is disabled or a level is loading.
 */
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Menus.Loading;
using UnityEngine;

public class BT_Quit : MonoBehaviour
{
    private void OnMouseUpAsButton()
    {
        if (ScIntro.DisableGUI)
        {
            return;
        }

        if (GOLoader.m_IsLoading)
        {
            return;
        }

        if (ScIntro.instance.state == ScIntro.State.Intro)
        {
            ScIntro.instance.OnApplicationQuitConfirm();
        }
    }

    private void Update()
    {
        bool requireShow = (ScIntro.instance.state != ScIntro.State.Question);

        requireShow &= ScIntro.CanShowQuitButton();

        // Hiding both renderer and collider keeps an invisible button from receiving clicks.
        GetComponent<Renderer>().enabled = requireShow;
        GetComponent<Collider>().enabled = requireShow;
    }
}
