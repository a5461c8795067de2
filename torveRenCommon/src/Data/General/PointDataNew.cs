/*
 * Carries a delivery point for display: identifiers, location, address, timing text, load figures,
 * invoices and notes. Every property is BsonIgnore, so none of it is read from or written to
 * MongoDB through this class. GetDescription builds a one-line summary of the load and estimated
 * time, and ToString returns the name.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.General
{
    public class PointDataNew
    {
        [BsonIgnore]
        public string PointId { get; set; }
        /// <summary>
        /// Read-only alias that always returns PointId.
        /// </summary>
        [BsonIgnore]
        public string ID_String { get => PointId; }
        [BsonIgnore]
        public PointNew Point { get; set; }
        [BsonIgnore]
        public string Address { get; set; }
        [BsonIgnore]
        public string Code { get; set; }
        [BsonIgnore]
        public string ExpectedDeliveryTime { get; set; }
        [BsonIgnore]
        public string Name { get; set; }
        [BsonIgnore]
        public string Duration { get; set; }
        [BsonIgnore]
        public string Distance { get; set; }
        [BsonIgnore]
        public int MaxTimeInMinutes { get; set; }
        [BsonIgnore]
        public double Value { get; set; }
        [BsonIgnore]
        public double Volume { get; set; }
        [BsonIgnore]
        public double Weight { get; set; }
        [BsonIgnore]
        public int Type { get; set; }
        [BsonIgnore]
        public List<string> Invoices { get; set; }
        [BsonIgnore]
        public string Observation { get; set; }
        [BsonIgnore]
        public byte[] InvoiceDocument { get; set; }
        [BsonIgnore]
        public string InvoiceLink { get; set; }
        [BsonIgnore]
        public string GetDescription
        {
            get
            {
                // Each part is added only when its value is positive, and every part after the
                // first is prefixed with "| ". Example: Volume 1.234, Value 50, MaxTimeInMinutes
                // 30 gives "1.23 m³ | $50.00 | Tempo estimado: 30 min", with the currency in the
                // current culture. When volume is absent, the first part starts with a space, e.g.
                // Weight 10 alone gives " 10 kg ".
                string description = "";
                description += Volume > 0 ? $"{Math.Round(Volume, 2)} m³ " : "" ;
                description += Weight > 0 ? (description != "" ? $"| {Math.Round(Weight, 2)} kg " : $" {Math.Round(Weight, 2)} kg ") : "";
                description += Value > 0 ? (description != "" ? $"| {Math.Round(Value, 2):C2} " : $" {Math.Round(Value, 2):C2} ") : "";
                description += MaxTimeInMinutes > 0 ? (description != "" ? $"| Tempo estimado: {MaxTimeInMinutes} min" : $" Tempo estimado: {MaxTimeInMinutes} min") : "";

                return description;
            }
        }

        public override string ToString()
        {
            // A null Name becomes an empty string.
            return Name ?? "";
        }
    }

    public class PointNew
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
