// Stand-in for UnityEngine.Rigidbody: the body's settings as the game sets them; Physics' step moves it.
namespace UnityEngine
{
    public partial class Rigidbody : Component
    {
        /// <summary>The body's position, which is its object's position.</summary>
        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
    }
}
