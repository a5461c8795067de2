/*
 * Maps MongoDB documents of per-device metric totals into two shapes that share the same distance,
 * exceed-count and seconds fields. DeviceMetricUnit binds _id directly to the device ObjectId.
 * DeviceMetricDashboard keys _id on a KeyData composite of type, year, month and day, and keeps
 * the device in a separate id_device element. Each public field is bound by its BsonElement
 * string, so the string decides which stored field fills the member. Renaming a C# field is
 * harmless, but changing a string is not.
 */
using _torveRen.Common;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Data.Proxies.Device
{
  public class DeviceMetricUnit
  {
    [BsonElement("_id")]
    public ObjectId DeviceId;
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

  public class DeviceMetricDashboard
  {
    /// <summary>
    /// Since _id here is the KeyData composite, the device cannot be taken from _id and is read
    /// from id_device instead.
    /// </summary>
    [BsonElement("_id")]
    public KeyData Key;
    [BsonElement("id_device")]
    public ObjectId ID_Device;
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
