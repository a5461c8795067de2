using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Define propriedades do dispositivo do telemetria
    /// </summary>
    public class DeviceMetricTelemetry : DeviceMetricTelemetryData
    {
        /// <summary>
        /// Maps to the document _id. The ObjectId also carries its creation timestamp, which
        /// LocalCreationTime reads.
        /// </summary>
        [BsonId]
        public ObjectId Id { get; set; }

        /// <summary>
        /// Stored element names, for queries and projections written by name.
        /// </summary>
        public static class Fields
        {
            public const string DeviceId = nameof(DeviceMetricTelemetry.DeviceId), AreaId = nameof(DeviceMetricTelemetry.AreaId),
                AreaName = nameof(DeviceMetricTelemetry.AreaName), DateTime = nameof(DeviceMetricTelemetry.DateTime),
                SpeedWorking = nameof(DeviceMetricTelemetry.SpeedWorking), RpmWorking = nameof(DeviceMetricTelemetry.RpmWorking),
                Odometer = nameof(DeviceMetricTelemetry.Odometer), FuelConsumption = nameof(DeviceMetricTelemetry.FuelConsumption),
                HourmeterEngine = nameof(DeviceMetricTelemetry.HourmeterEngine), HourmeterWorked = nameof(DeviceMetricTelemetry.HourmeterWorked),
                HourmeterEngineMoving = nameof(DeviceMetricTelemetry.HourmeterEngineMoving),
                HourmeterEngineStopped = nameof(DeviceMetricTelemetry.HourmeterEngineStopped),
                WeightTotal = nameof(DeviceMetricTelemetry.WeightTotal), SprayTotal = nameof(DeviceMetricTelemetry.SprayTotal),
                TotalArea = nameof(DeviceMetricTelemetry.TotalArea), Parameters = nameof(DeviceMetricTelemetry.Parameters);
        }


        /// <summary>
        /// Data em letra local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalCreationTime
        {
            // Computed on each read and ignored by BSON, so it is never stored and never goes out
            // of sync with Id.
            get
            {
                // Uses the timestamp embedded in the ObjectId, which has whole-second precision
                // and is UTC. This is when the Id was generated, not the measured DateTime.
                // Example: an Id generated at 12:00:05 UTC gives that instant in local time, even
                // if DateTime holds an earlier period.
                return DateTimeUtil.ToLocal(Id.CreationTime);
            }
        }
    }

    /// <summary>
    /// Define propriedades dos dados de telemetria
    /// </summary>
    public class DeviceMetricTelemetryData
    {
        /// <summary>
        /// ID DEVICE | CHAVE PRIMARIA
        /// </summary>
        [Description("ID DEVICE | CHAVE PRIMARIA")]
        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// ID MOTORISTA | CHAVE PRIMARIA
        /// </summary>
        [Description("ID MOTORISTA | CHAVE PRIMARIA")]
        [BsonIgnoreIfNull]
        public ObjectId? DriverId { get; set; }

        /// <summary>
        /// ID AREA ATUAL | CHAVE PRIMARIA
        /// </summary>
        [Description("CHAVE PRIMARIA")]
        [BsonIgnoreIfNull]
        public ObjectId? AreaId { get; set; }

        /// <summary>
        /// Nome da Área
        /// </summary>
        [Description("NOME DA ÁREA")]
        [BsonIgnoreIfNull]
        public string AreaName { get; set; }

        /// <summary>
        /// DataTime | DATA/HORA
        /// </summary>
        [BsonRequired]
        [JsonIgnore]
        [Description("CHAVE PRIMARIA")]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Data em letra local
        /// </summary>
        [BsonIgnore]
        public DateTime LocalDateTime
        {
            // Read-only projection; setting DateTime is the only way to change it.
            get
            {
                // DateTime is stored with Kind Utc, so this converts the stored UTC instant for
                // display. The conversion is not persisted, and DateTime itself is excluded from
                // JSON by JsonIgnore, so JSON output may carry only this local value.
                return DateTimeUtil.ToLocal(DateTime);
            }
        }

        /// <summary>
        /// Weather | DADO METEREOLOGICO
        /// </summary>
        [Description("TEMPO | METEREOLOGIA")]
        [BsonIgnoreIfNull]
        public DeviceMetricTelemetryWeather Weather { get; set; }

        [BsonIgnoreIfNull]
        public double? Altitude { get; set; }

        /// <summary>
        /// MaxSpeed | MAX OBTIDA
        /// </summary>
        [Description("MAX VELOCIDADE | KM/H")]
        [BsonIgnoreIfNull]
        public double? MaxSpeed { get; set; }

        /// <summary>
        /// SpeedWorking | MEDIA DE VELOCIDADE LIGADO
        /// </summary>
        [Description("MEDIA VELOCIDADE | KM/H")]
        [BsonIgnoreIfNull]
        public double? SpeedWorking { get; set; }

        /// <summary>
        /// MaxRpm | MAX DE RPM
        /// </summary>
        [Description("MAX RPM | RPM")]
        [BsonIgnoreIfNull]
        public double? MaxRpm { get; set; }

        /// <summary>
        /// RpmWorking  | MEDIA DE RPM LIGADO
        /// </summary>
        [Description("MEDIA RPM | RPM")]
        [BsonIgnoreIfNull]
        public double? RpmWorking { get; set; }

        /// <summary>
        /// Odometer | TOTAL
        /// </summary>
        [Description("TOTAL ODOMETRO | KM")]
        [BsonIgnoreIfNull]
        public double? Odometer { get; set; }

        /// <summary>
        /// FuelConsumption | TOTAL
        /// </summary>
        [Description("TOTAL CONSUMPTION | LITROS")]
        [BsonIgnoreIfNull]
        public double? FuelConsumption { get; set; }

        /// <summary>
        /// HourmeterEngine | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO MOTOR / LIGADO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterEngine { get; set; }

        /// <summary>
        /// HourmeterWorked | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO TRABALHADO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterWorked { get; set; }

        /// <summary>
        /// HourmeterEngineMoving | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO TRABALHANDO, MANOBRANDO E DESLOCANDO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterEngineMoving { get; set; }

        /// <summary>
        /// HourmeterEngineStopped | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO PARADO LIGADO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterEngineStopped { get; set; }

        /// <summary>
        /// HourmeterStoppedOff | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO PARADO DESLIGADO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterStoppedOff { get; set; }

        /// <summary>
        /// HourmeterManeuver | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO MANOBRA | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterManeuver { get; set; }

        /// <summary>
        /// HourmeterDisplacement | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO DESLOCAMENTO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterDisplacement { get; set; }

        /// <summary>
        /// HourmeterDisplacementInArea | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO DESLOCAMENTO DENTRO DE ÁREA | MINUTOS")]
        [BsonIgnore]
        public double? HourmeterDisplacementInArea { get; set; }

        /// <summary>
        /// HourmeterDisplacementOutArea | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO DESLOCAMENTO DENTRO FORA DE ÁREA | MINUTOS")]
        [BsonIgnore]
        public double? HourmeterDisplacementOutArea { get; set; }

        /// <summary>
        /// HourmeterSyrupSupply | TOTAL
        /// </summary>
        [Description("TOTAL TEMPO ABASTECIMENTO | MINUTOS")]
        [BsonIgnoreIfNull]
        public double? HourmeterSyrupSupply { get; set; }

        /// <summary>
        /// WeightTotal | TOTAL
        /// </summary>
        [Description("TOTAL COLHIDO | KILOGRAMAS")]
        [BsonIgnoreIfNull]
        public double? WeightTotal { get; set; }

        /// <summary>
        /// SprayTotal | TOTAL
        /// </summary>
        [Description("VOLUME APLICADO | LITROS")]
        [BsonIgnoreIfNull]
        public double? SprayTotal { get; set; }

        /// <summary>
        /// TotalArea | TOTAL
        /// </summary>
        [Description("AREA TOTAL | HECTARE")]
        [BsonIgnoreIfNull]
        public double? TotalArea { get; set; }

        /// <summary>
        /// SeedAverage | MEDIA
        /// </summary>
        [Description("MEDIA SEMENTES | HECTARE")]
        [BsonIgnoreIfNull]
        public double? SeedAverage { get; set; }

        /// <summary>
        /// EngineTemperature | MEDIA
        /// </summary>
        [BsonIgnoreIfNull]
        public double? EngineTemperature { get; set; }

        /// <summary>
        /// HourmeterMotorBrake | TOTAL
        /// </summary>
        [BsonIgnoreIfNull]
        public double? HourmeterMotorBrake { get; set; }

        /// <summary>
        /// TotalAccelerationExceed
        /// </summary>
        [BsonIgnoreIfNull]
        public int? TotalAccelerationExceed { get; set; }

        /// <summary>
        /// TotalDecelerationExceed | TOTAL
        /// </summary>
        [BsonIgnoreIfNull]
        public int? TotalDecelerationExceed { get; set; }

        /// <summary>
        /// TotalCurveExceed | TOTAL
        /// </summary>
        [BsonIgnoreIfNull]
        public int? TotalCurveExceed { get; set; }

        /// <summary>
        /// Parameters | PARAMETROS
        /// </summary>
        [BsonIgnoreIfNull]
        public List<DeviceMetricTelemetryParameter> Parameters { get; set; }
    }
}
