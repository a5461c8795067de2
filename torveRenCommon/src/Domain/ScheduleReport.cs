/*
 * Describes a scheduled report job: who receives it, which report model runs, how often, from
 * which start time, and for which devices, plus who last edited it and when it was last sent. The
 * [BsonIgnore] getters turn stored fields into display text and local times. The time zone comes
 * from TimeZoneInfoId when it is set and otherwise falls back to the Brazilian standard zone, for
 * both the offset and PeriodStartTimeLocal.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System.Linq;

namespace _torveRen.Common.Domain
{
    public class ScheduleReport
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public ObjectId UserId { get; set; }
		[BsonRequired]
		public List<ScheduleReportRecipient> Recipient { get; set; }
		[BsonIgnore]
		public string EmailsInString { 
            get {
				// A null Recipient list gives an empty string. Otherwise emails are joined with ";
				// ", and a null Email becomes an empty entry.
				return string.Join("; ", Recipient?.Select(x => x.Email) ?? new List<string>());
			} 
        }
		/// <summary>
		/// Stored as the enum member name, so renaming a member stops existing documents from
		/// reading back.
		/// </summary>
		[BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumModelScheduleReport Model { get; set; }
		[BsonIgnore]
		public string ModelName
		{
			get
			{
				return Mapping.GetModelScheduleReportName(Model);
			}
		}
		[BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumReportPeriodicity Periodicity { get; set; }
		[BsonIgnore]
		public string PeriodicityName
		{
			get
			{
				return Mapping.GetName(Periodicity);
			}
		}
		[BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PeriodStartTime { get; set; }
        [BsonIgnoreIfNull]
		public string TimeZoneInfoId { get; set; }
        /// <summary>
        /// Only BaseUtcOffset is used, so daylight-saving shifts are ignored. An id unknown to the
        /// host makes FindSystemTimeZoneById throw.
        /// </summary>
        [BsonIgnore]
        public TimeSpan TimeZone { get { return TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfoId ?? "E. South America Standard Time").BaseUtcOffset; } }
        /// <summary>
        /// Converts with TimeZoneInfoId, or with the Brazilian zone when it is not set.
        /// </summary>
        [BsonIgnore]
        public DateTime PeriodStartTimeLocal { get { return TimeZoneInfoId == null ? this.PeriodStartTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(this.PeriodStartTime, DateTimeKind.Utc), TimeZoneInfo.FindSystemTimeZoneById(TimeZoneInfoId)); } }
        [BsonIgnoreIfNull]
        public bool AllDevices { get; set; }
		[BsonIgnoreIfNull]
		public List<ScheduleReportDevice> Devices { get; set; }
		[BsonIgnore]
		public string DevicesInString
		{
			get
			{
				// Uses the same null-safe join as EmailsInString, applied to device names.
				return string.Join("; ", Devices?.Select(x => x.Name) ?? new List<string>());
			}
		}
		[BsonRequired]
		public ScheduleReportUpdated Updated { get; set; }
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastSent { get; set; }
	}

	public class ScheduleReportRecipient
	{
		[BsonIgnoreIfNull]
		public ObjectId UserId { get; set; }
		[BsonIgnoreIfNull]
		public string Name { get; set; }
		[BsonIgnoreIfNull]
		public string Email { get; set; }
    }

	public class ScheduleReportDevice
	{
		[BsonIgnoreIfNull]
		public ObjectId Id { get; set; }
		[BsonIgnoreIfNull]
		public string Name { get; set; }
	}

	public class ScheduleReportUpdated
	{
		[BsonIgnoreIfNull]
		[BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
		public DateTime? DateTime { get; set; }
		[BsonIgnoreIfNull]
		public ObjectId UserId { get; set; }
	}
}
