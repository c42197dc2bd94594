/*
 * A form question with its choices and the user's entered answer. Static helpers find a question
 * by Id in a list and order questions by priority. Answer checks go through LpBackendUtils with a
 * temporary answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Questions
{
    [Serializable]
    [DataContract]
    public class Question
    {
        [DataMember] public readonly int Id;
        [DataMember] public readonly string Text;
        [DataMember] public readonly QuestionType Type;
        [DataMember] public readonly bool Required;
        [DataMember] public readonly int Priority;
        /// <summary>
        /// Answers to choose from, for a combobox.
        /// </summary>
        [DataMember] public readonly List<Question> Answers;
        [DataMember] public EnteredAnswer EnteredAnswer;

        public Question(int id, string text, QuestionType type, bool required, int priority, List<Question> answers)
        {
            Id = id;
            Text = text;
            Type = type;
            Required = required;
            Priority = priority;
            Answers = answers;
        }

        public static Question GetQuestion(int id, List<Question> questions)
        {
            // Skips null entries and returns the first match, or null.
            return questions.FirstOrDefault(question => question != null && question.Id == id);
        }

        public bool HasAnswer()
        {
            // A null answer or an empty Value counts as unanswered, but whitespace counts as
            // answered.
            return EnteredAnswer != null && !string.IsNullOrEmpty(EnteredAnswer.Value);
        }

        public bool IsAnswerCorrect(string answer)
        {
            // Checks a candidate string against this question alone, leaving its own EnteredAnswer
            // unchanged.
            return LpBackendUtils.IsAnswerCorrect(EnteredAnswer.ValueOf(answer, Type, Id), new List<Question> { this });
        }

        public int FindComboboxAnswerIdByString(string answerText)
        {
            // Needs an exact text match. First throws InvalidOperationException when no choice
            // matches.
            return Answers.First(answer => answer.Text == answerText).Id;
        }

        /// <summary>
        /// Higher priority sorts first: priorities 5 and 2 give -1, so 5 comes before 2. Equal
        /// priorities give 0, and List.Sort may reorder them.
        /// </summary>
        public static int PriorityComparator(Question first, Question second)
        {
            if (first.Priority != second.Priority)
            {
                if (first.Priority > second.Priority)
                {
                    return -1;
                }
                return 1;
            }
            return 0;
        }
    }
}
