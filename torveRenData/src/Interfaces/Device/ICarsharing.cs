/*
 * Declares storage for carsharing bookings: creating one with an optional preset ObjectId,
 * updating single fields, finishing it, checking a vehicle's availability over a time window, and
 * listing or counting bookings by user and status.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;

namespace _torveRen.Data.Interfaces.Device;

public interface ICarsharing
{
    /// <summary>
    /// id is an optional nullable ObjectId; vacancies is a nullable int here and in
    /// UpdatePassengers.
    /// </summary>
    void Add(string userId, string deviceId, string driverId, DateTime startTime, DateTime endTime, string observation, List<string> passengers, int? vacancies,
        string origin, string destination, string driverName, ObjectId? id = null);

    void UpdateStatus(string id, EnumCarsharingStatus status);
    void UpdatePassengers(string id, List<string> passengers, int? vacancies);
    void UpdateDistance(string id, double distance);
    void UpdateStartTime(string id, DateTime startTime);
    void UpdateStartMessageId(string id, string startMessageId);
    void UpdateEndMessageId(string id, string endMessageId);
    /// <summary>
    /// Sets both message ids in one call; distance defaults to null so a booking can be finished
    /// without one.
    /// </summary>
    void Finish(string id, string startMessageId, string endMessageId, double? distance = null);
    void UpdateDeviceId(string id, string deviceId);
    List<Carsharing> GetAllInProcess();
    void UpdateNearingEndNotificationSent(string id, bool sent);
    void Delete(string id);
    /// <summary>
    /// Returns a bool for one device over startTime to endTime, while InUseByPeriodList returns a
    /// list of bookings for a user over the same kind of window.
    /// </summary>
    bool IsAvailable(string userId, string deviceId, DateTime startTime, DateTime endTime);
    List<Carsharing> InUseByPeriodList(string userId, DateTime startTime, DateTime endTime);
    Carsharing Get(string id);
    /// <summary>
    /// Only userId, status, devices and drivers are required; interval, origin and destination
    /// default to null and preciseInterval to false.
    /// </summary>
    List<Carsharing> GetAll(string userId, List<EnumCarsharingStatus> status, List<string> devicesId, List<string> driversId,
        Interval interval = null, bool preciseInterval = false, string origin = null, string destination = null);
    long GetTotal(string userId, List<EnumCarsharingStatus> status);
}
