/*
 * Declares storage for scheduled area visits: inserting one, changing its status, fetching it by
 * id, and counting or listing visits by user, device list and status.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;

namespace _torveRen.Data.Interfaces.Device;

public interface IAreaVisitSchedule
{
    /// <summary>
    /// at is a nullable DateTime, so a visit can be inserted with no time; the area is described by
    /// id, name, point and an isPolygon flag.
    /// </summary>
    void Insert(string userId, string creatorId, string creatorName, string deviceId, string deviceName, bool isPolygon, string areaId, string areaName, PointData point, EnumVisitSchedulePeriodicity periodicity, DateTime? at, string observation);
    void UpdateStatus(string visitId, EnumVisitScheduleStatus status);
    AreaVisitSchedule Get(string visitId);
    long GetTotal(string userId, List<string> devicesId, EnumVisitScheduleStatus status);
    List<AreaVisitSchedule> GetAll(string userId, List<string> devicesId, EnumVisitScheduleStatus status);
}
