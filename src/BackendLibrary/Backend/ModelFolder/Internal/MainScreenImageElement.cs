/*
 * A main screen element that reports itself as an image element whatever screen type it is asked
 * about.
 */
using BackendLibrary.UserInterface;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    public class MainScreenImageElement : IMainScreenElement
    {
        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            return MainScreenElementType.ImageElement;
        }
    }
}
