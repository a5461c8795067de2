/*
 * Result row that pairs an optional ObjectId key with an online percentage;
 * PercentageOnlineFormatted rounds that percentage to two decimals, so 87.456 becomes 87.46.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class PercentageDeviceSummary
    {
        public ObjectId? Id;
        public double PercentageOnline { get; set; }
        public double PercentageOnlineFormatted { get { return Math.Round(PercentageOnline, 2); } }
    }
}
