/*
 * A serializable latitude and longitude pair used as one vertex of a DistrictPolygon. It is set
 * once by the constructor and kept in readonly data members.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
    public class DistrictPolygonPoint
    {
        [DataMember] public readonly double Latitude;

        [DataMember] public readonly double Longitude;

        public DistrictPolygonPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
