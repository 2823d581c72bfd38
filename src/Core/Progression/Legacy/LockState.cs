/*
 * Three lock states; Won is 0, so it is the default.
 */
namespace TalreLin.Geometry.Core.Progression.Legacy
{
    public enum LockState
    {
        Won,
        Locked,
        Opened
    }
}
