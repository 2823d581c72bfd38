/*
 * Eases one float from a start value to an end value over a duration measured in Time.time, and
 * notifies a callback after each new value.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;
    using TalreLin.Geometry.Utilities;

    public class ActionInterpolate : ActionBase
    {
        private float result;
        private readonly float duration;
        private float startTime;

        private readonly float startValue;
        private readonly float endValue;

        private readonly InterpolationUtility.Equations interpolation;

        public event System.Action updateValueCallback;

        public ActionInterpolate(InterpolationUtility.Equations interpolation, float startValue, float endValue, float duration, System.Action updateValueCallback = null)
        {
            this.startValue = startValue;
            this.endValue = endValue;

            this.duration = duration;

            this.interpolation = interpolation;

            this.updateValueCallback = updateValueCallback;
        }

        public override void StartAction()
        {
            // Timing starts here and not in the constructor, so the clock begins when the action
            // is started.
            startTime = Time.time;
        }

        public override bool Update_LL()
        {
            float delta = Time.time - startTime;

            // Once the elapsed time reaches duration, EndAction snaps the result to endValue; a
            // duration of 0 ends on the first step.
            if (delta >= duration)
            {
                EndAction();
                return false;
            }

            // The equation gets the elapsed time, a base of 0 and the full span. For example,
            // start 2 and end 6 give a span of 4, and the eased offset is added to 2.
            result = startValue + InterpolationUtility.Interpol(interpolation, delta, 0, endValue - startValue, duration);

            updateValueCallback?.Invoke();

            return true;
        }

        public float GetValue()
        {
            return result;
        }

        public override void EndAction()
        {
            result = endValue;
            updateValueCallback?.Invoke();
        }


    }
}
