using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.QuestionProxy
{
    public interface IQuestionProxy
    {
        void HightlightWrongAnswer();
        EnteredAnswer GetAnswer();
        void SetFocusToAnswer();
    }
}
