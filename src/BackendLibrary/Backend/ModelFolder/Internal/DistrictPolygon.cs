/*
 * A serializable wrapper around a list of DistrictPolygonPoint vertices. The constructor stores
 * the given list reference itself, so later changes to that list show through.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
    public class DistrictPolygon
    {
        [DataMember] public readonly List<DistrictPolygonPoint> DistrictPolygonPoints;

        public DistrictPolygon(List<DistrictPolygonPoint> districtPolygonPoints)
        {
            DistrictPolygonPoints = districtPolygonPoints;
        }
    }
}
