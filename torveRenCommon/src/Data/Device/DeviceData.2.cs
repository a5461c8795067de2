/*
 * Describes a device's id, serial number, a date with its odometer reading, and whether it has CAN
 * data.
 */
namespace _torveRen.Common.Data.Device {
    using System;

    public class DeviceData {
        public string Id { get; set; }
        public string SerialNumber { get; set; }
        public DateTime Date { get; set; }
        public double Odometer { get; set; }
        public bool HasCan { get; set; }
    }
}
