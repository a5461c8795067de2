/*
 * Holds one device message's vehicle and implement readings as a flat set of nullable properties
 * that the MongoDB driver maps to and from a BSON document. Every property carries
 * BsonIgnoreIfNull, so a reading the device did not report is left out of the stored document
 * rather than written as null. When the document is read back, a missing element leaves the
 * property null, so "not reported" and "explicitly null" look the same to callers. The Description
 * attributes only record units and labels as metadata; nothing here converts or checks values
 * against them. The static import of Trip lets its static members and nested types be used here
 * without the Trip prefix.
 */
using static _torveRen.Common.Domain.Trip;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel;

namespace _torveRen.Common.Domain
{
  /// <summary>
  /// Under the driver's default mapping each property name becomes the BSON element name, so
  /// renaming or retyping a property can stop existing documents from loading into it, unless a
  /// convention or attribute elsewhere changes that mapping.
  /// </summary>
  public class DeviceMessageTelemetry
  {
    /// <summary>
    /// Whole meters in a long, so a reading of 1,234.5 km is stored as 1234500; the long type
    /// avoids the int limit of about 2.1 billion meters on high-mileage vehicles.
    /// </summary>
    [BsonIgnoreIfNull, Description("Odometer in Meters")]
    public long? Odometer { get; set; }
    /// <summary>
    /// Kept as whole km/h in an int, unlike Speed further down, which is a float in the same unit.
    /// </summary>
    [BsonIgnoreIfNull, Description("Speed in Km/h")]
    public int? MaxSpeedBySystem { get; set; }

    [BsonIgnoreIfNull, Description("Mass air flow sensor (MAF) air flow rate (g/s)")]
    public int? IntakeAirFlow { get; set; }
    [BsonIgnoreIfNull, Description("The calculated output torque of the engine ( %)")]
    public int? EnginePercentTorque { get; set; }
    [BsonIgnoreIfNull, Description("Ambient Temperature")]
    public int? AmbientAirTemperature { get; set; }
    /// <summary>
    /// This and the two pressures below are whole kilopascals in an int, so any fraction of a kPa
    /// cannot be represented.
    /// </summary>
    [BsonIgnoreIfNull, Description("KPA")]
    public int? IntakeManifoldAbsolutePressure { get; set; }
    [BsonIgnoreIfNull, Description("KPA")]
    public int? BarometricPressure { get; set; }
    [BsonIgnoreIfNull, Description("KPA")]
    public int? EngineTurboPressure { get; set; }
    [BsonIgnoreIfNull, Description("°C")]
    public int? EngineOilTemperature { get; set; }
    [BsonIgnoreIfNull]
    public int? FuelType { get; set; }
    [BsonIgnoreIfNull]
    public int? CurrentGear { get; set; }
    [BsonIgnoreIfNull, Description("Brake pedal position (%)")]
    public int? BrakePedalPosition { get; set; }
    /// <summary>
    /// Holds the raw bit-mapped position number as an int; callers must decode the bits themselves,
    /// since nothing here interprets them.
    /// </summary>
    [BsonIgnoreIfNull, Description("Bit-mapped position number counting front to back facing forward")]
    public int? AxleLocation { get; set; }
    /// <summary>
    /// The four axle weights are separate whole-kilogram fields rather than a list, so a vehicle
    /// with more than four axles cannot be represented here.
    /// </summary>
    [BsonIgnoreIfNull, Description("(Kg)")]
    public int? AxleWeight1 { get; set; }
    [BsonIgnoreIfNull, Description("(Kg)")]
    public int? AxleWeight2 { get; set; }
    [BsonIgnoreIfNull, Description("(Kg)")]
    public int? AxleWeight3 { get; set; }
    [BsonIgnoreIfNull, Description("(Kg)")]
    public int? AxleWeight4 { get; set; }
    [BsonIgnoreIfNull, Description("Gross Combination Vehicle Weight (Kg)")]
    public int? GrossVehicleWeight { get; set; }
    /// <summary>
    /// Box temperatures use float, unlike most engine temperatures in this class, which are
    /// whole-degree ints.
    /// </summary>
    [BsonIgnoreIfNull, Description("(ºC)")]
    public float? BoxTemperature01 { get; set; }
    [BsonIgnoreIfNull, Description("(ºC)")]
    public float? BoxTemperature02 { get; set; }
    [BsonIgnoreIfNull, Description("TDI BelbeVik Information")]
    public TdiData TdiData { get; set; }

