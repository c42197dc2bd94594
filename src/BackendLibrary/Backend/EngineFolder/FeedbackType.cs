/*
 * Feedback kinds; None is the only member.
 */
namespace BackendLibrary.Backend.EngineFolder
{
    public enum FeedbackType
    {
        None
    }
}
