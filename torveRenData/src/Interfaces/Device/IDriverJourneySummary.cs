/*
 * Declares saving, deleting and reading per-driver daily journey totals. Save stores one set of
 * double totals for a driver and date. The reads take a list of driver ids with a start and end
 * time.
 */
using _torveRen.Common.Data.Device;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverJourneySummary
{
    /// <summary>
    /// Both reads, and Delete, take plain start and end DateTimes rather than an Interval.
    /// </summary>
    List<DriverJourneySummaryData> GetSummary(List<string> driversId, DateTime start, DateTime end);
    List<DriverTotalJourneyTripSummaryData> GetNumberOfTrips(List<string> driversId, DateTime start, DateTime end);
    void Save(
        string userId,
        string driverId,
        double totalJourney,
        double totalExtraThirty,
        double totalExtraFifty,
        double totalExtraHundred,
        double totalDirection,
        double totalMeal,
        double totalOvernight,
        double totalNightTrip,
        double totalBankOfHours,
        double totalCompensationHours,
        DateTime date);

    void Delete(string driverId, DateTime start, DateTime end);
}
