/*
 * An answer's text with the type and Id of its question. The private constructor makes ValueOf the
 * only way to build one, only Value can change afterwards, and ToString returns Value.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Questions
{
    [Serializable]
    [DataContract]
    public class EnteredAnswer
    {
        [DataMember] public string Value;
        [DataMember] public readonly QuestionType Type;
        [DataMember] public readonly int QuestionId;

        private EnteredAnswer(string value, QuestionType type, int questionId)
        {
            Value = value;
            Type = type;
            QuestionId = questionId;
        }

        public static EnteredAnswer ValueOf(string value, QuestionType type, int questionId)
        {
            return new EnteredAnswer(value, type, questionId);
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
