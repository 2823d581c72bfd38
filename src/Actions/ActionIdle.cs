/*
 * Action that never finishes by itself; only ToTheEnd or Abort stop it.
 */
namespace TalreLin.Geometry.Actions
{
    using UnityEngine;

    public class ActionIdle : ActionBase
    {
        public static ActionIdle actionIdle = new ActionIdle();

        public override bool Update_LL()
        {
            return true;
        }

    }
}
