/*
 * Parallax effect: each frame this object sits below its starting local position by the root's
 * world y divided by 2.5, so it moves at 40% of the root's speed; with the root at y=5 it sits 2
 * units lower.
 */
using UnityEngine;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Decal : MonoBehaviour
    {
        public Vector3 m_StartPos = Vector3.zero;
        public GameObject m_Root;
        void Start()
        {
            m_StartPos = transform.localPosition;
        }

        void Update()
        {
            transform.localPosition = m_StartPos - new Vector3(0, m_Root.transform.position.y / 2.5f, 0);

        }
	};
}
