/*
 * Describes a sellable product with its code, name, integer Value in hundredths, Ncm, type and
 * optional features, plus display strings for price, type and options. The formatted properties
 * are computed on each read and are never stored.
 */
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace _torveRen.Common.Domain
{
    public class ProductItem
    {
        [BsonId]
        public ObjectId Id { get; set; }
        [BsonRequired]
        public int Code { get; set; }
        [BsonRequired]
        public string Name { get; set; }
        [BsonRequired]
        public int Value { get; set; }
        /// <summary>
        /// Casts to decimal before dividing so the cents are kept, formats with the pt-BR currency
        /// pattern, then lowercases the result and strips the currency symbol. Example: Value
        /// 123456 becomes 1234.56, is formatted as R$ 1.234,56, and comes back as 1.234,56.
        /// </summary>
        [BsonIgnore]
        public string ValueFormatted => ((decimal)Value / 100).ToString("C", CultureInfo.GetCultureInfo("pt-BR").NumberFormat).ToLower().Replace("r$", string.Empty).Trim();
        [BsonRequired]
        public string Ncm { get; set; }
        [BsonIgnoreIfNull]
        public bool AlwaysSell { get; set; }
        [BsonIgnoreIfNull]
        public bool IsImmobilized { get; set; }
        [BsonIgnoreIfNull]
        public EnumProductType? Type { get; set; }
        /// <summary>
        /// A null type and any type not listed both give "-".
        /// </summary>
        [BsonIgnore]
        public string TypeFormatted => Type == null ? "-" : Type switch
        {
            EnumProductType.MAIN => "Equipamento principal",
            EnumProductType.OTHER => "Outro",
            EnumProductType.RFID_CARD => "Cartão RFID",
            EnumProductType.RFID_READER => "Leitor RFID",
            EnumProductType.WIRING => "Chicote",
            EnumProductType.CAMERA => "Câmera",
            EnumProductType.RELAY => "Relê",
            EnumProductType.TEMPERATURE_SENSOR => "Sensor de Temperatura",
            EnumProductType.GENERIC_SENSOR => "Sensor Genérico",
            EnumProductType.SIMCARD => "SimCard",
            _ => "-",
        };

        /// <summary>
        /// Each option is stored by its enum name as a string, so renaming an enum member breaks
        /// reading existing documents.
        /// </summary>
        [BsonIgnoreIfNull]
        [BsonRepresentation(BsonType.String)]
        public List<EnumProductOptional> Optional { get; set; }
        /// <summary>
        /// Maps each option, in order and with duplicates kept, to its ToInt value and label; a
        /// null or empty list gives an empty result. Any option without a case throws, so a new
        /// enum member needs a case here and in OptionalFormatted.
        /// </summary>
        [BsonIgnore]
        public List<KeyValuePair<int, string>> OptionalListFormatted
        {
            get
            {
                List<KeyValuePair<int, string>> listKeyValuePair = new();
                if (Optional != null && Optional.Count > 0)
                {
                    foreach (var item in Optional)
                    {
                        switch (item)
                        {
                            case EnumProductOptional.LORA:
                                listKeyValuePair.Add(new KeyValuePair<int, string>(EnumProductOptional.LORA.ToInt(), "LoRa"));
                                break;
                            case EnumProductOptional.RAIN_SENSOR:
                                listKeyValuePair.Add(new KeyValuePair<int, string>(EnumProductOptional.RAIN_SENSOR.ToInt(), "Sensor de Chuva"));
                                break;
                            default:
                                throw new Exception($"Value not found: {item}");
                        }
                    }
                }

                return listKeyValuePair;
            }
        }
        /// <summary>
        /// Joins the same labels with a comma and a space; for example LORA then RAIN_SENSOR gives
        /// "LoRa, Sensor de Chuva". A null or empty list gives an empty string, and any option not
        /// listed throws.
        /// </summary>
        [BsonIgnore]
        public string OptionalFormatted
        {
            get
            {
                List<string> listOptional = new();
                if (Optional != null && Optional.Count > 0)
                {
                    foreach (var item in Optional)
                    {
                        switch (item)
                        {
                            case EnumProductOptional.LORA:
                                listOptional.Add("LoRa");
                                break;
                            case EnumProductOptional.RAIN_SENSOR:
                                listOptional.Add("Sensor de Chuva");
                                break;
                            default:
                                throw new Exception($"Value not found: {item}");
                        }
                    }
                }

                return string.Join(", ", listOptional);
            }
        }
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Converts the UTC CreationTime with one fixed time zone on every read.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime => CreationTime.ToLocal(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
    }
    /// <summary>
    /// Adds a quantity and a legacy flag to the product; these carry no BSON attributes, so the
    /// default mapping applies to them.
    /// </summary>
    public class ProductItemExtension : ProductItem
    {
        public int Quantity { get; set; }
        public bool IsLegacy { get; set; }
    }
}
