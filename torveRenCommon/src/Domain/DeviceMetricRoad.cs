using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Resumo das vias percorridas pelo dispositivo
    /// </summary>
    public class DeviceMetricRoadsSummary
    {
        /// <summary>
        /// ID DEVICE | CHAVE PRIMARIA
        /// </summary>
        [BsonRequired]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Resumo por tipo de via
        /// </summary>
        [BsonIgnoreIfNull]
        public List<DeviceMetricRoad> RoadsSummary { get; set; }


        /// <summary>
        /// DATA | DATA HORA
        /// </summary>
        [BsonRequired]
        [BsonDateTimeOptions(Kind = DateTimeKind.Unspecified)]
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// Resumo por tipo de rua
    /// </summary>
    public class DeviceMetricRoad
    {
        /// <summary>
        /// Tipo da Via
        /// </summary>
        [Description("Tipo da Via")]
        [BsonIgnoreIfNull]
        public EnumRoadType RoadType { get; set; }

        /// <summary>
        /// Velocidade da via configurada manualmente
        /// </summary>
        [Description("Configuração manual da velocidade da via")]
        [BsonIgnoreIfNull]
        public int? MaxSpeedConfigured { get; set; }


        /// <summary>
        /// Distancia percorrida em KM
        /// </summary>
        [Description("Distancia Percorrida | KM")]
        [BsonIgnoreIfNull]
        public float Distance { get; set; }

        /// <summary>
        /// Velocidade média atingida
        /// </summary>
        [Description("Velocidade média atingida")]
        [BsonIgnoreIfNull]
        public float AverageSpeed { get; set; }

        /// <summary>
        /// Velocidade média em excesso de velocidade
        /// </summary>
        [Description("Velocidade média em velocidade máxima excedid")]
        [BsonIgnoreIfNull]
        public float AverageSpeedExceeded { get; set; }

        /// <summary>
        /// Velocidade máxima atingida
        /// </summary>
        [Description("Velocidade máxima atingida")]
        [BsonIgnoreIfNull]
        public float MaximumSpeedReached { get; set; }

        /// <summary>
        /// Tempo de duração
        /// </summary>
        [Description("Tempo de duração")]
        [BsonIgnoreIfNull]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Tempo de duração em execesso de velocidade da via
        /// </summary>
        [Description("Tempo em excesso de velocidade")]
        [BsonIgnoreIfNull]
        public TimeSpan DurationWithSpeedExceeded { get; set; }

        /// <summary>
        /// Distancia percorrida em velocidade excedida em KM
        /// </summary>
        [Description("Distancia Percorrida em velocidade excedida| KM")]
        [BsonIgnoreIfNull]
        public float DistanceWithSpeedExceeded { get; set; }


        /// <summary>
        /// Informações da velocidade e via
        /// </summary>
        [Description("Informações da velocidade e via")]
        [BsonIgnoreIfNull]
        public List<DeviceMetricRoadEventInfo> Events { get; set; }

    }

    /// <summary>
    /// Evento de velocidade na via
    /// </summary>
    public class DeviceMetricRoadEventInfo
    {
        /// <summary>
        /// Velocidade máxima na via
        /// </summary>
        [Description("Velocidade máxima permitida baseado na configuração")]
        [BsonIgnoreIfNull]
        public int? MaximumSpeedAllowed { get; set; }

        /// <summary>
        /// Velocidade máxima atingida
        /// </summary>
        [Description("Velocidade máxima atingida")]
        [BsonIgnoreIfNull]
        public int MaximumSpeedReached { get; set; }

        /// <summary>
        /// Velocidade média excedida
        /// </summary>
        [Description("Velocidade média em velocidade máxima excedid")]
        [BsonIgnoreIfNull]
        public float AverageSpeedExceeded { get; set; }

        /// <summary>
        /// Distancia percorrida em KM
        /// </summary>
        [Description("Distancia Percorrida | KM")]
        [BsonIgnoreIfNull]
        public float Distance { get; set; }

        /// <summary>
        /// Tempo de duração
        /// </summary>
        [Description("Tempo de duração")]
        [BsonIgnoreIfNull]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Dados da via
        /// </summary>
        [Description("Informação da via")]
        [BsonIgnoreIfNull]
        public DeviceMetricRoadEventInfoLocation Location { get; set; }


        /// <summary>
        /// Data de ccriação do evento
        /// </summary>
        [Description("Data da primeira ocorrência")]
        [BsonIgnoreIfNull]
        [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Motorista / Operador
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Driver Id")]
        public ObjectId? DriverId { get; set; }

        /// <summary>
        /// Motorista / Operador
        /// </summary>
        [BsonIgnore]
        [Description("Driver Name")]
        public string DriverName { get; set; }

        /// <summary>
        /// Data em letra local
        /// </summary>
        [BsonIgnore]
        [Description("Data da criação em local time")]
        public DateTime LocalCreationTime
        {
            // Read-only and ignored by BSON, so it is recomputed on each access and never reaches
            // the database.
            get
            {
                // CreationTime is written with Kind Utc by its BSON options, so this value is the
                // UTC instant converted for display and is never saved back.
                return DateTimeUtil.ToLocal(CreationTime);
            }
        }

        /// <summary>
        /// Data fim em hora local
        /// </summary>
        [BsonIgnore]
        [Description("Data fim em local time")]
        public DateTime LocalEndTime
        {
            // Derived only, not stored, so it always follows the current CreationTime and
            // Duration.
            get
            {
                // The end time is the start plus the event duration, added before the local
                // conversion so both ends shift by the same offset. Example: CreationTime 10:00:00
                // UTC with Duration 00:01:30 gives 10:01:30 UTC, and then that instant is
                // converted to local time. A zero Duration makes this equal LocalCreationTime.
                return DateTimeUtil.ToLocal(CreationTime.AddSeconds(Duration.TotalSeconds));
            }
        }

        /// <summary>
        /// Duração formatada
        /// </summary>
        [BsonIgnore]
        [Description("Duração formatada")]
        public string DurationFormatted
        {
            // Display text only; Duration itself stays the stored value.
            get
            {
                // The three flags select the parts of the duration that appear in the text;
                // changing them changes every place this string is shown.
                return DateTimeUtil.GetFormattedTimeSpan(Duration, false,true, false);
            }
        }


        /// <summary>
        /// Distância formatada
        /// </summary>
        [BsonIgnore]
        [Description("Distância formatada")]
        public string DistanceFormatted
        {
            // Read-only text for display; it is not persisted.
            get
            {
                // The float is widened to double and rounded to two decimals with the default
                // to-even midpoint rule. The text then uses the current culture's decimal
                // separator. Example: 12.3456 km becomes "12.35" in an invariant culture. The
                // widened float may round differently from the decimal it was typed as.
                return $"{Math.Round(Distance, 2)}";
            }
        }


        /// <summary>
        /// Velocidade média excedida formatada
        /// </summary>
        [BsonIgnore]
        [Description("Distância formatada")]
        public string AverageSpeedExceededFormatted
        {
            // Display text derived from AverageSpeedExceeded, recomputed on every read.
            get
            {
                // Same rounding and culture rules as DistanceFormatted. Example: 87.996 becomes
                // "88" because trailing zeros are not kept.
                return $"{Math.Round(AverageSpeedExceeded, 2)}";
            }
        }

        /// <summary>
        /// Indica se a velocidade máxima permitida foi excedida
        /// </summary>
        [BsonIgnore]
        [Description("Duração formatada")]
        public bool IsSpeedExceed
        {
            // Computed on every read from the two stored speeds and never persisted, so changing
            // either speed changes the result immediately.
            get
            {
              // Lifted comparison on the nullable limit: with no configured limit (null), a limit
              // of zero or a negative limit, this is false whatever speed was reached. Example:
              // allowed 80, reached 95 gives true; allowed 80, reached 80 gives false, because
              // reaching the limit exactly is not counted as exceeding it.
              return   MaximumSpeedAllowed > 0 && MaximumSpeedReached > MaximumSpeedAllowed;

            }
        }

        /// <summary>
        /// Lat e lng do evento
        /// </summary>
        [BsonIgnore]
        [Description("Lat e Lng")]
        public LatLngData LatLngData { get; set; }
    }

    /// <summary>
    /// Localização do evento
    /// </summary>
    public class DeviceMetricRoadEventInfoLocation
    {
        /// <summary>
        /// Latitude is a non-nullable double, so it is never null and is always written, with 0
        /// when unset.
        /// </summary>
        [BsonIgnoreIfNull]
        public double Latitude { get; set; }

        /// <summary>
        /// Same as Latitude: Longitude is always written, with 0 when unset.
        /// </summary>
        [BsonIgnoreIfNull]
        public double Longitude { get; set; }

        /// <summary>
        /// A null address is left out of the stored document instead of being written as null.
        /// </summary>
        [BsonIgnoreIfNull]
        public string FullAddress { get; set; }

        /// <summary>
        /// A null value means no limit was stored for the road; the element is omitted rather than
        /// written as zero.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? RoadMaxSpeed { get; set; }
    }
}
