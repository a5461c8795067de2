/*
 * Models a branch owned by a user, stored in MongoDB and written to JSON with ObjectIdConverter
 * for its ids. Besides address, tax and limit fields, it exposes computed views that are not
 * stored: a display name, a short code built from OnlyNumbers applied to Document, a joined
 * address and three limit values formatted with pt-BR number rules.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.NewtonsoftConverter;
using Newtonsoft.Json;
using _torveRen.Common.Text;

namespace _torveRen.Common.Domain;

public class Branch
{

    [BsonId, JsonConverter(typeof(ObjectIdConverter))] public ObjectId ID { get; set; }
    [BsonIgnore] public string? ID_String => ID.ToString();
    [BsonRequired, JsonConverter(typeof(ObjectIdConverter))] public ObjectId ID_User { get; set; }
    [BsonRequired] public string Name { get; set; } = null!;
    /// <summary>
    /// Shows Name followed by Document in parentheses, e.g. Name "Centro" and Document "123" give
    /// "Centro (123)".
    /// </summary>
    [BsonIgnore] public string NameFormatted => $"{Name} ({this.Document})";

    [BsonRequired] public string Document { get; set; } = null!;

    [BsonIgnoreIfNull] public string? Cfop { get; set; }

    [BsonIgnoreIfNull] public TaxSetting? TaxSetting { get; set; }

    [BsonIgnoreIfNull] public bool IsInactive { get; set; }

    [BsonIgnore]
    public string Code
    {
        get
        {
            var onlyDocument = this.Document.OnlyNumbers();
            // The choice depends on the length of the OnlyNumbers result. With 11 characters the
            // first four are returned. With 14, six characters from index 8 are taken and a hyphen
            // is inserted after the fourth, so "12345678000195" gives "000195" and then "0001-95".
            // Any other length, including empty, falls back to "0001".
            switch (onlyDocument.Length)
            {
                case 11:
                    return onlyDocument.Substring(0, 4);
                case 14:
                    return onlyDocument.Substring(8, 6).Insert(4, "-");
                default:
                    return "0001";
            }
        }
    }

    [BsonIgnoreIfNull] public string? Document2 { get; set; }

    [BsonIgnoreIfNull] public string? Email { get; set; }
    
    [BsonRequired] public string Description { get; set; } = null!;

    [BsonIgnoreIfNull] public string? Landline { get; set; }

    [BsonIgnoreIfNull] public string? Postcode { get; set; }

    [BsonIgnoreIfNull] public string? Street { get; set; }

    [BsonIgnoreIfNull] public string? County { get; set; }

    [BsonRequired] public string City { get; set; } = null!;

    [BsonIgnoreIfNull] public string? State { get; set; }

    [BsonIgnoreIfNull] public string? Country { get; set; }

    [BsonIgnoreIfNull] public bool Deleted { get; set; }

    [BsonIgnore]
    public string? FullAddress
    {
        get
        {
            // Collects Street, County, City, State and Postcode in that order, skipping null or
            // empty parts. For example, Street "Rua A", City "Lima" and Postcode "100" give "Rua
            // A, Lima, 100". With none set, the result is an empty string, not null.
            var list = new List<string>();
            if (!string.IsNullOrEmpty(Street))
                list.Add(Street);
            if (!string.IsNullOrEmpty(County))
                list.Add(County);
            if (!string.IsNullOrEmpty(City))
                list.Add(City);
            if (!string.IsNullOrEmpty(State))
                list.Add(State);
            if (!string.IsNullOrEmpty(Postcode))
                list.Add(Postcode);
            return string.Join(", ", list);
        }
    }

    /// <summary>
    /// Limit values are held as integers in hundredths; the Formatted properties below divide them
    /// by 100.
    /// </summary>
    [BsonIgnoreIfNull] public int AllowedDailyValueMorning { get; set; }
    
    [BsonIgnoreIfNull] public int AllowedDailyValueEvening { get; set; }
    
    [BsonIgnoreIfNull] public int AllowedDailyValueNight { get; set; }

    /// <summary>
    /// Formats with the pt-BR currency pattern and then removes only "R$", so 123456 becomes
    /// 1.234,56 with a dot for thousands and a comma for decimals. Any spacing the pattern puts
    /// beside the symbol is not trimmed.
    /// </summary>
    [BsonIgnore]
    public string AllowedDailyValueMorningFormatted =>
        ((decimal)AllowedDailyValueMorning / 100).ToString("C",
            System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty);
    
    [BsonIgnore]
    public string AllowedDailyValueEveningFormatted =>
        ((decimal)AllowedDailyValueEvening / 100).ToString("C",
            System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty);
    
    [BsonIgnore]
    public string AllowedDailyValueNightFormatted =>
        ((decimal)AllowedDailyValueNight / 100).ToString("C",
            System.Globalization.CultureInfo.GetCultureInfo("pt-BR").NumberFormat).Replace("R$", string.Empty);

    [BsonRequired]
    [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
    public DateTime CreationTime { get; set; }

}
