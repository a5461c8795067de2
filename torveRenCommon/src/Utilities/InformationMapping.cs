/*
 * Turns Information and TransmissionReason values into display text: Portuguese names, measurement
 * units and hex colors. Each public getter rebuilds its whole lookup dictionary from the flags it
 * is given on every call, then reads one key from it. Nothing is cached or shared between calls,
 * so a caller may change a returned dictionary without affecting later lookups. Names start from
 * each enum value's description, and machine-type flags then overwrite selected entries. Units
 * come from one of three fixed tables chosen by the flags, and colors come from one of two
 * palettes chosen by the company string. A missing key gives a placeholder name, an empty unit, or
 * an empty color with a logged error.
 */
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Log;
using System.Collections.Generic;
using static _torveRen.Common.Log.Logger;

namespace _torveRen.Common.Utilities;

public static class InformationMapping
{
    /// <summary>
    /// Builds the full name table for these flags and returns the entry for canInformation, or the
    /// placeholder text when the key is absent. The flag parameters are not in the same positions
    /// as in GetUnit, whose second parameter is isSubsoiler rather than isAccura, so name the
    /// arguments when calling either method.
    /// </summary>
    public static string GetName(this Information canInformation, bool isSpreader = false, bool isAccura = false, bool isPlanter = false, bool isMarchesan = false, bool isMeiosisHarvester = false, bool isSugarcaneHarvester = false)
    {
        return CanInformationNameList(isSpreader, isAccura, isPlanter, isMarchesan, isMeiosisHarvester, isSugarcaneHarvester).TryGetValue(canInformation, out var value)
            ? value
            : "[Não Mapeado]";
    }

    /// <summary>
    /// Flag blocks overwrite entries in a fixed order, so when two blocks touch the same key the
    /// later one wins. Example: with isPlanter, isMarchesan and isSpreader all true,
    /// ApplicationRate ends with the spreader text because that block runs after the planter block,
    /// while SeedSkips and SeedDoubles keep the planter text. Flags that are not listed in any
    /// block have no effect.
    /// </summary>
    public static Dictionary<Information, string> CanInformationNameList(bool isSpreader = false, bool isAccura = false, bool isPlanter = false, bool isMarchesan = false, bool isMeiosisHarvester = false, bool isSugarcaneHarvester = false)
    {
        var list = new Dictionary<Information, string>();

        // Seeds the table with the description of each value GetValues yields, so keys that no
        // flag block touches keep their default name.
        foreach (var item in EnumHelper<Information>.GetValues())
        {
            list.Add(item, item.GetDescription());
        }

        // Both flags must be true; isPlanter alone or isMarchesan alone leaves the three planter
        // entries at their descriptions.
        if (isPlanter && isMarchesan)
        {
            list[Information.ApplicationRate] = "Taxa de fertilização";
            list[Information.SeedSkips] = "Falha de sementes";
            list[Information.SeedDoubles] = "Duplas de sementes";
        }

        if (isAccura)
        {
            // isAccura only renames SpreaderRpm; GetUnit has no matching flag, so the unit of
            // SpreaderRpm stays "rpm" in every table.
            list[Information.SpreaderRpm] = "Rotação dos Discos";
        }

        if (isSpreader)
        {
            list[Information.ApplicationRate] = "Taxa de distribuição";
            list[Information.ApplicationPressure] = "Pressão da distribuição";
            list[Information.ApplicationFlowRate] = "Taxa da distribuição";
            list[Information.ApplicationTotalVolume] = "Volume distribuído";
        }

        // Only the name changes; Pitch has the same "º" unit in all three unit tables.
        if (isMeiosisHarvester)
        {
            list[Information.Pitch] = "Inclinação";
        }

        // Pairs with the sugarcane unit table, which is the only table that gives PrimeExaustRpm a
        // unit.
        if (isSugarcaneHarvester)
        {
            list[Information.PrimeExaustRpm] = "Rotação do exaustor primário";
        }

        return list;
    }

