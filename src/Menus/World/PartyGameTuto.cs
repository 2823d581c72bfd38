/*
 * Shows a hand pointer that demonstrates a gesture. ComputeTuto builds an ActionSerie that resets
 * and shows the hand, bounces it in, switches its texture from point to click to drag while
 * playing the HandAnim clip, then shrinks and hides it. Start must run first, because it installs
 * that clip and records the scale and position the steps reuse. The built series is kept in m_Act
 * so Stop can hide the hand and abort it early; the last step clears m_Act itself.
 */
using UnityEngine;
using TalreLin.Geometry.Utilities;
using TalreLin.Geometry.Core.Combos;
using TalreLin.Geometry.Actions;

namespace TalreLin.Geometry.Menus.World
{
    public class PartyGameTuto : MonoBehaviour
    {
        public GameObject m_Hand;
        public Texture2D m_TexPoint;
        public Texture2D m_TexDrag;
        public Texture2D m_TexClick;

        /// <summary>
        /// Captured in Start; the interpolation steps multiply it, so a value of 0.5 gives the hand
        /// half its starting scale.
        /// </summary>
        Vector3 m_StartScale = Vector3.zero;
        Vector3 m_StartPos = Vector3.zero;
        public ActionBase m_Act = null;
        // Use this for initialization
        void Start()
        {
            // Replaces the hand's clip named PartyGameTuto with the loaded clip under the name
            // HandAnim, which actD2 later plays.
            AnimationClip anim = Resources.Load<AnimationClip>("Animations/PartyGameTuto2");
            Animation animation1 = m_Hand.GetComponent<Animation>();
            animation1.RemoveClip("PartyGameTuto");
            animation1.AddClip(anim, "HandAnim");
            m_Hand.GetComponent<Renderer>().material.mainTexture = m_TexPoint;
            // Stays hidden until the first step of ComputeTuto shows it.
            m_Hand.GetComponent<Renderer>().enabled = false;
            m_StartScale = m_Hand.transform.localScale;
            m_StartPos = m_Hand.transform.localPosition;
           
            // Only depth is overridden, so each run restarts at the recorded x and y but at z 70.
            m_StartPos.z = 70.0f;
        }

        // Update is called once per frame
        void Update()
        {

        }

        
        public ActionBase ComputeTuto()
        {

            ActionSerie actS = new ActionSerie();

            ActionDelegate actD0 = new ActionDelegate();
            actD0.StartActionEvent += delegate ()
            {
                m_Hand.transform.localPosition = m_StartPos;
                m_Hand.transform.localScale = Vector3.zero;
                m_Hand.GetComponent<Renderer>().enabled = true;
                m_Hand.GetComponent<Renderer>().material.mainTexture = m_TexPoint;
            };

            // Runs from 0 to 1 over 0.5 with a bouncing finish; each update sets the scale to
            // m_StartScale times the current value.
            ActionInterpolate ActInt = new ActionInterpolate(InterpolationUtility.Equations.BounceEaseOut, 0.0f, 1.0f, 0.5f, null);
            ActInt.updateValueCallback += delegate ()
            {
                m_Hand.transform.localScale = m_StartScale * ActInt.GetValue();
            };

            ActionDelegate actD1 = new ActionDelegate();
            actD1.StartActionEvent += delegate ()
            {
                m_Hand.GetComponent<Renderer>().material.mainTexture = m_TexClick;
            };

            ActionDelegate actD2 = new ActionDelegate();
            actD2.StartActionEvent += delegate ()
            {
                m_Hand.GetComponent<Renderer>().material.mainTexture = m_TexDrag;
                m_Hand.GetComponent<Animation>().Play("HandAnim");
            };

            ActionDelegate actD3 = new ActionDelegate();
            actD2.DoActionEvent += delegate ()
            {
                return m_Hand.GetComponent<Animation>().isPlaying;
            };

            ActionInterpolate ActInt2 = new ActionInterpolate(InterpolationUtility.Equations.BounceEaseIn, 1.0f, 0.0f, 0.5f, null);
            ActInt2.updateValueCallback += delegate ()
            {
                m_Hand.transform.localScale = m_StartScale * ActInt2.GetValue();
            };

            ActionDelegate actD4 = new ActionDelegate();
            actD4.StartActionEvent += delegate ()
            {
                m_Hand.GetComponent<Renderer>().enabled = false;
                m_Act = null;
            };

            // Queued in this order: appear at zero scale, grow, wait 0.3, show the click texture,
            // wait 0.3, drag, then shrink and hide.
            actS.AddAction(actD0);

            actS.AddAction(ActInt);
            actS.AddAction(new ActionWait(0.3f));
            actS.AddAction(actD1);
            actS.AddAction(new ActionWait(0.3f));
            actS.AddAction(actD2);
            actS.AddAction(actD3);
            actS.AddAction(ActInt2);
            actS.AddAction(actD4);

            // Kept so Stop can abort it; actD4 sets it back to null when the series reaches its
            // end.
            m_Act = actS;

            return actS;
        }

        /// <summary>
        /// Hides the hand even when no series is stored; abort and reset happen only if one is.
        /// </summary>
        public  void Stop()
        {
            m_Hand.GetComponent<Renderer>().enabled = false;
            if (m_Act != null)
            {
                m_Act.Abort();
                m_Act = null;
            }
        }
      
    }
}
