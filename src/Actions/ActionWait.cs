/*
 * Waits a set span of game time. StartAction stamps Time.fixedTime, and both Update_LL and OnGUI
 * return true until that span has passed, then false.
 */
using UnityEngine;

namespace TalreLin.Geometry.Actions
{
    public class ActionWait : ActionBase
    {
        public float startTime;
        public float waitLength;

        public ActionWait(float length)
        {
            waitLength = length;
        }

        public override void StartAction()
        {
            startTime = Time.fixedTime;
        }

        public override bool Update_LL()
        {
            // The comparison is strict: with start 2 and length 1.5, fixedTime 3.5 still waits,
            // and any later fixed time ends the wait.
            if (Time.fixedTime > startTime + waitLength)
            {
                return false;
            }
            return true;
        }

        public override bool OnGUI()
        {
            if (Time.fixedTime > startTime + waitLength)
            {
                return false;
            }
            return true;
        }

        public override void ToTheEnd()
        {
            // With a zero length, the wait ends on the next check where fixedTime is past
            // startTime.
            waitLength = 0;
        }
    }
}
