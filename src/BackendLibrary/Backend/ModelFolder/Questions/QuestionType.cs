/*
 * Defines the kinds of input a question may take and, in a second enum, the moment at which a
 * question is shown.
 */
namespace BackendLibrary.Backend.ModelFolder.Questions
{
    public enum QuestionType
    {
        EditPhone,
        EditEmail,
        EditNumber,
        EditText,
        Date,
        Toggle,
        Combobox,
        Password,
        MutliLineEditText,
        Time,
        TextOnly
    }
}

namespace BackendLibrary.Backend.ModelFolder.Questions
{
    /// <summary>
    /// Default has the value zero, so an unset WhenShow reads as Default.
    /// </summary>
    public enum WhenShow
    {
        Default,
        FirstLaunch,
        SecondLaunch,
        AfterValidation,
        MessageBoxInsteadOfScreen
    }
}
