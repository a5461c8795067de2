/*
 * Aggregation result keyed by a KeyData read from _id. It exposes that key's Month and Year, plus
 * a rounded percentage and month-and-year display text.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class PercentageSummary
    {
        [BsonElement("_id")]
        public KeyData Id { get; set; }
        public double PercentageOnline { get; set; }
        public double PercentageOnlineFormatted { get { return Math.Round(PercentageOnline, 2); } }
        public int Month { get { return Id.Month; } }
        public int Year { get { return Id.Year; } }
        public string MonthName { get { return DateTimeUtil.GetMonthName(Month); } }
        /// <summary>
        /// The year is appended only when it is positive, so a Year of 0 gives the month name
        /// followed by a trailing space.
        /// </summary>
        public string MonthAndYear { get { return MonthName + " " + (Year > 0 ? Year.ToString() : ""); } }
    }
}
