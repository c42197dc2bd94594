/*
 * Serializable immutable pair of city id and name; ToString prints both, for example City (Name,
 * 7) for id 7.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class City
    {
        [DataMember] public readonly int Id;

        [DataMember] public readonly string Name;

        public City(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            return "City (" + Name + ", " + Id + ")";
        }
    }
}
