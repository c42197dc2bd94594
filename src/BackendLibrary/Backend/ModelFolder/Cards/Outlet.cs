/*
 * Outlet holds one partner location: coordinates, display name, address, phones, metro stations
 * and opening hours. Name falls back to the address, and only the phone and metro lists can be
 * reassigned after construction; both lists are kept by reference as passed in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    [Serializable]
    [DataContract]
    /// <summary>
    /// Information about presence of a partner.
    /// It's immutable, but list of phones can be changed by backend after creation.
    /// </summary>
    public class Outlet
    {
        [DataMember] public readonly double Latitude;
        [DataMember] public readonly double Longitude;
        [DataMember] public readonly string Name;
        [DataMember] public readonly string Address;
        [DataMember] public List<Phone> Phones;
        [DataMember] public List<String> MetroStations;
        [DataMember] public readonly string OpeningHours;

        public Outlet(double latitude, double longitude, string name, string address, List<Phone> phones, List<string> metroStations, string openingHours)
        {
            Latitude =  latitude;
            Longitude = longitude;
            // An empty or null name is replaced by the address, so name "" with address "Main St
            // 1" gives Name "Main St 1".
            Name = !string.IsNullOrEmpty(name) ? name : address;
            Address = address;
            Phones = phones;
            MetroStations = metroStations;
            OpeningHours = openingHours;
        }

        public override string ToString()
        {
            return "Outlet " + Name + " (" + Address + ")";
        }
    }
}
