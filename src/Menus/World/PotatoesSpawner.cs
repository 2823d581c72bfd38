/*
 * Keeps one bouncing potato of a chosen combo type at this object and replaces it after a
 * type-dependent delay. Start hides the spawner's own renderer and spawns the first potato. While
 * that potato is not flying, Update pins it at a fixed offset from the spawner; once it flies, or
 * once the reference is gone, a countdown starts, and after GetDurationFromType seconds a new
 * potato is spawned. m_SpwanActive marks a running countdown so it starts only once per potato.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Combos;

namespace TalreLin.Geometry.Menus.World
{
    public class PotatoesSpawner : MonoBehaviour
    {
        public GameObject m_PotatoesPrefab;
        public BoucingPotatoes m_Pota;
        public ComboGoalManager.ComboType m_PoatoesType = ComboGoalManager.ComboType.Tri;

        private float m_StartTime;
        private float m_Duration;
        /// <summary>
        /// True while the respawn countdown runs; cleared just before each Spawn.
        /// </summary>
        private bool m_SpwanActive;
        /// <summary>
        /// Potato position relative to the spawner, taken on the first grounded frame; zero means
        /// it has not been taken yet.
        /// </summary>
        private Vector3 Offset = Vector3.zero;

        // Use this for initialization
        void Start()
        {
            GetComponent<Renderer>().enabled = false;
            m_Duration = GetDurationFromType();


            Spawn();


        }

        // Update is called once per frame
        void Update()
        {

            if ( (m_Pota != null))
            {

                if (m_Pota.m_IsFlying)
                {
                    if (!m_SpwanActive)
                    {
                        // Done once, when the countdown starts, because the flag blocks later
                        // frames.
                        m_Pota.gameObject.GetComponent<BoxCollider>().size = new Vector3(5.0f, 2.0f, 5.0f);
                        m_SpwanActive = true;
                        m_StartTime = Time.time;
                    }
                }
                else
                {
                    if (m_Pota.transform)
                    {
                        // The first frame records the offset; later frames move the potato with
                        // the spawner, so it follows the spawner if that moves.
                        if (Offset == Vector3.zero)
                        {
                            Offset = m_Pota.transform.position - this.transform.position;
                        }
                        else
                        {

                            m_Pota.transform.position = (this.transform.position + Offset);

                        }


                    }
                }
            }
            else if(!m_SpwanActive)
            {
                // The potato reference is gone without a flight having started the countdown, so
                // it starts here.
                m_SpwanActive = true;
                m_StartTime = Time.time;
            }

            // Example: type Quad gives 1.5, so a potato that starts flying at time 10.0 is
            // replaced on the first frame after 11.5.
            if (m_SpwanActive && (Time.time - m_StartTime > m_Duration))
            {
                m_SpwanActive = false;
                Spawn();

            }
        }

        void Spawn()
        {
                
            // Overwrites the old reference; the previous potato is not destroyed here.
            m_Pota = Instantiate(m_PotatoesPrefab).GetComponent<BoucingPotatoes>();
            m_Pota.m_PoatoesType = m_PoatoesType;
            m_Pota.m_RootKeeper = gameObject;
            m_Pota.m_RootDecal = Vector3.zero;
            m_Pota.m_JumpHeightMin = 0.3f;
            m_Pota.m_JumpHeightMax = 1.4f;
            m_Pota.m_JumpWidthMax = 1.3f;
            m_Pota.m_JumpDurationCoef = 1.0f;
            m_Pota.transform.localScale = this.transform.localScale;
            m_Pota.transform.localRotation = this.transform.rotation;
            m_Pota.m_RandCoef = 0.0f;
            m_Pota.m_CanFly = true;
            m_Pota.m_ZPos = this.transform.position.z;
            // Starts one unit further along z than the spawner, while m_ZPos keeps the spawner's
            // own depth.
            m_Pota.transform.position = this.transform.position + new Vector3(0.0f, 0.0f, 1.0f);
            m_Pota.FXOnDestroy(false);
        }

        /// <summary>
        /// Respawn delay per type; a type with no case returns 0, so its potato is replaced on the
        /// frame after the countdown starts.
        /// </summary>
        public float GetDurationFromType()
        {

            switch (m_PoatoesType)
            {
                case ComboGoalManager.ComboType.Trapeze:
                    {
                        return 2.5f;
                    }

                case ComboGoalManager.ComboType.Paralg:
                    {
                        return 3.0f;
                    }

                case ComboGoalManager.ComboType.Quad:
                    {
                        return 1.5f;
                    }

                case ComboGoalManager.ComboType.Tri:
                    {
                        return 1.0f;
                    }

                case ComboGoalManager.ComboType.TriEquil:
                    {
                        return 4.0f;
                    }

                case ComboGoalManager.ComboType.TriIso:
                    {
                        return 2.0f;
                    }

                case ComboGoalManager.ComboType.TriRect:
                    {
                        return 4.0f;
                    }

                case ComboGoalManager.ComboType.Square:
                    {
                        return 5.0f;
                    }

                case ComboGoalManager.ComboType.Diamond:
                    {
                        return 4.0f;
                    }

                case ComboGoalManager.ComboType.Rectangle:
                    {
                        return 4.0f;
                    }


            }

            return 0.0f;
        }
    }
}
