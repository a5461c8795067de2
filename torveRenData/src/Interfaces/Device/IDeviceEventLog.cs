/*
 * Data-access contract for device event logs: bulk insert, patches of single fields by event log
 * id (justification, speed, trip data, total time, file name and upload status, management
 * history, short id), removal, email marks, and queries by device, driver, event type, file or
 * Interval, one of them paged.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IDeviceEventLog
    {
        void Insert(List<DeviceEventLog> documents);

        /// <summary>
        /// The two Update overloads are chosen by argument type: a string justification binds here,
        /// and an int maxSpeed binds to the next one.
        /// </summary>
        void Update(string deviceEventId, string justification);

        void Update(string deviceEventLogId, int maxSpeed);
        void UpdateTrip(string deviceEventLogId, string driverName, string origin, string destiny, string status, string monitoringNumber);
        void Remove(string deviceEventLogId);
        void RemoveAll(List<string> deviceEventLogIds);
        void UpdateTotalTime(string deviceEventLogId, int? totalTime, LocationNew location);
        void UpdateFileUploadStatus(string deviceEventLogId, string fileName, bool uploadStatus);

        void UpdateFile(string deviceEventLogId, string fileName, string newFileName);
        void Replace(string deviceEventLogId, DeviceEventLog deviceEventLog);
        /// <summary>
        /// userId, driverId and isOpen are optional and default to null. UpdateManagementHistoryAll
        /// takes the same optionals for a list of event log ids with one shared comment.
        /// </summary>
        void UpdateManagementHistory(string deviceEventId, string message, string? userId = null, string? driverId = null, bool? isOpen = null);
        void UpdateShortId(string deviceId, uint deviceShortId);
        void UpdateManagementHistoryAll(List<string> deviceEventLogIds, string comment, string? userId = null, string? driverId = null, bool? isOpen = null);
        void MarkEmailAsSent(List<string> ids);
        void MarkEmailAsUnread(List<string> ids);
        List<DeviceEventLog> GetAllByDriver(string driverId, List<EnumEventLogType> types, Interval interval);
        /// <summary>
        /// limit defaults to 500; GetTotalForEmail returns a long count alongside this method.
        /// </summary>
        List<DeviceEventLog> GetAllForEmail(int limit = 500);
        List<DeviceEventLog> GetAllDriver(Interval interval);
        List<DeviceEventLog> GetAllDevice(Interval interval);
        long GetTotalForEmail();
        DeviceEventLog GetByFile(string deviceId, int manufacturer, int productId, string fileName, bool uploadStatus);

        List<DeviceEventLog> GetAll(List<string> devicesId, List<string> driversId, List<EnumEventLogType> types, Interval interval, int minimumTime = 0);

        List<DeviceEventLog> GetAll(List<string> devicesId, List<EnumEventLogType> types, Interval interval);

        /// <summary>
        /// Only this GetAll overload returns a PaginationResult; paging and driverId default to
        /// null. justification is required, so a three-argument call binds to the List overload
        /// above.
        /// </summary>
        PaginationResult<DeviceEventLog> GetAll(List<string> devicesId, List<EnumEventLogType> types, Interval interval, bool justification, Framework.Criteria.Paging paging = null, string driverId = null);
        bool VerifyIfExists(string deviceId, EnumEventLogType type, Interval interval);
        DeviceEventLog Get(string deviceEventLogId);
        List<DeviceEventLog> GetAll(List<string> ids);
        void LinkDriver(string eventId, string driverId);
        void UpdateByHistory(string eventId, DeviceEventLog.RiskManagementHistory history);
    }
}
