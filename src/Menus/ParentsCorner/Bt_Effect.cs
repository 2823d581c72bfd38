/*
 * Plays a bounce on the object's scale when it is clicked. An ActionSerie runs two BounceEaseOut
 * interpolations, from 1 to 1.3 and then from 1.3 back to 1, each multiplied by the scale recorded
 * at Start. A private ActionManager, updated every frame, drives the series.
 */
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Audio;
using TalreLin.Geometry.Menus.Intro;
using TalreLin.Geometry.Menus.World;
using TalreLin.Geometry.Social;
using TalreLin.Geometry.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TalreLin.Geometry.Menus.ParentsCorner
{
    public class Bt_Effect : MonoBehaviour
    {
        Vector3 m_StartScale = Vector3.zero;
#region ACTIONS
        //SCALE
        ActionManager mActManager;






        void Start()
        {

            mActManager = new ActionManager();

            // Every step multiplies this stored base, so repeated clicks scale from the original
            // size instead of compounding.
            m_StartScale = transform.localScale;

        }
        /// <summary>
        /// The null check covers Update calls that come before Start has created the manager.
        /// </summary>
        void Update()
        {
            if (mActManager != null)
            {
                mActManager.Update();
            }


        }

        void OnMouseUpAsButton()
        {
            ActionSerie Act = new ActionSerie();

            ActionInterpolate ActIntS = new ActionInterpolate( InterpolationUtility.Equations.BounceEaseOut, 1f, 1.3f, 0.3f );
            // Multiplies the start scale by the current interpolated value; a value of 1.3 turns a
            // scale of 2 into 2.6.
            ActIntS.updateValueCallback += () =>
            {
                transform.localScale = (m_StartScale * ActIntS.GetValue());
            };
            ActionInterpolate ActIntE = new ActionInterpolate( InterpolationUtility.Equations.BounceEaseOut, 1.3f, 1f, 0.3f );
            ActIntE.updateValueCallback += () =>
            {
                transform.localScale = (m_StartScale * ActIntE.GetValue());
            };

            // Added in this order, so the object grows first and then shrinks back.
            Act.AddAction(ActIntS);
            Act.AddAction(ActIntE);

            mActManager.Add(Act);


        }

#endregion
    };
}
