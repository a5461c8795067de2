/*
 * Pairs a driver id with that driver's count of trips.
 */
namespace _torveRen.Common.Data.Device
{
    public class DriverTotalJourneyTripSummaryData
    {
        public string DriverId { get; set; }

        public int TotalTrip { get; set; }
    }
}
