/*
 * Exposes a trip's ObjectId, its common, duration and agricultural data groups, and total time,
 * also given in hours.
 */
using MongoDB.Bson;
using _torveRen.Common.Domain;

namespace _torveRen.Common.Abstractions
{
    public interface IDeviceTripMetric
    {
        ObjectId Id { get; }
        DeviceTrip.CommonData Common { get; }
        DeviceTrip.DurationData Duration { get; }
        DeviceTrip.AgriData Agri { get; }
        double TotalTime { get; }
        double TotalTimeInHours { get; }
    }
}
