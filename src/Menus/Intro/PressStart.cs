using TalreLin.Geometry.App;
using UnityEngine;

namespace TalreLin.Geometry.Menus.Intro
{
    /// <summary>
    /// This screen is started from Unity's Start and only adds a back button to the intro.
    /// </summary>
    public class PressStart : ScBase
    {
        // Use this for initialization
        private void Start()
        {
            // Calls the base InternalStart directly from Unity's Start.
            base.InternalStart();
            CreateScBackButton("Intro");
        }

        // Update is called once per frame
        private void Update()
        {
        }
    }
}
