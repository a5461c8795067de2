/*
 * Carries one telemetry point for plotting: a position plus optional machine, engine, weather,
 * planting, harvesting and spraying readings. Most readings are nullable value types, so a value
 * that was not reported stays null rather than zero. EventPropertyLatLngData adds FMI and SPN
 * codes with their descriptions, a source, an occurrence count and a status to the same point
 * shape.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using System;

namespace _torveRen.Common.Data.General
{
    [Serializable]
    public class PropertyLatLngData
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double? Alt { get; set; }
        public double? IntakeManifoldTemperature { get; set; }
        public double? IntakeManifoldAbsolutePressure { get; set; }
        public double? HydraulicTemperature { get; set; }
        /// <summary>
        /// Position times are kept as preformatted strings: a full timestamp here and a separate
        /// hour string in LocalPositionDateTimeHour. As a result, this class performs no time-zone
        /// conversion.
        /// </summary>
        public string LocalPositionDateTime { get; set; }
        public int? EngineLoad { get; set; }
        public string LocalPositionDateTimeHour { get; set; }
        public double? EngineFuelRate { get; set; }
        public double? EngineOilPressure { get; set; }
        public double? EngineOilTemperature { get; set; }
        public double? EngineTotalFuelUsed { get; set; }
        public double? Pitch { get; set; }
        public double? CuttingHeight { get; set; }
        public double? EngineCoolantTemperature { get; set; }
        public double? Rpm { get; set; }
        public double? RpmExtractor { get; set; }
        public double? Speed { get; set; }
        public double? ActualApplicationRate { get; set; }
        public double? ApplicationFlowRate { get; set; }
        public double? ActualApplicationPressure { get; set; }
        public double? TimeElapsed { get; set; }
        public int? Torque { get; set; }
        public double? WeatherHumidity { get; set; }
        public double? WeatherTemperature { get; set; }
        public double? WeatherWind { get; set; }
        public double? WeatherWindDirection { get; set; }
        public double? WeatherAtmPressure { get; set; }
        /// <summary>
        /// Motion and state flags are nullable bools, giving three states: true, false and not
        /// reported.
        /// </summary>
        public bool? IgnitionOn { get; set; }
        public bool? Moving { get; set; }
        public bool? Dislocating { get; set; }
        public bool? Maneuvering { get; set; }
        public bool? isMyMap { get; set; }
        public bool? Working { get; set; }
        /// <summary>
        /// These speeds use uint?, so negative values cannot be held.
        /// </summary>
        public uint? SpreaderRpm { get; set; }
        public uint? ElevatorRpm { get; set; }
        public uint? PrimeExaustRpm { get; set; }
        public uint? SlicerRpm { get; set; }
        /// <summary>
        /// Working width is an integer, unlike the double area and rate figures that follow.
        /// </summary>
        public int? ActualWorkingWidth { get; set; }
        public double? CuttingPressure { get; set; }
        public double? WorkedArea { get; set; }
        public double? WorkedAreaPerformance { get; set; }
        public double? ActualApplicationTankVolume { get; set; }
        public double? UltrassonicDistance { get; set; }
        /// <summary>
        /// Each planting metric is independent and may be null on its own.
        /// </summary>
        public double? SeedRate { get; set; }
        public double? SeedPopulation { get; set; }
        public double? SeedSingulation { get; set; }
        public double? SeedSkips { get; set; }
        public double? SeedDoubles { get; set; }
        public double? SeedDensity { get; set; }
        public double? SeedQuality { get; set; }
        public double? SeedSpacing { get; set; }
        public double? SeedCve { get; set; }
        public bool? EmbeddedWeatherStationData { get; set; }
        public double? ElevatorHourmeter { get; set; }
        public double? HarvestingYield { get; set; }
        public double? HarvestingPerformance { get; set; }
        public double? HarvestingAreaPerformance { get; set; }
        public double? GrainMoisture { get; set; }
        public double? HarvesterPlatformElevation { get; set; }
        public double? TotalHarvestedWeight { get; set; }
        public double? ActualHarvestedWeight { get; set; }
        public double? HarvesterTopSieveOpening { get; set; }
        public double? HarvesterLowerSieveOpening { get; set; }
        public double? HarvesterConcaveOpening { get; set; }
        public double? VacuumPressure { get; set; }
        public uint? MatRpm { get; set; }
        public double? InjectorPressure { get; set; }
        public double? HydraulicOilTemperature { get; set; }
        public double? Tilt { get; set; }
        public double? PumpBoxTemperature { get; set; }
        public double? HydraulicOilLevel { get; set; }
        public double? ChopperPressure { get; set; }
        public double? PlatformElevationPercent { get; set; }
        public uint? ReverseDriveDegree { get; set; }
        public double? ActualApplicationVesselWeight { get; set; }
        /// <summary>
        /// Flag is typed by DeviceMessageNew's nested FlagData. TransmissionReason comes from the
        /// statically imported Telemetry enumerations.
        /// </summary>
        public DeviceMessageNew.FlagData Flag { get; set; }
        public TransmissionReason? TransmissionReason { get; set; }
        /// <summary>
        /// Section states are an array rather than fixed fields, so the section count is set by
        /// whoever fills the point.
        /// </summary>
        public bool[] Sections { get; set; }
        public string Network { get; set; }
        public double? MaPressure { get; set; }
        public double? MbPressure { get; set; }
    }

    /// <summary>
    /// Inherits every position and reading field, so an event point can be plotted like any other
    /// point while also carrying its fault codes.
    /// </summary>
    public class EventPropertyLatLngData : PropertyLatLngData
    {
        /// <summary>
        /// Codes are stored as ints beside their text descriptions; nothing here links the two, so
        /// callers must fill both.
        /// </summary>
        public int Fmi { get; set; }
        public string FmiDescription { get; set; }
        public int Spn { get; set; }
        public string SpnDescription { get; set; }
        public int Source { get; set; }
        public int Occurrence { get; set; }
        public string Status { get; set; }
    }
}
