/*
 * Records one GPS position for a user's device as a MongoDB document. It links the user, device
 * and GPS record by ObjectId and carries a UTC creation time.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class Delivery
{
   [BsonId]
   public ObjectId Id { get; set; }

   [BsonRequired]
   public ObjectId UserId { get; set; }

   [BsonRequired]
   public ObjectId DeviceId { get; set; }

   [BsonRequired]
   public ObjectId DeviceGpsId { get; set; }

   [BsonRequired]
   public double Latitude { get; set; }

   [BsonRequired]
   public double Longitude { get; set; }

   [BsonRequired]
   [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
   public DateTime CreationTime { get; set; }

   /// <summary>
   /// Derived from the UTC value on each read and not persisted.
   /// </summary>
   [BsonIgnore]
   public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
}
