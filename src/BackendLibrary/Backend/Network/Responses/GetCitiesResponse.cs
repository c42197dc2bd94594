/*
 * Reads the text that asks for a city, the list of cities, and the list of districts. Each
 * district carries polygons, and each polygon carries an ordered list of latitude and longitude
 * points.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class GetCitiesResponse : Response
    {
        public string TextToAskCity { get; private set; }
        public List<City> Cities { get; private set; }
        public List<District> Districts { get; private set; }

        public GetCitiesResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            TextToAskCity = RootElement.GetCData("text-to-ask-city");
            Cities = RootElement.Items("cities", city => new City(city.Int("id"), city.GetCData("name")));
            // Three nested Items calls build the district geometry: the district, then its
            // polygons, then each polygon's points. One district element therefore yields one
            // District holding all of its shapes.
            Districts = RootElement.Items("districts", district => new District(district.Int("id"), district.GetCData("name"),
                district.Items("polygons", polygon => new DistrictPolygon(polygon.Items("points",
                    point => new DistrictPolygonPoint(point.Double("latitude"), point.Double("longitude")))))));
        }
    }
}
