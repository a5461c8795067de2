/*
 * Pairs a device's MongoDB id and name with its trip summary data.
 */
using MongoDB.Bson;
using Newtonsoft.Json;

namespace _torveRen.Common.Device.Trip.Dto;

public class DeviceTripSummaryDto
{
    public ObjectId DeviceId { get; set; }
    public string DeviceName { get; set; }
    public DeviceTripSummaryDataDto SummaryData { get; set; }
}
