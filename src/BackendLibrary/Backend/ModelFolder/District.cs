/*
 * A named district with an id and a list of polygons, serialized by data contract; the list is
 * stored by reference as given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Internal;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class District
    {
        [DataMember] public readonly int Id;

        [DataMember] public readonly string Name;

        [DataMember] public readonly List<DistrictPolygon> Polygons;

        public District(int id, string name, List<DistrictPolygon> polygons)
        {
            Id = id;
            Name = name;
            Polygons = polygons;
        }
    }
}
