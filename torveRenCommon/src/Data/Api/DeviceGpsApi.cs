/*
 * Flattened API view of one GPS position: device, fleet and driver identity, ignition, blocker and
 * buzzer states, coordinates, speed, counters, and display text. Manufacturer and Location are
 * marked JsonIgnore, so Newtonsoft leaves them out of the JSON. Direction and Address are built
 * from stored values each time they are read.
 */
using System;
using Newtonsoft.Json;
using _torveRen.Common.Domain;
using _torveRen.Common.Maps; 
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Data.Api
{
    public class DeviceGpsApi
    {
        public string Id { get; set; }
        public string DeviceId { get; set; }

        /// <summary>
        /// Utilizado nas validações sem a necessidade de mapear esse objeto
        /// </summary>
        [JsonIgnore]
        public  EnumManufacturer? Manufacturer { get; set; }
        public long? TransmissionReason { get; set; }
        public string TransmissionReasonDescription { get; set; }
        public bool IgnitionOn { get; set; }

        public bool BlockerOn { get; set; }

        public bool BuzzerOn { get; set; }

        public bool BlockerCommandDisabled { get; set; }

        public bool BuzzerCommandDisabled { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }

        public double Speed { get; set; }

        public int Rpm { get; set; }

        public int Odometer { get; set; }

        public double Distance { get; set; }

        public double PowerSupply { get; set; }

        public long Hourmeter { get; set; }
        /// <summary>
        /// Held as a string rather than a date. Inside this class the name DateTime means this
        /// property and hides the System.DateTime type.
        /// </summary>
        public string DateTime { get; set; }

        public string DriverId { get; set; }

        public string DriverCode { get; set; }

        public string DeviceName { get; set; }
        public string FleetName { get; set; }
        public string DriverName { get; set; }
        public string SerialNumber { get; set; }

        public string AddressString { get; set; }

        public string PointsOfInterest { get; set; }

        public string UserId { get; set; }

        public string Img { get; set; }

        public string DeviceType { get; set; }

        public bool HasLostConnection { get; set; }

        public string GroupName { get; set; }

        #region Obsoletos
        /// <summary>
        /// The setter stores the raw text. The getter returns an empty string when that text is
        /// null or empty; otherwise it returns Point.GetCardinal's result, lower-cased.
        /// </summary>
        public string Direction
        {
            get
            {
                if (String.IsNullOrEmpty(direction))
                {
                    return String.Empty;
                }

                return Point.GetCardinal(direction).ToString().ToLower();
            }

            set
            {
                direction = value;
            }
        }

        /// <summary>
        /// Backing field for Direction, holding the raw text before any conversion.
        /// </summary>
        private string direction;

        [JsonIgnore]
        public LocationNew Location { get; set; }

        /// <summary>
        /// Returns the fixed not-found text when Location or its FullAddress is null. An empty
        /// FullAddress is returned as it is.
        /// </summary>
        public string Address => Location?.FullAddress ?? "Endereço não encontrado.";
        #endregion
    }
}
