/*
 * Describes one entry of a tyre's History list: the device id and name, the position and axle, the
 * value, start and end readings, and the period's dates. The BsonIgnore members derive display
 * text and wear figures from these stored fields, and PositionName calls AxleName for side
 * positions. Unlike in Tyre, the name getters here return empty only for NONE and throw on any
 * other unlisted value, and the dates are not tagged as UTC.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class TyreHistory
    {
        [BsonIgnoreIfNull]
        public ObjectId HistoryId { get; set; }

        [BsonIgnoreIfNull]
        public ObjectId? DeviceId { get; set; }
        [BsonIgnoreIfNull]
        public string? DeviceName { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumTyrePosition Position { get; set; }

        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public EnumTyreAxle Axle { get; set; }

        [BsonIgnoreIfNull]
        [Description("The tyre value")]
        public int? Value { get; set; } = null;

        [BsonIgnoreIfNull]
        public double? StartKm { get; set; }

        [BsonIgnoreIfNull]
        public double? EndKm { get; set; }

        [BsonIgnoreIfNull]
        public double? StartGroove { get; set; }

        [BsonIgnoreIfNull]
        public double? EndGroove { get; set; }

        [BsonIgnoreIfNull] public bool IsReclain { get; set; } = false;
        [BsonIgnoreIfNull] public EnumTyreType? Type { get; set; } = null;

        [BsonIgnoreIfNull]
        public string? Observation { get; set; }

        /// <summary>
        /// StartDate and EndDate lack BsonIgnoreIfNull, so a null is written as an explicit BSON
        /// null. Values come back with Kind Unspecified, unlike Tyre's UTC-tagged dates.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime? StartDate { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Throws when Position is outside the listed members. For side positions AxleName is
        /// evaluated too, so an unlisted Axle throws from there even when Position is valid.
        /// </summary>
        [BsonIgnore]
        public string PositionName
        {
            get
            {
                switch (Position)
                {
                    case EnumTyrePosition.NONE:
                        return string.Empty;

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
                        throw new Exception("EnumTyrePosition not found: " + Position.ToString());
                }
            }
        }

        [BsonIgnore]
        public string AxleName
        {
            get
            {
                switch (Axle)
                {
                    case EnumTyreAxle.NONE:
                        return string.Empty;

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
                        throw new Exception("EnumTyreAxle not found: " + Axle.ToString());
                }
            }
        }

        /// <summary>
        /// Distance covered in the period, or 0 when either reading is missing; for example StartKm
        /// 12000 and EndKm 45500 give 33500.
        /// </summary>
        [BsonIgnore]
        public double TotalKm
        {
            get
            {
                if (StartKm == null || EndKm == null)
                {
                    return 0;
                }

                return EndKm.Value - StartKm.Value;
            }
        }

        /// <summary>
        /// Subtracts End from Start, the reverse of TotalKm, so the result is positive when the
        /// groove reading drops. For example StartGroove 16 and EndGroove 4.5 give 11.5, and a
        /// missing reading gives 0.
        /// </summary>
        [BsonIgnore]
        public double TotalGroove
        {
            get
            {
                if (StartGroove == null || EndGroove == null)
                {
                    return 0;
                }

                return StartGroove.Value - EndGroove.Value;
            }
        }
    }
}
