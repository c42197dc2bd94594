/*
 * Sets locations on a launched device and checks what the servers record. In one test, a zone
 * entry is reported after the zones are synced. The servers' data asks for a sixty-minute pause,
 * so the next location change must send nothing. In the other, a location set before the language
 * question decides whether the first launch offers one city or the whole list.
 */
using System.Linq;
using Xunit;

namespace Partner.Tests
{
    /// <summary>
    /// The phone's location (issue 15): the geofence zones it enters, and the district it is in at the first launch.
    /// </summary>
    public sealed class LocationTests : DeviceTests
    {
        [Fact]
        public void EnteringAZoneTellsTheServerUntilTheServerPausesGeofencing()
        {
            StartServersWith(data => data.Element("sync-geofences").SetAttributeValue("disable-geofencing-minutes", 60));
            var phone = Launch();
            phone.FirstLaunch(_servers);
            // The zones request has to be seen before the first location is set, so the entry is
            // judged against zones the app already holds.
            Eventually(() => Requests().Any(r => r.EndsWith("/sync-geofences")), "the zones");
            Quiet();
            phone.Do("location 55.7650 37.6050");
            Eventually(() => _servers.Clients.Single().GeofencesTriggered.Contains("tverskaya"), "the zone entered");
            var seen = Quiet();
            phone.Do("location 59.9343 30.3351");
            // Quiet's result after the second location change must equal the one taken after the
            // reported entry, so no request may follow the pause.
            Assert.Equal(seen, Quiet());
        }

        [Theory]
        [InlineData("55.75 37.61", "dialog\n  \"Moscow\"", "positive", 1)]
        [InlineData("48.85 2.35", "dialog  \"We could not find your city. Choose it from the list.\"", "\"Saint Petersburg\"", 2)]
        public void TheFirstLaunchOffersTheDistrictThePhoneIsInElseTheFullList(string location, string offer, string answer, int city)
        {
            var phone = Launch();
            phone.Do("location " + location);
            phone.Wait("Choose your language");
            phone.Do("answer English");
            Assert.Contains(offer, phone.Wait("Continue"));
            phone.Do("answer " + answer);
            phone.Wait("phone_input");
            Eventually(() => _servers.Clients.Single().CityId == city, "the city");
        }
    }
}
