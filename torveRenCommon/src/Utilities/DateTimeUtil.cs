using _torveRen.Common.Domain;
using _torveRen.Common.Log;
using _torveRen.Resources;
using NetTopologySuite.Features;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace _torveRen.Common.Utilities
{
    public static class DateTimeUtil
    {

        /// <summary>
        ///  Retorna data hora no padrão horário da brasil.
        /// </summary>
        public static DateTime Now
        {
            get
            {
                // Converts the current UTC instant with the fixed base offset plus one hour when
                // the zone reports daylight saving, then marks the result Local so the month and
                // working-day helpers, which reject Utc kinds, accept it.
                return DateTime.SpecifyKind(UtcNow.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME), DateTimeKind.Local);
            }
        }

        /// <summary>
        /// Retorna data hora no padrão UTC+0.
        /// </summary>
        public static DateTime UtcNow
        {
            get
            {
                return DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Convert date time to local date time uses time zone.
        /// </summary>
        /// <param name="dateTime">DateTime value.</param>
        /// <param name="timeZone">Type of time zone enum.</param>
        /// <returns>Converted date time.</returns>
        public static DateTime ToLocal(this DateTime dateTime, EnumTimeZone timeZone = EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        {
            // MinValue is returned unchanged, only relabelled Local; adding a negative offset to
            // it would throw ArgumentOutOfRangeException.
            if (dateTime == DateTime.MinValue)
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Any non-Utc input is taken as already holding a UTC wall time and is only
            // relabelled, never shifted, so a Local value that is already converted would be
            // shifted a second time.
            if(dateTime.Kind != DateTimeKind.Utc)
            {
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            }

            TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneName(timeZone));
            // Starts from the base offset and not GetUtcOffset, so the daylight-saving hour is
            // added separately below.
            TimeSpan tSpan = tzInfo.BaseUtcOffset;
            dateTime = DateTime.SpecifyKind(dateTime.Add(tSpan), DateTimeKind.Local);

            // The daylight-saving check runs on the already-shifted local wall time marked Local,
            // not on the UTC instant, so near a transition the extra hour follows the local clock
            // reading.
            if (tzInfo.IsDaylightSavingTime(dateTime))
            {
                //Adding for UTC + 1 if it's day saving time.
                dateTime = dateTime.Add(TimeSpan.FromHours(1));
            }

            return dateTime;
        }

        public static DateTime ToLocal(this DateTime dateTime, TimeSpan timeSpan)
        {
            if (dateTime == DateTime.MinValue)
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Adds the offset as given; with a negative offset such as -3h, 15:00 UTC becomes
            // 12:00, marked Unspecified.
            dateTime = DateTime.SpecifyKind(dateTime.Add(timeSpan), DateTimeKind.Unspecified);

            return dateTime;
        }
        public static DateTime ToUtc(this DateTime dateTime, TimeSpan timeSpan)
        {
            // MinValue comes back marked Local even though the method converts to UTC.
            if (dateTime == DateTime.MinValue)
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            // Utc values are returned as they are; any other kind is treated as local wall time.
            if (dateTime.Kind == DateTimeKind.Utc)
                return dateTime;

            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);

            // Subtracting the offset reverses ToLocal(TimeSpan); with -3h, 12:00 becomes 15:00
            // UTC.
            return DateTime.SpecifyKind(dateTime.Subtract(timeSpan), DateTimeKind.Utc);
        }

        public static DateTime ToUtc(this DateTime dateTime, EnumTimeZone timeZone = EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        {
            if (dateTime == DateTime.MinValue)
                return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            if (dateTime.Kind == DateTimeKind.Utc)
                return dateTime;

            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);

            // Uses the zone's offset at that date, daylight-saving hour included, so it reverses
            // ToLocal(EnumTimeZone).
            TimeSpan tSpan = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneName(timeZone)).GetUtcOffset(dateTime);
            return DateTime.SpecifyKind(dateTime.Subtract(tSpan), DateTimeKind.Utc);
        }

        public static string ToIso8001(this DateTime dateTime)
        {
            // The "s" pattern gives yyyy-MM-ddTHH:mm:ss with no offset or fraction, for example
            // 2022-08-12T14:05:00.
            return dateTime.ToString("s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Convert time string to time span.
        /// </summary>
        /// <param name="time">Time string.</param>
        /// <returns>Converted value.</returns>
        public static TimeSpan GetTimeSpanFromTime(string time)
        {
            if (string.IsNullOrEmpty(time))
                return new TimeSpan();

            var values = time.Split(':');

            // Only "H:mm" style input is accepted; "08:30:15" throws, and non-numeric parts throw
            // from int.Parse.
            if (values.Count() != 2)
                throw new Exception("Invalid time!");

            // Hours may go past 23; "25:30" becomes 1530 minutes, which is 1 day 1:30.
            return TimeSpan.FromMinutes((int.Parse(values[0]) * 60) + int.Parse(values[1]));
        }

        /// <summary>
        /// Returns a time span formatted string
        /// </summary>
        public static string GetFormattedTimeSpan(this TimeSpan spanTime, bool longFormat = true, bool includeSeconds = false, bool doNotReturnEmpty = false, bool doNotIncludeHour = false, bool includeMilliseconds = false)
        {
            string spanStr = string.Empty;

            if (longFormat)
            {
                // Long form lists only the non-zero units with a plural "s", for example "1 Dia 2
                // Horas"; the unit words come from resources. The exact unit word depends on the
                // resource.
                if (spanTime.Days > 0)
                    spanStr += $"{spanTime.Days} {Resources.Generic.Site.Day}{(spanTime.Days > 1 ? "s" : string.Empty)} ";

                if (spanTime.Hours > 0)
                    spanStr += $"{spanTime.Hours} {Resources.Generic.Site.Hour}{(spanTime.Hours > 1 ? "s" : string.Empty)} ";

                if (spanTime.Minutes > 0)
                    spanStr += $"{spanTime.Minutes} {Resources.Generic.Site.Minute}{(spanTime.Minutes > 1 ? "s" : string.Empty)} ";

                if (includeSeconds && spanTime.Seconds > 0)
                    spanStr += $"{spanTime.Seconds} {Resources.Generic.Site.Second}{(spanTime.Seconds > 1 ? "s" : string.Empty)}";
            }
            else
            {
                // Without seconds the value is rounded to the nearest minute, so 59m31s turns into
                // 01:00.
                if (!includeSeconds && spanTime.Seconds > 30)
                    spanTime = spanTime.Add(TimeSpan.FromMinutes(1));
                int hoursCalc = 0;
                // Days are folded into the hour field, so 1 day 2 hours shows as 26:00 and not
                // 02:00.
                if (spanTime.Days > 0)
                    hoursCalc = spanTime.Days * 24;
                if (spanTime.Hours > 0 || hoursCalc > 0)
                    hoursCalc += spanTime.Hours;

                if (!includeSeconds)
                {
                    if (hoursCalc > 0 || spanTime.Minutes > 0)
                        spanStr = $"{hoursCalc:00}:{spanTime.Minutes:00}";
                }
                else
                {

                    if (!includeMilliseconds)
                    {
                        if (hoursCalc > 0 || spanTime.Minutes > 0 || spanTime.Seconds > 0)
                            spanStr = doNotIncludeHour ? $"{spanTime.Minutes:00}:{spanTime.Seconds:00}" : $"{hoursCalc:00}:{spanTime.Minutes:00}:{spanTime.Seconds:00}";
                    }
                    else
                    {
                        // Milliseconds use the "00" format, so 5 ms shows as 05 but 250 ms shows
                        // as 250.
                        if (hoursCalc > 0 || spanTime.Minutes > 0 || spanTime.Seconds > 0 || spanTime.Milliseconds > 0)
                            spanStr = doNotIncludeHour ? $"{spanTime.Minutes:00}:{spanTime.Seconds:00}:{spanTime.Milliseconds:00}" : $"{hoursCalc:00}:{spanTime.Minutes:00}:{spanTime.Seconds:00}:{spanTime.Milliseconds:00}";
                    }
                }
            }

            // A zero span otherwise gives an empty string; this builds a zero text with the same
            // number of fields, such as "00:00:00".
            if (doNotReturnEmpty && string.IsNullOrEmpty(spanStr))
                spanStr = (doNotIncludeHour ? "" : "00:") + "00" + (includeSeconds ? ":00" : "") + (includeMilliseconds ? ":00" : "");

            return spanStr.Trim();
        }

        /// <summary>
        /// Retorna o tempo em hora.
        /// </summary>
        /// <param name="spanTime">TimeSpan</param>
        /// <returns>string</returns>
        public static string GetTimeInDecimal(TimeSpan spanTime)
        {
            // With "#.##" a zero span gives an empty string, and 90 minutes gives "1.5", always
            // with a dot.
            return spanTime.TotalHours.ToString("#.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Retorna o primeiro dia do mês.
        /// </summary>
        /// <param name="dateTime">Data em localDateTime</param>
        /// <returns>DateTime.</returns>
        /// <exception cref="Exception">Date time must be in Local format.</exception>
        public static DateTime FirstDayInMonth(this DateTime dateTime)
        {
            // Utc values are rejected because the calendar month has to be taken from local time.
            if (dateTime.Kind == DateTimeKind.Utc)
                throw new Exception("Datetime must be in Local format.");

            // The result has Unspecified kind and a 00:00 time.
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// Get last day in month.
        /// </summary>
        /// <param name="dateTime">Date time</param>
        public static DateTime LastDayInMonth(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                throw new Exception("Datetime must be in Local format.");

            // The end is 23:59:59 with no fraction, so times in the final second of the month fall
            // after it.
            return new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month), 23, 59, 59);
        }

        /// <summary>
        /// Encotra o dia do mês informando o numero da occorrencia do dia da semana informado.
        /// Exemplo: 2ª sexta feira do final do mês.
        /// Neste caso o day é DayOfWeek.Friday e a ocorrencia é 2.
        /// Então 29jul2022 é segunda feira, o dia da semana sexta feira inicio em 1ago2022 a segunda occorencia termina em 12ago2022.
        /// </summary>
        /// <param name="dateTime">Data de referencia.</param>
        /// <param name="day">Dia da semana desejado.</param>
        /// <param name="occurrence">Occorrencia do dia.</param>
        /// <returns>O "dia do mês", por exemplo 12 ou 15</returns>
        /// <exception cref="Exception">Occurance is invalid</exception>
        public static int FindDay(this DateTime dateTime, DayOfWeek day, int occurrence)
        {
            // A month holds at most five of any weekday, so only 1 to 5 are accepted.
            if (occurrence <= 0 || occurrence > 5)
                throw new Exception("Occurance is invalid");

            DateTime start = new DateTime(dateTime.Year, dateTime.Month, 1);
            // This is the offset from the 1st to the first wanted weekday. If the 1st is a Monday
            // and Friday is wanted, the offset is 4, so the first Friday is day 5 and the second
            // is day 12.
            int int_day = (int)day - (int)start.DayOfWeek;
            if (int_day < 0)
                int_day += 7;
            int foundDay = int_day + 1 + (7 * (occurrence - 1));
            // Subtracting the 1st of this month from the 1st of the next gives the length of the
            // month, which accounts for leap years.
            if (foundDay > (start.AddMonths(1) - start).Days)
                throw new Exception($"No {occurrence} occurance of {day} in the required month");
            return foundDay;
        }

        public static bool IsDaylightSavingTime(DateTime dateTime, EnumTimeZone timeZone = EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        {
            TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneName(timeZone));

            if (tzInfo.IsDaylightSavingTime(dateTime))
                return true;

            return false;
        }

        /// <summary>
        /// Get time zone UTC offset hours.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        /// <param name="timeZone">Type of time zone enum.</param>
        /// <returns>Offset hours.</returns>
        public static int GetUtcOffSet(DateTime dateTime, EnumTimeZone timeZone = EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        {
            TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneName(timeZone));
            TimeSpan tSpan = tzInfo.BaseUtcOffset;

            if (tzInfo.IsDaylightSavingTime(dateTime))
            {
                //Adding for UTC + 1 if it's day saving time.
                tSpan = tSpan.Add(TimeSpan.FromHours(1));
            }

            // Only whole hours are returned, because Hours drops minutes; for a negative offset
            // the value is negative, such as -3.
            return tSpan.Hours;
        }

        /// <summary>
        /// Get offSet from timezone system.
        /// </summary>
        public static TimeSpan GetOffSet(EnumTimeZone timeZone = EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)
        {
            TimeZoneInfo tzInfo = TimeZoneInfo.FindSystemTimeZoneById(GetTimeZoneName(timeZone));
            TimeSpan tSpan = tzInfo.BaseUtcOffset;

            // Daylight saving is checked at the current moment, not at any date passed in.
            if (tzInfo.IsDaylightSavingTime(DateTimeUtil.Now))
            {
                //Adding for UTC + 1 if it's day saving time.
                tSpan = tSpan.Add(TimeSpan.FromHours(1));
            }

            // Minutes are dropped here as well, so only a whole-hour offset is returned.
            return TimeSpan.FromHours(tSpan.Hours);
        }

        /// <summary>
        /// Check if the <see cref="DateTime"/> is between the dates parameters informed.
        /// </summary>
        /// <param name="input">Date input.</param>
        /// <param name="date1">Date 1.</param>
        /// <param name="date2">Date 2.</param>
        /// <returns>If the date is between date 1 and date 2 returns true, false otherwise.</returns>
        public static bool Between(this DateTime input, DateTime date1, DateTime date2)
        {
            // Both ends are excluded, so an input equal to date1 or date2 returns false.
            return (input > date1 && input < date2);
        }

        /// <summary>
        /// Checks if the <see cref="DateTime"/> is today.
        /// </summary>
        /// <param name="input">Date to be checked.</param>
        /// <returns>true in case to be today.</returns>
        public static bool IsToday(this DateTime input)
        {
            var dateTime = DateTimeUtil.Now;
            var start = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            // The final second of the day is counted only up to 23:59:59.000.
            var end = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 23, 59, 59);
            return (input >= start && input <= end);
        }

        /// <summary>
        /// Checks if the end of the day of the <see cref="DateTime"/> is already past.
        /// </summary>
        /// <param name="input">Date to be checked.</param>
        /// <returns>true in case the current date is greater than the end of the input day.</returns>
        public static bool IsTodayGraterThan(this DateTime input)
        {
            var end = new DateTime(input.Year, input.Month, input.Day, 23, 59, 59);
            DateTime date = Now;           
            return (end < date);
        }

        /// <summary>
        /// Checks if the <see cref="DateTime"/> is a working day ( monday to friday).
        /// </summary>
        public static bool IsWorkingDay(this DateTime date)
        {
            // All holidays are loaded on every call. Optional holidays still count as working
            // days.
            var lstHolidays = Holidays.GetAll(true);
            return date.DayOfWeek != DayOfWeek.Saturday &&
                            date.DayOfWeek != DayOfWeek.Sunday &&
                            !lstHolidays.Any(x => (x.Date.Date == date.Date &&  !x.OptionalHoliday));
        }

        /// <summary>
        /// Count how many specific weekday exist (Eg. mondays) between two dates
        /// </summary>
        /// <param name="day">weekDay to be checked</param>
        /// <param name="start">Start Date</param>
        /// <param name="end">End Date</param>
        public static int CountDays(DayOfWeek day, DateTime start, DateTime end)
        {
            TimeSpan diff = end - start;
            // Counts whole weeks, then adds one more match if the leftover days reach back from
            // end to the wanted weekday. The end date is included and time of day is ignored only
            // through the cast.
            int count = (int)Math.Floor(diff.TotalDays / 7);
            int extraDays = (int)(diff.TotalDays % 7);
            int daysUntilTarget = (int)end.DayOfWeek - (int)day;
            if (daysUntilTarget < 0)
                daysUntilTarget += 7;
            if (extraDays >= daysUntilTarget)
                ++count;

            return count;
        }

        /// <summary>
        /// get next working day.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        /// <returns>Next working day.</returns>
        public static DateTime NextWorkingDay(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                throw new Exception("DateTime must be local.");

            //Get next day and check if it's a work day.
            DateTime result = dateTime.AddDays(1);
            // Holidays are matched on the calendar date only; the loop keeps going until it finds
            // a weekday that is not a holiday.
            while (!IsWorkingDay(result))
                result = result.AddDays(1);

            return result;
        }

        /// <summary>
        /// get first working day in month.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        /// <returns>First working day.</returns>
        public static DateTime FirstWorkingDayInMonth(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                throw new Exception("DateTime must be local.");

            //Get next day and check if it's a work day.
            DateTime result = new DateTime(dateTime.Year, dateTime.Month, 1);
            while (!IsWorkingDay(result))
                result = result.AddDays(1);

            return result;
        }

        /// <summary>
        /// Last working day.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        /// <returns>Get last working day.</returns>
        public static DateTime LastWorkingDay(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                throw new Exception("DateTime must be local.");

            //Get previous day and check if it's a work day.
            DateTime result = dateTime.AddDays(-1);
            while (!IsWorkingDay(result))
                result = result.AddDays(-1);

            return result;
        }

        public static int SkipDaysForBillingWarning(DateTime dueDate, DateTime currentDate, int maxDaysToPay)
        {
            // The base allowance is maxDaysToPay plus 2. Each weekend day or holiday from dueDate
            // through currentDate, both included, adds one more day.
            int skip = maxDaysToPay + 2;
            // If currentDate is before dueDate the count is negative, the loop does not run, and
            // the base value is returned.
            int loopCount = (int)currentDate.Subtract(dueDate).TotalDays;

            //Checks if the days between the current date and the due date is weekend or holiday.
            var lstHolidays = Holidays.GetAll(true);
            for (int i = 0; i <= loopCount; i++)
            {
                DateTime date = dueDate.AddDays(i);
                // Unlike IsWorkingDay, optional holidays also add a skip day here.
                if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday || lstHolidays.Any(x => x.Date.Date == date.Date))
                {
                    skip++;
                }
            }

            return skip;
        }


        public static DateTime DateToGenerateBill(DateTime dueDate, int numberDaysBeforeExpiration)
        {
            // Starts numberDaysBeforeExpiration + 1 days before the due date. For 5, a due date on
            // the 20th gives the 14th.
            DateTime billDate = dueDate.AddDays(-numberDaysBeforeExpiration - 1);

            //Checks if the days between the current date and the due date is weekend or holiday.
            var lstHolidays = Holidays.GetAll(true);
            int loopCount = (int)dueDate.Subtract(billDate).TotalDays;
            int skip = 0;
            // Counts non-working days in the window from billDate up to, but not including,
            // dueDate.
            for (int i = 0; i < loopCount; i++)
            {
                DateTime date = billDate.AddDays(i);
                if (date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday || lstHolidays.Any(x => x.Date.Date == date.Date))
                {
                    skip++;
                }
            }

            // The date is moved back once by the skip count. Days added this way are not checked
            // again, so the final date can still land on a weekend.
            billDate = billDate.AddDays(-skip);

            return billDate;
        }

        /// <summary>
        /// Convert a datetime in unix timestamp.
        /// </summary>
        /// <param name="utcDateTime">Datetime utc.</param>
        /// <returns>UNIX timestamp.</returns>
        public static long ToUnixTimestamp(this DateTime utcDateTime)
        {
            // The epoch has Unspecified kind and the input kind is ignored, so the caller must
            // pass a value that is already UTC.
            var timeStart = new DateTime(1970, 1, 1);
            return (long)utcDateTime.Subtract(timeStart).TotalSeconds;
        }

        /// <summary>
        /// Convert a datetime in unix timestamp.
        /// </summary>
        /// <param name="utcDateTime">Datetime utc.</param>
        /// <returns>UNIX timestamp.</returns>
        public static int ToIntUnixTimestamp(this DateTime utcDateTime)
        {
            var timeStart = new DateTime(1970, 1, 1);
            // The cast to int overflows for dates after 2038-01-19.
            return (int)utcDateTime.Subtract(timeStart).TotalSeconds;
        }

        /// <summary>
        /// Convert Unix time stamp to Datetime.
        /// </summary>
        public static DateTime FromUnixTimestamp(this long timestamp, bool isFromMillisecond = false)
        {
            var unixStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // Milliseconds are cut down to whole seconds through an int, so values after 2038
            // overflow.
            return unixStart.AddSeconds(isFromMillisecond ? (int)(timestamp / 1000.00) : timestamp);
        }

        /// <summary>
        /// Converts a month number in a month string.
        /// </summary>
        /// <param name="month">Month number.</param>
        /// <returns>Month name.</returns>
        public static string GetMonthName(int month)
        {
            string[] months = { "Janeiro", "Fevereiro", "Março", "Abril", "Maio", "Junho", "Julho", "Agosto", "Setembro", "Outubro", "Novembro", "Dezembro" };

            // Accepts 1 to 12; anything else throws IndexOutOfRangeException.
            return months[month - 1];
        }

        /// <summary>
        /// Get name of the week day for an specific DateTime.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <param name="dayOfWeek">Day of week.</param>
        /// <param name="hasFullName">If it has "-Feira" in the name.</param>
        /// <returns>Day of the week name.</returns>
        public static string GetDayName(DateTime date, DayOfWeek? dayOfWeek = null, bool hasFullName = false)
        {
            var state = date.DayOfWeek;

            // dayOfWeek is used only when date is MinValue; otherwise the weekday of date wins.
            if (dayOfWeek != null && date == DateTime.MinValue)
                state = dayOfWeek.Value;

            var fullName = hasFullName ? "-feira" : "";

            return state switch
            {
                DayOfWeek.Monday => $"Segunda{fullName}",
                DayOfWeek.Tuesday => $"Terça{fullName}",
                DayOfWeek.Wednesday => $"Quarta{fullName}",
                DayOfWeek.Thursday => $"Quinta{fullName}",
                DayOfWeek.Friday => $"Sexta{fullName}",
                DayOfWeek.Saturday => "Sábado",
                DayOfWeek.Sunday => "Domingo",
                _ => "",
            };
        }

        /// <summary>
        /// Format a date using a dd/MM/yy format.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <returns>Date formmated.</returns>
        public static string FormatToDate(DateTime date)
        {
            // Gives a two-digit year from characters 2 and 3 of the year, so 2022 becomes "22".
            // This assumes a four-digit year.
            return $"{FormatLeftZero(date.Date.Day)}/{FormatLeftZero(date.Date.Month)}/{date.Date.Year.ToString().Substring(2, 2)}";
        }

        /// <summary>
        /// Adds a left zero in a value if it's smaller than ten.
        /// </summary>
        /// <param name="value">Numeric value.</param>
        /// <returns>Formatted value.</returns>
        public static string FormatLeftZero(int value)
        {
            return (value < 10 && value.ToString().Length == 1) ? $"0{value}" : value.ToString();
        }

        /// <summary>
        /// Converts a string datetime into a datetime with different types of format
        /// </summary>
        /// <param name="dateTime">Date time string.</param>
        /// <returns>Datetime.</returns>
        public static DateTime? ConvertDate(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime))
                return null;

            DateTime? output;

            try
            {
                // The pt-BR culture reads dates day first, so "03/04/2022" is 3 April. Parse
                // failures are logged and give null.
                output = DateTime.Parse(dateTime, CultureInfo.CreateSpecificCulture("pt-BR"));
            }
            catch (Exception ex)
            {
                Logger.CaptureMessage($"{dateTime} {ex}", Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                output = null;
            }

            return output;
        }

        /// <summary>
        /// Converts a string datetime formatted in the JavaScript standard.
        /// Uses a algorithm for formatting if it has "T" reference, in other case, uses .Net Convert.
        /// </summary>
        /// <param name="dateTime">Date time string.</param>
        /// <returns>Datetime.</returns>
        public static DateTime ConvertJavaScriptDate(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime))
                return Now;

            try
            {
                // Check if string datetime has the T separator.
                if (dateTime.Contains("t"))
                {
                    var dateSplit = dateTime.Split('t');
                    var dateArray = dateSplit[0].Split('/');
                    var hourArray = dateSplit[1].Split(':');

                    // O = Day, 1 = Month, 2 = Year, 0 = Hour, 1 = Minute, 2 = Second.
                    return new DateTime(int.Parse(dateArray[2]), int.Parse(dateArray[1]), int.Parse(dateArray[0]), int.Parse(hourArray[0]),
                        int.Parse(hourArray[1]), int.Parse(hourArray[2]));
                }

                // This uses the current thread culture, so the result depends on the server
                // locale.
                return System.Convert.ToDateTime(dateTime);
            }
            catch (Exception ex)
            {
                Logger.CaptureMessage($"{dateTime} {ex}", Logger.LogLevel.ERROR, Logger.Application.WEB_APP);
                // Any parse failure returns the current local time instead of throwing, so bad
                // input cannot be told apart from "now".
                return Now;
            }
        }

        /// <summary>
        /// Convert date time using <see cref="Convert.ToDateTime(string, IFormatProvider)"/>.
        /// </summary>
        /// <param name="dateTime">String datetime.</param>
        /// <returns>Datetime.</returns>
        public static DateTime ConvertDateUsingSystem(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime))
                return Now;

            try
            {
                return System.Convert.ToDateTime(dateTime, CultureInfo.CreateSpecificCulture("pt-BR"));
            }
            catch (Exception ex)
            {
                Logger.CaptureMessage($"{dateTime} {ex}", Logger.LogLevel.ERROR, Logger.Application.WEB_APP);
                return Now;
            }
        }

        /// <summary>
        /// Convert minutes to time.
        /// </summary>
        /// <param name="value">Total in minutes.</param>
        /// <returns>Formatted time.</returns>
        public static string FormatTime(int value)
        {
            var timeSpan = TimeSpan.FromMinutes(value);

            // Days are folded into hours, so 1500 minutes gives "25:00".
            var h = DateTimeUtil.FormatLeftZero(timeSpan.Days * 24 + timeSpan.Hours);
            var m = DateTimeUtil.FormatLeftZero(timeSpan.Minutes);

            return $"{h}:{m}";
        }


        /// <summary>
        /// Gets the TimeZone Name from the system.
        /// </summary>
        /// <param name="timeZone">Time zone type.</param>
        /// <returns>String date.</returns>
        /// <exception cref="Exception">Time zone name not found.</exception>
        public static string GetTimeZoneName(EnumTimeZone timeZone)
        {
            switch (timeZone)
            {
                case EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME:
                    return "E. South America Standard Time";
                case EnumTimeZone.Utc:
                    return "UTC";
                case EnumTimeZone.Italy:
                    return "W. Europe Standard Time";
                default:
                    // Only the mapped zones are supported; every other enum value throws.
                    throw new Exception("Time zone name not found");
            }
        }


        /// <summary>
        /// Splits an interval into consecutive intervals of the given number of days.
        /// </summary>
        /// <param name="interval">Interval to split.</param>
        /// <param name="splitInDays">Length of each part in days.</param>
        /// <returns>List of intervals.</returns>
        public static List<Interval> SplitIntervalInList(Interval interval, int splitInDays)
        {
            List<Interval> returnList = new List<Interval>();

            // Each part starts where the previous one ended, and the last part is cut at
            // interval.End. A splitInDays of zero or less never moves start forward, so the loop
            // never ends.
            for (var start = interval.Start; start < interval.End; start = start.AddDays(splitInDays))
            {
                var end = start.AddDays(splitInDays);

                end = end > interval.End ? interval.End : end;

                returnList.Add(new Interval(start, end));
            }

            return returnList;
        }

        public static int HourMinuteToSeconds(string value)
        {
            if(string.IsNullOrWhiteSpace(value))
                return 0;
            value = value.Trim().ToLower();

            // Valida
            var regExp = new System.Text.RegularExpressions.Regex(@"^(\d{1,2}h)?\s?(\d{1,2}m)?$");
            if (!regExp.IsMatch(value))
                return 0;

            int hours = 0;
            int minutes = 0;

            // Get horas
            var match = System.Text.RegularExpressions.Regex.Match(value, @"(\d{1,2})h");
            if (match.Success)
            {
                hours = int.Parse(match.Groups[1].Value);
            }

            // Get minutos
            var minutesMatch = System.Text.RegularExpressions.Regex.Match(value, @"(\d{1,2})m");
            if (minutesMatch.Success)
            {
                minutes = int.Parse(minutesMatch.Groups[1].Value);
            }

            // Minutes above 59 carry over; "1h 90m" gives 9000 seconds.
            var seconds = new TimeSpan(hours, minutes, 0).TotalSeconds;
            return (int)seconds;
        }
    }
}
