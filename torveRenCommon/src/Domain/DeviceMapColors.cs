/*
 * Pairs a telemetry layer with five value thresholds, from very low to critical. Each threshold
 * has its own color, given as a list of integers.
 */
using static _torveRen.Common.Enumerator.Telemetry;

namespace _torveRen.Common.Domain;

public class DeviceMapColors {
    /// <summary>
    /// Information is the nested type from Telemetry, brought in by the static using.
    /// </summary>
    public Information LayerType { get; set; }
    public int VeryLowValue { get; set; }
    public int LowValue { get; set; }
    public int MediumValue { get; set; }
    public int HighValue { get; set; }
    public int CriticalValue { get; set; }
    public List<int> VeryLowColor { get; set; }
    public List<int> LowColor { get; set; }
    public List<int> MediumColor { get; set; }
    public List<int> HighColor { get; set; }
    public List<int> CriticalColor { get; set; }
}
