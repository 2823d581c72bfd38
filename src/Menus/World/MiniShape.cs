/*
 * Loops an object through a four-point hop. InitGeneric queues four 0.375-second position tweens,
 * 1.5 s in all, that start and end at (0, 0, 0). Update restarts the loop through Init whenever
 * the series' Update_LL returns false.
 */
using UnityEngine;
using TalreLin.Geometry.Actions;
using TalreLin.Geometry.Utilities;

namespace TalreLin.Geometry.Menus.World
{
    public class MiniShape : MonoBehaviour
    {


        public enum Effect
        {
            Generic,
        }
        private readonly ActionManager mAManager = new ActionManager();
        public Effect m; 
        private ActionSerie s;
        private void Start()
        {
            Init();
        }

        public void Init()
        {
            switch(m)
            {
                case Effect.Generic:
                    InitGeneric();
                    break;
            }
        }
        public void InitGeneric()
        {
            s = new ActionSerie();

            // Rising legs ease out and falling legs ease in; ending at the start point lets each
            // restart continue without a jump.
            s.AddAction(new ActionInterpolatePosition(mAManager, gameObject, new Vector3(0f, 0f, 0f), new Vector3(0.18f, 0.69f, 0f), 0.375f, InterpolationUtility.Equations.QuadEaseOut, false));
            s.AddAction(new ActionInterpolatePosition(mAManager, gameObject, new Vector3(0.18f, 0.69f, 0f), new Vector3(0.5f, -0.11f, 0f), 0.375f, InterpolationUtility.Equations.QuadEaseIn, false));
            s.AddAction(new ActionInterpolatePosition(mAManager, gameObject, new Vector3(0.5f, -0.11f, 0f), new Vector3(0.1f, 1.2f, 0f), 0.375f, InterpolationUtility.Equations.QuadEaseOut, false));
            s.AddAction(new ActionInterpolatePosition(mAManager, gameObject, new Vector3(0.1f, 1.2f, 0f), new Vector3(0f, 0f, 0f), 0.375f, InterpolationUtility.Equations.QuadEaseIn, false));
            mAManager.Add(s);

        }
        
        void Update()
        {
            mAManager.Update();

            // s is first set during Start, which Unity runs before the first Update.
            if (!s.Update_LL())
            {
                Init();
            }
        }
   
    }
}