    /// <summary>
    /// Looks the key up in the table that CanInformationUnitList picks for these flags. It returns
    /// string.Empty when the key is absent, which cannot be told apart from entries mapped to an
    /// empty unit, such as ParkingBrake. Example: PrimeExaustRpm yields "rpm" with
    /// isSugarcaneHarvester set, but "" with no flags, because only the sugarcane table lists it.
    /// </summary>
    public static string GetUnit(this Information canInformation, bool isSpreader = false, bool isSubsoiler = false, bool isPlanter = false, bool isMarchesan = false, bool isSugarcaneHarvester = false)
    {
        return CanInformationUnitList(isSpreader, isSubsoiler, isPlanter, isMarchesan, isSugarcaneHarvester).TryGetValue(canInformation, out var value) ? value : string.Empty;
    }

    /// <summary>
    /// Picks one whole table by precedence: isSpreader or isSubsoiler first, then
    /// isSugarcaneHarvester, then the default. Tables are never merged, so with isSpreader and
    /// isSugarcaneHarvester both set, PrimeExaustRpm has no unit. isPlanter and isMarchesan are
    /// read only by the default table.
    /// </summary>
    public static Dictionary<Information, string> CanInformationUnitList(bool isSpreader = false, bool isSubsoiler = false, bool isPlanter = false, bool isMarchesan = false, bool isSugarcaneHarvester = false)
    {
        if (isSpreader || isSubsoiler)
        {
            // Spreader and subsoiler table. ApplicationRate and ApplicationFlowRate use mass
            // units, and ApplicationPressure has no unit. It adds ActualApplicationVesselWeight
            // but lacks the seed, harvest, Sections, WorkedAreaPerformance and tank-volume keys of
            // the default table.
            return new Dictionary<Information, string>
            {
                { Information.Odometer, "Km" },
                { Information.EngineHourmeter, "min" },
                { Information.Speed, "Km/h" },
                { Information.Rpm, "rpm" },
                { Information.EngineTotalFuelUsed, "L" },
                { Information.FuelLevelOne, "L" },
                { Information.EngineOilPressure, "kPa" },
                { Information.EngineOilTemperature, "°C" },
                { Information.EngineCoolantTemperature, "°C" },
                { Information.ParkingBrake, "" },
                { Information.GasPedalPosition, "%" },
                { Information.AmbientAirTemperature, "" },
                { Information.Headlights, "" },
                { Information.ImplementHourmeter, "h" },
                { Information.ElevatorHourmeter, "h" },
                { Information.DiagnosticMessage, "" },
                { Information.CuttingPressure, "Psi" },
                { Information.CuttingHeight, "cm" },
                { Information.SlicerRpm, "rpm" },
                { Information.ElevatorRpm, "rpm" },
                { Information.SpreaderRpm, "rpm" },
                { Information.ApplicationRate, "Kg/ha" },
                { Information.ApplicationPressure, "" },
                { Information.ApplicationFlowRate, "Kg/min" },
                { Information.ApplicationTotalVolume, "L" },
                { Information.WorkedArea, "ha" },
                { Information.Gps, "Latitude e longitude" },
                { Information.EngineLoad, "%" },
                { Information.BatteryVoltage, "" },
                { Information.EngineFuelRate, "L/h" },
                { Information.Pitch, "º" },
                { Information.IntakeAirTemperature, "°C" },
                { Information.IntakeManifoldTemperature, "°C" },
                { Information.UltrassonicDistanceTwo, "cm" },
                { Information.MatRpm, "rpm" },
                { Information.ActualApplicationVesselWeight, "kg" },
                { Information.InjectorPressure, "MPa" },
                { Information.IntakeManifoldAbsolutePressure, "kPa" },
                { Information.HydraulicOilTemperature, "°C" },
                { Information.PlatformElevationPercent, "%" },
                { Information.Tilt, "%" },
                { Information.ChopperPressure, "Psi" },
                { Information.HydraulicOilLevel, "%" },
                { Information.PumpBoxTemperature, "°C" },
                { Information.ReverseDriveDegree, "" },
                { Information.MaPressure, "Bar" },
                { Information.MbPressure, "Bar" }
            };
        }

        if (isSugarcaneHarvester)
        {
            // Same entries and units as the spreader table, plus PrimeExaustRpm; reached only when
            // neither isSpreader nor isSubsoiler is set.
            return new Dictionary<Information, string>
            {
                { Information.Odometer, "Km" },
                { Information.EngineHourmeter, "min" },
                { Information.Speed, "Km/h" },
                { Information.Rpm, "rpm" },
                { Information.EngineTotalFuelUsed, "L" },
                { Information.FuelLevelOne, "L" },
                { Information.EngineOilPressure, "kPa" },
                { Information.EngineOilTemperature, "°C" },
                { Information.EngineCoolantTemperature, "°C" },
                { Information.ParkingBrake, "" },
                { Information.GasPedalPosition, "%" },
                { Information.AmbientAirTemperature, "" },
                { Information.Headlights, "" },
                { Information.ImplementHourmeter, "h" },
                { Information.ElevatorHourmeter, "h" },
                { Information.DiagnosticMessage, "" },
                { Information.CuttingPressure, "Psi" },
                { Information.CuttingHeight, "cm" },
                { Information.SlicerRpm, "rpm" },
                { Information.ElevatorRpm, "rpm" },
                { Information.PrimeExaustRpm, "rpm" },
                { Information.SpreaderRpm, "rpm" },
                { Information.ApplicationRate, "Kg/ha" },
                { Information.ApplicationPressure, "" },
                { Information.ApplicationFlowRate, "Kg/min" },
                { Information.ApplicationTotalVolume, "L" },
                { Information.WorkedArea, "ha" },
                { Information.Gps, "Latitude e longitude" },
                { Information.EngineLoad, "%" },
                { Information.BatteryVoltage, "" },
                { Information.EngineFuelRate, "L/h" },
                { Information.Pitch, "º" },
                { Information.IntakeAirTemperature, "°C" },
                { Information.IntakeManifoldTemperature, "°C" },
                { Information.UltrassonicDistanceTwo, "cm" },
                { Information.MatRpm, "rpm" },
                { Information.ActualApplicationVesselWeight, "kg" },
                { Information.InjectorPressure, "MPa" },
                { Information.IntakeManifoldAbsolutePressure, "kPa" },
                { Information.HydraulicOilTemperature, "°C" },
                { Information.PlatformElevationPercent, "%" },
                { Information.Tilt, "%" },
                { Information.ChopperPressure, "Psi" },
                { Information.HydraulicOilLevel, "%" },
                { Information.PumpBoxTemperature, "°C" },
                { Information.ReverseDriveDegree, "" },
                { Information.MaPressure, "Bar" },
                { Information.MbPressure, "Bar" }
            };
        }

        // Default table, and the only one with seed, harvest, Sections,
        // ActualApplicationTankVolume, WorkedAreaPerformance and VacuumPressure units. It has no
        // PrimeExaustRpm or ActualApplicationVesselWeight. ApplicationRate is Kg/ha only when
        // isPlanter and isMarchesan are both true, otherwise L/ha, which mirrors the both-flags
        // rule used for renaming in CanInformationNameList.
        return new Dictionary<Information, string>
        {
            { Information.Odometer, "Km" },
            { Information.EngineHourmeter, "min" },
            { Information.Speed, "Km/h" },
            { Information.Rpm, "rpm" },
            { Information.EngineTotalFuelUsed, "L" },
            { Information.FuelLevelOne, "L" },
            { Information.EngineOilPressure, "kPa" },
            { Information.EngineOilTemperature, "°C" },
            { Information.EngineCoolantTemperature, "°C" },
            { Information.ParkingBrake, "" },
            { Information.GasPedalPosition, "%" },
            { Information.AmbientAirTemperature, "" },
            { Information.Headlights, "" },
            { Information.BatteryVoltage, "" },
            { Information.ImplementHourmeter, "h" },
            { Information.ElevatorHourmeter, "h" },
            { Information.DiagnosticMessage, "" },
            { Information.CuttingPressure, "Psi" },
            { Information.CuttingHeight, "cm" },
            { Information.SlicerRpm, "rpm" },
            { Information.SpreaderRpm, "rpm" },
            { Information.ElevatorRpm, "rpm" },
            { Information.ApplicationRate, isPlanter && isMarchesan ? "Kg/ha" : "L/ha" },
            { Information.ApplicationPressure, "Pa" },
            { Information.ApplicationFlowRate, "L/min" },
            { Information.ApplicationTotalVolume, "L" },
            { Information.ActualApplicationTankVolume, "L" },
            { Information.WorkedAreaPerformance, "ha/h" },
            { Information.WorkedArea, "ha" },
            { Information.Gps, "Latitude e longitude" },
            { Information.Sections, "" },
            { Information.EngineLoad, "%" },
            { Information.EngineFuelRate, "L/h" },
            { Information.Pitch, "º" },
            { Information.IntakeAirTemperature, "°C" },
            { Information.IntakeManifoldTemperature, "°C" },
            { Information.UltrassonicDistanceTwo, "cm" },
            { Information.SeedRate, "Ks/ha" },
            { Information.SeedPopulation, "kSems/ha" },
            { Information.SeedSingulation, "%" },
            { Information.SeedSkips, "%" },
            { Information.SeedDoubles, "%" },
            { Information.SeedQuality, "%" },
            { Information.SeedDensity, "Sems/m" },
            { Information.SeedSpacing, "mm/Sems" },
            { Information.SeedCve, "%" },
            { Information.HarvestingYield, "kg/ha" },
            { Information.HarvestingPerformance, "kg/h" },
            { Information.HarvestingAreaPerformance, "ha/h" },
            { Information.GrainMoisture, "%" },
            { Information.HarvesterPlatformElevation, "cm" },
            { Information.TotalHarvestedWeight, "kg" },
            { Information.ActualHarvestedWeight, "kg" },
            { Information.HarvesterConcaveOpening, "mm" },
            { Information.HarvesterTopSieveOpening, "mm" },
            { Information.HarvesterLowerSieveOpening, "mm" },
            { Information.VacuumPressure, "Pa" },
            { Information.MatRpm, "rpm" },
            { Information.InjectorPressure, "MPa" },
            { Information.IntakeManifoldAbsolutePressure, "kPa" },
            { Information.HydraulicOilTemperature, "°C" },
            { Information.PlatformElevationPercent, "%" },
            { Information.Tilt, "%" },
            { Information.ChopperPressure, "Psi" },
            { Information.HydraulicOilLevel, "%" },
            { Information.PumpBoxTemperature, "°C" },
            { Information.ReverseDriveDegree, "" },
            { Information.MaPressure, "Bar" },
            { Information.MbPressure, "Bar" }
        };
    }

