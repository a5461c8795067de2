/*
 * Holds one logged device payload as a MongoDB document, keyed by a numeric device id, with
 * optional identifier fields and a UTC timestamp.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain
{
   public class DenoxLog
   {
      [BsonId]
      public ObjectId Id { get; set; }

      [BsonRequired]
      public long DeviceId { get; set; }

      /// <summary>
      /// This property is required yet nullable: the element must be present in the document, but
      /// its value may be null.
      /// </summary>
      [BsonRequired]
      public long? CommandId { get; set; }

      [BsonRequired]
      public string? DeviceModel { get; set; }

      [BsonRequired]
      public string? Iccid { get; set; }

      [BsonRequired]
      public string? Imei { get; set; }

      [BsonRequired]
      public string Data { get; set; } = null!;

      [BsonRequired]
      [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
      public DateTime DateTime { get; set; }
   }
}
