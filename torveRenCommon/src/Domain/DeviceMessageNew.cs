/*
 * Models one telemetry message from a tracked device as a single document, stored with the MongoDB
 * driver and serialized to JSON with Newtonsoft. The outer class holds identity, sequence,
 * transmission reason and position time. The payload is grouped into nested classes for device
 * info, boolean flags, GPS fix, engine and implement telemetry, network path, driver and
 * passenger, area visit, sensors, reconstructed points and accelerometer values. Bson attributes
 * decide which fields must be present and which are dropped when null. Members marked BsonIgnore
 * are not stored and are computed on each read for display: local times, icon path, position
 * status and names taken from enum descriptions. Some of these computed members dereference Gps
 * and Flag directly, so those groups must be filled before the members are read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Maps;
using _torveRen.Common.Network;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Convert = _torveRen.Common.Utilities.Convert;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Root document, one instance per received message. DeviceId links the message to its device,
    /// and Id also serves as the insertion timestamp through LocalInsertionDateTime. Both are
    /// written in JSON through ObjectIdConverter. Every data class is declared inside this class,
    /// so code elsewhere names them as DeviceMessageNew.GpsData, DeviceMessageNew.FlagData and so
    /// on. Required groups (Info, Flag, Gps, Telemetry, Network) must be present in a stored
    /// document for it to deserialize, while optional groups are left out of the document when
    /// null.
    /// </summary>
    public class DeviceMessageNew : ICloneable
    {
        // required
        [BsonId, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId Id { get; set; }

        // required
        [BsonRequired, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
        public ObjectId DeviceId { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public uint DeviceShortId { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public string DeviceName { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public uint SequenceNumber { get; set; }

        // required
        [BsonRequired]
        public TransmissionReason TransmissionReason { get; set; }

        // ignore
        [BsonIgnore]
        public string TransmissionReasonName => TransmissionReason.GetDescription();

        // optional
        [BsonIgnoreIfNull]
        public string PanicName { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public EnumEventLogType? Event { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public EnumAlertTypes? Alert { get; set; }

        // required
        [BsonRequired]
        public InfoData Info { get; set; }

        // required
        [BsonRequired]
        public FlagData Flag { get; set; }

        // required
        [BsonRequired]
        public GpsData Gps { get; set; }

        // required
        [BsonRequired]
        public TelemetryData Telemetry { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public List<SensorData> Sensors { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public EventDetailData EventDetail { get; set; }

        // required
        [BsonRequired]
        public NetworkData Network { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public DriverData Driver { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public DriverData AssistantDriver { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public PassengerData Passenger { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public LocationNew Location { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public AreaData Area { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public List<ReconstructionData> Reconstructions { get; set; }

        // optional
        [BsonIgnoreIfNull]
        public AccelerometerData Accelerometer { get; set; }

        // optional
        [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime? LastDriverIdentificationCheck { get; set; }

        // required
        [BsonRequired, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
        public DateTime PositionDateTime { get; set; }

        /// <summary>
        /// Not stored: the UTC PositionDateTime is passed through DateTimeUtil.ToLocal on every
        /// read. Changing that conversion changes every displayed time without touching saved
        /// documents, and the stored value stays in UTC.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalPositionDateTime => DateTimeUtil.ToLocal(PositionDateTime);

        /// <summary>
        /// BsonIgnore keeps this out of the database, and nothing in this class assigns it. It
        /// therefore stays TimeSpan.Zero unless a caller fills it after loading. As a public
        /// property it is still included when the object is serialized with Newtonsoft's default
        /// settings.
        /// </summary>
        [BsonIgnore]
        public TimeSpan StoppedTime { get; set; }

        /// <summary>
        /// Reads the timestamp that MongoDB embeds in every ObjectId, which has one-second
        /// resolution, and converts it with DateTimeUtil.ToLocal. There is no separate insertion
        /// field, so the result is the time at which the Id was generated, wherever that happened.
        /// </summary>
        [BsonIgnore]
        public DateTime LocalInsertionDateTime => DateTimeUtil.ToLocal(Id.CreationTime);

        /// <summary>
        /// Builds the relative path of a large circular map icon for this position. The colour
        /// folder shows the ignition state, and the file name comes from the heading. The value is
        /// recomputed on every read and never stored.
        /// </summary>
        [BsonIgnore]
        public string ImageLarge
        {
            get
            {
                // A missing heading is treated as 0 before it reaches Point.NorthAngleName. If
                // that call returns null, the image name falls back to "normal". Gps is
                // dereferenced without a null check, so it must be set before this property is
                // read.
                string image = Point.NorthAngleName(Gps.Heading ?? 0) ?? "normal";

                // Flag is read with ?. and compared with == true. A null Flag, a null Ignition and
                // an explicit false all skip this branch, so only an explicit true selects the
                // green icon.
                if (Flag?.Ignition == true)
                {
                    // Example: Ignition true, with the heading name resolved to "normal", gives
                    // /static/images/circle/green/large/normal.png.
                    return $"/static/images/circle/green/large/{image}.png";
                }

                // Red covers ignition off, ignition unknown and a missing Flag block. The image
                // name is the same one chosen above for the green case.
                return $"/static/images/circle/red/large/{image}.png";
            }
        }

        /// <summary>
        /// Written to the document only when it has a value. A null (field absent) and an explicit
        /// false are therefore distinct stored states, and queries on this field can tell them
        /// apart.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? SentToIntegration { get; set; }

        /// <summary>
        /// Classifies the position for display from the flags alone, without using speed or GPS
        /// data. It is never stored. Although the type is nullable, every path returns a value, so
        /// the result is never null.
        /// </summary>
        [BsonIgnore]
        public EnumPositionStatus? Status
        {
            get
            {
                // The checks run in priority order and the first explicit true wins. For example,
                // a message with Working and Moving both true reports OPERATION. Unlike
                // ImageLarge, this getter does not use ?., so Flag must be non-null or the read
                // throws a NullReferenceException.
                if (Flag.Working == true)
                {
                    return EnumPositionStatus.OPERATION;
                }

                // Reached only when Working is false or null. Moving true gives DISPLACEMENT even
                // if Maneuvering is also true, so moving takes precedence over maneuvering.
                if (Flag.Moving == true)
                {
                    return EnumPositionStatus.DISPLACEMENT;
                }

                // Reached only when neither Working nor Moving is explicitly true. If Maneuvering
                // is not true either, the ignition check below splits the remaining stopped cases.
                if (Flag.Maneuvering == true)
                {
                    return EnumPositionStatus.MANEUVER;
                }

                // Ignition exactly true gives STOPPED (engine idling). Ignition false or null gives
                // STOPPED_OFF, so a missing ignition flag falls into the second case.
                return Flag.Ignition == true
                    ? EnumPositionStatus.STOPPED
                    : EnumPositionStatus.STOPPED_OFF;
            }
        }

        public object Clone()
        {
            return this;
        }

        /// <summary>
        /// Generic copy whose result type is chosen by the caller. The conversion to T is delegated
        /// to Convert.Cast&lt;T&gt;, so T must be a type that helper can produce from a
        /// DeviceMessageNew.
        /// </summary>
        public T Clone<T>()
        {
            // MemberwiseClone is shallow. Value-type fields such as Id, PositionDateTime and
            // StoppedTime are copied independently, but the copy shares the same Info, Flag, Gps,
            // Telemetry, Network, Sensors and Reconstructions instances with the original.
            // Changing a nested value through one object is visible through the other.
            return Convert.Cast<T>(MemberwiseClone());
        }

        /// <summary>
        /// General device readings. Every field is nullable and left out of the document when null,
        /// so a stored message carries only what the device reported. Imei is numeric here, while
        /// PeerData.Imei is a string, so comparing the two needs a conversion.
        /// </summary>
        public class InfoData
        {
            // optional
            [BsonIgnoreIfNull]
            public long? Imei { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Temperature { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Battery { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public int? BatteryPercent { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? InputVoltage { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? StarBridgeInputVoltage { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? RemainingPositions { get; set; }
        }

        /// <summary>
        /// Boolean state bits reported with the message. Each is a bool?, so three states can be
        /// stored: true, false and absent (null, omitted from the document). The readers in this
        /// file compare against true, so absent behaves like false there. The Description on
        /// IsThisPackComplete says an incomplete packet should be filled by copying from the last
        /// complete one, and nothing in this class performs that copy.
        /// </summary>
        public class FlagData
        {
            // optional
            [BsonIgnoreIfNull]
            public bool? CanBusOneActive { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? CanBusTwoActive { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? CanBusCoordinates { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Indica pela rede CanBus que a máquina está em trabalho")]
            public bool? WorkingAccordingToCanBus { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Indica se o pacote é completo, caso não seja devemos duplicar do último completo")]
            public bool? IsThisPackComplete { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Ignition { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Engine { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Working { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Maneuvering { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Moving { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Dislocating { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PowerLineDown { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Jamming { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Raining { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? OverSpeed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? OverSpeedBySystem { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Idling { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Blocker { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Buzzer { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SecondaryBuzzer { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? DoorClosed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? DoorLocked { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Trunk { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Seatbelt { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Headlights { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SlowRunning { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? ParkingBrake { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? BrakePedal { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? ClutchPedal { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? EngineBrake { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? CruiseControl { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? RunningOutsidePeriod { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? AirConditioner { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PanicOne { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PanicTwo { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PanicThree { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PanicFour { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SprayerPump { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SprayerPumpKeyPressed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SprayerRefillingPump { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? SprayerRefillingPumpKeyPressed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? PrescriptionSystemInAutoStatusFlag { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? UsbConnected { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? MicroSdInserted { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? EmbeddedWeatherStationData { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? NotationPack { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? WasPostProcessed { get; set; }
        }

        /// <summary>
        /// The GPS fix. Latitude and Longitude are required, non-nullable doubles: a stored block
        /// without them fails to deserialize, and an instance left unset writes 0 for both. The
        /// remaining fields are optional. Heading feeds ImageLarge, where a null heading becomes 0.
        /// </summary>
        public class GpsData
        {
            // required
            [BsonRequired]
            public double Latitude { get; set; }

            // required
            [BsonRequired]
            public double Longitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Altitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Speed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Odometer { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Hourmeter { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Heading { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Hdop { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? IsValid { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public short? Satellites { get; set; }
        }

        /// <summary>
        /// Extra figures attached to an event: average, maximum and duration. Type is stored as a
        /// 32-bit integer, so renumbering EnumEventLogType members would change the meaning of
        /// documents already saved. The outer message also has a nullable Event of the same enum,
        /// and this class does not tie the two values together.
        /// </summary>
        public class EventDetailData
        {
            // optional
            [BsonIgnoreIfNull]
            public double? AverageValue { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? MaximumValue { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public ulong? Duration { get; set; }

            // required
            [BsonRequired, BsonRepresentation(BsonType.Int32)]
            public EnumEventLogType Type { get; set; }
        }

        /// <summary>
        /// Describes how the message reached the server. Online and Source are required. SourceName
        /// and PathName are computed on read from the enum descriptions and never stored. GsmData
        /// is nested inside this class, while the Lora and Peer properties use LoraData and
        /// PeerData, which are declared on the outer message class.
        /// </summary>
        public class NetworkData
        {
            // required
            [BsonRequired]
            public bool Online { get; set; }

            // required
            [BsonRequired]
            public _torveRen.Common.Enumerator.Telemetry.Network Source { get; set; }

            // ignore
            [BsonIgnore]
            public string SourceName => Source.GetDescription();

            // optional
            [BsonIgnoreIfNull]
            public Telemetry.Path Path { get; set; }

            // ignore
            [BsonIgnore]
            public string PathName => Path.GetDescription();

            // optional
            [BsonIgnoreIfNull]
            public GsmData Gsm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public LoraData Lora { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public PeerData Peer { get; set; }

            /// <summary>
            /// Cellular details for delivery over GSM: the SIM identifier, the cell identity codes
            /// and the signal strength, each optional. ProvideName turns the country and network
            /// codes into a display label.
            /// </summary>
            public class GsmData
            {
                // optional
                [BsonIgnoreIfNull]
                public string Iccid { get; set; } // Iccid SIM Card

                // optional
                [BsonIgnoreIfNull]
                public int? CellMcc { get; set; } // Mobile Country Code

                // optional
                [BsonIgnoreIfNull]
                public int? CellMnc { get; set; } // Mobile Network Code

                // optional
                [BsonIgnoreIfNull]
                public int? CellLac { get; set; } // Location Area Code

                // optional
                [BsonIgnoreIfNull]
                public int? CellId { get; set; } // Cell ID

                // optional
                [BsonIgnoreIfNull]
                public int? Rssi { get; set; }

                /// <summary>
                /// Needs both CellMcc and CellMnc. If either is missing, it returns a fixed message
                /// and does not call the lookup. The result is text meant for display and is not
                /// stored.
                /// </summary>
                [BsonIgnore]
                public string ProvideName
                {
                    get
                    {
                        // Uses HasValue rather than a zero check, so a code of 0 still passes
                        // through to the lookup.
                        if (!CellMcc.HasValue || !CellMnc.HasValue)
                        {
                            return "Mcc and Mnc not provided.";
                        }

                        // CellInfo.Get receives the nullable codes unchanged. By this point both
                        // are guaranteed to have values.
                        _torveRen.Common.Network.NetworkData network = CellInfo.Get(CellMcc, CellMnc);

                        // Gives one of two outcomes. A found network yields its name followed by
                        // the country in parentheses, for example NetworkName "Alpha" and Country
                        // "Beta" give "Alpha (Beta)". A null result echoes the codes, for example
                        // 100 and 20 give "Mcc:100 and Mnc:20 not found."
                        return network == null ? $"Mcc:{CellMcc} and Mnc:{CellMnc} not found." : network.NetworkName + $" ({network.Country})";
                    }
                }
            }
        }

        /// <summary>
        /// LoRa delivery details used by NetworkData.Lora: gateway identity and position, node
        /// identifiers and signal strength. Every field is optional and left out of the document
        /// when null.
        /// </summary>
        public class LoraData
        {
            // opcional
            [BsonIgnoreIfNull]
            public long? GatewayId { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public double? GatewayLat { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public double? GatewayLon { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public long? LoraId { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public long? LoraWanEui { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public int? Rssi { get; set; }
        }

        /// <summary>
        /// Entry used by NetworkData.Peer. Uuid and Rssi are required, so a stored Peer block
        /// missing either cannot be read back. DeviceId is an optional ObjectId written through
        /// ObjectIdConverter in JSON, and Imei is kept as a string.
        /// </summary>
        public class PeerData
        {
            // required
            [BsonRequired]
            public string Uuid { get; set; }

            // required
            [BsonRequired]
            public int Rssi { get; set; }

            // optional
            [BsonIgnoreIfNull, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
            public ObjectId? DeviceId { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string Imei { get; set; }
        }

        /// <summary>
        /// One point in the Reconstructions list. Only SequenceNumber is required, and position,
        /// heading, speed and rpm are optional. Heading is an int here while GpsData.Heading is a
        /// double, so values moved between the two need a conversion.
        /// </summary>
        public class ReconstructionData
        {
            // required
            [BsonRequired]
            public uint SequenceNumber { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Latitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Longitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public int? Heading { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Altitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Speed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Rpm { get; set; }

            /// <summary>
            /// Stored as UTC and read back by the driver with Kind set to Utc. A null value is left
            /// out of the document.
            /// </summary>
            [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? PositionDateTime { get; set; }

            /// <summary>
            /// Null when PositionDateTime is null. Otherwise it is converted with the ToLocal
            /// extension on each read and never stored.
            /// </summary>
            [BsonIgnore]
            public DateTime? LocalPositionDateTime => PositionDateTime?.ToLocal();
        }

        /// <summary>
        /// Accelerometer reading: an overall value, a cornering value and the three axes. All are
        /// optional, and this code gives them no units.
        /// </summary>
        public class AccelerometerData
        {
            // optional
            [BsonIgnoreIfNull]
            public double? Value { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? CornerValue { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? AxisX { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? AxisY { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? AxisZ { get; set; }
        }

        /// <summary>
        /// Area record attached to the message: which area, its type, name and code, and the entry
        /// and exit times of the visit. Id, Name and Type are required, and Type is stored as a
        /// 32-bit integer. TotalIn is 0 unless both times are present. Example: entry 08:00:00 and
        /// exit 08:30:00 give 1,800,000 milliseconds, which TotalInFormatted passes to
        /// DateTimeUtil.GetFormattedTimeSpan. With a missing time, a zero span is formatted
        /// instead.
        /// </summary>
        public class AreaData
        {
            // required
            [BsonRequired, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
            public ObjectId Id { get; set; }

            // optional
            [BsonIgnoreIfNull, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
            public ObjectId AreaTypeId { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string AreaTypeName { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string Code { get; set; }

            // required
            [BsonRequired]
            public string Name { get; set; }

            // required
            [BsonRequired, BsonRepresentation(BsonType.Int32)]
            public EnumAreaType Type { get; set; }

            // optional
            [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? EntranceTime { get; set; }

            // ignore
            [BsonIgnore]
            public DateTime? EntranceTimeLocal => EntranceTime?.ToLocal();

            // optional
            [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? ExitTime { get; set; }

            // ignore
            [BsonIgnore]
            public DateTime? ExitTimeLocal => ExitTime?.ToLocal();

            // tempo dentro da área
            [BsonIgnore]
            public double TotalIn => ExitTime == null || EntranceTime == null ? 0 : (ExitTime - EntranceTime)?.TotalMilliseconds ?? 0;

            // tempo dentro da área formatado
            [BsonIgnore]
            public string TotalInFormatted => DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromMilliseconds(TotalIn), false, false, false, false);

            // optional
            [BsonIgnoreIfNull]
            public string Justification { get; set; }
        }

        /// <summary>
        /// Driver identity, used for both Driver and AssistantDriver. NameFormatted returns Name
        /// when it is not null. Otherwise it returns null for a null or empty Code, or a Portuguese
        /// "driver not registered" text with the code, for example Code "17" gives "Condutor não
        /// cadastrado com o código 17". Only null falls through the ??, so an empty-string Name is
        /// returned as is.
        /// </summary>
        public class DriverData
        {
            // optional
            [BsonIgnoreIfNull, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
            public ObjectId? Id { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string Code { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string Name { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? ValidDriver { get; set; }

            // ignore
            [BsonIgnore]
            public string NameFormatted => Name ?? (string.IsNullOrEmpty(Code) ? null : "Condutor não cadastrado com o código " + Code);
        }

        /// <summary>
        /// Passenger identity, holding only an optional ObjectId and code. Neither has computed
        /// members, and both are left out of the document when null.
        /// </summary>
        public class PassengerData
        {
            // optional
            [BsonIgnoreIfNull, JsonConverter(typeof(_torveRen.Common.NewtonsoftConverter.ObjectIdConverter))]
            public ObjectId? Id { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public string Code { get; set; }
        }

        /// <summary>
        /// One entry of the Sensors list, with units given in the Description attributes.
        /// SensorName returns an empty string when Type is null and the enum description otherwise.
        /// LocalUpdateDateTime is null when UpdateDateTime is null.
        /// </summary>
        public class SensorData
        {
            // optional
            [BsonIgnoreIfNull]
            public string Uuid { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Cº")]
            public double? Temperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? Humidity { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? Pressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Km")]
            public double? Distance { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? BatteryLevel { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public bool? Status { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public EnumSensorType? Type { get; set; }

            // optional
            [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? UpdateDateTime { get; set; }

            // ignore
            [BsonIgnore]
            public DateTime? LocalUpdateDateTime => UpdateDateTime?.ToLocal();

            // ignore
            [BsonIgnore]
            public string SensorName => Type == null ? string.Empty : Type.GetDescription();
        }

        /// <summary>
        /// Engine, vehicle and implement readings, each optional and left out when null. Units,
        /// where given, sit in the Description attributes. Latitude, Longitude, Altitude and Speed
        /// appear here as well as in GpsData, and this class neither links nor reconciles the two
        /// sets. Sections holds per-section booleans, while RawSectionsData keeps the raw number
        /// next to them for diagnosis. Dm1 nests one diagnostic record, and Climate uses the
        /// sibling ClimateData class.
        /// </summary>
        public class TelemetryData
        {
            // optional
            [BsonIgnoreIfNull]
            public double? YawCompassBearing { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public double? Pitch { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("%")]
            public double? Tilt { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Altitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Latitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Longitude { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Speed { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public int? Rpm { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Faixa de marcha lenta")]
            public double? RpmSlowRunning { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Faixa de torque")]
            public double? RpmTorque { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Faixa de potência")]
            public double? RpmPower { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Faixa de freio motor")]
            public double? RpmRetarder { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Faixa de perigo")]
            public double? RpmDanger { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? Odometer { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("The calculated output torque of the engine (%)")]
            public int? EngineLoad { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? IntakeManifoldAbsolutePressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("C°")]
            public double? IntakeManifoldTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Temperatura da Caixa de Bombas | °C")]
            public double? PumpBoxTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("C°")]
            public double? HydraulicTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public double? HydraulicOilLevel { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Kg/min")]
            public double? IntakeAirFlow { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Cº")]
            public double? IntakeAirTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Cº")]
            public double? TransmissionFluidTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Cº")]
            public double? AmbientAirTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? BarometricPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? EngineTurboPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? EngineOilPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? InjectorPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public double? EngineOilLevel { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("°C")]
            public double? EngineOilTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("°C")]
            public double? HydraulicOilTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("C°")]
            public int? EngineCoolantTemperature { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Tensão do sensor da temperatura do óleo do motor")]
            public int? EngineCoolantTemperatureSensorVoltage { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Posição acelerador em %")]
            public int? GasPedalPosition { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Posição freio em %")]
            public int? BrakePedalPosition { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("L/h")]
            public int? EngineFuelRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("L")]
            public int? EngineTotalFuelUsed { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("L")]
            public double? EngineTripFuelConsumed { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? AdBlueLevel { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? FuelLevelOne { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? FuelLevelTwo { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Gross Combination Vehicle Weight (Kg)")]
            public float? GrossVehicleWeight { get; set; }

            // optional
            [BsonIgnoreIfNull, Description(" Current fuel economy at current vehicle velocity Km/L")]
            public float? InstantaneousFuelEconomy { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Engine Gas Flow Rate (kg/h)")]
            public float? EngineGasFlowRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("C°")]
            public int? FuelTemperature { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public int? CurrentGear { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Mensagem de diagnóstico Dm1 do protocolo J1939")]
            public Dm1Data Dm1 { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? BatteryVoltage { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? EngineHourmeter { get; set; }

            // optional
            [BsonIgnoreIfNull, BsonDateTimeOptions(Kind = DateTimeKind.Utc)]
            public DateTime? HourmeterUpdateDateTime { get; set; }

            // ignore
            [BsonIgnore]
            public DateTime? LocalHourmeterUpdateDateTime => HourmeterUpdateDateTime?.ToLocal();

            // opcional
            [BsonIgnoreIfNull]
            public double? ElevatorHourmeter { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public double? ImplementHourmeter { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? AirCollectorTurboPressure { get; set; }

            // opcional
            [BsonIgnoreIfNull]
            public uint? AirFilterRestriction { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public List<bool> Sections { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Para diagnóstico")]
            public long? RawSectionsData { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Hectares")]
            public double? WorkedArea { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Hectares por h | ha/h")]
            public double? WorkedAreaPerformance { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public ClimateData Climate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Litros/ha | Kg/ha")]
            public double? ActualApplicationRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Litros/ha | Kg/ha")]
            public double? SetPointApplicationRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? ActualPercentageApplicationRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public int? SetPointPercentageApplicationRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? ActualApplicationPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? SetPointApplicationPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("L/min | Kg/min")]
            public double? ApplicationFlowRate { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Litros")]
            public double? ApplicationTotalVolume { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Litros")]
            public double? ActualApplicationTankVolume { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Kg")]
            public double? ActualApplicationVesselWeight { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Milimetros")]
            public int? ActualWorkingWidth { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Milimetros")]
            public int? ActualWorkingLength { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Axuilia no calculo da taxa de aplicação")]
            public uint? FlowmeterInstantaneousFreq { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Axuilia no calculo da taxa de aplicação")]
            public uint? FlowmeterAverageFreq { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pascal")]
            public double? CuttingPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Cm")]
            public double? CuttingHeight { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pressão no Picador | Pascal")]
            public double? ChopperPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public double? PlatformElevationPercent { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public uint? SlicerRpm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public uint? SpreaderRpm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public uint? ElevatorRpm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public uint? PrimeExaustRpm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public uint? MatRpm { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? UltrassonicDistance { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedRate { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedPopulation { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedSingulation { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedSkips { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedDoubles { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedQuality { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedDensity { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedSpacing { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public double? SeedCve { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("kg/ha")]
            public double? HarvestingYield { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("kg/h")]
            public double? HarvestingPerformance { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("ha/h")]
            public double? HarvestingAreaPerformance { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("ha")]
            public double? HarvestedArea { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("kg")]
            public double? TotalHarvestedWeight { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("kg")]
            public double? ActualHarvestedWeight { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("%")]
            public double? GrainMoisture { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("cm")]
            public double? HarvesterPlatformElevation { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("mm")]
            public double? HarvesterTopSieveOpening { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("mm")]
            public double? HarvesterLowerSieveOpening { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("mm")]
            public double? HarvesterConcaveOpening { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Pa")]
            public double? VacuumPressure { get; set; }

            // opcional
            [BsonIgnoreIfNull, Description("Sem unidade")]
            public long? RawFertilizerSensorData { get; set; }

            // optional
            [BsonIgnoreIfNull]
            public Notation Notation { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Grau de reversão | Sem unidade")]
            public uint? ReverseDriveDegree { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pa")]
            public double? MaPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pa")]
            public double? MbPressure { get; set; }

            /// <summary>
            /// Diagnostic record named by the Description on TelemetryData.Dm1 as a J1939 DM1
            /// message. It holds Spn, Fmi, Occurrence and Source, plus the red stop and amber
            /// warning lamp states. Every field is optional, so a partial record still stores.
            /// </summary>
            public class Dm1Data
            {
                // optional
                [BsonIgnoreIfNull]
                public uint? Spn { get; set; }

                // optional
                [BsonIgnoreIfNull]
                public uint? Fmi { get; set; }

                // optional
                [BsonIgnoreIfNull]
                public uint? Occurrence { get; set; }

                // optional
                [BsonIgnoreIfNull]
                public uint? Source { get; set; }

                // optional
                [BsonIgnoreIfNull]
                public bool? RedStopLampOn { get; set; }

                // optional
                [BsonIgnoreIfNull]
                public bool? AmberWarningLampOn { get; set; }
            }
        }

        /// <summary>
        /// Weather readings used by TelemetryData.Climate, with units in the Description
        /// attributes. Humidity, AtmPressure and WindDirection are unsigned and cannot hold
        /// negative values, while Temperature and WindSpeed are doubles.
        /// </summary>
        public class ClimateData
        {
            // optional
            [BsonIgnoreIfNull, Description("Cº")]
            public double? Temperature { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("%")]
            public uint? Humidity { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Pa")]
            public uint? AtmPressure { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("Km/h")]
            public double? WindSpeed { get; set; }

            // optional
            [BsonIgnoreIfNull, Description("º")]
            public uint? WindDirection { get; set; }
        }
    }
}
