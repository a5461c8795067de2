namespace _torveRen.Common.Data.Device;

/// <summary>
/// The visits of a device to points over a period, in total and week by week.
/// </summary>
public class DevicePointMetricSummary
{
    public string DeviceId { get; set; }
    public double TotalIn { get; set; }
    public int Visits { get; set; }
    public int VisitsWithoutJustification { get; set; }
    public List<DevicePointMetricByWeekSummary> SummaryByWeek { get; set; }
}

/// <summary>
/// The visits of one week; Start and End are "dd/MM" texts.
/// </summary>
public class DevicePointMetricByWeekSummary
{
    public string Start { get; set; }
    public string End { get; set; }
    public double TotalIn { get; set; }
    public int Visits { get; set; }
    public int VisitsWithoutJustification { get; set; }
}
