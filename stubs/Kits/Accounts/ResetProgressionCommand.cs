// Stand-in for the studio account kit's reset-progression command: the base a game's own reset command derives from.
using TalreLin.Commands;

namespace TalreLin.AccountServices.Commands
{
    public abstract class ResetProgressionCommand : CommandScriptableObject
    {
    }
}
