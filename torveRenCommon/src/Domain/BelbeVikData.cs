/*
 * Defines the record for one telemetry reading and its nested parts, mapped for storage in
 * MongoDB. Nullable properties carry BsonIgnoreIfNull, so a reading stores only the fields that
 * were filled. Properties marked BsonIgnore, such as the Raw* values, exist only in memory and are
 * never written. BelbeVikData holds an optional BelbeVikTcom and a list of BelbeVikDataLog
 * entries, and LogFormatted flattens each log dictionary into one line for display.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Enumerator;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Http.Headers;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// One timestamped reading. Apart from DateTime and the two flag enums, every value can be
    /// null, so a reading can carry any subset of fields.
    /// </summary>
    public class BelbeVikData
    {
        /// <summary>
        /// This is not nullable and not ignored, so each stored reading always has a timestamp,
        /// which is the default value if it was never set.
        /// </summary>
        public DateTime DateTime { get; set; }

        [BsonIgnoreIfNull]
        public float? Angle { get; set; }

        [BsonIgnoreIfNull]
        public int? Altitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Latitude { get; set; }

        [BsonIgnoreIfNull]
        public float? Longitude { get; set; }

        [BsonIgnoreIfNull]
        public int? HoumeterEngine { get; set; }

        [BsonIgnoreIfNull]
        public int? HoumeterWorked { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalFuel { get; set; }

        [BsonIgnoreIfNull]
        public int? InstantFuel { get; set; }

        [BsonIgnoreIfNull]
        public int? LevelFuel { get; set; }

        [BsonIgnoreIfNull]
        public int? Speed { get; set; }

        [BsonIgnoreIfNull]
        public int? Rpm { get; set; }

        [BsonIgnoreIfNull]
        public int? SpeedX { get; set; }

        [BsonIgnoreIfNull]
        public int? RpmX { get; set; }

        [BsonIgnoreIfNull]
        public int? RpmXEmHertz { get; set; }

        /// <summary>
        /// A null list leaves the field out entirely, while an empty list is still stored as an
        /// empty array.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("The KEY is the row number and the VALUE is the total of dropped seeds")]
        public List<KeyValueData<int, int>> Seed { get; set; }

        [BsonIgnoreIfNull]
        [Description("Pacote 0x4C - Frequencia do sensor de uma linha no PM400, 2bytes, proporcional a sementes/segundo")]
        public int? SeedFreq { get; set; }

        [BsonIgnoreIfNull]
        [Description("Pacote 0x4D - Média de sementes/metro do sistema IntelliAg, 2bytes (0,01 sem/m / bit)")]
        public int? SeedAvg { get; set; }

        [BsonIgnoreIfNull]
        public int? EngineTemperature { get; set; }

        [BsonIgnoreIfNull]
        public uint? EngineIdle { get; set; }

        /// <summary>
        /// Kept only in memory: BsonIgnore skips it on write and leaves it unset on read, so only
        /// EngineTemperature persists.
        /// </summary>
        [BsonIgnore]
        public int? RawEngineTemperature { get; set; }

        [BsonIgnoreIfNull]
        public int? AirAdmissionTemperature { get; set; }

        /// <summary>
        /// Kept only in memory, like the other Raw values; only AirAdmissionTemperature is stored.
        /// </summary>
        [BsonIgnore]
        public int? RawAirAdmissionTemperature { get; set; }

        [BsonIgnoreIfNull]
        public int? OilPressure { get; set; }

        /// <summary>
        /// Kept only in memory; only OilPressure is stored.
        /// </summary>
        [BsonIgnore]
        public int? RawOilPressure { get; set; }

        [BsonIgnoreIfNull]
        public int? OilTemperature { get; set; }

        /// <summary>
        /// Kept only in memory; only OilTemperature is stored.
        /// </summary>
        [BsonIgnore]
        public int? RawOilTemperature { get; set; }

        [BsonIgnoreIfNull]
        public byte? Torque { get; set; }

        [BsonIgnoreIfNull]
        public int? PlataformHeight { get; set; }

        /// <summary>
        /// Kept only in memory; only PlataformHeight is stored.
        /// </summary>
        [BsonIgnore]
        public int? RawPlataformHeight { get; set; }

        [BsonIgnoreIfNull]
        public int? CutPressure { get; set; }

        [BsonIgnoreIfNull]
        public int? SpraySection { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayTotalVolume { get; set; }

        [BsonIgnoreIfNull]
        public int? TotalArea { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayPressure { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayFlow { get; set; }

        [BsonIgnoreIfNull]
        [Obsolete]
        public int? SprayRate { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayFlowRate { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayLine1 { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayLine2 { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayLine3 { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayLine4 { get; set; }

        [BsonIgnoreIfNull]
        public int? SprayWidth { get; set; }

        [BsonIgnoreIfNull]
        public int? GrainProduction { get; set; }

        [BsonIgnoreIfNull]
        public int? GrainHumidity { get; set; }

        [BsonIgnoreIfNull]
        public byte? GrainLoss { get; set; }

        [BsonIgnoreIfNull]
        public byte? Frequency { get; set; }

        [BsonIgnoreIfNull]
        public int? ElevatorStatus { get; set; }

        /// <summary>
        /// A null list omits the field; otherwise the bytes are stored in list order.
        /// </summary>
        [BsonIgnoreIfNull]
        public List<byte> Sensor { get; set; }

        [BsonIgnoreIfNull]
        public int? Odometer { get; set; }

        [BsonIgnoreIfNull]
        public BelbeVikTcom Tcom { get; set; }

        /// <summary>
        /// A non-nullable enum is never null, so BsonIgnoreIfNull has no effect and this flag is
        /// always stored.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumBelbeVikRtcFlag RtcFlag { get; set; }

        /// <summary>
        /// As with RtcFlag, this flag is always stored.
        /// </summary>
        [BsonIgnoreIfNull]
        public EnumBelbeVikGpsFlag GpsFlag { get; set; }

        [BsonIgnoreIfNull]
        public List<EnumBelbeVikEvent> Events { get; set; }

        [BsonIgnoreIfNull]
        public List<BelbeVikDataLog> DataLog { get; set; }

        [BsonIgnoreIfNull]
        public List<String> Errors { get; set; }

        [BsonIgnoreIfNull]
        public byte? PositiveAcceleration { get; set; }

        [BsonIgnoreIfNull]
        public byte? NegativeAcceleration { get; set; }

        [BsonIgnoreIfNull]
        public float? MeteorologyTemperature { get; set; }

        [BsonIgnoreIfNull]
        public float? MeteorologyHumidity { get; set; }

        [BsonIgnoreIfNull]
        public float? MeteorologyAtmosphericPressure { get; set; }

        [BsonIgnoreIfNull]
        public float? MeteorologyWindSpeed { get; set; }

        [BsonIgnoreIfNull]
        public uint? MeteorologyWindDirection { get; set; }
    }

    public class BelbeVikTcom
    {
        [BsonIgnore]
        public int? RfidDecoded { get; set; }

        [BsonIgnoreIfNull]
        public string Rfid { get; set; }

        [BsonIgnoreIfNull]
        public int? MacroCode { get; set; }

        [BsonIgnoreIfNull]
        public string MacroDescription { get; set; }
    }

    public class BelbeVikDataLog
    {
        /// <summary>
        /// A null dictionary omits the field; its string pairs are rendered by LogFormatted.
        /// </summary>
        [BsonIgnoreIfNull]
        public Dictionary<string, string> Log { get; set; }

        /// <summary>
        /// Returns an empty string when Log is null. Otherwise each entry becomes "key: value" and
        /// the entries are joined with " | ", so {a:1, b:2} gives "a: 1 | b: 2". An empty
        /// dictionary also yields an empty string, and the entry order follows the dictionary's
        /// enumeration.
        /// </summary>
        [BsonIgnore]
        public string LogFormatted
        {
            get
            {
                if (this.Log == null)
                {
                    return string.Empty;
                }
                return string.Join(" | ", this.Log.Select(x => $"{ x.Key }: { x.Value }"));
            }
        }
    }
}
