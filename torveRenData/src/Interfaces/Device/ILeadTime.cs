/*
 * Declares storage and queries for lead-time records. Each record links a device and a list of
 * drivers to departure and arrival times, an ordered list of areas, a step path, distance,
 * duration and a uint short id. Add returns the new id as a string. Later calls change status,
 * points, positions, cost, route, drivers or the short id. Reads filter by user, devices, drivers,
 * status, Interval, invoice or name.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ILeadTime
    {
        /// <summary>
        /// Add has three optional trailing parameters: referentialCode (null), leadTimeHashCode (0)
        /// and revenueCost (null).
        /// </summary>
        string Add(string userId, string creatorId, string name, string deviceId, List<string> driversId, DateTime departure, DateTime arrival, List<LeadTimeArea> points, List<GoogleAddressGeometryLocation> steps, int distance, int duration, uint shortId, string referentialCode = null, int leadTimeHashCode = 0, LeadTimeRevenueCost revenueCost = null);
        /// <summary>
        /// This Update takes no creator or referentialCode, names the short id deviceShortId, and
        /// keeps Add's defaults for the hash code and revenue cost.
        /// </summary>
        void Update(string id, string name, string deviceId, List<string> driversId, DateTime departure, DateTime arrival, List<LeadTimeArea> points, List<GoogleAddressGeometryLocation> steps, int distance, int duration, uint deviceShortId, int leadTimeHashCode = 0, LeadTimeRevenueCost revenueCost = null);
        /// <summary>
        /// UpdateShortId is keyed by a device id, not by a lead-time id.
        /// </summary>
        void UpdateShortId(string deviceId, uint deviceShortId);
        void Update(string id, EnumLeadTimeStatus status);
        /// <summary>
        /// This Update writes many tracking fields in one call: status, points, positions, nullable
        /// departure, arrival and distance, a late-departure flag, realDriverId, last check time,
        /// cost and waitingProcess. isOutOfOrderNotification is a nullable bool defaulting to
        /// false.
        /// </summary>
        void Update(string id, EnumLeadTimeStatus status, List<LeadTimeArea> points, List<LeadTimePosition> positions, DateTime? departure, DateTime? arrival, double? distance, bool isLateDepatureNotificationSent, string realDriverId, DateTime lastCheckTime, LeadTimeCost leadTimeCost, bool waitingProcess, bool? isOutOfOrderNotification = false);
        /// <summary>
        /// Update has four overloads chosen by argument types. A DateTime after the id selects this
        /// forced-start write, and a lone EnumLeadTimeStatus selects the status-only write.
        /// </summary>
        void Update(string id, DateTime forceStartTime);
        void UpdateLeadTimePoints(string id, List<LeadTimeArea> points);
        void Delete(string id);
        void SetRouteAsValidated(string id);
        LeadTime Get(string id);
        LeadTime GetByCode(string userId, string referentialCode);
        List<LeadTime> GetReport(string userId, List<string> devicesId, List<string> listDriversIds, Interval interval, List<EnumLeadTimeStatus> status, string invoice, string name);
        List<LeadTime> GetAllUnfinished(Interval interval);
        bool HasAnotherLeadTimeWithThisPlateInThisInterval(string deviceId, string userId, string leadTimeId, Interval interval);
        /// <summary>
        /// GetAll has three overloads: by a device list, by one device and one driver, and by user
        /// with an optional Interval defaulting to null.
        /// </summary>
        List<LeadTime> GetAll(string userId, List<EnumLeadTimeStatus> status, List<string> devicesId);
        List<LeadTime> GetAll(string userId, List<EnumLeadTimeStatus> status, string deviceId, string driverId);
        List<LeadTime> GetAllByStatus(List<EnumLeadTimeStatus> status);
        List<LeadTime> GetAllByPeriod(string userId, string deviceId, Interval interval, EnumLeadTimeStatus status);
        /// <summary>
        /// GetAllTotal takes the same user, status and device filter as the first GetAll but
        /// returns a long.
        /// </summary>
        long GetAllTotal(string userId, EnumLeadTimeStatus status, List<string> devicesId);
        /// <summary>
        /// GetAreaByPointId returns a whole LeadTime for a lead-time id and a point id, not just
        /// the area.
        /// </summary>
        LeadTime GetAreaByPointId(string leadId, string pointId);
        List<LeadTime> GetAll(string userId, Interval interval = null);

        void UpdateDriversId(
           string leadTimeId,
               List<string> driversList);
        void UpdateLeadTimeRoute(
           string leadTimeId,
               LeadTimeRoute route);
		List<LeadTime> GetAllAutomaticReport(string userId, List<string> devicesId, Interval interval);
	}
}
