/*
 * Serializable immutable pair of language id and name; ToString gives a form like Language (Name,
 * 3) for id 3.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Language
    {
        [DataMember] public readonly int Id;

        [DataMember] public readonly string Name;

        public Language(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            return "Language (" + Name + ", " + Id + ")";
        }
    }
}
