/*
 * Defines the MongoDB-mapped shape of a custom field declared for a vehicle type, with an optional
 * rule for computing its value from other fields. BsonRequired members must be present when a
 * document is deserialized. BsonIgnoreIfNull and BsonIgnoreIfDefault members are left out of the
 * stored document when they are null or false.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class VehicleCustomField
    {
        [BsonRequired]
        [Description("Nome do campo")]
        public string Name { get; set; }

        [BsonRequired]
        [Description("Rótulo exibido para o campo")]
        public string Label { get; set; }

        [BsonRequired]
        [Description("Tipo do campo")]
        public string Type { get; set; }

        [BsonRequired]
        [Description("Indica se o campo é obrigatório")]
        public bool IsRequired { get; set; }

        /// <summary>
        /// DefaultValue is typed object, so its stored BSON type follows whatever value is assigned
        /// to it.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Valor padrão do campo")]
        public object DefaultValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Descrição do campo")]
        public string Description { get; set; }

        [BsonIgnoreIfDefault]
        [Description("Indica se o campo é somente leitura")]
        public bool IsReadOnly { get; set; }

        [BsonIgnoreIfNull]
        [Description("Configuração de cálculo automático do campo")]
        public VehicleCustomFieldCalculation Calculation { get; set; }
    }

    public class VehicleCustomFieldCalculation
    {
        [BsonRequired]
        [Description("Tipo do cálculo")]
        public string Type { get; set; }

        [BsonRequired]
        [Description("Campos de origem do cálculo")]
        public List<string> SourceFields { get; set; }

        [BsonIgnoreIfNull]
        [Description("Divisor aplicado ao resultado do cálculo")]
        public decimal? OutputDivisor { get; set; }
    }
}
