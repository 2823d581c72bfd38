// Describes what the screen shows: the scene, the GUI's draws of the last frame and the visible
// objects of the world (texts, textures, clickable areas) where the cameras show them.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Host
{
    public static class ScreenText
    {
        /// <summary>
        /// Builds the report: the active scene's name, then each GUI draw recorded for the last
        /// frame, then each visible world object, then each playing sound, every entry indented two
        /// spaces; TrimEnd drops the newline after the last one.
        /// </summary>
        public static string Describe()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== screen: " + SceneManager.GetActiveScene().name);
            foreach (Runtime.DrawRecord d in Runtime.Draws)
            {
                // Texture draws whose texture is null are left out of the report.
                if (d.kind == "texture" && d.texture == null) continue;
                sb.AppendLine("  gui " + d);
            }
            foreach (string line in WorldLines()) sb.AppendLine("  " + line);
            foreach (string line in Sounds()) sb.AppendLine("  " + line);
            return sb.ToString().TrimEnd();
        }

        /// <summary>The texts shown on screen, GUI and world together.</summary>
        public static List<string> Texts() =>
            Runtime.Draws.Where(d => !string.IsNullOrEmpty(d.text)).Select(d => d.text)
                .Concat(VisibleObjects().Select(o => o.GetComponent<TextMesh>()).Where(t => t != null && !string.IsNullOrEmpty(t.text)).Select(t => t.text))
                .ToList();

        /// <summary>The sounds playing: each playing source's clip, volume and whether it loops.</summary>
        public static IEnumerable<string> Sounds() =>
            Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).Select(a => string.Format(CultureInfo.InvariantCulture,
                "sound {0} vol {1:0.00}{2}", a.clip.name, a.volume, a.loop ? " loop" : ""));

        /// <summary>
        /// An object counts as visible when its layer is in the main camera's culling mask and its
        /// renderer is enabled, and it either has a TextMesh or its shared material has a main
        /// texture. With no main camera, nothing is visible.
        /// </summary>
        static IEnumerable<GameObject> VisibleObjects()
        {
            Camera cam = Camera.main;
            if (cam == null) return new GameObject[0];
            return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(go =>
            {
                // For example, an object on layer 5 passes only if bit 5 (value 32) of the culling
                // mask is set.
                if ((cam.cullingMask & (1 << go.layer)) == 0) return false;
                var text = go.GetComponent<TextMesh>();
                var renderer = go.GetComponent<Renderer>();
                return text != null && renderer != null && renderer.enabled
                    || text == null && renderer != null && renderer.enabled && renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null;
            });
        }

        /// <summary>
        /// cam is used without a null check because VisibleObjects yields nothing when there is no
        /// main camera, so the loop body never runs.
        /// </summary>
        static IEnumerable<string> WorldLines()
        {
            Camera cam = Camera.main;
            foreach (GameObject go in VisibleObjects())
            {
                // By default, position and size come from the transform's origin and world scale;
                // the mesh branch below replaces both.
                Vector3 p = cam.WorldToScreenPoint(go.transform.position);
                Vector3 s = go.transform.lossyScale;
                // A mesh with vertices (a plane, a primitive, a built mesh) is measured by its bounds, turned as the object is.
                Mesh mesh = go.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh != null && mesh.vertexCount > 0)
                {
                    Bounds b = go.GetComponent<Renderer>().bounds;
                    p = cam.WorldToScreenPoint(b.center);
                    s = b.size;
                }
                // Screen y is flipped so the origin is at the top left, as in the script's GUI
                // pixels: with a screen height of 768, p.y 700 is printed as 68.
                string at = string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", p.x, Screen.height - p.y);
                var text = go.GetComponent<TextMesh>();
                if (text != null)
                {
                    // A text object with empty text gives no line but still skips the image
                    // branch.
                    if (!string.IsNullOrEmpty(text.text)) yield return "text " + at + " \"" + text.text + "\"";
                    continue;
                }
                var collider = go.GetComponent<Collider>();
                // An enabled collider marks the object as clickable.
                string kind = collider != null && collider.enabled ? "button" : "image";
                // The view spans 2 × orthographicSize world units high and that times aspect wide.
                // For example, with orthographicSize 384, aspect 4:3 and a 1024-pixel-wide screen,
                // the view is 1024 units wide, so s.x 512 gives 512 pixels.
                float w = s.x / (cam.orthographicSize * 2 * cam.aspect) * Screen.width, h = s.y / (cam.orthographicSize * 2) * Screen.height;
                yield return kind + " " + go.name + " " + at + string.Format(CultureInfo.InvariantCulture, " {0:0}x{1:0}", w, h)
                    + " [" + go.GetComponent<Renderer>().sharedMaterial.mainTexture.name + "]";
            }
        }
    }
}
