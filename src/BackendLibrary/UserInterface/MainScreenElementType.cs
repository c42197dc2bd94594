/*
 * Card kinds for main-screen elements, numbered implicitly from zero, so ImageElement is 0,
 * Default is 7 and TextCardElement is 9.
 */
namespace BackendLibrary.UserInterface
{
    public enum MainScreenElementType
    {
        // do not change ids
        ImageElement,
        FeedbackElement,
        SectionHeaderElement,
        ChildSectionElement,
        SpecialCardElement,
        WideCardElement,
        SimpleCardElement,
        Default,
        TextElement,
        TextCardElement
    }
}
