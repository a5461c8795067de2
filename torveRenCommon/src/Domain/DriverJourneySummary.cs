/*
 * Holds one summary row per driver and Date, with totals kept as minutes in double fields and a
 * trip count, mapped to a MongoDB document. Most totals are required on read, and LocalDate is
 * computed from Date each time it is accessed.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Aggregated totals for one driver on one Date; every duration field is a count of minutes, so
    /// 90 means an hour and a half.
    /// </summary>
    public class DriverJourneySummary
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Kept separate from UserId, so a summary carries both the driver id and the user id as
        /// required elements.
        /// </summary>
        [BsonRequired]
        public ObjectId DriverId { get; set; }

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalJourney { get; set; } 

        /// <summary>
        /// A double can never be null, so BsonIgnoreIfNull never omits this total and zero is
        /// stored too; unlike its siblings it is not marked required.
        /// </summary>
        [BsonIgnoreIfNull]
        /// <summary>
        /// In Minutes
        /// </summary>
        [System.ComponentModel.Description("In minutes")]
        public double TotalExtraThirty { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [System.ComponentModel.Description("In minutes")]
        [BsonRequired]

        public double TotalExtraFifty { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalExtraHundred { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalDirection { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalMeal { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalOvernight { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalNightTrip { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalBankOfHours { get; set; } 

        /// <summary>
        /// In Minutes
        /// </summary>
        [BsonRequired]
        [System.ComponentModel.Description("In minutes")]
        public double TotalCompensationHours { get; set; } 

        /// <summary>
        /// Stored with Kind Unspecified, unlike the UTC-marked times in DriverJourney, so LocalDate
        /// hands ToLocal a value whose kind is not set.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime Date { get; set; }


        /// <summary>
        /// Computed on each read and never written to the document.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDate => Date.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

        /// <summary>
        /// BsonElement with no name keeps the property name as the element name.
        /// </summary>
        [BsonElement]
        /// <summary>
        /// Number of trips
        /// </summary>
        [System.ComponentModel.Description("Number of trips")]
        public int NumberOfTrips { get; set; }
    }
}
