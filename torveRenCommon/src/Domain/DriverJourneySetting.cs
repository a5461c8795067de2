/*
 * Driver journey rules, persisted to MongoDB: limits in hours for extra time, rest and direction,
 * plus optional flags and an automatic meal setup. Members marked BsonIgnore, such as NormalHours,
 * HolidayCompensated and the string properties, are not stored and must be set or computed at
 * runtime. Minute values are turned into display text through DateTimeUtil.FormatTime.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DriverJourneySetting
    {
        public string Code { get; set; }
        /// <summary>
        /// Not stored, so it is empty after a document is read until code sets it.
        /// </summary>
        [BsonIgnore]
        public double NormalHours { get; set; }
        public bool IsMondayToFriday { get; set; }
        public double MaxExtraHours { get; set; }
        public double MinRestHours { get; set; }
        public double MaxDirectionHours { get; set; }
        public double MinDirectionHoursRest { get; set; }
        public double MinBetweenJourneyRestHours { get; set; }
        public double MinBetweenJourneyRestHoursDirect { get; set; }
        [BsonIgnoreIfNull]
        public bool ConsiderWaitHoursOnSundayAndHoliday { get; set; }
        [BsonIgnoreIfNull]
        public EnumJourneyExtraHundredPreference ExtraHundredPreference { get; set; }

        /// <summary>
        /// Nullable, so "not configured" (null, left out of the document) stays distinct from an
        /// explicit false.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? BreakByDay { get; set; }

        [BsonIgnoreIfNull]
        public double MaxHoursBetweenJourneyToConciderSameJourney { get; set; }

        [BsonIgnoreIfNull]
        public double RestAfterConfigured { get; set; }

        [BsonIgnoreIfNull]
        public int MinDistanceToConciderStartDirection { get; set; }

        [BsonIgnoreIfNull]
        public bool ConsiderNormalHourWhenOnDirectionOnly { get; set; }
        [BsonIgnoreIfNull]
        public bool? IgnoreComplementaryBreak { get; set; }

        [BsonIgnoreIfNull]
        public string DefaultFaultMessage { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("in minutes")]
        public int? OvertimeTolerance { get; set; }

        /// <summary>
        /// A read-only display value: an unset tolerance shows as "00:00", and otherwise the minute
        /// count goes through DateTimeUtil.FormatTime.
        /// </summary>
        public string OvertimeToleranceString
        {
            get
            {
                if (OvertimeTolerance == null) return "00:00";

                return DateTimeUtil.FormatTime(OvertimeTolerance.Value);
            }
        }

        [BsonIgnoreIfNull]
        public AutomaticMeal AutomaticMealSetting { get; set; }

        public DateTime StartFrom { get; set; }

        /// <summary>
        /// Not persisted; it holds only a value computed at runtime.
        /// </summary>
        [BsonIgnore]
        public bool HolidayCompensated { get; set; }

        [BsonIgnoreIfNull]
        public bool IgnoreWaitTime { get; set; }
    }

    /// <summary>
    /// Meal rules, with every duration in minutes. Each *String property formats one of those
    /// minute values through DateTimeUtil.FormatTime and is marked BsonIgnore, so it is recomputed
    /// on each read and never stored.
    /// </summary>
    public class AutomaticMeal
    {
        public bool Enabled { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [Description("in minutes")]
        public int MinimumJourneyTime { get; set; }
        /// <summary>
        /// In minutes
        /// </summary>
        [Description("in minutes")]
        public int MinimumStoppedTime { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [Description("in minutes")]
        public int IntervalOfMeal { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [Description("in minutes")]
        public int HourToInputMealStart { get; set; }

        /// <summary>
        /// In minutes
        /// </summary>
        [Description("in minutes")]
        public int HourToInputMealEnd { get; set; }

        [BsonIgnore]
        public string MinimumJourneyTimeString => DateTimeUtil.FormatTime(MinimumJourneyTime);

        [BsonIgnore]
        public string IntervalOfMealString => DateTimeUtil.FormatTime(IntervalOfMeal);

        [BsonIgnore]
        public string MinimumStoppedTimeString => DateTimeUtil.FormatTime(MinimumStoppedTime);

        [BsonIgnore]
        public string HourToInputMealStartString => DateTimeUtil.FormatTime(HourToInputMealStart);

        [BsonIgnore]
        public string HourToInputMealEndString => DateTimeUtil.FormatTime(HourToInputMealEnd);
    }
}
