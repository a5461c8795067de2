/*
 * Describes one device trip by a start and an end reading, each with an odometer value and a time,
 * and turns them into report strings for distance, duration, days, hours and odometer values. Only
 * Distance and GetDistance check for a missing Start or End; every other getter reads the endpoint
 * it needs and throws NullReferenceException when that endpoint is null.
 */
using System;
using System.Globalization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceUtilizationTripData
    {
        public string Plate { get; set; }
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        public DriverUtilization Driver { get; set; }
        public UtilizationTrip Start { get; set; }
        public UtilizationTrip End { get; set; }
        public string Distance
        {
            get
            {
                if (Start == null || End == null)
                {
                    return "0";
                }

                // Two decimals with a dot separator: Start 1200.456 and End 1250.1 give 49.644,
                // rounded to 49.64, so "49.64", while a missing endpoint above yields "0" with no
                // decimals.
                return GetDistance.ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");
            }
        }

        public double GetDistance
        {
            get
            {
                if (Start != null && End != null)
                {
                    // The value is End minus Start, so it is negative if the end odometer is
                    // lower; Math.Round here uses banker's rounding at the midpoint.
                    return Math.Round(End.Odometer - Start.Odometer, 2);
                }

                return 0;
            }
        }
        public string GetPeriodJourney
        {
            get
            {
                // The hh format drops whole days, so a 26-hour trip shows as "02:00:00", and a
                // negative span, with End before Start, shows without a sign.
                return End.Date.Subtract(Start.Date).ToString(@"hh\:mm\:ss");
            }
        }

        public string GetStartDay
        {
            get
            {
                return Start.Date.ToString("dd/MM/yyyy");
            }
        }

        public string GetEndDay
        {
            get
            {
                return End.Date.ToString("dd/MM/yyyy");
            }
        }

        public string GetStartHour
        {
            get
            {
                return Start.Date.ToString("HH:mm:ss");
            }
        }

        public string GetEndHour
        {
            get
            {
                return End.Date.ToString("HH:mm:ss");
            }
        }

        public string GetStartOdometer
        {
            get
            {
                return Math.Round(Start.Odometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");
            }
        }

        public string GetEndOdometer
        {
            get
            {
                return Math.Round(End.Odometer, 2).ToString("F2", CultureInfo.InvariantCulture).Replace(",", ".");
            }
        }
    }

    public class UtilizationTrip
    {
        public double Odometer { get; set; }
        public string PointOfInterest { get; set; }
        public bool HasPointOfInterest { get; set; }
        public DateTime Date { get; set; }
    }

    public class DriverUtilization
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public string Id { get; set; }
        public string iButton { get; set; }
        public string CPF { get; set; }
    }
}