    /// <summary>
    /// Declared dynamic, so whatever object is assigned is serialized according to its runtime
    /// type, and the compiler checks no member access on it.
    /// </summary>
    [BsonIgnoreIfNull]
    public dynamic BoxBattery { get; set; }
    [BsonIgnoreIfNull]
    public bool? RightSectionActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? LeftSectionActive { get; set; }
    /// <summary>
    /// The uint? properties in this class cannot hold negative values, so a signed raw reading must
    /// be converted before it is assigned.
    /// </summary>
    [BsonIgnoreIfNull]
    public uint? EngineCoolantTemperatureSensVoltage { get; set; }
    /// <summary>
    /// Separate from EngineTotalHours further down, which is a double in hours; the two are never
    /// linked here and can hold different values.
    /// </summary>
    [BsonIgnoreIfNull, Description("HORAS TOTAIS DO MOTOR | H")]
    public float? TotalEngineHours { get; set; }
    [BsonIgnoreIfNull]
    public bool? Ignition { get; set; }
    [BsonIgnoreIfNull]
    public bool? EngineWorking { get; set; }
    [BsonIgnoreIfNull]
    public uint? PtoStatus { get; set; }
    [BsonIgnoreIfNull]
    public uint? EngineTemperature { get; set; }
    [BsonIgnoreIfNull]
    public int? OutsideAirTemperature { get; set; }
    [BsonIgnoreIfNull]
    public int? CabineAirTemperature { get; set; }
    [BsonIgnoreIfNull]
    public int? TransmissionFluidTemperature { get; set; }


