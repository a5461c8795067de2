/*
 * Holds a device's trip summary already shaped for display. It covers engine on and off, ignition,
 * idling and idling over tolerance as formatted strings, percentages and hours, plus idling and
 * direction event counts. A second group of fields ending in OutsidePeriod repeats the same
 * measures for time outside the period. Nothing is computed here, so every related value must be
 * kept consistent by the code that fills it.
 */
namespace _torveRen.Common.Device.Trip.Dto;

public class DeviceTripSummaryDataDto
{
    /// <summary>
    /// The only raw engine-on number. Its formatted, hour and date forms are separate fields set
    /// independently.
    /// </summary>
    public long EngineOn { get; set; }
    public string EngineOnFormatted { get; set; }
    public double EngineOnHours { get; set; }
    public string EngineOnDate { get; set; }
    public string EngineOff { get; set; }
    public string IgnitionOn { get; set; }
    public double Idling { get; set; }
    public string IdlingFormatted { get; set; }
    public string IdlingOverToleranceFormatted { get; set; }
    public int IdlingEventsCount { get; set; }
    public int DirectionEventsCount { get; set; }
    public double PercentageEngineOn { get; set; }
    public double PercentageEngineOff { get; set; }
    public string IdlingTolerance { get; set; }
    public double PercentageInIdling { get; set; }
    public double PercentageIdlingOverTolerance { get; set; }

    /// <summary>
    /// Both this and IgnitionOnOutsidePeriodFormatted are separate strings filled by the producer.
    /// </summary>
    public string IgnitionOnOutsidePeriod { get; set; }

    
    public string EngineOnOutsidePeriodFormatted { get; set; }
    public string EngineOffOutsidePeriodFormatted { get; set; }
    public string IgnitionOnOutsidePeriodFormatted { get; set; }
    public string IdlingOutsidePeriodFormatted { get; set; }
    public string IdlingToleranceOutsidePeriodFormatted { get; set; }
    public double PercentageEngineOnOutsidePeriod { get; set; }
    public double PercentageEngineOffOutsidePeriod { get; set; }

    public double EngineOnHoursOutsidePeriod { get; set; }
    public double PercentageInIdlingOutsidePeriod { get; set; }
    public double PercentageIdlingOverToleranceOutsidePeriod { get; set; }
    public string EngineOnDateOutsidePeriod { get; set; }
    public string IdlingOverToleranceOutsidePeriodFormatted { get; set; }
}
