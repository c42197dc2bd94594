/*
 * Contract for a question's on-screen input: return its answer, mark it wrong, or focus it.
 */
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.QuestionProxy
{
    public interface IQuestionProxy
    {
        void HighlightWrongAnswer();
        EnteredAnswer GetAnswer();
        void SetFocusToAnswer();
    }
}
