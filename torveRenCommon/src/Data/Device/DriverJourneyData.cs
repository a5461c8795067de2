/*
 * Holds one row of a driver journey report: TimeSpan values for normal hours, ExtraHourFifty,
 * ExtraHourHundred, wait, meal, rest, direction, overnight and night-trip time, each with a string
 * companion for display, plus a dictionary of rule breaches. Most companions share one rule: a
 * non-zero span is formatted by DateTimeUtil.GetFormattedTimeSpan, and a zero span gives an empty
 * string when IsFault is set and "------" otherwise. IsTotal changes only the meal and overnight
 * cells, and IsFault blanks every breach message. Every value is computed afresh on each read from
 * the settable properties, so callers set spans and flags first.
 */
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Common.Data.Device
{
    public class DriverJourneyData
    {
        public bool FullDateTime { get; set; }
        public bool IsTotal { get; set; }
        public bool IsFault { get; set; }
        public string ID { get; set; }
        public bool FirstBreakTaken { get; set; }
        public bool SecondBreakTaken { get; set; }

        public TimeSpan TotalNightTrip { get; set; }
        public string TotalNightTripFormatted
        {
            get
            {
                // Unlike the other spans, only a positive night-trip total is shown; a negative
                // one falls through to the blank or dash case.
                if (TotalNightTrip.TotalSeconds > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(TotalNightTrip);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public string JourneyFormatted { get; set; }
        public TimeSpan NormalHour { get; set; }
        public TimeSpan FaltHour { get; set; }

        public bool Release { get; set; }

        public string NormalHourFormatted
        {
            get
            {
                // Checking both signs shows negative spans as well; only exactly zero falls
                // through.
                if (NormalHour.TotalSeconds > 0 || NormalHour.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(NormalHour);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public TimeSpan ExtraHourFifty { get; set; }
        public string ExtraHourFiftyFormatted
        {
            get
            {
                if (ExtraHourFifty.TotalSeconds > 0 || ExtraHourFifty.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourFifty);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public TimeSpan ExtraHourHundred { get; set; }
        public string ExtraHourHundredFormatted
        {
            get
            {
                if (ExtraHourHundred.TotalSeconds > 0 || ExtraHourHundred.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(ExtraHourHundred);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public TimeSpan Wait { get; set; }
        public string WaitFormatted
        {
            get
            {
                if (Wait.TotalSeconds > 0 || Wait.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Wait);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }
        public TimeSpan Meal { get; set; }
        public string MealFormatted
        {
            get
            {
                // On a total row the meal span is always formatted, even when zero.
                if (IsTotal)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Meal);
                }

                // On other rows meal shows only after more than 240 minutes of NormalHour or
                // ExtraHourHundred, and only when positive: Meal 50 min with NormalHour 5 h shows,
                // while Meal 50 min with NormalHour 3 h gives the dash.
                if ((NormalHour.TotalMinutes > (60 * 4) || ExtraHourHundred.TotalMinutes > (60 * 4)) && Meal.TotalMinutes > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Meal);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public TimeSpan Rest { get; set; }
        public string RestFormatted
        {
            get
            {
                if (Rest.TotalSeconds > 0 || Rest.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Rest);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }
        public TimeSpan Direction { get; set; }
        public string DirectionFormatted
        {
            get
            {
                if (Direction.TotalSeconds > 0 || Direction.TotalSeconds < 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Direction);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }
        public TimeSpan Overnight { get; set; }
        public string OvernightFormatted
        {
            get
            {
                // Total rows always format overnight; other rows show it only when positive.
                if (IsTotal)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Overnight);
                }

                if (Overnight.TotalMinutes > 0)
                {
                    return DateTimeUtil.GetFormattedTimeSpan(Overnight);
                }

                if (IsFault)
                {
                    return string.Empty;
                }

                return "------";
            }
        }

        public DateTime Date { get; set; }
        public string DateFormatted
        {
            get
            {
                // The '/' in a custom format is replaced by the current culture's date separator.
                return Date.ToString("dd/MM/yyyy");
            }
        }

        public DateTime LastEndTrip { get; set; }
        public Dictionary<string, string> Unconformity
        {
            get
            {
                // A new dictionary is built on each read with all five keys always present; a key
                // with no breach, or any key when IsFault is set, maps to an empty string.
                var dicUnconformity = new Dictionary<string, string>();

                // Meal breach: a meal above 0 and at most 60 minutes with more than 240 minutes of
                // NormalHour, so 45 min with 5 h flags, while 0 min or 61 min does not.
                dicUnconformity.Add("meal", IsFault ? string.Empty :
                    (Meal.TotalMinutes > 0 && Meal.TotalMinutes <= 60) && NormalHour.TotalMinutes > (60 * 4) ?
                    "Tempo mínimo de uma hora de refeição não respeitado." : string.Empty);

                // First-break breach: FirstBreakTaken false and NormalHour over 360 minutes.
                dicUnconformity.Add("firstBreak", IsFault ? string.Empty :
                    !FirstBreakTaken && NormalHour.TotalMinutes > (60 * 6) ?
                    "Tempo mínimo de trinta minutos de descanso não respeitado nas primeiras quatro horas de direção." : string.Empty);

                // Second-break breach: either ExtraHour span over 30 minutes while
                // SecondBreakTaken is false.
                dicUnconformity.Add("secondBreak", IsFault ? string.Empty :
                    (ExtraHourFifty.TotalMinutes > 30 || ExtraHourHundred.TotalMinutes > 30) && !SecondBreakTaken ?
                    "Tempo mínimo de trinta minutos de descanso não respeitado antes de começar a hora extra." : string.Empty);

                // Extra-hour breach: either ExtraHour span over 7200 seconds; exactly two hours
                // does not flag.
                dicUnconformity.Add("extraHour", IsFault ? string.Empty :
                    ExtraHourFifty.TotalSeconds > (60 * 60 * 2) || ExtraHourHundred.TotalSeconds > (60 * 60 * 2) ? "Quantidade de hora extra permitido não respeitado." : string.Empty);

                // Any positive Overnight span counts as a breach.
                dicUnconformity.Add("overnight", IsFault ? string.Empty :
                    Overnight.TotalMinutes > 0 ? "Descanso mínimo de 11 horas entre uma jornada e outra não respeitado." : string.Empty);

                return dicUnconformity;
            }
        }
    }
}
