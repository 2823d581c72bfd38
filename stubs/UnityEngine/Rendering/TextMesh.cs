// Stand-in for UnityEngine.TextMesh: the text and its look as the game sets them, for the host to read; nothing is drawn.
namespace UnityEngine
{
    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
