// The developer's test scene: the file and resource browsers with the sample value buttons, and the frame and memory monitors.
using TalreLin.Geometry.Debugging;
using TalreLin.Geometry.Menus;
using TalreLin.LegacyGUIElements;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScTest")]
        static void Test()
        {
            Context();
            Camera();
            Systems();
            Obj("ScTest").Add<ScTest>();
            // The monitors: texts in viewport units, bottom left (frame rate) and top left (memory).
            Obj("FPSCounter", null, 0.02f, 0.1f).Add<GUITextReplacement>().gameObject.Add<FPSCounter>();
            Obj("MemoryMonitor", null, 0.02f, 0.98f).Add<GUITextReplacement>().gameObject.Add<MemoryMonitor>();
        }
    }
}
