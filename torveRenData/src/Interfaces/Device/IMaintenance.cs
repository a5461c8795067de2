/*
 * Defines storage for Maintenance records linked to a device, its group, recipients, attachments
 * and comments. A record is written once through the long Add, then changed through several
 * narrower Update overloads: status and timing, notification thresholds, the current long value,
 * or comments. Queries can filter by device list, driver, user, status, type, preventive type or
 * Interval. Some queries return counts or pending summaries instead of records.
 */
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMaintenance
    {
        /// <summary>
        /// In this call, dateFinished is a string. Optional arguments default to PENDING status,
        /// isFactory false, empty cost center and service order number, and a null driverId.
        /// startValue, endValue and actualValue are all longs.
        /// </summary>
        void Add(
            string userId,
            EnumMaintenanceType maintenanceType,
            string deviceId, uint deviceShortId,
            string deviceGroupId, string deviceGroupName,
            string branches,
            string provider,
            string dateFinished,
            List<string> recipients,
            List<string> maintenances,
            EnumMaintenancePreventiveType type,
            long startValue, long endValue, long actualValue, int repeat,
            List<MaintenanceCommentData> comments,
            DateTime updateDate,
            string updateUser,
            List<string> attachments,
            EnumMaintenanceStatus maintenanceStatus = EnumMaintenanceStatus.PENDING,
            bool isFactory = false,
            string deviceCostCenter = "",
            string serviceOrderNumber = "",
            string? driverId = null);
        /// <summary>
        /// This overload takes a complete Maintenance object instead of separate fields. AddMany
        /// takes a list of them.
        /// </summary>
        void Add(Maintenance maintenance);
        void AddMany(List<Maintenance> manyMaintenance);
        void Delete(string maintenanceId);
        /// <summary>
        /// This mirrors the long Add, with maintenanceId first. It has no actualValue, comments or
        /// isFactory arguments, so those fields are left to the narrower Update and UpdateComments
        /// overloads.
        /// </summary>
        void Update(
            string maintenanceId,
            EnumMaintenanceType maintenanceType,
            string userId,
            string deviceId, uint deviceShortId,
            string deviceGroupId, string deviceGroupName,
            string branches,
            string provider,
            string dateFinished,
            List<string> recipients,
            List<string> maintenances,
            EnumMaintenancePreventiveType type,
            long startValue, long endValue, int repeat,
            DateTime updateDate,
            string updateUser,
            List<string> attachments,
            EnumMaintenanceStatus maintenanceStatus = EnumMaintenanceStatus.PENDING,
            string deviceCostCenter = "",
            string serviceOrderNumber = "",
            string? driverId = null);

        /// <summary>
        /// This overload changes status with an audit date and user. Unlike the string dateFinished
        /// in Add, the finish time here is a nullable DateTime, as is startedTime.
        /// </summary>
        void Update(string maintenanceId, EnumMaintenanceStatus status, DateTime updateDate, string updateUser, DateTime? dateFinish = null, DateTime? startedTime = null);
        /// <summary>
        /// The key is deviceId, not maintenanceId. IPercentageOnlineByState has the same signature.
        /// </summary>
        void UpdateShortId(string deviceId, uint deviceShortId);
        /// <summary>
        /// All three notification values are nullable, so a caller can pass only the threshold that
        /// applies, such as a time or an odometer reading.
        /// </summary>
        void Update(string maintenanceId, DateTime? notificationTime, long? odometerNotification, long? hourmeterNotification);
        /// <summary>
        /// actualValue is a long, the same type as startValue and endValue in Add.
        /// </summary>
        void Update(string maintenanceId, long actualValue);
        void UpdateComments(string maintenanceId, List<MaintenanceCommentData> comments);
        void UpdateWhatsAppNotified(string maintenanceId);
        void Update(Maintenance maintenance);
        /// <summary>
        /// StartPending takes only the id. Start also takes an updateUser.
        /// </summary>
        void StartPending(string maintenanceId);
        void Start(string maintenanceId, string updateUser);

        Maintenance Get(string maintenanceId);
        List<Maintenance> GetAllRestrictedByInterval(List<string> devicesId, Interval interval);
        List<Maintenance> GetAll(string userId, EnumMaintenanceStatus? status);
        /// <summary>
        /// Takes both a deviceId and a driverId. The Interval and status are optional and default
        /// to null.
        /// </summary>
        List<Maintenance> GetAll(string deviceId, string driverId, Interval interval = null, EnumMaintenanceStatus? status = null);
        List<Maintenance> GetAll(List<string> devicesId, Interval interval);
        /// <summary>
        /// This overload returns one long for one device. The list overload below returns
        /// MaintenanceCount entries for several devices.
        /// </summary>
        long GetPending(string deviceId);
        /// <summary>
        /// userId defaults to an empty string instead of null.
        /// </summary>
        List<DeviceMaintenancePending> GetAllPending(List<string> deviceIds, string userId = "");
        List<MaintenanceCount> GetPending(List<string> devicesId);
        List<Maintenance> GetAll(EnumMaintenanceStatus status);
        /// <summary>
        /// Takes lists of statuses and types, a string dateFilter, and an optional Interval that
        /// defaults to null.
        /// </summary>
        List<Maintenance> GetAll(List<string> deviceIds,List<EnumMaintenanceStatus> status, List<EnumMaintenanceType> types, string dateFilter, Interval interval = null);
        List<Maintenance> GetByDeviceAndPeriod(string userId, List<string> devicesId, Interval interval);
        /// <summary>
        /// Takes a single status, not a list, and returns a long total across the given devices.
        /// </summary>
        long GetTotal(List<string> devicesId,EnumMaintenanceStatus status);
        /// <summary>
        /// Here status and type are single, non-nullable values. interval and branch are optional
        /// and default to null.
        /// </summary>
        List<Maintenance> GetAllByUser(string userId, List<string> devicesId, EnumMaintenanceStatus status, EnumMaintenanceType type, Interval interval = null, string branch = null);
        List<Maintenance> GetAllWithoutEndStatusAndOfPreventiveType(List<string> deviceIds,EnumMaintenancePreventiveType type);
        List<Maintenance> GetAllWhatsAppNotNotified(List<string> devicesId);

        /// <summary>
        /// Takes a record id and a url. IRevenue has the same signature.
        /// </summary>
        void DeleteFile(string id, string url);
    }
}
