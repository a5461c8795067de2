/*
 * Declares delivery storage: recording a delivery at a latitude and longitude with its creation
 * time, and listing deliveries for several devices within an Interval.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IDelivery
{
    void Add(string userId, string deviceId, string deviceGpsId, double latitude, double longitude, DateTime creationTime);
    List<Common.Domain.Delivery> GetAll(List<string> devicesId, Interval interval);
}
