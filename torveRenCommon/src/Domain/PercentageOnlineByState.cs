/*
 * MongoDB document holding a device's online percentage for a state and date, together with
 * position counts overall and for the current trip. PercentageOnlineFormatted rounds the stored
 * percentage to two decimals. UF builds a lowercase region code from State for display.
 */
using _torveRen.Common.Data.Device;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain
{
    public class PercentageOnlineByState
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId? UserId { get; set; }
        [BsonIgnoreIfNull]
        public ObjectId DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public string State { get; set; }
        [BsonIgnoreIfNull]
        public uint DeviceShortId { get; set; }
        [BsonIgnoreIfNull]
        public double PercentagemOnline { get; set; }
        [BsonIgnoreIfNull]
        public int TotalPositions { get; set; }
        [BsonIgnoreIfNull]
        public int TotalOnlinePositions { get; set; }
        [BsonIgnoreIfNull]
        public int CurrentTripTotalPositions { get; set; }
        [BsonIgnoreIfNull]
        public int CurrentTripTotalOnlinePositions { get; set; }
        [BsonIgnore]
        public double PercentageOnlineFormatted { get { return Math.Round(PercentagemOnline, 2); } }
        [BsonIgnoreIfNull]
        public DateTime Date { get; set; }
        [BsonIgnoreIfNull]
        public DateTime DateLastTrip { get; set; }
        /// <summary>
        /// Lowercases whatever StatesList.GetStateUf returns for State and prefixes it with br-, so
        /// SP becomes br-sp; an empty result stays empty.
        /// </summary>
        [BsonIgnore]
        public string UF { get { var stateUFL = StatesList.GetStateUf(this.State).ToLower(); return (stateUFL != "") ? "br-" + stateUFL : ""; } }
    }
}
