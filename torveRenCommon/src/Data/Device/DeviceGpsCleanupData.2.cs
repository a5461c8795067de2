/*
 * Pairs a record id with its timestamp.
 */
namespace _torveRen.Common.Data.Device {
    using System;

    public class DeviceGpsCleanupData {
        public string Id { get; set; }
        public DateTime DateTime { get; set; }
    }
}
