using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Document format for Area Visit
    /// </summary>
    public class AreaVisitSchedule
    {
        /// <summary>
        /// Stored with no JSON converter on the ids, unlike AreaAlert and AreaType.
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Identification of the owner of this Visit (or group)
        /// </summary>
        [BsonRequired]
        public ObjectId UserId { get; set; }

        /// <summary>
        /// Identification of the user/client creator of this Visit
        /// </summary>
        [BsonRequired]
        public ObjectId CreatorId { get; set; }

        /// <summary>
        /// Name of the user/client creator of this Visit
        /// </summary>
        [BsonRequired]
        public string CreatorName { get; set; }

        /// <summary>
        /// Identification of the device that has generated this visit
        /// </summary>
        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Name of the device that has generated this visit
        /// </summary>
        [BsonRequired]
        public string DeviceName { get; set; }

        /// <summary>
        /// Is this an area or a point?
        /// </summary>
        [BsonRequired]
        public bool IsPolygon { get; set; }

        /// <summary>
        /// Identification of the Area to be visited
        /// </summary>
        [BsonRequired]
        public ObjectId AreaId { get; set; }

        /// <summary>
        /// Area name
        /// </summary>
        [BsonRequired]
        public string AreaName { get; set; }

        /// <summary>
        /// Identification of the Point to be visited
        /// </summary>
        [BsonRequired]
        public PointData Point { get; set; }

        /// <summary>
        /// Used to identify if this visit is scheduled or not
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumVisitScheduleStatus Status { get; set; }

        /// <summary>
        /// Used to schedule visits in larger periods and without specifing beginning and ending time. 
        /// It wont match the iGate.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumVisitSchedulePeriodicity Periodicity { get; set; }

        /// <summary>
        /// This will return the periodity plus the date, when will be the moment to verify
        /// </summary>
        [BsonIgnore]
        public string PeriodicityFormatted
        {
            // Labels are Portuguese strings shown to users; adding a periodicity value without a
            // case here makes this getter throw.
            get
            {
                switch (this.Periodicity)
                {
                    case EnumVisitSchedulePeriodicity.ONCE_AT:
                        // Throws when At is null, so a ONCE_AT schedule must always have At set.
                        return "Uma vez em " + DateTimeUtil.ToLocal(this.At.Value, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToString("dd/MM/yyyy");

                    case EnumVisitSchedulePeriodicity.MONTHLY:
                        return "Mensal";

                    case EnumVisitSchedulePeriodicity.WEEKLY:
                        return "Semanal";

                    case EnumVisitSchedulePeriodicity.DAILY:
                        return "Diário";

                    default: throw new Exception($"Periodicity '{this.Periodicity}' not found.");
                }
            }
        }

        /// <summary>
        /// Time to schedule visit. If Periodicity is == EnumVisitSchedulePeriodicity.ONCE_AT it will be schedulated to specific time. Else (periodicity != EnumVisitSchedulePeriodicity.ONCE_AT) it will be used at TimeOfDay only.
        /// </summary>
        [BsonRequired]
        [Description("It will depend of property 'Periodicity'")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? At { get; set; }

        /// <summary>
        /// Visits recorded for this schedule
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("It will be populated in Alive Task")]
        public List<AreaVisitScheduleHistory> Visits { get; set; }


        /// <summary>
        /// This is a comment informed by user, to give some detail
        /// </summary>
        [BsonIgnoreIfNull]
        public string Observation { get; set; }

        /// <summary>
        /// Date of creation. Not editable.
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Fixed-zone conversion of the UTC creation time, matching the other domain types.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            get { return DateTimeUtil.ToLocal(this.CreationTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); }
        }

        /// <summary>
        /// Total of success that has been recorded
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("It will be populated in Alive Task")]
        public int TotalAccomplished { get; set; }

        /// <summary>
        /// Total of failures that has been recorded
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("It will be populated in Alive Task")]
        public int TotalUnaccomplished { get; set; }
    }

    /// <summary>
    /// Document format for driver pass thru an <see cref="AreaVisitSchedule"/>"/>
    /// </summary>
    public class AreaVisitScheduleHistory
    {
        /// <summary>
        /// Identification of driver
        /// </summary>
        [BsonIgnoreIfNull]
        public ObjectId DriverId { get; set; }
        /// <summary>
        /// Name of the driver
        /// </summary>
        [BsonIgnoreIfNull]
        public string DriverName { get; set; }

        /// <summary>
        /// Time Of register of entrance
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? TimeIn { get; set; }

        /// <summary>
        /// Null passes through, so a missing entry time is never turned into a date.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalTimeIn
        {
            get
            {
                if (this.TimeIn == null)
                    return null;

                return DateTimeUtil.ToLocal((DateTime)this.TimeIn, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

        /// <summary>
        /// Time Out register of entrance
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? TimeOut { get; set; }

        /// <summary>
        /// Null while the driver has not left yet; callers have to handle the missing exit.
        /// </summary>
        [BsonIgnore]
        public DateTime? LocalTimeOut
        {
            get
            {
                if (this.TimeOut == null)
                    return null;

                return DateTimeUtil.ToLocal((DateTime)this.TimeOut, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
            }
        }

    }
}
