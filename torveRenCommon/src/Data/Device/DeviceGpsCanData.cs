/*
 * Represents one GPS reading together with speed, rpm, odometer and fuel values for output. The
 * raw CreationTime, Ignition, Location and DevicePointOfInterest are left out of System.Text.Json
 * output. Read-only properties derived from them take their place: a local time, an ignition flag,
 * a point-of-interest name and an address string.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceGpsCanData 
    {
        public string Id { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Speed { get; set; }

        public double SpeedCan { get; set; }
        
        public int Rpm { get; set; }

        public int Odometer { get; set; }

        public int FuelLevel { get; set; }

        [JsonIgnore]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Converted to South America Standard Time on each read, so the serialized time is the
        /// converted one.
        /// </summary>
        public DateTime LocalCreationTime { get { return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); } }

        [JsonIgnore]
        public int Ignition { get; set; }

        /// <summary>
        /// True only when the raw code equals the ON event type's integer value. Any other code
        /// reads as off.
        /// </summary>
        public bool IgnitionOn { get { return Ignition == EnumEventType.ON.ToInt(); } }

        [JsonIgnore]
        public LocationNew Location { get; set; }

        [JsonIgnore]
        public DevicePointOfInterest DevicePointOfInterest { get; set; }

        public string PointOfInterest
        {
            get
            {
                // When no point of interest is attached, this returns an empty string rather than
                // null.
                if (DevicePointOfInterest == null)
                {
                    return string.Empty;
                }
                return DevicePointOfInterest.Name;
            }
        }

        public string Address
        {
            get
            {
                // A missing Location gives an empty address. A Location whose parts are all empty
                // also gives an empty string.
                if (Location == null)
                {
                    return string.Empty;
                }

                var address = new System.Text.StringBuilder();

                // Only the first non-empty of City, State2 and State3 is used as the leading
                // place, followed by " - ".
                if (!string.IsNullOrEmpty(Location.City))
                {
                    address.Append(Location.City + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State2))
                {
                    address.Append(Location.State2 + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State3))
                {
                    address.Append(Location.State3 + " - ");
                }

                // The remaining parts are appended in order, each followed by ", ": City "A",
                // State "B" and Street "C" give "A - B, C, " before trimming.
                if (!string.IsNullOrEmpty(Location.State))
                {
                    address.Append(Location.State + ", ");
                }

                if (!string.IsNullOrEmpty(Location.Street))
                {
                    address.Append(Location.Street + ", ");
                }

                if (!string.IsNullOrEmpty(Location.StreetNumber))
                {
                    address.Append(Location.StreetNumber + ", ");
                }

                // TrimEnd removes trailing commas and spaces only. "A - B, C, " becomes "A - B,
                // C", and a lone place "A - " becomes "A -".
                return address.ToString().TrimEnd(',', ' ');
            }
        }
    }
}
