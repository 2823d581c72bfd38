using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
    /// <summary>
    /// Automatically destroys the object it is attached to after a certain time.
    /// </summary>
    public class DelayedDestroyer : MonoBehaviour
    {
        void Start()
        {
            // Destroys the whole GameObject five seconds after Start.
            Destroy(gameObject, 5f);
        }
    }
}
