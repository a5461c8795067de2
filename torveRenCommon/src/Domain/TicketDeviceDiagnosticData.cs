/*
 * Holds a device health snapshot for a ticket and renders it as an HTML list. ToString adds the
 * provider, the online percentage and the last position when they are set, then appends Failures.
 * Failures uses reflection to find each KeyValuePair<bool, DateTime> property whose Key is true
 * and labels it with that property's Description attribute and date. A new failure kind needs only
 * one more property of that type that carries a Description.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace _torveRen.Common.Domain
{
    public class TicketDeviceDiagnosticData
    {
        /// <summary>
        /// With nothing set and no failures the result is "&lt;ul&gt;&lt;/ul&gt;". For example,
        /// setting only TotalOnlinePositionPercentage to 87.5 gives one &lt;li&gt; that ends
        /// "(87.5%)". Items are joined with newlines.
        /// </summary>
        public override string ToString()
        {
            var details = new List<string>();

            if (!string.IsNullOrEmpty(ProviderName))
                details.Add("Provedor de telecomunicação (" + ProviderName + ")");

            if (TotalOnlinePositionPercentage.HasValue)
                details.Add($"Percentual de posições enviadas online ({TotalOnlinePositionPercentage.Value}%)");

            if (LastPositionTime.HasValue)
                details.Add($"Última posição registrada no sistema ({LastPositionTime.Value})");

            details.AddRange(Failures());

            return "<ul>" + string.Join("\n", details.Select(x => "<li>" + x + "</li>")) + "</ul>";
        }

        /// <summary>
        /// Scans every public property, and the pattern test skips any property that is not a
        /// bool/DateTime pair. A pair whose Key is false, the default, is left out.
        /// </summary>
        public List<string> Failures()
        {
            var failures = new List<string>();

            foreach (var prop in GetType().GetProperties())
            {
                var val = prop.GetValue(this);

                if (val is KeyValuePair<bool, DateTime> failure && failure.Key)
                    failures.Add($"{GetDescription(prop)} ({failure.Value})");
            }

            return failures;
        }

        /// <summary>
        /// Indexes [0], so a failure property without a Description attribute makes this throw
        /// IndexOutOfRangeException.
        /// </summary>
        string GetDescription(PropertyInfo property)
        {
            return ((DescriptionAttribute)property.GetCustomAttributes(typeof(DescriptionAttribute), false)[0])
                .Description;
        }

        [BsonIgnoreIfNull]
        public string ProviderName { get; set; }

        [BsonIgnoreIfNull]        
        public double? TotalOnlinePositionPercentage { get; set; }

        [BsonIgnoreIfNull]
        public DateTime? LastPositionTime { get; set; }

        [BsonIgnoreIfNull]
        [Description("Equipamento sem posicionar")]
        public KeyValuePair<bool, DateTime> PositionFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha na telemetria")]
        public KeyValuePair<bool, DateTime> TelemetryFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha na bateria do veículo")]
        public KeyValuePair<bool, DateTime> BatteryFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha no GPS")]
        public KeyValuePair<bool, DateTime> GpsFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha de Rpm")]
        public KeyValuePair<bool, DateTime> RpmFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha no sensor de temperatura")]
        public KeyValuePair<bool, DateTime> TemperatureSensorFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha no leitor de RFID")]
        public KeyValuePair<bool, DateTime> RfidReaderFailure { get; set; }

        [BsonIgnoreIfNull]
        [Description("Falha no bloqueio")]
        public KeyValuePair<bool, DateTime> BlockerFailure { get; set; }
    }
}
