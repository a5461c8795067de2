/*
 * Holds per-date driving metrics: distance, speed-exceed count, and total and moving seconds.
 */
using System;

namespace _torveRen.Common.Data.Device
{
    public class DriverMetricDashboardData
    {
        public DateTime Date { get; set; }
        public double Distance;
        public int NumberOfSpeedExceed;
        public int TotalTimeInSeconds;
        public int TotalTimOnMovingInSeconds;
    }
}
