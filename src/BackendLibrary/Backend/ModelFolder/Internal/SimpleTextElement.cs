/*
 * A main screen element that carries a fixed text string. It reports itself as a text element for
 * every screen type passed in.
 */
using BackendLibrary.UserInterface;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    public class SimpleTextElement : IMainScreenElement
    {
        public readonly string Text;

        public SimpleTextElement(string text)
        {
            Text = text;
        }

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            return MainScreenElementType.TextElement;
        }
    }
}
