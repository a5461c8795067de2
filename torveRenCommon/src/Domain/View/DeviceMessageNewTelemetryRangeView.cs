/*
 * Holds lower and upper bounds for telemetry readings as one nullable Min/Max pair per measured
 * quantity, in a plain data class with no logic of its own. Every property defaults to null, so a
 * pair that is never set reads as absent rather than as zero. Code that compares bounds has to
 * check HasValue first. Most pairs are double?, while the hour, cutting-pressure and engine-load
 * pairs are int?, so values placed there must be whole numbers.
 */
namespace _torveRen.Common.Domain.View
{
    /// <summary>
    /// Every property has a public setter and no validation, so whatever builds the view fills it
    /// field by field. No check ties a Min to its Max, so a Min above its Max is kept as given.
    /// </summary>
    public class DeviceMessageNewTelemetryRangeView
    {
        public double? MaxSpeed { get; set; }
        public double? MinSpeed { get; set; }
        public double? MaxRpm { get; set; }
        public double? MinRpm { get; set; }
        /// <summary>
        /// The hour pairs are int? rather than double?. Assigning a double to one needs an explicit
        /// cast, which truncates toward zero, so 13.9 becomes 13.
        /// </summary>
        public int? MaxSpeedHour { get; set; }
        public int? MinSpeedHour { get; set; }
        public int? MinLocalPositionDateTimeHour { get; set; }
        public int? MaxLocalPositionDateTimeHour { get; set; }
        /// <summary>
        /// Cutting pressure is held as int? while most other pressures below are double?, so a
        /// fraction is lost when a reading is cast in; 210.6 stored through (int) becomes 210.
        /// </summary>
        public int? MaxCuttingPressure { get; set; }
        public int? MinCuttingPressure { get; set; }
        public double? MaxElevatorRpm { get; set; }
        public double? MinElevatorRpm { get; set; }
        public double? MaxSlicerRpm { get; set; }
        public double? MinSlicerRpm { get; set; }
        public double? MaxSpreaderRpm { get; set; }
        public double? MinSpreaderRpm { get; set; }
        public double? MaxActualApplicationRate { get; set; }
        public double? MinActualApplicationRate { get; set; }
        public double? MaxApplicationFlowRate { get; set; }
        public double? MinApplicationFlowRate { get; set; }
        public double? MaxActualApplicationPressure { get; set; }
        public double? MinActualApplicationPressure { get; set; }
        public double? MaxActualApplicationTankVolume { get; set; }
        public double? MinActualApplicationTankVolume { get; set; }
        /// <summary>
        /// The WithSetPoint pairs are separate properties from the plain rate and pressure pairs
        /// above. Filling one does not fill the other, so each needs its own assignment.
        /// </summary>
        public double? MaxActualApplicationRateWithSetPoint { get; set; }
        public double? MinActualApplicationRateWithSetPoint { get; set; }
        public double? MaxActualApplicationPressureWithSetPoint { get; set; }
        public double? MinActualApplicationPressureWithSetPoint { get; set; }
        public double? MaxWorkedAreaPerformance { get; set; }
        public double? MinWorkedAreaPerformance { get; set; }
        /// <summary>
        /// Each bound is independent, so setting only MinWeatherHumidity leaves MaxWeatherHumidity
        /// null.
        /// </summary>
        public double? MinWeatherHumidity { get; set; }
        public double? MaxWeatherHumidity { get; set; }
        public double? MinWeatherTemperature { get; set; }
        public double? MaxWeatherTemperature { get; set; }
        public double? MinWeatherWind { get; set; }
        public double? MaxWeatherWind { get; set; }
        public double? MinWeatherWindDirection { get; set; }
        public double? MaxWeatherWindDirection { get; set; }
        public double? MinWeatherAtmPressure { get; set; }
        public double? MaxWeatherAtmPressure { get; set; }
        public double? MaxEngineCoolantTemperature { get; set; }
        public double? MinEngineCoolantTemperature { get; set; }
        public double? MaxEngineOilTemperature { get; set; }
        public double? MinEngineOilTemperature { get; set; }
        public double? MaxEngineOilPressure { get; set; }
        public double? MinEngineOilPressure { get; set; }
        public double? MaxIntakeManifoldTemperature { get; set; }
        public double? MinIntakeManifoldTemperature { get; set; }
        public double? MaxEngineFuelRate { get; set; }
        public double? MinEngineFuelRate { get; set; }
        /// <summary>
        /// Engine load is int?, like the hour and cutting-pressure pairs, so a load of 73.5 cast to
        /// int is stored as 73.
        /// </summary>
        public int? MinEngineLoad { get; set; }
        public int? MaxEngineLoad { get; set; }
        public double? MaxAlt { get; set; }
        public double? MinAlt { get; set; }
        public double? MaxPitch { get; set; }
        public double? MinPitch { get; set; }
        public double? MaxTilt { get; set; }
        public double? MinTilt { get; set; }
        public double? MaxSeedRate { get; set; }
        public double? MinSeedRate { get; set; }
        public double? MaxSeedDensity { get; set; }
        public double? MinSeedDensity { get; set; }
        public double? MaxSeedDoubles { get; set; }
        public double? MinSeedDoubles { get; set; }
        public double? MaxSeedPopulation { get; set; }
        public double? MinSeedPopulation { get; set; }
        public double? MaxSeedQuality { get; set; }
        public double? MinSeedQuality { get; set; }
        public double? MaxSeedSingulation { get; set; }
        public double? MinSeedSingulation { get; set; }
        public double? MaxSeedSkips { get; set; }
        public double? MinSeedSkips { get; set; }
        public double? MaxSeedSpacing { get; set; }
        public double? MinSeedSpacing { get; set; }
        public double? MaxSeedCve { get; set; }
        public double? MinSeedCve { get; set; }
        public double? MaxUltrassonicDistance { get; set; }
        public double? MinUltrassonicDistance { get; set; }
        public double? MaxElevatorHourmeter { get; set; }
        public double? MinElevatorHourmeter { get; set; }
        public double? MaxCuttingHeight { get; set; }
        public double? MinCuttingHeight { get; set; }
        public double? MaxHarvestingYield { get; set; }
        public double? MinHarvestingYield { get; set; }
        public double? MaxHarvestingPerformance { get; set; }
        public double? MinHarvestingPerformance { get; set; }
        public double? MaxHarvestingAreaPerformance { get; set; }
        public double? MinHarvestingAreaPerformance { get; set; }
        public double? MaxGrainMoisture { get; set; }
        public double? MinGrainMoisture { get; set; }
        /// <summary>
        /// HarvesterPlatformElevation and PlatformElevationPercent further down are distinct pairs,
        /// so a range written to one does not appear in the other.
        /// </summary>
        public double? MaxHarvesterPlatformElevation { get; set; }
        public double? MinHarvesterPlatformElevation { get; set; }
        /// <summary>
        /// Total and actual harvested weight are two unrelated pairs, and nothing here derives one
        /// from the other.
        /// </summary>
        public double? MaxTotalHarvestedWeight { get; set; }
        public double? MinTotalHarvestedWeight { get; set; }
        public double? MaxActualHarvestedWeight { get; set; }
        public double? MinActualHarvestedWeight { get; set; }
        public double? MaxHarvesterConcaveOpening { get; set; }
        public double? MinHarvesterConcaveOpening { get; set; }
        public double? MaxHarvesterTopSieveOpening { get; set; }
        public double? MinHarvesterTopSieveOpening { get; set; }
        public double? MaxHarvesterLowerSieveOpening { get; set; }
        public double? MinHarvesterLowerSieveOpening { get; set; }
        public double? MaxVacuumPressure { get; set; }
        public double? MinVacuumPressure { get; set; }
        public double? MaxMatRpm { get; set; }
        public double? MinMatRpm { get; set; }
        public double? MaxPrimeExaustRpm { get; set; }
        public double? MinPrimeExaustRpm { get; set; }
        public double? MaxInjectorPressure { get; set; }
        public double? MinInjectorPressure { get; set; }
        public double? MaxIntakeManifoldAbsolutePressure { get; set; }
        public double? MinIntakeManifoldAbsolutePressure { get; set; }
        public double? MaxHydraulicOilTemperature { get; set; }
        public double? MinHydraulicOilTemperature { get; set; }
        public double? MaxActualApplicationVesselWeight { get; set; }
        public double? MinActualApplicationVesselWeight { get; set; }
        public double? MaxPlatformElevationPercent { get; set; }
        public double? MinPlatformElevationPercent { get; set; }
        public double? MaxChopperPressure { get; set; }
        public double? MinChopperPressure { get; set; }
        public double? MaxHydraulicOilLevel { get; set; }
        public double? MinHydraulicOilLevel { get; set; }
        public double? MaxPumpBoxTemperature { get; set; }
        public double? MinPumpBoxTemperature { get; set; }
        /// <summary>
        /// Like every other pair, this one stays null until it is set, so a consumer reading an
        /// untouched view sees null, not 0, for both bounds.
        /// </summary>
        public double? MaxReverseDriveDegree { get; set; }
        public double? MinReverseDriveDegree { get; set; }
    }
}
