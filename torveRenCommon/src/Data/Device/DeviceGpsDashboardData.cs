/*
 * Holds a GPS reading's position, speed, ignition state, movement flag and time for a dashboard.
 * It derives a lost-connection flag from how old the reading is.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceGpsDashboardData
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public int Ignition { get; set; }
        public bool Moving { get; set; }
        public DateTime CreationTime { get; set; }
        public bool LostConnection
        {
            get
            {
                // The age is measured against DateTimeUtil.UtcNow, so CreationTime must be in UTC
                // for the difference to be meaningful.
                var diff = DateTimeUtil.UtcNow.Subtract(CreationTime);

                // Both conditions are needed: a reading 12 minutes old with ignition ON counts as
                // lost, while one with ignition off never does, however old.
                if (Ignition == EnumEventType.ON.ToInt() && diff.TotalMinutes >= 10)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
