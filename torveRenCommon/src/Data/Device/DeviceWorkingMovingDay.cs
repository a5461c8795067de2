/*
 * Turns a day held as dd/MM/yyyy text into a DateTime key and a scaled Unix time for that day's
 * midnight.
 */
using _torveRen.Common.Utilities;
using System;
using System.Globalization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceWorkingMovingDay
    {
        public string FormattedStartTime
        {
            get;
            set;
        }

        public string Status { get; set; }

        public DateTime Key
        {
            get
            {
                // Parses on every read; text not in exact dd/MM/yyyy form throws FormatException.
                return DateTime.ParseExact(FormattedStartTime, "dd/MM/yyyy", CultureInfo.CurrentCulture);
            }
        }

        public double Time
        {
            get
            {
                // Midnight is read as E_SOUTH_AMERICA_STANDARD_TIME before UTC conversion, and the
                // timestamp is then multiplied by 1000.
                return DateTimeUtil.ToUnixTimestamp(DateTimeUtil.ToUtc(new DateTime(Key.Year, Key.Month, Key.Day, 0, 0, 0), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)) * 1000;
            }
        }
    }
}
