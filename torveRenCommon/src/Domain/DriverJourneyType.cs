/*
 * Stores a driver's journey rules as a MongoDB document and adds read-only helpers that are not
 * persisted. The persisted fields are the type code, the start and optional end dates, optional
 * flags, a "hh:mm" start time, minute-based durations and start and end periods. The [BsonIgnore]
 * properties turn these into an enum, display strings, a TimeSpan or fixed numbers for each
 * period. Nullable fields marked BsonIgnoreIfNull are left out of the document when unset. The
 * getters show such missing values as "", -1 or null.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain;

public class DriverJourneyType
{
    [BsonIgnoreIfNull]
    public bool AlwaysExtraFifityPercent { get; set; }

    [BsonRequired]
    public int Type { get; set; }

    /// <summary>
    /// Casts the stored int without checking it, so a code with no matching member comes back as a
    /// bare numeric enum value.
    /// </summary>
    [BsonIgnore]
    public EnumJourneyType JourneyType
    {
        get
        {
            return (EnumJourneyType)Type;
        }
    }

    /// <summary>
    /// Both dates are read back with Kind Unspecified, unlike the UTC timestamps in the other
    /// documents.
    /// </summary>
    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
    public DateTime Start { get; set; }
    
    [BsonIgnoreIfNull]
    [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
    public DateTime? End { get; set; }
    
    [BsonIgnoreIfNull]
    public bool? ConsiderNormalHourWhenOnDirectionOnly { get; set; }
    
    [BsonIgnoreIfNull]
    public bool? ConsiderWaitHoursOnSundayAndHoliday { get; set; }
    
    [BsonIgnoreIfNull]
    public bool? HolidayCompensated { get; set; }
    
    [BsonIgnoreIfNull]
    public string TimeToStartJourney { get; set; }
    
    [Description("in minutes")]  
    [BsonIgnoreIfNull]
    public int? IntervalOfMeal { get; set; }
    
    /// <summary>
    /// Returns "" when no meal interval is set; otherwise hands the minute count to
    /// DateTimeUtil.FormatTime.
    /// </summary>
    [BsonIgnore]
    public string IntervalOfMealString
    {
        get
        {
            if (!IntervalOfMeal.HasValue)
                return "";

            return DateTimeUtil.FormatTime(IntervalOfMeal.Value);
        }
    }
    
    [Description("in minutes")]
    [BsonIgnoreIfNull]
    public int? MinimumStoppedTime { get; set; }
    
    [BsonIgnoreIfNull]
    public EnumPeriodOfJourney? StartJourneyPeriod { get; set; }
    
    [BsonIgnoreIfNull]
    public EnumPeriodOfJourney? EndJourneyPeriod { get; set; }
    
    /// <summary>
    /// Uses -1 as the "no period" marker, so the nullable int is never null.
    /// </summary>
    [BsonIgnore]
    public int? StartJourneyPeriodValue
    {
        get
        {
            return StartJourneyPeriod.HasValue ? StartJourneyPeriod.Value.ToInt() : -1;
        }
    }
    
    [BsonIgnore]
    public int? EndJourneyPeriodValue
    {
        get
        {
            return EndJourneyPeriod.HasValue ? EndJourneyPeriod.Value.ToInt() : -1;
        }
    }
    
    [BsonIgnoreIfNull]
    public bool? BreakByDay { get; set; }
    
    [BsonIgnoreIfNull]
    public bool? ForceEndMeal { get; set; }
    
    [BsonIgnore]
    public int? StartJourneyPeriodFormatted
    {
        get
        {
            return GetJourneyValue(StartJourneyPeriod);
        }
    }
    
    /// <summary>
    /// Adds 8 to the shared period mapping, so Morning gives 14, Afternoon 19, Night 25 and any
    /// other member 8; no period gives null.
    /// </summary>
    [BsonIgnore]
    public int? EndJourneyPeriodFormatted
    {
        get
        {
            var value = GetJourneyValue(EndJourneyPeriod);
            if (!value.HasValue)
                return null;
            return value + 8;
        }
    }
    
    [BsonIgnore]
    public string MinimumStoppedTimeString
    {
        get
        {
            if (!MinimumStoppedTime.HasValue)
                return "";

            return DateTimeUtil.FormatTime(MinimumStoppedTime.Value);
        }
    }
    
    [Description("in minutes")]
    [BsonIgnoreIfNull]
    public int? MinimumStartedJourneyTime { get; set; }
    
    [BsonIgnore]
    public string MinimumStartedJourneyTimeString
    {
        get
        {
            if (!MinimumStartedJourneyTime.HasValue)
                return "";

            return DateTimeUtil.FormatTime(MinimumStartedJourneyTime.Value);
        }
    }
    
    /// <summary>
    /// Turns "hh:mm" into whole minutes: "07:30" gives 7*60+30 = 450 minutes. A value with no colon
    /// gives null, anything after a second colon is ignored, and int.Parse throws on a part that is
    /// not a number.
    /// </summary>
    [BsonIgnore]
    [Description("In timeSpan")]
    public TimeSpan? TimeToStartJourneyInTimeSpan
    {
        get
        {
            if (string.IsNullOrEmpty(TimeToStartJourney) || !TimeToStartJourney.Contains(":"))
                return null;

            var hourMinute = TimeToStartJourney.Split(':');
            return TimeSpan.FromMinutes(int.Parse(hourMinute[0]) * 60 + int.Parse(hourMinute[1]));
        }
    }

    /// <summary>
    /// Maps a period to a fixed number, shared by both Formatted getters: Morning 6, Afternoon 11,
    /// Night 17, any other member 0, and null for no period.
    /// </summary>
    private int? GetJourneyValue(EnumPeriodOfJourney? value)
    {
        if (!value.HasValue)
            return null;

        switch (value.Value)
        {
            default:
                return 0;
            case EnumPeriodOfJourney.Morning:
                return 6;
            case EnumPeriodOfJourney.Afternoon:
                return 11;
            case EnumPeriodOfJourney.Night:
                return 17;
        }
    }
}
