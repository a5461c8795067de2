/*
 * Holds a device's id, serial number, a date, an odometer reading and a HasCan flag, as plain
 * properties with no mapping attributes.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace _torveRen.Common.Data.Device
{
    public class DeviceData
    {
        public string Id { get; set; }

        public string SerialNumber { get; set; }

        public DateTime Date { get; set; }

        public double Odometer { get; set; }

        public bool HasCan { get; set; }   
    }
}
