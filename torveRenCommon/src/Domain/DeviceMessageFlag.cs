/*
 * Holds the on/off state flags reported with a device message, covering engine, movement,
 * ignition, power, cab and implement sensors. Each flag is a nullable bool, so null means not
 * reported and is omitted from the stored document, which keeps it distinct from false.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    public class DeviceMessageFlag
    {
        [BsonIgnoreIfNull]
        public bool? CanBusActive { get; set; }

        [BsonIgnoreIfNull]
        public bool? Working { get; set; }

        /// <summary>
        /// Code that reads or writes this obsolete property gets a build warning, but
        /// deserialization still fills it from stored documents. Its unmarked counterpart, Working,
        /// sits just above it, and nothing here keeps the two in step.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("COR-26: Utilizar apenas para leitura")]
        public bool? MachineWorking { get; set; }

        [BsonIgnoreIfNull]
        public bool? Maneuvering { get; set; }

        /// <summary>
        /// This obsolete counterpart of Maneuvering above is handled the same way as
        /// MachineWorking.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("COR-26: Utilizar apenas para leitura")]
        public bool? MachineManeuvering { get; set; }

        [BsonIgnoreIfNull]
        public bool? PowerLineDown { get; set; }

        [BsonIgnoreIfNull]
        public bool? IsThisPackComplete { get; set; }

        [BsonIgnoreIfNull]
        public bool? Ignition { get; set; }

        /// <summary>
        /// This obsolete counterpart of Ignition above is handled the same way as MachineWorking.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("COR-26: Utilizar apenas para leitura")]
        public bool? MachineIgnitionOn { get; set; }

        [BsonIgnoreIfNull]
        public bool? Engine { get; set; }

        [BsonIgnoreIfNull]
        public bool? Jamming { get; set; }

        [BsonIgnoreIfNull]
        [Description("Botão de pânico")]
        public bool? Panic { get; set; }

        [BsonIgnoreIfNull]
        public bool? Raining { get; set; }

        [BsonIgnoreIfNull]
        public bool? Moving { get; set; }

        /// <summary>
        /// This obsolete counterpart of Moving above is handled the same way as MachineWorking.
        /// </summary>
        [BsonIgnoreIfNull]
        [Obsolete("COR-26: Utilizar apenas para leitura")]
        public bool? MachineMoving { get; set; }

        /// <summary>
        /// OverSpeed and OverSpeedBySystem below are independent flags; nothing here sets one from
        /// the other.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? OverSpeed { get; set; }

        [BsonIgnoreIfNull]
        public bool? OverSpeedBySystem { get; set; }

        [BsonIgnoreIfNull]
        public bool? Idling { get; set; }

        [BsonIgnoreIfNull]
        public bool? Blocker { get; set; }

        [BsonIgnoreIfNull]
        public bool? Buzzer { get; set; }

        [BsonIgnoreIfNull]
        public bool? BuzzerOutput3 { get; set; }

        /// <summary>
        /// The Description attributes on the implement sensors below carry display labels only;
        /// they do not affect storage.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("Sensor de ração")]
        public bool? FeedSensor { get; set; }

        [BsonIgnoreIfNull]
        [Description("Sensor Basculante")]
        public bool? DumpSensor { get; set; }

        [BsonIgnoreIfNull]
        [Description("Sensor Tanque")]
        public bool? TankSensor { get; set; }

        [BsonIgnoreIfNull]
        [Description("Tomada de força")]
        public bool? PTOSensor { get; set; }

        [BsonIgnoreIfNull]
        [Description("Sensor Rosca")]
        public bool? ScrewSensor { get; set; }

        [BsonIgnoreIfNull]
        public bool? DoorClosed { get; set; }

        [BsonIgnoreIfNull]
        public bool? DoorLocked { get; set; }

        [BsonIgnoreIfNull]
        public bool? Trunk { get; set; }

        [BsonIgnoreIfNull]
        public bool? Seatbelt { get; set; }

        [BsonIgnoreIfNull]
        public bool? Headlights { get; set; }

        [BsonIgnoreIfNull]
        public bool? HighBeamIndicator { get; set; }

        [BsonIgnoreIfNull]
        public bool? Sensor1 { get; set; }

        [BsonIgnoreIfNull]
        public bool? Sensor2 { get; set; }

        [BsonIgnoreIfNull]
        public bool? Sensor3 { get; set; }

        [BsonIgnoreIfNull]
        public bool? Sensor4 { get; set; }

        [BsonIgnoreIfNull]
        public bool? SlowRunning { get; set; }

        [BsonIgnoreIfNull]
        public bool? ParkingBrake { get; set; }

        [BsonIgnoreIfNull]
        public bool? BrakeSwitch { get; set; }

        [BsonIgnoreIfNull]
        public bool? ClutchSwitch { get; set; }

        /// <summary>
        /// Attention: may not have on devices that should have it.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? MotorBrake { get; set; }

        /// <summary>
        /// This is stored as a flag only; the period it refers to is not held in this class.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? IsRunningOutsidePeriod { get; set; }

        [BsonIgnoreIfNull]
        public bool? AirConditioner { get; set; }
    }
}
