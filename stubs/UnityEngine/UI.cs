// Stand-in for the game engine's UI text (UnityEngine.UI.Text): holds the text it would draw.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
