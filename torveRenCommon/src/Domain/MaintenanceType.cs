/*
 * Maps a user-owned maintenance type to MongoDB. Quantity and Value are kept as ints and, for
 * display, are passed through Utils.IntToDouble and shown as fixed two-decimal, invariant-culture
 * strings.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.Globalization;
using _torveRen.Common.Utilities;

namespace _torveRen.Common.Domain;

public class MaintenanceType
{
    [BsonId] public ObjectId Id { get; set; }

    [BsonRequired] public ObjectId UserId { get; set; }

    [BsonRequired] public string Name { get; set; }

    [BsonIgnoreIfNull] public int Quantity { get; set; } = default(int);
    
    [BsonIgnore] public string QuantityFormatted => Utils.IntToDouble(Quantity).ToString("F", CultureInfo.InvariantCulture);


    [BsonIgnoreIfNull] public int Value { get; set; } = default(int);
    
    [BsonIgnore] public string ValueFormatted => Utils.IntToDouble(Value).ToString("F", CultureInfo.InvariantCulture);

    /// <summary>
    /// The part after Name for each number is added only when that number is nonzero. With both
    /// zero, the result is Name followed by two spaces.
    /// </summary>
    [BsonIgnore] public string NameFormatted => $"{Name} {(Quantity != 0 ? " | Quantidade: " + QuantityFormatted : "")} {(Value != 0 ? " | Valor: R$ " + ValueFormatted : "")}";
}
