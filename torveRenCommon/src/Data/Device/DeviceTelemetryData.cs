/*
 * A telemetry point shaped for JSON output, carrying position, speed, ignition and CAN bus data.
 * It uses System.Text.Json attributes. As a result, CreationTime and Location are dropped from
 * serialized output, while the read-only LocalCreationTime and the Address text built from
 * Location are included.
 */
using System;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.Text.Json.Serialization;
using System.Text;

namespace _torveRen.Common.Data.Device
{
    public class DeviceTelemetryData
    {
        public string Id { get; set; }
        public int Ignition { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public DeviceCanBus CanBus { get; set; }

        [JsonIgnore]
        public DateTime CreationTime { get; set; }
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [JsonIgnore]
        public LocationNew Location { get; set; }
        public string Address 
        {
            get
            {
                // Unlike the temperature report point, a missing or submitted location yields an
                // empty string here rather than placeholder text.
                if (Location == null || Location.Submitted)
                    return string.Empty;

                var formattedLocations = new StringBuilder();

                // City, State2 and State3 are alternatives, and only the first non-empty one is
                // used; State, Street and StreetNumber follow when present.
                if (!string.IsNullOrEmpty(Location.City))
                {
                    formattedLocations.Append(Location.City + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State2))
                {
                    formattedLocations.Append(Location.State2 + " - ");
                }
                else if (!string.IsNullOrEmpty(Location.State3))
                {
                    formattedLocations.Append(Location.State3 + " - ");
                }

                if (!string.IsNullOrEmpty(Location.State))
                {
                    formattedLocations.Append(Location.State + ", ");
                }

                if (!string.IsNullOrEmpty(Location.Street))
                {
                    formattedLocations.Append(Location.Street + ", ");
                }

                if (!string.IsNullOrEmpty(Location.StreetNumber))
                {
                    formattedLocations.Append(Location.StreetNumber + ", ");
                }

                // Trims trailing commas and spaces; City "X" with Street "Y" and number "10" gives
                // "X - Y, 10".
                return formattedLocations.ToString().TrimEnd(' ', ',');
            }
        }
    }
}
