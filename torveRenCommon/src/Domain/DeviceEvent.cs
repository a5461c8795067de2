/*
 * Holds one set of event flags, counters and readings reported for a device, mapped to a BSON
 * document by the MongoDB driver. Nullable members are left out of the stored document while null,
 * but non-nullable int and bool members are always written, as 0 or false when unset. IsJammer and
 * IsMoving read the Jammer and Movement codes against EnumEventType.ON and are not stored.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// No BsonElement attribute is used, so each element name comes from the property name under
    /// the driver's conventions; renaming a property changes which element is read and written.
    /// </summary>
    public class DeviceEvent
    {
        /// <summary>
        /// For the nullable members, null means the value was not set and the element is omitted,
        /// while a set 0 is still written.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? AckSat { get; set; }
        [BsonIgnoreIfNull]
        public int? AutoTest { get; set; }
        [BsonIgnoreIfNull]
        public int? Calibration { get; set; }
        [BsonIgnoreIfNull]
        public int? CentralRequest { get; set; }
        [BsonIgnoreIfNull]
        public int? Connection { get; set; }
        [BsonIgnoreIfNull]
        public int? Ec { get; set; }
        [BsonIgnoreIfNull]
        public int? EComm { get; set; }
        /// <summary>
        /// Edn2 is a plain int, so this attribute never drops it. An unset value is stored as 0 and
        /// reads back the same as a reported 0. The same holds for Edn3, Edn4, Ignition, Jammer,
        /// Movement and Panic.
        /// </summary>
        [BsonIgnoreIfNull]
        public int Edn2 { get; set; }
        [BsonIgnoreIfNull]
        public int Edn3 { get; set; }
        [BsonIgnoreIfNull]
        public int Edn4 { get; set; }
        [BsonIgnoreIfNull]
        public int? Evs { get; set; }
        [BsonIgnoreIfNull]
        public int? GeoFence { get; set; }
        [BsonIgnoreIfNull]
        public int? GpsVelMin { get; set; }
        [BsonIgnoreIfNull]
        public int? GpsVelMax { get; set; }
        [BsonIgnoreIfNull]
        public int Ignition { get; set; }
        [BsonIgnoreIfNull]
        public int? In1 { get; set; }
        [BsonIgnoreIfNull]
        public int? In2 { get; set; }
        [BsonIgnoreIfNull]
        public int? In3 { get; set; }
        [BsonIgnoreIfNull]
        public int Jammer { get; set; }
        /// <summary>
        /// JammerOff is set on its own and is not derived from Jammer, so the two can disagree;
        /// IsJammer looks only at Jammer.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool JammerOff { get; set; }

        /// <summary>
        /// True only when Jammer equals EnumEventType.ON.ToInt(), and false for any other code. It
        /// has no setter and BsonIgnore keeps it out of the document, so it is recomputed from
        /// Jammer on every read.
        /// </summary>
        [BsonIgnore]
        public bool IsJammer => Jammer == EnumEventType.ON.ToInt();

        [BsonIgnoreIfNull]
        public int? MaxKmExceed { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxTimeWithNoMsg { get; set; }
        [BsonIgnoreIfNull]
        public int Movement { get; set; }

        /// <summary>
        /// Follows the same rule as IsJammer, applied to the Movement code.
        /// </summary>
        [BsonIgnore]
        public bool IsMoving => Movement == EnumEventType.ON.ToInt();

        /// <summary>
        /// IsGprsConnectionValid is a plain bool and is always stored. IsLoRaConnectionValid below
        /// is bool?, so for it a missing element and false stay distinct.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool IsGprsConnectionValid { get; set; }
        [BsonIgnoreIfNull]
        public bool? IsLoRaConnectionValid { get; set; }
        [BsonIgnoreIfNull]
        public bool IsGpsSignalValid { get; set; }
        [BsonIgnoreIfNull]
        public bool IsGsmCellPresent { get; set; }
        [BsonIgnoreIfNull]
        public int Panic { get; set; }
        [BsonIgnoreIfNull]
        public int? RpmMin { get; set; }
        [BsonIgnoreIfNull]
        public int? RpmMax { get; set; }
        [BsonIgnoreIfNull]
        public int? Rs232 { get; set; }
        [BsonIgnoreIfNull]
        public int? Rs485Sensor { get; set; }
        [BsonIgnoreIfNull]
        public int? SleepMode { get; set; }
        [BsonIgnoreIfNull]
        public int? TachographVelMin { get; set; }
        [BsonIgnoreIfNull]
        public int? TachographVelMax { get; set; }
        [BsonIgnoreIfNull]
        public int? Temperature1 { get; set; }
        [BsonIgnoreIfNull]
        public int? Temperature2 { get; set; }
        [BsonIgnoreIfNull]
        public int? Temperature3 { get; set; }
        /// <summary>
        /// The limits Temp1Min through Temp3Max match Temperature1 through Temperature3 by name
        /// only; nothing in this class compares a reading with its limits.
        /// </summary>
        [BsonIgnoreIfNull]
        public int? Temp1Min { get; set; }
        [BsonIgnoreIfNull]
        public int? Temp1Max { get; set; }
        [BsonIgnoreIfNull]
        public int? Temp2Min { get; set; }
        [BsonIgnoreIfNull]
        public int? Temp2Max { get; set; }
        [BsonIgnoreIfNull]
        public int? Temp3Min { get; set; }
        [BsonIgnoreIfNull]
        public int? Temp3Max { get; set; }
        [BsonIgnoreIfNull]
        public int? Terminal { get; set; }
        [BsonIgnoreIfNull]
        public int? Tracking { get; set; }
        [BsonIgnoreIfNull]
        public int? TrailerDoor { get; set; }
        [BsonIgnoreIfNull]
        public int? TrailerDoor2 { get; set; }
        [BsonIgnoreIfNull]
        public int? TrailerDoor3 { get; set; }
        [BsonIgnoreIfNull]
        public int? FithWhell { get; set; }
        [BsonIgnoreIfNull]
        public int? Wakeup { get; set; }
        [BsonIgnoreIfNull]
        public int? VehicleBattery { get; set; }
        [BsonIgnoreIfNull]
        public int? DiscAntGps { get; set; }
        [BsonIgnoreIfNull]
        public int? TrkTimeNormal { get; set; }
        [BsonIgnoreIfNull]
        public int? TrkTimePanic { get; set; }
        [BsonIgnoreIfNull]
        public int? Acelerometer { get; set; }
        [BsonIgnoreIfNull]
        public int? Sleep { get; set; }
        /// <summary>
        /// The plain bool flags from here on are always stored, false when not raised. Nullable
        /// ones such as WithoutSignal and SpeedExceedBySystem are omitted while null.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool SpeedExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool OverSpeed { get; set; }
        [BsonIgnoreIfNull]
        public bool IdlingTimeExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool EngineUpTime { get; set; }
        [BsonIgnoreIfNull]
        public bool NormalSpeedReturn { get; set; }
        [BsonIgnoreIfNull]
        public bool? WithoutSignal { get; set; }
        [BsonIgnoreIfNull]
        public bool? WithoutSignalReturn { get; set; }
        [BsonIgnoreIfNull]
        public bool SpeedExceedDebounce { get; set; }
        [BsonIgnoreIfNull]
        public bool DriverNotAuthenticated { get; set; }
        /// <summary>
        /// This is omitted while null, so a document without it means no time was set rather than a
        /// default date.
        /// </summary>
        [BsonIgnoreIfNull]
        public DateTime? FirstIgnitionOnTime { get; set; }
        [BsonIgnoreIfNull]
        public bool DriverNotIdentified { get; set; }
        [BsonIgnoreIfNull]
        public bool? SpeedExceedBySystem { get; set; }
        [BsonIgnoreIfNull]
        public int? MaxSpeedBySystem { get; set; }
        [BsonIgnoreIfNull]
        public bool AccelerationExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool DecelerationExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool CurveExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool? PackageOpen { get; set; }
        [BsonIgnoreIfNull]
        public bool RpmMovingExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool RpmStoppedExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool RpmNormal { get; set; }
        [BsonIgnoreIfNull]
        public bool SpeedRpmExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool LowFuelLevel { get; set; }
        [BsonIgnoreIfNull]
        public bool LowAdBLueLevel { get; set; }
        [BsonIgnoreIfNull]
        public bool FuelSupply { get; set; }
        [BsonIgnoreIfNull]
        public bool EngineOffAfterStop { get; set; }
        [BsonIgnoreIfNull]
        public bool NeutralPoint { get; set; }
        [BsonIgnoreIfNull]
        public bool KickDown { get; set; }
        /// <summary>
        /// When set, this value is written as a BSON date by the driver's DateTime serialization;
        /// while null it is left out.
        /// </summary>
        [BsonIgnoreIfNull]
        public DateTime? EventDateTime { get; set; }
        [BsonIgnoreIfNull]
        public bool? LowBattery { get; set; }
        [BsonIgnoreIfNull]
        public bool? Shutdown { get; set; }
        [BsonIgnoreIfNull]
        public bool? MagnetConnected { get; set; }
        [BsonIgnoreIfNull]
        public bool? MagnetDisconnected { get; set; }
        /// <summary>
        /// EngMaxTempExceed and EngMaxTempNormal are independent flags; nothing here keeps them
        /// exclusive, so both can be true or both false.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool EngMaxTempExceed { get; set; }
        [BsonIgnoreIfNull]
        public bool EngMaxTempNormal { get; set; }
    }
}
