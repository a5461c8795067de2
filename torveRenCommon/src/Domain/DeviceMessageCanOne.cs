/*
 * Holds the decoded engine readings of one device message as nullable MongoDB-mapped fields. A
 * reading left null is left out of the stored document rather than written as null. Units appear
 * in the summaries and Description labels where known. A second set of prefixed properties holds
 * its own engine, fuel, speed and climate readings alongside the generic ones.
 */
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
    /// <summary>
    /// Because every property is nullable, a consumer must treat null as not reported rather than
    /// as zero. The same kind of reading can appear under more than one name, such as Ignition and
    /// its obsolete counterpart.
    /// </summary>
    public class DeviceMessageCanOne
    {
        /// <summary>
        /// degree C
        /// </summary>
        [BsonIgnoreIfNull]
        public int? EngineCoolantTemperature { get; set; } // 1

        /// <summary>
        /// Unlike the int reading above, this is a double, so a processed value can carry a
        /// fraction.
        /// </summary>
        [BsonIgnoreIfNull]
        public double? ProcessedEngineCoolantTemperature { get; set; } // 1

        /// <summary>
        /// mV
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? EngineCoolantTemperatureSensVoltage { get; set; }

        /// <summary>
        /// degree C
        /// </summary>
        [BsonIgnoreIfNull]
        public int? IntakeMainfoldTemperature { get; set; } //1

        /// <summary>
        /// degree C
        /// </summary>
        [BsonIgnoreIfNull]
        public int? TransmissionFluidTemperature { get; set; } //1

        /// <summary>
        /// degree C
        /// </summary>
        [BsonIgnoreIfNull]
        public int? AirInletTemperature { get; set; } //1

        /// <summary>
        /// kPa
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? AirCollectorTurboPressure { get; set; } //1

        /// <summary>
        /// kPa
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? AirFilterRestriction { get; set; }

        [BsonIgnoreIfNull]
        public int? EngineLoad { get; set; } //1

        /// <summary>
        /// Rpm is a float while AvrgRpm below is a whole number; they are independent fields, and
        /// nothing here derives one from the other.
        /// </summary>
        [BsonIgnoreIfNull]
        public float? Rpm { get; set; } //k

        [BsonIgnoreIfNull]
        public uint? AvrgRpm { get; set; }

        /// <summary>
        /// The Description strings hold a display label followed by a unit after the bar, for
        /// example L/h here and L on the two fuel totals below.
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("TAXA DO COMBUSTÍVEL | L/h")]
        public float? FuelRate { get; set; } //1

        /// <summary>
        /// km/L
        /// </summary>
        [BsonIgnoreIfNull]
        public float? InstantaneousFuelEconomy { get; set; } //1

        /// <summary>
        /// L
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("COMBUSTÍVEL DE VIAGEM CONSUMIDO | L")]
        public float? EngineTripFuelConsumed { get; set; } //1

        /// <summary>
        /// L
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("COMBUSTÍVEL TOTAL CONSUMIDO | L")]
        public float? EngineTotalFuelUsed { get; set; } //1

        /// <summary>
        /// V
        /// </summary>
        [BsonIgnoreIfNull]
        public float? BatteryVoltage { get; set; } //1

        /// <summary>
        /// h
        /// </summary>
        [BsonIgnoreIfNull]
        [Description("HORAS TOTAIS DO MOTOR | H")]
        public float? TotalEngineHours { get; set; } //k

        [BsonIgnoreIfNull]
        public float? Speed { get; set; }

        /// <summary>
        /// The four alert fields are separate unsigned values that nothing here ties together, so
        /// each must be checked for null on its own.
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? AlertMessages { get; set; }

        [BsonIgnoreIfNull]
        public uint? AlertMessagesSpn { get; set; }

        [BsonIgnoreIfNull]
        public uint? AlertMessagesFmi { get; set; }

        [BsonIgnoreIfNull]
        public uint? AlertMessagesOccurence { get; set; }

        [BsonIgnoreIfNull]
        public bool? RedStopLampStatus { get; set; } //k

        [BsonIgnoreIfNull]
        public bool? AmberWarningLampStatus { get; set; } //k

        [BsonIgnoreIfNull]
        public bool? PulverizerRefillingPumpStatus { get; set; }

        [BsonIgnoreIfNull]
        public bool? PulverizerRefillingPumpActivationKey { get; set; }

        [BsonIgnoreIfNull]
        public bool? PulverizingPumpStatus { get; set; }

        [BsonIgnoreIfNull]
        public bool? PulverizingPumpActivationKey { get; set; }

        [BsonIgnoreIfNull]
        public bool? PtoActivationKey { get; set; }

        [BsonIgnoreIfNull]
        public bool? Ignition { get; set; } //1

        /// <summary>
        /// Obsoleto: Usar Ignition
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? XirgoLibIgnition { get; set; }

        /// <summary>
        /// From here the prefixed properties repeat many of the readings above with their own
        /// types. For example, engine hours is a long here but a float in TotalEngineHours, so code
        /// that merges the two sets has to convert between them.
        /// </summary>
        [BsonIgnoreIfNull]
        public bool? XirgoLibEngineWorking { get; set; }

        [BsonIgnoreIfNull]
        public uint? XirgoLibPtoStatus { get; set; }

        [BsonIgnoreIfNull]
        public float? XirgoLibEngineRpm { get; set; } //k

        [BsonIgnoreIfNull]
        public float? XirgoLibEngineLoad { get; set; } //k

        [BsonIgnoreIfNull]
        public uint? XirgoLibEngineTemperature { get; set; } //k

        [BsonIgnoreIfNull]
        public int? XirgoLibEnginePercentTorque { get; set; }

        [BsonIgnoreIfNull]
        public float? XirgoLibWheelSpeed { get; set; }

        [BsonIgnoreIfNull]
        public float? XirgoLibFuelRate { get; set; }

        [BsonIgnoreIfNull]
        public float? XirgoLibTotalFuelUsed { get; set; }

        [BsonIgnoreIfNull]
        public long? XirgoLibTotalEngineHours { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoLibPedalPosition { get; set; }

        [BsonIgnoreIfNull]
        public uint? XirgoLibTimeOfHarvesting { get; set; }

        [BsonIgnoreIfNull]
        public uint? XirgoLibHarvestedArea { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoLibAdBlueLevel { get; set; }

        [BsonIgnoreIfNull]
        public uint? XirgoHumidity { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoLibFuelLevel1 { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoLibFuelLevel2 { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoLibExtAirTemperature { get; set; }

        [BsonIgnoreIfNull]
        public int? XirgoCabineAirTemperature { get; set; }

        [BsonIgnoreIfNull]
        public uint? XirgoVehicleSpeed { get; set; }

        /// <summary>
        /// Unlike the other properties, this one starts in lowercase. The BSON element name follows
        /// the property name unless a convention changes it, so renaming it changes the field name
        /// in stored documents.
        /// </summary>
        [BsonIgnoreIfNull]
        public uint? oilPressure {  get; set; }
    }
}
