// Stand-ins for UnityEngine.Camera and the colliders: the camera maps screen points to the world
// and back, and sends OnMouse* messages to the object whose collider is under the mouse.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public float aspect
        {
            get => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;
            // Setting aspect does nothing here; in Unity the set value replaces the screen ratio
            // until ResetAspect is called.
            set { }
        }

        /// <summary>
        /// Always scaled by the screen size, even when targetTexture is set; Unity measures it
        /// against the texture then.
        /// </summary>
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => AllEnabled().FirstOrDefault(c => c.CompareTag("MainCamera"));

        static IEnumerable<Camera> AllEnabled() =>
            Runtime.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled);

        /// <summary>Renders nothing: the stand-in draws no pixels.</summary>
        public void Render() { }

        Vector3 ToLocal(Vector3 screen)
        {
            Rect r = pixelRect;
            float vx = (screen.x - r.x) / r.width * 2f - 1f;
            float vy = (screen.y - r.y) / r.height * 2f - 1f;
            float halfH = orthographic ? orthographicSize : screen.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(vx * halfH * aspect, vy * halfH, screen.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            transform.position + transform.rotation * ToLocal(position);

        public Vector3 ViewportToWorldPoint(Vector3 position) =>
            ScreenToWorldPoint(new Vector3(pixelRect.x + position.x * pixelRect.width, pixelRect.y + position.y * pixelRect.height, position.z));

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : Mathf.Max(1e-6f, local.z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Rect r = pixelRect;
            return new Vector3(r.x + (local.x / (halfH * aspect) + 1f) * 0.5f * r.width,
                               r.y + (local.y / halfH + 1f) * 0.5f * r.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic)
            {
                position.z = nearClipPlane;
                return new Ray(ScreenToWorldPoint(position), transform.rotation * Vector3.forward);
            }
            // This ray starts at the camera's position; Unity starts a perspective ray on the near
            // clip plane.
            position.z = 1f;
            return new Ray(transform.position, ScreenToWorldPoint(position) - transform.position);
        }

        // ---------------------------------------------------------------- mouse messages

        static GameObject s_Pressed, s_Hover;

        /// <summary>The object whose enabled collider is nearest under the mouse, cameras of higher depth first.</summary>
        public static GameObject ObjectUnderMouse()
        {
            foreach (Camera cam in AllEnabled().Where(c => c.targetTexture == null).OrderByDescending(c => c.depth))
            {
                if (!cam.pixelRect.Contains(Input.mousePosition)) continue;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                GameObject best = null;
                float bestDistance = float.MaxValue;
                foreach (GameObject go in Runtime.LiveObjects())
                {
                    if (!go.activeInHierarchy || (cam.cullingMask & (1 << go.layer)) == 0) continue;
                    foreach (Collider col in go.GetComponents<Collider>())
                    {
                        if (col.enabled && col.Raycast(ray, out float distance) && distance < bestDistance)
                        {
                            bestDistance = distance;
                            best = go;
                        }
                    }
                }
                if (best != null) return best;
            }
            return null;
        }

        internal static void SendMouseEvents()
        {
            GameObject hit = ObjectUnderMouse();
            if (s_Hover != hit)
            {
                if (s_Hover) s_Hover.SendMessage("OnMouseExit");
                if (hit) hit.SendMessage("OnMouseEnter");
                s_Hover = hit;
            }
            if (hit) hit.SendMessage("OnMouseOver");
            if (Input.GetMouseButtonDown(0))
            {
                s_Pressed = hit;
                if (hit) hit.SendMessage("OnMouseDown");
            }
            else if (Input.GetMouseButton(0) && s_Pressed)
            {
                s_Pressed.SendMessage("OnMouseDrag");
            }
            if (Input.GetMouseButtonUp(0))
            {
                GameObject pressed = s_Pressed;
                s_Pressed = null;
                if (pressed)
                {
                    pressed.SendMessage("OnMouseUp");
                    if (pressed == hit) pressed.SendMessage("OnMouseUpAsButton");
                }
            }
        }
    }

    public partial class RenderTexture : Texture { }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>
        /// Any collider type that does not override this is tested as a unit box; Unity tests each
        /// collider by its own shape.
        /// </summary>
        protected virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? local.min.x : local.max.x, (i & 2) == 0 ? local.min.y : local.max.y, (i & 4) == 0 ? local.min.z : local.max.z);
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }

        /// <summary>Slab test of the ray against the collider's box in its own space.</summary>
        public bool Raycast(Ray ray, out float distance)
        {
            // Unity's Collider.Raycast takes a maximum distance and fills a RaycastHit; this one
            // has no distance limit and gives only the distance.
            distance = 0f;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Bounds box = LocalBox;
            float tMin = float.MinValue, tMax = float.MaxValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float origin = o[axis], dir = d[axis], min = box.min[axis], max = box.max[axis];
                if (Mathf.Abs(dir) < 1e-8f)
                {
                    if (origin < min - 1e-5f || origin > max + 1e-5f) return false;
                    continue;
                }
                float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax + 1e-5f) return false;
            }
            if (tMax < 0f) return false;
            Vector3 hit = transform.TransformPoint(o + d * Mathf.Max(tMin, 0f));
            distance = Vector3.Distance(ray.origin, hit);
            return true;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        protected override Bounds LocalBox => new Bounds(center, size);
    }
}
