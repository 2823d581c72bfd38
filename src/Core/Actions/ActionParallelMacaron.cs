using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Core.Actions
{
    /// <summary>
    /// Action which displays the parallel movements of the Two line.
    /// </summary>
    public class ActionParallelMacaron : ActionBase
    {
        #region Fields
        /// <summary>
        /// Action serie to display treshold.
        /// </summary>
        private ActionSerie m_ActS = null;

        /// <summary>
        /// Checks if the action is done.
        /// </summary>
        public bool m_DoAction = false;

        /// <summary>
        /// The mesh to display the paralellogram between the 2 lines.
        /// </summary>
        private readonly GameObject m_Mesh = null;

        public float m_Duration = 4.50f;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionParallelMacaron"/> class.
        /// </summary>
        /// <param name="_Go">Create the mesh.</param>
        public ActionParallelMacaron(GameObject _Go)
        {
            m_Mesh = _Go;
        }
        #endregion

        #region API Functions
        /// <summary>
        /// Starts the action.
        /// </summary>
        public override void StartAction()
        {
            m_DoAction = true;
            m_ActS = new ActionSerie();

            // The threshold rises to 0.3 while the UV offset slides from 0 to 1, both over 0.4 s;
            // the second threshold then falls from 1 to 0 over 2.5 s, about 2.9 s in total.
            ActionInterpolate ActInte = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, 0, 0.3f, 0.4f);
            ActionInterpolate ActInte1 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseOut, 0.0f, 1.0f, 0.4f);

            ActionInterpolate ActInte2 = new ActionInterpolate(InterpolationUtility.Equations.QuadEaseIn, 1, 0, 2.50f);

            ActInte.updateValueCallback += () =>
            {
                // These updates write to the renderer's own material, which is the copy made when
                // the mesh was set up.
                m_Mesh.GetComponent<Renderer>().material.SetFloat("_Treshold", ActInte.GetValue());
            };

            ActInte1.updateValueCallback += () =>
            {
                m_Mesh.GetComponent<Renderer>().material.SetFloat("_DecalUV", ActInte1.GetValue());
            };

            ActInte2.updateValueCallback += () =>
            {
                m_Mesh.GetComponent<Renderer>().material.SetFloat("_Treshold2", ActInte2.GetValue());
            };

            ActionParallel Ap = new ActionParallel();
            Ap.AddAction(ActInte);
            Ap.AddAction(ActInte1);

            m_ActS.AddAction(Ap);
            m_ActS.AddAction(ActInte2);

            m_ActS.StartAction();
            AudioManager.PlayClip2D("Sounds/Gameplay/Swish-alt");
        }

        /// <summary>
        /// Update the action anyway.
        /// </summary>
        /// <returns>True if we need to draw.</returns>
        public override bool Update_LL()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            m_DoAction = m_ActS.Update_LL();

            return true;
        }

        /// <summary>
        /// Called when the action end removing mesh from scene.
        /// </summary>
        public override void EndAction()
        {
            // The mesh is destroyed when the action ends, so the band disappears with it.
            if (m_Mesh != null)
                Object.Destroy(m_Mesh);
        }
        #endregion
    }
}
