/*
 * LiveStreamUsage records one user's accumulated live-stream time for a given month and year. Its
 * display properties for the month name and the formatted total are computed on read and not
 * stored.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Common.Domain
{
    public class LiveStreamUsage
    {
        [BsonId]
        public ObjectId Id { get; set; }

        [BsonRequired]
        public String UserId { get; set; }


        [BsonRequired]
        public int Month { get; set; }

        [BsonRequired]
        public int Year { get; set; }


        [BsonIgnore]
        public string? MonthName => DateTimeUtil.GetMonthName(Month);

        /// <summary>
        /// A null MonthName leaves only a leading space before the year.
        /// </summary>
        [BsonIgnore]
        public string MonthAndYear => MonthName + " " + Year;

        [BsonIgnoreIfNull]
        public long? TotalTimeInSeconds { get; set; }

        /// <summary>
        /// A missing total is shown as zero seconds.
        /// </summary>
        [BsonIgnore]
        public string TotalTimeInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(TotalTimeInSeconds ?? 0), false, true);
    }
}
