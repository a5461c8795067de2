/*
 * Maps a per-user solution record to a MongoDB document. The creation time and the integer amounts
 * are stored, while the local time and money strings are computed on read and never written.
 */
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace _torveRen.Common.Domain;

public class DefaultSolution
{
   [BsonId]
   public ObjectId Id { get; set; }

   [BsonRequired]
   public ObjectId UserId { get; set; }

   [BsonRequired]
   [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
   public DateTime CreationTime { get; set; }

   /// <summary>
   /// Recomputed from the stored UTC value on every access, so setting CreationTime changes it
   /// immediately.
   /// </summary>
   [BsonIgnore]
   public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);

   [BsonIgnoreIfNull]
   public string? UserName { get; set; }

   [BsonIgnoreIfNull]
   public string? SolutionName { get; set; }

   [BsonRequired]
   public int Value { get; set; }

   /// <summary>
   /// Each formatted property passes its stored integer to Convert.ToMoney with the same flag.
   /// Because they are BsonIgnore, they are neither saved nor read back.
   /// </summary>
   [BsonIgnore]
   public string ValueFormatted => Utilities.Convert.ToMoney(Value, true);

   [BsonRequired]
   public int MonthlyValue { get; set; }

   [BsonIgnore]
   public string MonthlyValueFormatted => Utilities.Convert.ToMoney(MonthlyValue, true);

   [BsonRequired]
   public int LifeTimeValue { get; set; }

   [BsonRequired]
   public int ReinstallationValue { get; set; }

   [BsonIgnore]
   public string ReinstallationValueFormatted => Utilities.Convert.ToMoney(ReinstallationValue, true);

   [BsonRequired]
   public int UninstallValue { get; set; }

   [BsonIgnore]
   public string UninstallValueFormatted => Utilities.Convert.ToMoney(UninstallValue, true);

   [BsonRequired]
   public int MaintenanceValue { get; set; }

   [BsonIgnore]
   public string MaintenanceValueFormatted => Utilities.Convert.ToMoney(MaintenanceValue, true);
}
