/*
 * Scrolls the renderer's main texture by setting its offset to elapsed time times each speed, so
 * the offset keeps growing instead of wrapping.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.World
{
    public class ScrollUV : MonoBehaviour
    {
        public float horizontalScrollSpeed = 0.25f;
        public float verticalScrollSpeed = 0.25f;
        private bool scroll = true;

        public void FixedUpdate()
        {
            if (scroll)
            {
                float offsetY = Time.time * verticalScrollSpeed;
                float offsetX = Time.time * horizontalScrollSpeed;

                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetX, offsetY);
            }
        }

        public void DoActivateTrigger()
        {
            // Pausing freezes the offset; resuming jumps to the current time-based value.
            scroll = !scroll;
        }
    }
}
