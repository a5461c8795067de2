/*
 * Holds a GPS reading merged with CAN bus values and derives display fields from it. The raw
 * CreationTime, Ignition, Location and DevicePointOfInterest are left out of JSON. Their derived
 * forms, LocalCreationTime, IgnitionOn, PointOfInterest and Address, are serialized in their
 * place. Each derived value is computed on every read, so it follows later changes to its source
 * properties.
 */
namespace _torveRen.Common.Data.Device
{
    using _torveRen.Common.Domain;
    using _torveRen.Common.Enumerator;
    using _torveRen.Common.Utilities;
    using System;
    using System.Text;
    using System.Text.Json.Serialization;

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
        /// Uses a fixed South America Standard Time conversion, not a per-user zone.
        /// </summary>
        public DateTime LocalCreationTime => DateTimeUtil.ToLocal(this.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        [JsonIgnore]
        public int Ignition { get; set; }
        public bool IgnitionOn
        {
            get
            {
                // True only when the raw code equals the integer of the ON event type. Any other
                // code reads as off.
                return this.Ignition == EnumEventType.ON.ToInt();
            }
        }

        [JsonIgnore]
        public LocationNew Location { get; set; }

        [JsonIgnore]
        public DevicePointOfInterest DevicePointOfInterest { get; set; }

        public string PointOfInterest
        {
            get
            {
                // Returns an empty string rather than null when no point of interest is attached.
                if (this.DevicePointOfInterest is null)
                    return string.Empty;

                return this.DevicePointOfInterest.Name;
            }
        }

        public string Address
        {
            get
            {
                if (this.Location is null)
                    return string.Empty;

                var result = new StringBuilder();

                // Only the first non-empty value among City, State2 and State3 is used as the
                // place name.
                if (!string.IsNullOrEmpty(this.Location.City))
                {
                    result.Append(this.Location.City + " - ");
                }
                else if (!string.IsNullOrEmpty(this.Location.State2))
                {
                    result.Append(this.Location.State2 + " - ");
                }
                else if (!string.IsNullOrEmpty(this.Location.State3))
                {
                    result.Append(this.Location.State3 + " - ");
                }
                
                if (!string.IsNullOrEmpty(this.Location.State))
                {
                    result.Append(this.Location.State + ", ");
                }

                if (!string.IsNullOrEmpty(this.Location.Street))
                {
                    result.Append(this.Location.Street + ", ");
                }

                if (!string.IsNullOrEmpty(this.Location.StreetNumber))
                {
                    result.Append(this.Location.StreetNumber + ", ");
                }

                // Strips the trailing separators. For example, place "A", State "B" and Street "C"
                // build "A - B, C, " and return "A - B, C". When only a place name exists, "A - "
                // becomes "A -", so the dash stays.
                return result.ToString().TrimEnd(',', ' ');
            }
        }
    }
}