    /// <summary>
    /// The default company argument selects the first palette. The dictionary is built once for the
    /// ContainsKey test and again for the read. An unmapped reason is reported through
    /// Logger.CaptureMessage at ERROR level, and the method returns an empty string instead of
    /// throwing.
    /// </summary>
    public static string GetPositionStatusColor(this TransmissionReason positionStatus, string company = "Kuhn")
    {
        if (!PositionStatusColorList(company).ContainsKey(positionStatus))
        {
            Logger.CaptureMessage($"TransmissionReason.{positionStatus} name not found.", LogLevel.ERROR, Application.ALIVE);
            return "";
        }
        return PositionStatusColorList(company)[positionStatus];
    }

    /// <summary>
    /// Both palettes cover the same five reasons, so any other TransmissionReason is absent
    /// whichever company is passed.
    /// </summary>
    public static Dictionary<TransmissionReason, string> PositionStatusColorList(string company)
    {
        var list = new Dictionary<TransmissionReason, string>();
        // This is an exact, case-sensitive string comparison with the same literal as
        // GetPositionStatusColor's default; any other value, including null or a differently cased
        // name, gets the second palette.
        if (company == "Kuhn")
        {
            list.Add(TransmissionReason.POSITION_ACCEPTED_BY_POSITION_SERVICE_BUT_REJECTED_BY_GTM_PLATFORM, "#800080");
            list.Add(TransmissionReason.POSITION_PROCESSING_FAILURE, "#B7352A");
            list.Add(TransmissionReason.POSITION_OUTSIDE_COVERAGE_AREA, "#195085");
            list.Add(TransmissionReason.POSITION_NOT_YET_READY, "#E9882C");
            list.Add(TransmissionReason.POSITION_ACCEPTED, "#177539");
        }
        else
        {
            list.Add(TransmissionReason.POSITION_ACCEPTED_BY_POSITION_SERVICE_BUT_REJECTED_BY_GTM_PLATFORM, "#b4265e");
            list.Add(TransmissionReason.POSITION_PROCESSING_FAILURE, "#e74c3c");
            list.Add(TransmissionReason.POSITION_OUTSIDE_COVERAGE_AREA, "#5bc0de");
            list.Add(TransmissionReason.POSITION_NOT_YET_READY, "#e67e22");
            list.Add(TransmissionReason.POSITION_ACCEPTED, "#2ecc71");
        }
        return list;
    }
}
