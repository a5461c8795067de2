/*
 * A MongoDB record, keyed by its own ObjectId, that pairs a device identifier string with a date.
 */
using System;
using MongoDB.Bson;

namespace _torveRen.Common.Domain
{
    public class DeviceTripReprocess
    {
        public ObjectId Id { get; set; }

        public string? DeviceId { get; set; } = null!;

        public DateTime Date { get; set; }
    }
}
