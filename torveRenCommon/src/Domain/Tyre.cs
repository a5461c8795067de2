/*
 * Holds one tyre's MongoDB document: its ids, brand and device links, axle position, status, km
 * and groove readings, dates and an embedded TyreHistory list. Members marked BsonIgnore are not
 * saved. They are computed on each read from the stored fields and give Portuguese display text.
 * PositionName builds on AxleName, while StatusFormatted, TypeName, ValueFormatted and
 * StartDateLocal each format a single field.
 */
#nullable enable

using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using System.Text.Json.Serialization;
using _torveRen.Common.NewtonsoftConverter;
using _torveRen.Common.Utilities;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class Tyre
    {
        /// <summary>
        /// Document key; the JsonConverter attribute sends JSON serialization of this ObjectId
        /// through ObjectIdConverter, as on UserId and BrandId.
        /// </summary>
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// BsonRequired makes deserialization fail when a stored document lacks this element; the
        /// same holds for BrandId, Position and History.
        /// </summary>
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId UserId { get; set; }

        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId BrandId { get; set; }

        [BsonIgnoreIfNull]
        public string? BrandName { get; set; }

        [BsonIgnoreIfNull]
        public string? Model { get; set; }

        [BsonIgnoreIfNull]
        public string? Number { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? DeviceId { get; set; }

        [BsonIgnoreIfNull]
        public string? DeviceName { get; set; }

        /// <summary>
        /// Stored as the enum member name rather than its number, so renaming a member leaves
        /// existing documents with the old name unreadable; Axle and Status are stored the same
        /// way.
        /// </summary>
        [BsonRequired]
        [BsonRepresentation(BsonType.String)]
        public EnumTyrePosition Position { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumTyreAxle Axle { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumTyreStatus Status { get; set; }

        [BsonIgnoreIfNull]
        public string? Observation { get; set; }

        /// <summary>
        /// Maps Status to Portuguese display text and throws for any value outside the three
        /// listed, including an undefined numeric value cast to the enum.
        /// </summary>
        [BsonIgnore]
        public string StatusFormatted
        {
            get
            {
                switch (Status)
                {
                    case EnumTyreStatus.STOCK:
                        return "Estoque";
                    case EnumTyreStatus.GARBAGE:
                        return "Descartado";
                    case EnumTyreStatus.IN_USE:
                        return "Em uso";
                    default:
                        throw new Exception($"EnumTyreStatus value '{Status}' not found");
                }
            }
        }

        /// <summary>
        /// IsReclain is read by TypeName only when Type is null.
        /// </summary>
        [BsonIgnoreIfNull] public bool IsReclain { get; set; } = false;
        [BsonIgnoreIfNull] public EnumTyreType? Type { get; set; } = null;
        [BsonIgnoreIfNull] public int? ReclainTimes { get; set; } = null;

        [BsonIgnoreIfNull]
        [Description("The tyre value")]
        public int? Value { get; set; } = null;

        /// <summary>
        /// Empty when Value is null. Otherwise the ToMoney text is lowercased first, so the Replace
        /// removes the prefix whether it was written "R$" or "r$"; every other letter also ends up
        /// lowercase.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted
        {
            get
            {
                if (!Value.HasValue)
                {
                    return string.Empty;
                }

                return Common.Utilities.Convert.ToMoney(Value.Value, false).ToLower().Replace("r$", string.Empty);
            }
        }

        /// <summary>
        /// Uses the description of Type when Type is set; only a null Type falls back to "Novo" or
        /// "Recapado", chosen by IsReclain.
        /// </summary>
        [BsonIgnore]
        public string TypeName
        {
            get
            {
                if (Type is null)
                {
                    if (!IsReclain)
                    {
                        return "Novo";
                    }
                    else
                    {
                        return "Recapado";
                    }
                }
                return Type!.GetDescription()!;
            }
        }

        [BsonIgnoreIfNull]
        [Description("In Km")]
        public double? StartKm { get; set; }

        [BsonIgnoreIfNull]
        [Description("In Km")]
        public double? EndKm { get; set; }

        [BsonIgnoreIfNull]
        [Description("In millimeters")]
        public double? StartGroove { get; set; }

        [BsonIgnoreIfNull]
        [Description("In millimeters")]
        public double? EndGroove { get; set; }

        /// <summary>
        /// IsCurrent depends only on StartDate and IsOpen only on EndDate, so a tyre with neither
        /// date is open but not current, and one with both is current but not open.
        /// </summary>
        [BsonIgnore]
        public bool IsCurrent
        {
            get
            {
                return StartDate is not null;
            }
        }

        [BsonIgnore]
        public bool IsOpen
        {
            get
            {
                return EndDate is null;
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// SpecifyKind relabels the value as UTC without shifting it, so a StartDate assigned in
        /// code with Local or Unspecified kind is still converted as UTC; the text follows the
        /// current culture's short date pattern.
        /// </summary>
        [BsonIgnore]
        public string StartDateLocal
        {
            get
            {

                if (StartDate == null) return "";

                return DateTimeUtil.ToLocal(DateTime.SpecifyKind(StartDate.Value, DateTimeKind.Utc), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME).ToShortDateString();
            }
        }

        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? EndDate { get; set; }

        [BsonRequired]
        public List<TyreHistory> History { get; set; }

        /// <summary>
        /// Combines AxleName with the side: Axle SECOND and Position LEFT_EXTERNAL give "2º Eixo -
        /// Esquerdo Externo". STEP ignores the axle, and any other value, NONE included, yields an
        /// empty string instead of throwing as TyreHistory does.
        /// </summary>
        [BsonIgnore]
        public string PositionName
        {
            get
            {

                switch (Position)
                {
                    case EnumTyrePosition.LEFT:
                        return $"{AxleName} Eixo - Esquerdo";

                    case EnumTyrePosition.LEFT_EXTERNAL:
                        return $"{AxleName} Eixo - Esquerdo Externo";

                    case EnumTyrePosition.LEFT_INTERNAL:
                        return $"{AxleName} Eixo - Esquerdo Interno";

                    case EnumTyrePosition.RIGHT:
                        return $"{AxleName} Eixo - Direito";

                    case EnumTyrePosition.RIGHT_EXTERNAL:
                        return $"{AxleName} Eixo - Direito Externo";


                    case EnumTyrePosition.RIGHT_INTERNAL:
                        return $"{AxleName} Eixo - Direito Interno";

                    case EnumTyrePosition.STEP:
                        return "Step";

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// An unlisted axle gives an empty string, so PositionName then begins with a space, as in
        /// " Eixo - Direito".
        /// </summary>
        [BsonIgnore]
        public string AxleName
        {
            get
            {
                switch (Axle)
                {
                    case EnumTyreAxle.FIRST:
                        return "1º";

                    case EnumTyreAxle.SECOND:
                        return "2º";

                    case EnumTyreAxle.THIRD:
                        return "3º";

                    case EnumTyreAxle.FOURTH:
                        return "4º";

                    case EnumTyreAxle.FIFTH:
                        return "5º";

                    case EnumTyreAxle.SIXTH:
                        return "6º";

                    case EnumTyreAxle.SEVENTH:
                        return "7º";

                    case EnumTyreAxle.EIGHTH:
                        return "8º";

                    case EnumTyreAxle.NINTH:
                        return "9º";

                    default:
                        return string.Empty;
                }
            }
        }

        [BsonIgnoreIfNull]
        public string? Marking { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId DiscardResonId { get; set; }

        [BsonIgnoreIfNull]
        public string? DiscardReasonName { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUserID { get; set; }

        [BsonIgnoreIfNull]
        public string? UpdateUserName { get; set; }
    }
}
