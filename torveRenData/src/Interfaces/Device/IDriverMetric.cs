/*
 * Declares storage and reporting for per-driver driving metrics. Save records one set of speed,
 * distance, time and event-count figures for a driver and date. The reads return those records by
 * driver and Interval, or roll them into yearly summaries, dashboard rows and rankings.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverMetric
{
    List<DriverMetric> GetAll(string driverId, Interval interval);
	/// <summary>
	/// GetAll is overloaded for one driver id or a list of drivers. GetAllMultiple also takes a
	/// list and an Interval, so two entry points accept the same argument shapes.
	/// </summary>
	List<DriverMetric> GetAll(List<string> drivers, Interval interval);
	/// <summary>
	/// The yearly summary takes a plain int year instead of an Interval.
	/// </summary>
	List<DriverDataSummary> GetAllDriverYearlySummary(List<string> driversId, int year);
	List<DriverMetric> GetAllMultiple(List<string> driversId, Interval interval);
    /// <summary>
    /// Save takes more than thirty positional arguments. Speeds and distances are doubles;
    /// percentages, durations named InSeconds, and event counts are ints. Long runs of neighbouring
    /// ints mean a misplaced count still compiles. The list ends with the directions list, then
    /// date, startTime and endTime.
    /// </summary>
    void Save(	
        string driverId,
        double maxSpeed,
        double averageSpeed,
        double distance,
        double distanceOutOfAllowedPeriod,
        double distanceTraveledOverMaximumSpeed,
        int totalOnPercentage,
        int totalOffPercentage,
        int totalTimeOnInSeconds,
        int totalTimeEngineInSeconds,
        int totalTimOnMovingInSeconds,
        int totalOnOutOfAllowedPeriodInSeconds,
        int totalTimeTraveledOverMaximumSpeed,
        int numberOfStopsOn,
        int numberOfSpeedExceed,
        int numberOfRpmMovingExceed,
        int numberOfRpmStoppedExceed,
        int numberOfSpeedRpmExceed,
        int numberOfSpeedExceed0Percent,
        int numberOfSpeedExceed10Percent,
        int numberOfSpeedExceed20Percent,
        int numberOfSpeedExceed50Percent,
        int numberOfSpeedRoadExceed,
        int numberOfSpeedRoadExceed10Percent,
        int numberOfSpeedRoadExceed20Percent,
        int numberOfSpeedRoadExceed50Percent,
        int numberOfMovingOutsideAllowedPeriod,
        int numberOfAccelerationExceed,
        int numberOfDecelerationExceed,
        int numberOfCurveExceed,
        int numberOfAccelerationExceedDangerous,
        int numberOfDecelerationExceedDangerous,
        int numberOfCurveExceedDangerous,
        int numberOfIdlingTimeExceed,
        int numberOfUninterruptedDrivingExceeded,
        List<DeviceDirection> directions,
        DateTime date,
        DateTime startTime,
        DateTime endTime);
    void RemoveAll(string deviceId);

    /// <summary>
    /// GetDashboard and GetRanking return IEnumerable rather than List, so a caller that needs a
    /// count or several passes should materialise the result once.
    /// </summary>
    IEnumerable<DriverMetricDashboardData> GetDashboard(List<string> drivers, Interval interval);
    IEnumerable<DriverRankData> GetRanking(List<string> drivers, Interval interval);
}
