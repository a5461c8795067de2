/*
 * Defines speed and rpm report rows in two shapes. DeviceReportSpeedRpmData is a display row whose
 * computed properties give area names, local time, and either a formatted address or an HTML
 * placeholder. DeviceReportSpeedRpmDataNew groups DeviceReportSpeedRpmItemDataNew readings under a
 * device ObjectId mapped from _id and an array mapped from values.
 */
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Text;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using _torveRen.Common.Data.General;
using _torveRen.Resources.Generic;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportSpeedRpmData
    {
        public string ID_DeviceGps { get; set; }

        public int Ignition { get; set; }

        public double Speed { get; set; }

        public int Rpm { get; set; }
        public PointData Point { get; set; }

        [JsonIgnore]
        public LocationNew Location { get; set; }

        [JsonIgnore]
        public DevicePointOfInterest DevicePointOfInterest { get; set; }

        [JsonIgnore]
        public DeviceGeoFence DeviceGeoFence { get; set; }

        public string PointOfInterest
        {
            get
            {
                List<string> areas = new List<string>();

                if (DevicePointOfInterest != null)
                    areas.Add(DevicePointOfInterest.Name);

                if (DeviceGeoFence != null)
                    areas.Add(DeviceGeoFence.Name);

                return string.Join(", ", areas);
            }
        }

        public DateTime CreationTime { get; set; }

        public DateTime LocalCreationTime
        {
            get
            {
                return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        public string Address
        {
            get
            {
                StringBuilder address = new StringBuilder();

                // When there is no location, or Location.Submitted is set, returns a span with
                // class load-data-address carrying the record id and the Point coordinates as data
                // attributes, plus the localized Site.Loading text. Point must be non-null in this
                // case.
                if (Location == null || Location.Submitted)
                    return $"<span class=\"load-data-address\" data-id=\"{ID_DeviceGps}\" data-lat=\"{Point.Latitude}\" data-lng=\"{Point.Longitude}\">{Site.Loading}</span>";

                // Uses only the first non-empty value among City, State2 and State3, followed by "
                // - ".
                if (!string.IsNullOrEmpty(Location.City))
                    address.Append(Location.City + " - ");
                else if (!string.IsNullOrEmpty(Location.State2))
                    address.Append(Location.State2 + " - ");
                else if (!string.IsNullOrEmpty(Location.State3))
                    address.Append(Location.State3 + " - ");

                if (!string.IsNullOrEmpty(Location.State))
                    address.Append(Location.State + ", ");

                if (!string.IsNullOrEmpty(Location.Street))
                    address.Append(Location.Street + ", ");

                if (!string.IsNullOrEmpty(Location.StreetNumber))
                    address.Append(Location.StreetNumber + ", ");

                // Trims trailing commas and spaces. For example, City "Campinas", State "SP",
                // Street "Rua A" and no number give "Campinas - SP, Rua A".
                return address.ToString().TrimEnd(',', ' ');
            }
        }
    }

    public class DeviceReportSpeedRpmDataNew
    {
        /// <summary>
        /// Maps _id to the device, fitting a grouped result in which each device's readings sit in
        /// the values array.
        /// </summary>
        [BsonElement("_id")]
        public ObjectId DeviceId { get; set; }

        [BsonElement("values")]
        public List<DeviceReportSpeedRpmItemDataNew> Data { get; set; }
    }

    public class DeviceReportSpeedRpmItemDataNew
    {
        public ObjectId GpsId { get; set; }

        public double Speed { get; set; }

        public int Rpm { get; set; }

        public LocationNew Location { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime CreationTime { get; set; }

        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get
            {
                // Converted on each read with the same South America standard time zone used by
                // the other report types.
                return DateTimeUtil.ToLocal(CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }
    }
}
