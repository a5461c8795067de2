/*
 * Holds a coordinate with an optional altitude and a city name. Equality is overridden to compare
 * positions within a small tolerance.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Data.General
{
    [Serializable]
    public class LatLngData
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double? Alt { get; set; }
        public string City { get; set; }
        public override bool Equals(object? obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            LatLngData other = (LatLngData)obj;
            // Two points are equal when both latitude and longitude differ by less than 0.00001;
            // Alt and City are ignored. Example: 10.000001 and 10.000005 are equal.
            return Math.Abs(Lat - other.Lat) < 0.00001 && Math.Abs(Lng - other.Lng) < 0.00001;
        }
    }
}
