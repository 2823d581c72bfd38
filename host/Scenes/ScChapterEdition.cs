// The books, chapters and levels edition screen.
using TalreLin.Geometry.Menus.Levels;
using static Host.Builder;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("ScChapterEdition")]
        static void ChapterEdition()
        {
            Context();
            Camera();
            Systems();
            // ScChapterEdition alone supplies the screen's content; the scene only adds the shared
            // context, camera and systems before it.
            Obj("ScChapterEdition").Add<ScChapterEdition>();
        }
    }
}
