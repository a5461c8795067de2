using MongoDB.Bson;

namespace _torveRen.Common.Data.Device;

/// <summary>
/// Metric totals of a device or a day, as the dashboard charts show them.
/// </summary>
public class DeviceMetricDashboardData
{
    public ObjectId DeviceId { get; set; }
    public DateTime Date { get; set; }
    public double Distance { get; set; }
    public double DistanceOutOfAllowedPeriod { get; set; }
    public int NumberOfSpeedExceed { get; set; }
    public int NumberOfRpmMovingExceed { get; set; }
    public int NumberOfRpmStoppedExceed { get; set; }
    public int NumberOfSpeedRpmExceed { get; set; }
    public int NumberIdlingTimeAlerts { get; set; }
    public int TotalTimeInSeconds { get; set; }
    public int TotalTimOnMovingInSeconds { get; set; }
}
