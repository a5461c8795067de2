/*
 * Holds one driver's journey for a date as raw TimeSpan and DateTime values, and derives the text
 * shown to users from them. Most stored durations have a Decimal property that passes the value to
 * DateTimeUtil.GetTimeInDecimal. They also have a Formatted property that passes it to
 * DateTimeUtil.GetFormattedTimeSpan, or returns an empty string when the value is zero (or, for
 * some, not positive). Derived totals chain: JourneyTotalHours comes from StartTrip and EndTrip,
 * TotalWaitTimeSpan subtracts direction, rest and meal time from it, and the total-wait properties
 * read TotalWaitTimeSpan. DriverJourneyInterval supplies per-interval spans and a night test, and
 * DriverJourneyAlert turns alert durations into flags.
 */
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Data.Device
{
    /// <summary>
    /// Nothing is cached: every derived property is recomputed on each read, so changing StartTrip,
    /// EndTrip or any duration changes the derived values at once.
    /// </summary>
    public class DriverJourneyDataNew
    {
        public string Id { get; set; }


        public string DeviceId { get; set; }
        public bool IsGs601 { get; set; }
        public TimeSpan NormalHour { get; set; }
        /// <summary>
        /// Decimal properties have no zero check, so a zero duration is still passed through
        /// GetTimeInDecimal rather than turned into an empty string.
        /// </summary>
        public string NormalHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(NormalHour);
            }
        }
        public string NormalHourFormatted
        {
            get
            {
                // The pair of comparisons means non-zero: negative durations are formatted too,
                // and only exactly zero yields an empty string.
                if (NormalHour.TotalSeconds > 0 || NormalHour.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(NormalHour);
                }

                return string.Empty;
            }
        }


        public TimeSpan RestHour { get; set; }
        public string RestHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(RestHour);
            }
        }
        public string RestHourFormatted
        {
            get
            {
                if (RestHour.TotalSeconds > 0 || RestHour.TotalSeconds < 0)
                {
                    // Unlike NormalHourFormatted, this passes the explicit flags (false, true) to
                    // GetFormattedTimeSpan. Most other Formatted properties here pass the same
                    // pair, while NormalHour, WaitHour and the totals use the defaults.
                    return DateTimeUtil.GetFormattedTimeSpan(RestHour, false, true);
                }

                return string.Empty;
            }
        }


        public TimeSpan MealHour { get; set; }
        public string MealHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(MealHour);
            }
        }
        public string MealHourFormatted
        {
            get
            {
                if (MealHour.TotalSeconds > 0 || MealHour.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(MealHour, false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan WaitHour { get; set; }
        public string WaitHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(WaitHour);
            }
        }
        public string WaitHourFormatted
        {
            get
            {
                if (WaitHour.TotalSeconds > 0 || WaitHour.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(WaitHour);
                }

                return string.Empty;
            }
        }

        public TimeSpan DirectionHour { get; set; }
        public string DirectionHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(DirectionHour);
            }
        }
        public string DirectionHourFormatted
        {
            get
            {
                if (DirectionHour.TotalSeconds > 0 || DirectionHour.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(DirectionHour,false,true);
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Reads the derived TotalWaitTimeSpan, not the stored WaitHour, so it follows StartTrip,
        /// EndTrip, DirectionHour, RestHour and MealHour.
        /// </summary>
        public string TotalWaitHourDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(TotalWaitTimeSpan);
            }
        }
        public string TotalWaitHourFormatted
        {
            get
            {
                if (TotalWaitTimeSpan.TotalSeconds > 0 || TotalWaitTimeSpan.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(TotalWaitTimeSpan);
                }

                return string.Empty;
            }
        }

        public TimeSpan ExtraHourThirty { get; set; }
        public string ExtraHourThirtyDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourThirty);
            }
        }
        public string ExtraHourThirtyFormatted
        {
            get
            {
                if (ExtraHourThirty.TotalSeconds > 0 || ExtraHourThirty.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourThirty,false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan ExtraHourFifty { get; set; }
        public string ExtraHourFiftyDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourFifty);
            }
        }
        public string ExtraHourFiftyFormatted
        {
            get
            {
                if (ExtraHourFifty.TotalSeconds > 0 || ExtraHourFifty.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourFifty,false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan ExtraHourFiftyNocturne { get; set; }
        public string ExtraHourFiftyNocturneDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourFiftyNocturne);
            }
        }
        public string ExtraHourFiftyNocturneFormatted
        {
            get
            {
                if (ExtraHourFiftyNocturne.TotalSeconds > 0 || ExtraHourFiftyNocturne.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourFiftyNocturne,false,true);
                }
                return string.Empty;
            }
        }

        public string ExtraHourFiftyTotalFormatted
        {
            get
            {
                // Tests the sum rather than each part, so +30 and -30 minutes give an empty
                // string. ExtraHourFiftyNormalAndNocturneFormatted tests the parts and would
                // format the zero sum instead.
                if (ExtraHourFifty.TotalSeconds + ExtraHourFiftyNocturne.TotalSeconds > 0 || ExtraHourFifty.TotalSeconds + ExtraHourFiftyNocturne.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan((ExtraHourFifty + ExtraHourFiftyNocturne), false, true);
                }
                return string.Empty;
            }
        }


        public TimeSpan ExtraHourHundred { get; set; }
        public string ExtraHourHundredDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourHundred);
            }
        }
        public string ExtraHourHundredFormatted
        {
            get
            {
                if (ExtraHourHundred.TotalSeconds > 0 || ExtraHourHundred.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourHundred, false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan ExtraHourHundredNocturne { get; set; }
        public string ExtraHourHundredNocturneDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourHundredNocturne);
            }
        }
        public string ExtraHourHundredNocturneFormatted
        {
            get
            {
                if (ExtraHourHundredNocturne.TotalSeconds > 0 || ExtraHourHundredNocturne.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourHundredNocturne, false, true);
                }
                return string.Empty;
            }
        }
        public string ExtraHourHundredTotalFormatted
        {
            get
            {
                if (ExtraHourHundred.TotalSeconds + ExtraHourHundredNocturne.TotalSeconds > 0 || ExtraHourHundred.TotalSeconds + ExtraHourHundredNocturne.TotalSeconds < 0)
                {
                    // Here both flags are false, whereas ExtraHourFiftyTotalFormatted passes
                    // (false, true) for the matching sum.
                    return DateTimeUtil.GetFormattedTimeSpan((ExtraHourHundred + ExtraHourHundredNocturne), false, false);
                }
                return string.Empty;
            }
        }



        public string ExtraHourFiftyNormalAndNocturneDecimal
        {
            get
            {
                // Same sum as ExtraHourFiftyTotalFormatted, given in decimal form; TimeSpan.Add
                // does not change either stored value.
                return DateTimeUtil.GetTimeInDecimal(ExtraHourFifty.Add(ExtraHourFiftyNocturne));
            }
        }
        public string ExtraHourFiftyNormalAndNocturneFormatted
        {
            get
            {
                // Non-empty when either part is non-zero, even if the two cancel out; the sum is
                // then formatted with the default flags.
                if (ExtraHourFiftyNocturne.TotalSeconds > 0 || ExtraHourFiftyNocturne.TotalSeconds < 0 || ExtraHourFifty.TotalSeconds > 0 || ExtraHourFifty.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourFifty.Add(ExtraHourFiftyNocturne));
                }

                return string.Empty;
            }
        }

        public string ExtraHourHundredNormalAndNocturneDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ExtraHourHundred.Add(ExtraHourHundredNocturne));
            }
        }
        public string ExtraHourHundredNormalAndNocturneFormatted
        {
            get
            {
                if (ExtraHourHundredNocturne.TotalSeconds > 0 || ExtraHourHundredNocturne.TotalSeconds < 0 || ExtraHourHundred.TotalSeconds > 0 || ExtraHourHundred.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourHundred.Add(ExtraHourHundredNocturne));
                }

                return string.Empty;
            }
        }


        public string ExtraHourThirtyAndComplementaryDecimal
        {
            get
            {
                // ComplementaryBreak is added to ExtraHourThirty in both this decimal variant and
                // the formatted one.
                return DateTimeUtil.GetTimeInDecimal(ExtraHourThirty.Add(ComplementaryBreak));
            }
        }
        public string ExtraHourThirtyAndComplementaryFormatted
        {
            get
            {
                // Only ExtraHourThirty is tested. With zero thirty-percent time and a 20 minute
                // complementary break, this returns an empty string, while the decimal variant
                // still reflects the 20 minutes.
                if (ExtraHourThirty.TotalSeconds > 0 || ExtraHourThirty.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourThirty.Add(ComplementaryBreak));
                }

                return string.Empty;
            }
        }


        public TimeSpan NightTrip { get; set; }
        public string NightTripDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(NightTrip);
            }
        }
        public string NightTripFormatted
        {
            get
            {
                // Only positive values are formatted here, so a negative NightTrip gives an empty
                // string, unlike the non-zero tests used for the extra-hour fields.
                if (NightTrip.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(NightTrip,false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan Overnight { get; set; }
        public TimeSpan OverSleep { get; set; }
        /// <summary>
        /// Count of overnight alerts; no property in this class reads it.
        /// </summary>
        public int OvernightAlerts { get; set; }
        public string OvernightDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(Overnight);
            }
        }
        public string OvernightFormatted
        {
            get
            {
                // TotalMinutes is fractional, so any positive duration, even a few seconds, passes
                // this test.
                if (Overnight.TotalMinutes > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Overnight, false, true);
                }

                return string.Empty;
            }
        }

        public string OverSleepDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(OverSleep);
            }
        }
        public string OverSleepFormatted
        {
            get
            {
                if (OverSleep.TotalMinutes > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(OverSleep);
                }

                return string.Empty;
            }
        }

        public TimeSpan ComplementaryBreak { get; set; }
        public string ComplementaryBreakDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(ComplementaryBreak);
            }
        }
        public string ComplementaryBreakFormatted
        {
            get
            {
                if (ComplementaryBreak.TotalMinutes > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ComplementaryBreak, false, true);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds four '#'-separated fields: trip start, meal start, meal end and trip end, each as
        /// HH:mm with seconds dropped, e.g. "07:58#12:00#13:00#17:45". An unset value
        /// (DateTime.MinValue) becomes "---:---", so a journey with no meal gives
        /// "07:58#---:---#---:---#17:45". The trip end is written as dd/MM/yy HH:mm instead when
        /// MultipleDays is true.
        /// </summary>
        public string JourneyFormatted
        {
            get
            {
                return $"{(StartTrip == DateTime.MinValue ? "---:---" : StartTrip.AddSeconds(-StartTrip.Second).ToString("HH:mm"))}#" +
                       $"{(StartMeal == DateTime.MinValue ? "---:---" : StartMeal.AddSeconds(-StartMeal.Second).ToString("HH:mm"))}#" +
                       $"{(EndMeal == DateTime.MinValue ? "---:---" : EndMeal.AddSeconds(-EndMeal.Second).ToString("HH:mm"))}#" +
                       $"{(EndTrip == DateTime.MinValue ? "---:---" : !MultipleDays ? EndTrip.AddSeconds(-EndTrip.Second).ToString("HH:mm") : EndTrip.AddSeconds(-EndTrip.Second).ToString("dd/MM/yy HH:mm"))}";
            }
        }

        public TimeSpan BankOfHours { get; set; }
        public string BankOfHoursDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(BankOfHours);
            }
        }
        public string BankOfHoursFormatted
        {
            get
            {
                // Only positive balances are formatted; a zero or negative balance yields an empty
                // string.
                if (BankOfHours.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(BankOfHours, false, true);
                }

                return string.Empty;
            }
        }

        public TimeSpan CompensationHours { get; set; }
        public string CompensationHoursDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(CompensationHours);
            }
        }
        public string CompensationHoursFormatted
        {
            get
            {
                // As with BankOfHours, negative compensation is shown as empty, the same as zero.
                if (CompensationHours.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(CompensationHours);
                }

                return string.Empty;
            }
        }

        public TimeSpan MissingHours { get; set; }
        public string MissingHoursDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(MissingHours);
            }
        }
        public string MissingHoursFormatted
        {
            get
            {
                if (MissingHours.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(MissingHours, false, true);
                }

                return string.Empty;
            }
        }

        public bool IsFault { get; set; }

        public bool IsCompensation { get; set; }

        public string FaultMessage { get; set; }

        public bool ShowMultipleDays { get; set; }

        /// <summary>
        /// True only when ShowMultipleDays is set and EndTrip falls on a later calendar date than
        /// StartTrip, e.g. 22:00 to 06:00 the next day. Comparing Date ignores the time of day.
        /// </summary>
        public bool MultipleDays
        {
            get
            {
                if (ShowMultipleDays)
                {
                    return StartTrip.Date < EndTrip.Date;
                }
                return false;
            }
        }

        /// <summary>
        /// EndTrip minus StartTrip: zero when both are unset, and negative if EndTrip precedes
        /// StartTrip. It includes every break and wait inside the trip.
        /// </summary>
        public TimeSpan JourneyTotalHours
        {
            get

            {
                return EndTrip.Subtract(StartTrip);
            }
        }
        public string JourneyTotalHoursDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(JourneyTotalHours);
            }
        }
        public string JourneyTotalHoursFormatted
        {
            get
            {
                if (JourneyTotalHours.TotalSeconds > 0 || JourneyTotalHours.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(JourneyTotalHours);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Wait time is whatever remains of the trip after direction, rest and meal time. A 600
        /// minute trip with 420 direction, 60 rest and 60 meal minutes gives 60 minutes. Nothing
        /// clamps the result, so it is negative when the parts exceed the trip. WaitHour plays no
        /// part in it.
        /// </summary>
        public TimeSpan TotalWaitTimeSpan
        {
            get
            {
                var totalMinutes = JourneyTotalHours.TotalMinutes;
                var directionMinutes = DirectionHour.TotalMinutes;
                var restMinutes = RestHour.TotalMinutes;
                var mealMinutes = MealHour.TotalMinutes;

                return TimeSpan.FromMinutes(totalMinutes - directionMinutes - restMinutes - mealMinutes);
            }
        }

        #region Interval

        /// <summary>
        /// DateTime.MinValue marks an unset boundary, which JourneyFormatted renders as "---:---".
        /// </summary>
        public DateTime StartTrip { get; set; }
        public DateTime EndTrip { get; set; }
        public DateTime StartRest { get; set; }
        public DateTime EndRest { get; set; }
        public DateTime StartMeal { get; set; }
        public DateTime EndMeal { get; set; }
        public DateTime StartCompensation { get; set; }
        public DateTime EndCompensation { get; set; }
        /// <summary>
        /// These lists may be null; in this class only DeliveryIntervals is read, and DeliveryHours
        /// guards it with a null check.
        /// </summary>
        public List<DriverJourneyInterval> JourneyIntervals { get; set; }
        public List<DriverJourneyInterval> RestIntervals { get; set; }
        public List<DriverJourneyInterval> MealIntervals { get; set; }
        public List<DriverJourneyInterval> WaitIntervals { get; set; }
        public List<DriverJourneyInterval> DirectionIntervals { get; set; }
        public List<DriverJourneyInterval> DeliveryIntervals { get; set; }

        #endregion

        public TimeSpan DeliveryHours
        {
            get
            {
                // Sums each interval's Diff in minutes. A null or empty list yields zero, and an
                // interval whose End precedes its Start reduces the total.
                return TimeSpan.FromMinutes(DeliveryIntervals?.Sum(x => x.Diff.TotalMinutes) ?? 0);
            }
        }
        public string DeliveryHoursDecimal
        {
            get
            {
                return DateTimeUtil.GetTimeInDecimal(DeliveryHours);
            }
        }
        public string DeliveryHoursFormatted
        {
            get
            {
                if (DeliveryHours.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(DeliveryHours);
                }

                return string.Empty;
            }
        }

        public DriverJourneyAlert Alert { get; set; }
        public bool HumanChanged { get; set; }
        /// <summary>
        /// Nullable, so null is distinct from false; nothing in this class reads it.
        /// </summary>
        public bool? AlwaysHundredPercent { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// The weekday text for Date comes from DateTimeUtil.GetDayName.
        /// </summary>
        public string DayName
        {
            get
            {
                return DateTimeUtil.GetDayName(Date);
            }
        }

        public string Plate { get; set; }
    }

    /// <summary>
    /// One timed segment of a journey, with the ids of the records at its start and end.
    /// </summary>
    public class DriverJourneyInterval
    {
        public string StartId { get; set; }
        public string EndId { get; set; }
        public bool IsSpecial { get; set; }
        public bool HumanChanged { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// End minus Start, recomputed on each read; negative if End is earlier than Start.
        /// </summary>
        public TimeSpan Diff { get { return End.Subtract(Start); } }

        /// <summary>
        /// Night means Start in hours 22, 23 or 0 to 4, or End in hours 22, 23 or 0 to 5; only the
        /// hour is checked. So 04:50–05:40 and 18:00–22:15 both count, while 21:00 to 06:30 the
        /// next day does not, since neither endpoint hour matches.
        /// </summary>
        public bool IsNight
        {
            get
            {
                #region Night

                return Start.Hour == 22 || Start.Hour == 23 || Start.Hour <= 4 ||
                        End.Hour == 22 || End.Hour == 23 || End.Hour <= 5;

                #endregion
            }
        }
    }

    /// <summary>
    /// Alert durations for one journey; each flag is true when its duration is non-zero, whether
    /// positive or negative.
    /// </summary>
    public class DriverJourneyAlert
    {
        public TimeSpan NormalHour { get; set; }
        public TimeSpan ExtraHour { get; set; }
        public TimeSpan RestHour { get; set; }
        public TimeSpan MealHour { get; set; }
        public TimeSpan OvernightHour { get; set; }
        public bool DoHaveAlertRestHour
        {
            get
            {
                return RestHour.TotalSeconds > 0 || RestHour.TotalSeconds < 0;
            }
        }
        public bool DoHaveAlertMealHour
        {
            get
            {
                return MealHour.TotalSeconds > 0 || MealHour.TotalSeconds < 0;
            }
        }
        public bool DoHaveAlertOvernightHour
        {
            get
            {
                return OvernightHour.TotalSeconds > 0 || OvernightHour.TotalSeconds < 0;
            }
        }
        public bool DoHaveAlertExtraHour
        {
            get
            {
                return ExtraHour.TotalSeconds > 0 || ExtraHour.TotalSeconds < 0;
            }
        }

        /// <summary>
        /// NormalHour has no flag of its own and does not contribute to DoHaveAlert.
        /// </summary>
        public bool DoHaveAlert
        {
            get
            {
                return DoHaveAlertExtraHour || DoHaveAlertOvernightHour || DoHaveAlertRestHour || DoHaveAlertMealHour;
            }
        }
    }
}
