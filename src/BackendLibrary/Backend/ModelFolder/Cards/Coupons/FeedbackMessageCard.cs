/*
 * A main screen element holding a rating. It is not a serializable Card, and it returns
 * FeedbackElement for every screen type, ignoring the argument.
 */
using BackendLibrary.UserInterface;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    public class FeedbackMessageCard : IMainScreenElement
    {
        public readonly int CurrentRating;

        public FeedbackMessageCard(int currentRating)
        {
            CurrentRating = currentRating;
        }

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type)
        {
            return MainScreenElementType.FeedbackElement;
        }
    }
}
