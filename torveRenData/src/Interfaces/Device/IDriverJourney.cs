/*
 * Declares storage and queries for driver journey events. Each event has a driver, user, device,
 * an EnumDriverJourneyType, a time and a humanChanged flag. Events are added singly or in bulk,
 * edited, deleted by id or by driver and Interval, and read back by user, device or driver, or as
 * the latest event before a cutoff. GetJourneyDetail takes an already-built list of journeys plus
 * an Interval, so callers load the journeys before asking for detail.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device;

public interface IDriverJourney
{
    /// <summary>
    /// This GetAll needs the journey settings list and the driver object in addition to user and
    /// Interval.
    /// </summary>
    List<DriverJourney> GetAll(string userId, Interval interval, List<DriverJourneySetting> settings, Common.Domain.Driver driver);
    List<DriverJourney> GetAllByUser(string userId, Interval interval);
	void UpdateUserByDriver(List<string> driversId, string userId);
	/// <summary>
	/// GetAllForDevice caps its result with an int limit.
	/// </summary>
	List<DriverJourney> GetAllForDevice(string deviceId, int limit);
    JourneyDetailData GetJourneyDetail(List<DriverJourney> journeyData, Interval interval);
    bool JourneyWithHumanChange(string driverId, Interval interval);
    void InsertBulk(List<DriverJourney> journeys);
    /// <summary>
    /// alwaysHundredPercent is a nullable bool, so an event may leave it unset. humanChanged and
    /// location are required.
    /// </summary>
    void Add(
        string creatorId,
        string creatorName,
        string driverId,
        string userId,
        string deviceId,
        EnumDriverJourneyType type,
        DateTime dateTime,
        bool humanChanged,
        bool? alwaysHundredPercent,
        LocationNew location);

    /// <summary>
    /// Edit takes the editor's id and name, the journey id, a new type and time, and userUpdate,
    /// and returns the edited journey.
    /// </summary>
    DriverJourney Edit(
        string creatorId,
        string creatorName,
        string journeyId,
        EnumDriverJourneyType type,
        DateTime dateTime,
        string userUpdate);

    List<DriverJourney> GetAllByDriver(string userId, Interval interval);
    DriverJourney Get(string journeyId);
    DriverJourney GetLastEvent(string driverId, DateTime beforeTime);
    /// <summary>
    /// GetLastJorney has three overloads: by driver and cutoff time, by driver and cutoff with a
    /// list of allowed event types, and by a single string parameter named deviceId.
    /// </summary>
    DriverJourney GetLastJorney(string driverId, DateTime beforeTime);
	DriverJourney GetLastJorney(string driverId, DateTime beforeTime, List<EnumDriverJourneyType> events);
	DriverJourney GetLastJorney(string deviceId);
    void Delete(string journeyId);
    /// <summary>
    /// The second Delete overload adds a bool flag to the journey id.
    /// </summary>
    void Delete(string journeyId, bool fisically);
    void DeleteAll(string driverId, Interval interval);
    void DeleteAll(string driverId, string deviceId, Interval interval);
    /// <summary>
    /// DeleteAllFromRfid and DeleteAllFromRfidWithStatus share driver and Interval; the second also
    /// takes one journey type.
    /// </summary>
    void DeleteAllFromRfid(string driverId, Interval interval);
    void DeleteAllFromRfidWithStatus(string driverId, Interval interval, EnumDriverJourneyType type);
    /// <summary>
    /// Any returns a bool for a user, journey type and DateTime.
    /// </summary>
    bool Any(string userId, EnumDriverJourneyType type, DateTime dateTime);
}
