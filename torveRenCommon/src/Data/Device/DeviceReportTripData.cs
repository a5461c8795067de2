/*
 * Represents one trip row of a device report. Durations come from Start and End, or from stored
 * second and minute counts, and DateTimeUtil formats them as text. When no address text has been
 * set, Place and EndAddress return an HTML span instead. That span holds a loading text and
 * carries the trip id and coordinates as data attributes.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using _torveRen.Resources.Generic;
using System;

namespace _torveRen.Common.Data.Device
{
    public class DeviceReportTripData
    {
        public string Id { get; set; }
        public bool IgnitionOn { get; set; }
        public PointData Point { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// Recomputed on each read; a trip from 08:00 to 09:30 gives 5400 seconds.
        /// </summary>
        public double TotalInSeconds => End.Subtract(Start).TotalSeconds;
        public string Total => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalInSeconds), false, true);
        public double TotalWordedTimeInMinutes { get; set; }
        public double TotalTimeMovingInSeconds { get; set; }
        public string TotalTimeMoving => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeMovingInSeconds), true, false, true);
        public double FuelConsumption { get; set; }
        /// <summary>
        /// Unlike the other totals, this one is stored in minutes and converted with
        /// TimeSpan.FromMinutes, so 90 becomes 1 h 30 min before formatting.
        /// </summary>
        public string TotalWordedTime => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMinutes(TotalWordedTimeInMinutes), false, true);
        private string place;

        public string Place
        {
            get
            {
                // A null or empty place returns the placeholder span, which reads Point's Latitude
                // and Longitude, so Point must be set in that case.
                if (string.IsNullOrEmpty(place))
                    return $"<span class=\"load-data-address\" data-id=\"{this.Id}\" data-lat=\"{this.Point.Latitude}\" data-lng=\"{this.Point.Longitude}\">{Site.Loading}</span>";
                else
                    return place;
            }
            set
            {
                place = value;
            }
        }

        private string endAddress;
        public string EndAddress
        {
            get
            {
                // Uses the same fallback as Place, built from the same Id and Point coordinates.
                if (string.IsNullOrEmpty(endAddress))
                    return $"<span class=\"load-data-address\" data-id=\"{this.Id}\" data-lat=\"{this.Point.Latitude}\" data-lng=\"{this.Point.Longitude}\">{Site.Loading}</span>";
                else
                    return endAddress;
            }
            set
            {
                endAddress = value;
            }
        }

        public double MaxSpeed { get; set; }
        public int AverageSpeed { get; set; }
        public double Distance { get; set; }
        public string PointOfInterest { get; set; }
        public string DeviceName { get; set; }
        public double StartOdometer { get; set; }
        public double EndOdometer { get; set; }
        public string DriverName { get; set; }
        public string DriverId { get; set; }
        public string iButton { get; set; }
    }
}