    [BsonIgnoreIfNull]
    public int? AirInletTemperature { get; set; }
    [BsonIgnoreIfNull]
    public uint? DriverIdentifierNumber { get; set; }
    [BsonIgnoreIfNull]
    public uint? AirCollectorTurboPressure { get; set; }
    [BsonIgnoreIfNull]
    public uint? AirFilterRestriction { get; set; }
    [BsonIgnoreIfNull]
    public uint? AvrgRpm { get; set; }
    [BsonIgnoreIfNull, Description("COMBUSTÍVEL DE VIAGEM CONSUMIDO | L")]
    public float? EngineTripFuelConsumed { get; set; }
    [BsonIgnoreIfNull]
    public float? BatteryVoltage { get; set; }
    [BsonIgnoreIfNull]
    public int? AlertMessages { get; set; }
    [BsonIgnoreIfNull]
    public uint? AlertMessagesSpn { get; set; }
    [BsonIgnoreIfNull]
    public uint? AlertMessagesFmi { get; set; }
    [BsonIgnoreIfNull]
    public uint? AlertMessagesOccurence { get; set; }
    [BsonIgnoreIfNull]
    public uint? AlertMessagesSource { get; set; }
    [BsonIgnoreIfNull]
    public bool? RedStopLampStatus { get; set; }
    [BsonIgnoreIfNull]
    public bool? AmberWarningLampStatus { get; set; }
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
    public uint? TimeOfHarvesting { get; set; }
    [BsonIgnoreIfNull]
    public uint? HarvestedArea { get; set; }
    [BsonIgnoreIfNull]
    public uint? HarvesterSlicerRpm { get; set; }
    [BsonIgnoreIfNull]
    public uint? Humidity { get; set; }
    [BsonIgnoreIfNull]
    public int? AirTemperature { get; set; }
    [BsonIgnoreIfNull]
    public float? ActualSprayingApplicationRate { get; set; }
    [BsonIgnoreIfNull, Description("TAXA ATUAL DE APLICAÇÃO DE FERTILIZANTE | KG/HA")]
    public float? ActualFertilizingApplicationRate { get; set; }
    [BsonIgnoreIfNull]
    public float? ActualPercentageApplicationRate { get; set; }
    [BsonIgnoreIfNull]
    public float? SetpointPercentageApplicationRate { get; set; }
    [BsonIgnoreIfNull]
    public float? SprayingFlowRate { get; set; }
    [BsonIgnoreIfNull]
    public float? SetpointSprayingApplicationRate { get; set; }
    [BsonIgnoreIfNull]
    public float? SetpointFertilizingApplicationRate { get; set; }
    /// <summary>
    /// Stored in millimeters as an int, so a 12 m working width is 12000.
    /// </summary>
    [BsonIgnoreIfNull, Description("LARGURA DO TRABALHO | MM")]
    public int? ActualWorkingWidth { get; set; }
    [BsonIgnoreIfNull]
    public int? ActualWorkingLength { get; set; }
    [BsonIgnoreIfNull, Description("ROTAÇÃO DO DISCO | RPM")]
    public uint? RpmFromFertilizerSpreaderDisc { get; set; }
    [BsonIgnoreIfNull]
    public float? ActualSprayingPressure { get; set; }
    [BsonIgnoreIfNull]
    public float? SetpointSprayingPressure { get; set; }
    /// <summary>
    /// A long rather than a bool, so a combined section state is kept as a single number; no
    /// relation to the SectionOneActive to SectionElevenActive flags is enforced here.
    /// </summary>
    [BsonIgnoreIfNull]
    public long? ActualCondensedSectionsWorkState { get; set; }
    [BsonIgnoreIfNull]
    public double? YawCompassBearing { get; set; }
    [BsonIgnoreIfNull]
    public double? Pitch { get; set; }
    [BsonIgnoreIfNull]
    public float? Altitude { get; set; }
    [BsonIgnoreIfNull]
    public double? Latitude { get; set; }
    [BsonIgnoreIfNull]
    public double? Longitude { get; set; }
    /// <summary>
    /// Eleven separate nullable flags, one per section; each one is left out of the stored document
    /// independently when null.
    /// </summary>
    [BsonIgnoreIfNull]
    public bool? SectionOneActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionTwoActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionThreeActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionFourActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionFiveActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionSixActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionSevenActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionEightActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionNineActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionTenActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? SectionElevenActive { get; set; }
    [BsonIgnoreIfNull]
    public bool? WorkingStateFromCanBus { get; set; }
    [BsonIgnoreIfNull]
    public bool? PrescriptionSystemInAutoStatusFlag { get; set; }
    [BsonIgnoreIfNull]
    public uint? FlowmeterInstantaneousFreq { get; set; }
    [BsonIgnoreIfNull]
    public uint? FlowmeterAverageFreq { get; set; }
    [BsonIgnoreIfNull]
    public uint? UltrassonicDistanceOne { get; set; }
    [BsonIgnoreIfNull]
    public uint? UltrassonicDistanceTwo { get; set; }
    [BsonIgnoreIfNull]
    public uint? UltrassonicDistanceThree { get; set; }
    [BsonIgnoreIfNull]
    public uint? UltrassonicTemperature { get; set; }
    [BsonIgnoreIfNull]
    public uint? RpmFromElevator { get; set; }
    [BsonIgnoreIfNull]
    public double? ElevatorHourmeter { get; set; }
    [BsonIgnoreIfNull]
    public double? CuttingPressure { get; set; }
    [BsonIgnoreIfNull]
    public float? CuttingHeight { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedRate { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedPopulation { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedSingulation { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedSkips { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedDoubles { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedQuality { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedDensity { get; set; }
    [BsonIgnoreIfNull]
    public double? SeedSpacing { get; set; }
    /// <summary>
    /// Counts minutes, not hours, so 1.5 h of work is stored as 90.
    /// </summary>
    [BsonIgnoreIfNull, Description("HORÍMETRO DE TRABALHO ABSOLUTO | MINUTOS")]
    public int? HourmeterWorked { get; set; }
    [BsonIgnoreIfNull, Description("PRESSÃO DE PULVERIZAÇÃO")]
    public double? SprayPressure { get; set; }
    [BsonIgnoreIfNull, Description("VAZÃO DE PULVERIZAÇÃO | LITROS/MINUTO | PVVZ")]
    public double? SprayFlow { get; set; }
    [BsonIgnoreIfNull, Description("VOLUME TOTAL DE PULVERIZAÇÃO | LITROS | PVVT")]
    public double? SprayTotalVolume { get; set; }
    /// <summary>
    /// Unit is hundredths of a hectare, so a value of 250 means 2.5 ha.
    /// </summary>
    [BsonIgnoreIfNull, Description("ÁREA TOTAL DE PULVERIZAÇÃO | CENTÉSIMO DE HECTÁRE | PVAT | RELATIVO")]
    public double? TotalArea { get; set; }
   
    [BsonIgnoreIfNull, Description("Speed in Km/h")]
    public float? Speed { get; set; }
    [BsonIgnoreIfNull, Description("Temperature of liquid found in engine cooling system ( C°) ")]
    public int? EngineCoolantTemperature { get; set; }
    [BsonIgnoreIfNull, Description("Intake manifold/Air temperature ( C° )")]
    public int? IntakeMainfoldTemperature { get; set; }
    /// <summary>
    /// Has the same description as EnginePercentTorque, but the two are separate properties and
    /// nothing here keeps them in sync.
    /// </summary>
    [BsonIgnoreIfNull, Description("The calculated output torque of the engine ( %)")]
    public int? EngineLoad { get; set; }
    [BsonIgnoreIfNull]
    public int? Rpm { get; set; }
    [BsonIgnoreIfNull, Description("Amount of fuel consumed by engine per unit of time (L/h)")]
    public int? EngineFuelRate { get; set; }
    [BsonIgnoreIfNull, Description(" Current fuel economy at current vehicle velocity Km/L")]
    public int? InstantaneousFuelEconomy { get; set; }
    [BsonIgnoreIfNull, Description("Accumulated amount of fuel used during vehicle operation (L)")]
    public int? EngineTotalFuelUsed { get; set; }
    [BsonIgnoreIfNull, Description("Hour")]
    public double? EngineTotalHours { get; set; }
    [BsonIgnoreIfNull, Description("Accelerator pedal position (%)")]
    public int? ThrottlePedalPosition { get; set; }
    [BsonIgnoreIfNull, Description("(L)")]
    public int? AdBlueLevel { get; set; }
    [BsonIgnoreIfNull, Description("Level in L")]
    public int? FuelLevel1 { get; set; }
    [BsonIgnoreIfNull, Description("Level in L")]
    public int? FuelLevel2 { get; set; }
    [BsonIgnoreIfNull, Description("KPA")]
    public int? EngineOilPressure { get; set; }

    /// <summary>
    /// Shares the L/h unit with EngineFuelRate, but this one is a float and keeps fractional
    /// litres, while EngineFuelRate is a whole-number int.
    /// </summary>
    [BsonIgnoreIfNull, Description("TAXA DO COMBUSTÍVEL | L/h")]
    public float? FuelRate { get; set; }
  }
}
