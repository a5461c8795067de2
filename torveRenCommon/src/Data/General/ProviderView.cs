/*
 * Summarizes one provider's position feed: the last position time, an online percentage,
 * percentages bucketed by registration age from within one hour to over eight hours, and a device
 * percentage.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Data.General
{
    public class ProviderView
    {
        public string ProviderName { get; set; }
        public DateTime LastPositionTime { get; set; }
        /// <summary>
        /// Recomputed on each read as DateTimeUtil.Now minus LastPositionTime, truncated toward
        /// zero. Example: 95.8 minutes gives 95, and a LastPositionTime in the future gives a
        /// negative value.
        /// </summary>
        public int MinutesFromLastPosition { get => (int)DateTimeUtil.Now.Subtract(LastPositionTime).TotalMinutes; }
        public double PercentualOnline { get; set; }
        public double RegisteredWithinOneHour { get; set; }
        public double RegisteredWithinTwoHour { get; set; }
        public double RegisteredWithinFourHour { get; set; }
        public double RegisteredWithinEightHour { get; set; }
        public double RegisteredMoreEightHour { get; set; }
        public double PercentualDevices { get; set; }
    }
}
