/*
 * Maps one device's diagnostic summary to a MongoDB document and to JSON. The summary is a fixed
 * tree of nested blocks, each grouping timestamps, percentages, averages or minimums for one area.
 * All ObjectId members go through ObjectIdConverter for JSON. On the BSON side, only Id, DeviceId
 * and Processing are always present. Every other member is left out of the document when null, so
 * a partially filled tree stores only the leaves that were set. All DateTime members carry
 * BsonDateTimeOptions(Kind = Utc), so they are read back as UTC values.
 */
using _torveRen.Common.NewtonsoftConverter;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace _torveRen.Common.Domain
{
    public class DeviceAndTcuDiagnostics
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId Id { get; set; }

        /// <summary>
        /// BsonRequired means deserializing a stored document that lacks this element throws
        /// instead of leaving ObjectId.Empty.
        /// </summary>
        [BsonRequired]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        /// <summary>
        /// Nullable so a summary can exist without a company; when null the element is omitted
        /// rather than stored as null.
        /// </summary>
        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? CompanyId { get; set; }

        /// <summary>
        /// MachineName, TcuSerialNumber and CompanyName are plain strings written only when set;
        /// nothing in this class keeps them in step with DeviceId or CompanyId.
        /// </summary>
        [BsonIgnoreIfNull]
        public string MachineName { get; set; }

        [BsonIgnoreIfNull]
        public string TcuSerialNumber { get; set; }

        [BsonIgnoreIfNull]
        public string CompanyName { get; set; }

        [BsonIgnoreIfNull]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId? ID_User { get; set; }

        /// <summary>
        /// The only required block. Its DateTimes are non-nullable, so an unset ProcessingBlock
        /// still writes DateTime.MinValue for each of them.
        /// </summary>
        [BsonRequired]
        public ProcessingBlock Processing { get; set; }

        [BsonIgnoreIfNull]
        public UsbBlock Usb { get; set; }

        /// <summary>
        /// Each block below is independently optional, and so is each sub-object inside it, so
        /// consumers must null-check at every level, e.g.
        /// Can?.Percentages?.BusOneActiveWhileEngineOn.
        /// </summary>
        [BsonIgnoreIfNull]
        public CanBlock Can { get; set; }

        [BsonIgnoreIfNull]
        public PacketsBlock Packets { get; set; }

        [BsonIgnoreIfNull]
        public PowerSupplyBlock PowerSupply { get; set; }

        [BsonIgnoreIfNull]
        public OperationBlock Operation { get; set; }

        [BsonIgnoreIfNull]
        public GnssBlock Gnss { get; set; }

        [BsonIgnoreIfNull]
        public NetworkBlock Network { get; set; }

        [BsonIgnoreIfNull]
        public GsmBlock Gsm { get; set; }

        [BsonIgnoreIfNull]
        public TcuBatteryBlock TcuBattery { get; set; }

        /// <summary>
        /// Holds the bounds of the last processed time window and the moment processing ran.
        /// Because the properties are non-nullable, an unassigned value is default(DateTime) rather
        /// than absent.
        /// </summary>
        public sealed class ProcessingBlock
        {
            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime LastProcessedWindowStartUtc { get; set; }

            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime LastProcessedWindowEndUtc { get; set; }

            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime LastProcessedAtUtc { get; set; }
        }

        public sealed class UsbBlock
        {
            [BsonIgnoreIfNull]
            public UsbTimestamps Timestamps { get; set; }

            /// <summary>
            /// Each "Last…TrueUtc" member here and in the blocks below is a nullable UTC timestamp.
            /// It is omitted from the document when no value has been set.
            /// </summary>
            public sealed class UsbTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastConnectedTrueUtc { get; set; }
            }
        }

        public sealed class CanBlock
        {
            [BsonIgnoreIfNull]
            public CanTimestamps Timestamps { get; set; }

            [BsonIgnoreIfNull]
            public CanPercentages Percentages { get; set; }

            public sealed class CanTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastBusOneActiveTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastBusTwoActiveTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastCoordinatesTrueUtc { get; set; }
            }

            /// <summary>
            /// These values are nullable doubles with no range enforced by this class. A null means
            /// the element is absent, not zero.
            /// </summary>
            public sealed class CanPercentages
            {
                [BsonIgnoreIfNull]
                public double? BusOneActiveWhileEngineOn { get; set; }

                [BsonIgnoreIfNull]
                public double? BusTwoActiveWhileEngineOn { get; set; }
            }
        }

        public sealed class PacketsBlock
        {
            [BsonIgnoreIfNull]
            public PacketsTimestamps Timestamps { get; set; }

            public sealed class PacketsTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastNotationPackTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastEmbeddedWeatherStationTrueUtc { get; set; }
            }
        }

        /// <summary>
        /// Combines its own timestamp sub-object with InputVoltageBlock, which is declared at the
        /// outer level but referenced only from here.
        /// </summary>
        public sealed class PowerSupplyBlock
        {
            [BsonIgnoreIfNull]
            public PowerSupplyTimestamps Timestamps { get; set; }

            [BsonIgnoreIfNull]
            public InputVoltageBlock InputVoltage { get; set; }

            public sealed class PowerSupplyTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastPowerLineDownTrueUtc { get; set; }
            }
        }

        public sealed class OperationBlock
        {
            [BsonIgnoreIfNull]
            public OperationTimestamps Timestamps { get; set; }

            public sealed class OperationTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastEngineTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastWorkingTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastManeuveringTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastMovingTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastDislocatingTrueUtc { get; set; }

                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastIdlingTrueUtc { get; set; }
            }
        }

        public sealed class GnssBlock
        {
            [BsonIgnoreIfNull]
            public GnssTimestamps Timestamps { get; set; }

            [BsonIgnoreIfNull]
            public GnssPercentages Percentages { get; set; }

            /// <summary>
            /// GnssBlock pairs a timestamp with a percentage for the same signal condition. The two
            /// sub-objects can be present or absent independently.
            /// </summary>
            public sealed class GnssTimestamps
            {
                [BsonIgnoreIfNull]
                [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
                public DateTime? LastSignalBadTrueUtc { get; set; }
            }

            public sealed class GnssPercentages
            {
                [BsonIgnoreIfNull]
                public double? SignalBad { get; set; }
            }
        }

        public sealed class NetworkBlock
        {
            [BsonIgnoreIfNull]
            public NetworkPercentages Percentages { get; set; }

            /// <summary>
            /// Three independent nullable percentages. This class does not require them to add up
            /// to anything.
            /// </summary>
            public sealed class NetworkPercentages
            {
                [BsonIgnoreIfNull]
                public double? Online { get; set; }

                [BsonIgnoreIfNull]
                public double? SourceWifi { get; set; }

                [BsonIgnoreIfNull]
                public double? SourceMobile { get; set; }
            }
        }

        /// <summary>
        /// GsmBlock keeps only an average. Unlike the voltage blocks, it has no minimum with a
        /// time.
        /// </summary>
        public sealed class GsmBlock
        {
            [BsonIgnoreIfNull]
            public GsmAverages Averages { get; set; }

            public sealed class GsmAverages
            {
                [BsonIgnoreIfNull]
                public double? Rssi { get; set; }
            }
        }

        /// <summary>
        /// TcuBatteryBlock reuses MinValueWithUtc, the same shape InputVoltageMins uses, so both
        /// minimum voltages serialize identically.
        /// </summary>
        public sealed class TcuBatteryBlock
        {
            [BsonIgnoreIfNull]
            public TcuBatteryMins Mins { get; set; }

            public sealed class TcuBatteryMins
            {
                [BsonIgnoreIfNull]
                public MinValueWithUtc Voltage { get; set; }
            }
        }

        /// <summary>
        /// InputVoltageBlock keeps a minimum with its time under Mins and a plain average under
        /// Averages. Either may be missing.
        /// </summary>
        public sealed class InputVoltageBlock
        {
            [BsonIgnoreIfNull]
            public InputVoltageMins Mins { get; set; }

            [BsonIgnoreIfNull]
            public InputVoltageAverages Averages { get; set; }

            public sealed class InputVoltageMins
            {
                [BsonIgnoreIfNull]
                public MinValueWithUtc Voltage { get; set; }
            }

            public sealed class InputVoltageAverages
            {
                [BsonIgnoreIfNull]
                public double? Voltage { get; set; }
            }
        }

        /// <summary>
        /// MinValueWithUtc holds a value and the time at which it was recorded. The two are
        /// separate nullables, each omitted on its own, so a stored minimum may have a value
        /// without a time or the reverse.
        /// </summary>
        public sealed class MinValueWithUtc
        {
            [BsonIgnoreIfNull]
            public double? Value { get; set; }

            [BsonIgnoreIfNull]
            [BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? UtcDateTime { get; set; }
        }
    }
}
