/*
 * Defines more BSON mappings for device metrics. DeviceMetricTravelledMiles is a dated per-device
 * record with its own ObjectId and the device in id_device. KeyData is the composite key.
 * DeviceMetricDashboardNew reuses _id for the device ObjectId and stores a KeyData under the date
 * element. Both metric classes repeat the distance, count and seconds fields and element names
 * used by DeviceMetricDashboard.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace _torveRen.Data.Proxies.Device
{
  public class DeviceMetricTravelledMiles
  {
    [BsonElement("_id")]
    public ObjectId Id;
    [BsonElement("id_device")]
    public ObjectId ID_Device;
    /// <summary>
    /// The driver's default DateTime serializer writes values as UTC, so a local DateTime is
    /// shifted on save and comes back with Kind Utc.
    /// </summary>
    [BsonElement("date")]
    public DateTime Date;
    [BsonElement("distance")]
    public double Distance;
    [BsonElement("distanceOutOfAllowedPeriod")]
    public double DistanceOutOfAllowedPeriod;
    [BsonElement("numberOfSpeedExceed")]
    public int NumberOfSpeedExceed;
    [BsonElement("numberOfRpmMovingExceed")]
    public int NumberOfRpmMovingExceed;
    [BsonElement("numberOfRpmStoppedExceed")]
    public int NumberOfRpmStoppedExceed;
    [BsonElement("numberOfSpeedRpmExceed")]
    public int NumberOfSpeedRpmExceed;
    [BsonElement("numberIdlingTimeAlerts")]
    public int NumberIdlingTimeAlerts;
    [BsonElement("totalTimeInSeconds")]
    public int TotalTimeInSeconds;
    [BsonElement("totalTimOnMovingInSeconds")]
    public int TotalTimOnMovingInSeconds;
    [BsonElement("totalTimeEngineOnInSeconds")]
    public int TotalTimeEngineOnInSeconds;
  }

  public class KeyData
  {
    /// <summary>
    /// These properties carry no BsonElement attribute, so their stored names follow the driver's
    /// class-map conventions rather than an explicit string.
    /// </summary>
    public int Type { get; set; }
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
  }

  public class DeviceMetricDashboardNew
  {
    [BsonElement("_id")]
    public ObjectId DeviceId;
    [BsonElement("date")]
    public KeyData Key;
    [BsonElement("distance")]
    public double Distance;
    [BsonElement("distanceOutOfAllowedPeriod")]
    public double DistanceOutOfAllowedPeriod;
    [BsonElement("numberOfSpeedExceed")]
    public int NumberOfSpeedExceed;
    [BsonElement("numberOfRpmMovingExceed")]
    public int NumberOfRpmMovingExceed;
    [BsonElement("numberOfRpmStoppedExceed")]
    public int NumberOfRpmStoppedExceed;
    [BsonElement("numberOfSpeedRpmExceed")]
    public int NumberOfSpeedRpmExceed;
    [BsonElement("numberIdlingTimeAlerts")]
    public int NumberIdlingTimeAlerts;
    [BsonElement("totalTimeInSeconds")]
    public int TotalTimeInSeconds;
    [BsonElement("totalTimOnMovingInSeconds")]
    public int TotalTimOnMovingInSeconds;
    [BsonElement("totalTimeEngineOnInSeconds")]
    public int TotalTimeEngineOnInSeconds;
  }
}
