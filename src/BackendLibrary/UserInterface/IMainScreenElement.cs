/*
 * Lets a main-screen item report its card type, optionally per screen type.
 */
namespace BackendLibrary.UserInterface
{
    public interface IMainScreenElement
    {
        MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default);
    }
}
