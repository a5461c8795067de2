/*
 * Stores one alert's limits for MongoDB. MaxValue and IsCabinAlertEnabled must be present when
 * read. MinValue and Timer are nullable and dropped from the document when null.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class MaxAndMinAlertsValue
    {
        [BsonRequired]
        [Description("Valor máximo para o alerta")]
        public int MaxValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Valor mínimo para o alerta")]
        public int? MinValue { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tempo para gerar alerta")]
        public int? Timer { get; set; }

        [BsonRequired]
        [Description("Alerta de cabine habilitado para o alerta")]
        public bool IsCabinAlertEnabled { get; set; }
    }
}
