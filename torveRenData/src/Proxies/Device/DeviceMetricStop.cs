/*
 * Binds a document whose _id is a device ObjectId to the DeviceStop list stored under stops.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
  public class DeviceMetricStop
  {
    [BsonElement("_id")]
    public ObjectId DeviceId;
    [BsonElement("stops")]
    public List<DeviceStop> Stops;
  }
}
