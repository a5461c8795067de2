/*
 * Defines storage and queries for MachineAlert records tied to a device id. Alerts can be created
 * from numeric readings against configured limits, or from free-text custom reasons. Lookups can
 * cover one device, a list of devices, or a time Interval. Further members track notification and
 * read state per alert.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IMachineAlert
    {
        void Insert(MachineAlert machineAlert);
        /// <summary>
        /// Both the reached value and the configured maximum are ints. The minimum is an int? and
        /// can be null, so an alert with only an upper limit passes null for it. The result is a
        /// bool.
        /// </summary>
        bool Create(EnumAlertTypes alertType, DateTime startDateTime, DateTime endDateTime, string deviceId, List<string> messagesId, int reachedValue, int configuredMaxValue, int? configuredMinValue);
        bool CreateCustom(EnumAlertTypes alertType, DateTime startDateTime, DateTime endDateTime, string deviceId, List<string> messagesId, string customAlertReason, string customAlertDetails, bool? isWebAppOnly = null);
        /// <summary>
        /// Takes the same type, interval, device and optional isWebAppOnly keys as CreateCustom.
        /// This gives a matching existence test for custom alerts.
        /// </summary>
        bool ExistsCustom(EnumAlertTypes alertType, DateTime startDateTime, DateTime endDateTime, string deviceId, bool? isWebAppOnly = null);
        void Delete(string id);
        MachineAlert GetById(string id);
        void DeleteByDeviceIdAndInterval(string deviceId, Interval interval);
        List<MachineAlert> GetAll();
        List<MachineAlert> GetAllByDeviceId(string deviceId);
        /// <summary>
        /// This overload differs from the one above only by the Interval argument, which narrows
        /// the same per-device list.
        /// </summary>
        List<MachineAlert> GetAllByDeviceId(string deviceId, Interval interval);
        List<MachineAlert> GetAllByDevicesId(List<string> devicesId, Interval interval);
        List<MachineAlert> GetAllWhatsAppNotNotified();
        List<MachineAlert> GetAllAppNotNotified();
        /// <summary>
        /// The result is a DateTime?, so callers must handle the case where no value comes back.
        /// </summary>
        DateTime? GetLastTimeBefore(string deviceId, DateTime before);
        void MarkAsInvalidAlert(string id);
        void UpdateWhatsAppNotified(string id);
        void MarkAllWhatsAppNotified();
        void MarkAsRead(List<string> ids, string userId, DateTime readDateTime);
        /// <summary>
        /// The quota is passed as an int for each call and checked against one device id. The
        /// result is a bool.
        /// </summary>
        bool AlertQuotaHasBeenReached(string deviceId, int monthlyQuota);
    }
}
