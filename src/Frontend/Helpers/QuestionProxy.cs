/*
 * Adapts one question's answer view to IQuestionProxy. It reads the view's value as a string
 * according to the question type, wraps it with EnteredAnswer.ValueOf, and can mark the view as
 * wrong or move focus to it. Combobox answers are turned from the displayed text into an answer ID
 * by finding the question in the backend's personal-info and delivery lists.
 */
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.LogFolder;
using BackendLibrary.QuestionProxy;
using Frontend.Customviews;
using Java.Lang;
using Exception = System.Exception;

namespace Frontend.Helpers
{
    class QuestionProxy : IQuestionProxy
    {
        private View _answerView;
        private QuestionType _questionType;
        private int _questionId;

        public QuestionProxy(View answerView, QuestionType questionType, int questionId)
        {
            _answerView = answerView;
            _questionType = questionType;
            _questionId = questionId;
        }

        public EnteredAnswer GetAnswer()
        {
            // "-1" stays as the value for TextOnly questions and for a non-empty combobox choice
            // whose question is not found.
            var val = "-1";
            switch (_questionType)
            {
                case QuestionType.EditPhone:
                case QuestionType.EditEmail:
                    val = ((EditText)_answerView).Text;
                    // Only spaces are trimmed from phone and email answers, at both ends; tabs and
                    // line breaks remain, and the other text types keep their whitespace.
                    val = val.Trim(new [] { ' ' });
                    break;
                case QuestionType.EditNumber: 
                case QuestionType.EditText: 
                case QuestionType.Date:
                case QuestionType.Password:
                case QuestionType.MutliLineEditText:
                case QuestionType.Time:
                        val = ((EditText)_answerView).Text;
                    break;
                case QuestionType.Toggle:
                    val = ((CheckBox)_answerView).Checked ? "true" : "false";
                    break;
                case QuestionType.Combobox:
                    Question combobox = null;
                    var personalInfoAndDeliveryQuestions = new System.Collections.Generic.List<Question>();
                    if (LpBackend.Instance.PersonalInfoQuestions != null)
                    {
                        personalInfoAndDeliveryQuestions.AddRange(LpBackend.Instance.PersonalInfoQuestions);
                    }
                    // Delivery questions are searched only when a menu is loaded, after the
                    // personal-info ones, and the first question with a matching ID wins.
                    if (LpBackend.Instance.Menu != null && LpBackend.Instance.DeliveryQuestions != null)
                    {
                        personalInfoAndDeliveryQuestions.AddRange(LpBackend.Instance.DeliveryQuestions);
                    }
                    foreach (var question in personalInfoAndDeliveryQuestions)
                    {
                        if (question.Id == _questionId)
                        {
                            combobox = question;
                            break;
                        }
                    }
                    var result = ((Spinner) _answerView).SelectedItem.ToString();
                    // An empty selection text gives an empty answer without any lookup; otherwise
                    // the text is mapped to its answer ID by FindComboboxAnswerIdByString.
                    if(string.IsNullOrEmpty(result))
                    {
                        val = "";
                    }
                    else if (combobox != null)
                    {
                        val = combobox.FindComboboxAnswerIdByString(result).ToString();
                    }
                    break;
                case QuestionType.TextOnly:
                    break;
                default:
                    // Question types not listed above throw, so a new QuestionType needs its own
                    // case here.
                    throw new System.ArgumentOutOfRangeException();
            }
            return EnteredAnswer.ValueOf(val, _questionType, _questionId);
        }

        public void HighlightWrongAnswer()
        {
            // Only StyledEditText views can show the highlight; other answer views are left
            // unchanged.
            if (_answerView is StyledEditText)
            {
                (_answerView as StyledEditText).ErrorHighlighted = true;
            }
        }

        public void SetFocusToAnswer()
        {
            if(_answerView != null)
            {
                _answerView.RequestFocus();
            }
        }
    }
}
