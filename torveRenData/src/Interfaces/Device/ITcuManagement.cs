/*
 * Declares the data-access contract for Tcu inventory records, keyed mainly by IMEI. It covers
 * registering units, transferring ownership, binding units to machines and license keys,
 * switching, blocking and returning them to stock, and editing individual fields. It also covers
 * request history, per-unit alert and notation settings, and queries by IMEI, ICCID, key, owner,
 * status and time interval. Most mutators take the IMEI string as the record key. UpdateDeviceId
 * and Delete take an id instead, and GetAllByImeis takes IMEIs as long values.
 */
using System.Collections.Generic;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITcuManagement
    {
        void Insert(Common.Domain.TcuManagement TcuManagementData);

        /// <summary>
        /// Builds the record from separate fields and returns a bool, unlike Insert, which takes a
        /// prebuilt TcuManagement and returns nothing.
        /// </summary>
        bool Create(string Imei, System.DateTime AcquisitionDateTime, string InvoiceNumber, string UserId, string ownership);

        void UpdateDefaultAlert(Common.Domain.TcuManagement tcu, string ownership);

        bool TransferOwnership(string Imei, string Iccid, string InvoiceSaleNumber, string OwnerCompanyId, System.DateTime TransferDateTime);

        /// <summary>
        /// The manufacturer is passed as a plain int rather than an enum; the same holds in
        /// UpdateDeviceId.
        /// </summary>
        bool BindTcuToMachine(string Imei, string DeviceId, int Manufacturer, System.DateTime InstallationDateTime, bool IsPoc);

        /// <summary>
        /// isRenovation is nullable but defaults to false, so a caller that omits it passes false,
        /// not null.
        /// </summary>
        void BindTcuToLicenseKey(string Imei, string KeyNumber, bool? isRenovation = false);

        void SwitchTcuManagementInfos(string imeiNew, string deviceIdNew, string hash);

        bool BlockTcu(string Imei);

        bool ReturnTcuToNorvelixStock(string Imei);

        void UpdateDeviceId(string id, string deviceId, int manufacturer);

        void UpdateIccid(string Imei, string Iccid);

        void UpdateMachine(string Imei, string DeviceId);

        void UpdateStatus(string Imei, EnumTcuManagementStatus status);

        void UpdateLastLicenseAndInstalation(string Imei, string key, System.DateTime date);

        void UpdateLicenseAndStatus(string Imei, string newLicenseKey);

        void UpdatePoc(string Imei, bool poc);

        void UpdateAcquisitionDateTime(string Imei, System.DateTime Acquisition);

        void UpdateInstallationDateTime(string Imei, System.DateTime Installation);

        void UpdateTcu(string Imei, string InvoiceNumber, string ReasonDamage, System.DateTime AcquisitionDateTime, EnumTcuManagementStatus Status, bool isPoc);

        void UpdateTcuToPending(string Imei);

        /// <summary>
        /// Takes a whole list of TCURequest entries for the unit rather than a single request.
        /// </summary>
        void UpdateRequestHistory(string Imei, List<Common.Domain.TCURequest> request);

        void CancelActivationRequest(string Imei);

        Common.Domain.TcuManagement GetByImei(string Imei);

        Common.Domain.TcuManagement GetByIccid(string Iccid);

        void UpdateTracerInfo(string Imei);

        Common.Domain.TcuManagement GetByKey(string KeyNumber);

        List<Common.Domain.TcuManagement> GetAllByOwnership(string OwnerCompanyId);

        List<Common.Domain.TcuManagement> GetAllByStatus(EnumTcuManagementStatus Status);

        List<Common.Domain.TcuManagement> GetAllUsedInPocs();

        List<Common.Domain.TcuManagement> GetAllBoughtBetween(Interval interval);

        List<Common.Domain.TcuManagement> GetAllInstalledBetween(Interval interval);

        List<Common.Domain.TcuManagement> GetAllTransferredBetween(Interval interval);

        List<Common.Domain.TcuManagement> GetAllBlockedBetween(Interval interval);

        /// <summary>
        /// IMEIs are passed as long values here, while every other IMEI parameter in this interface
        /// is a string, so callers must convert them.
        /// </summary>
        List<Common.Domain.TcuManagement> GetAllByImeis(List<long> imeis);

        void DeleteByImei(string Imei);

        void Delete(string id);

        void DeleteAllByOwnership(string OwnerCompanyId);

        /// <summary>
        /// minValue and timer are nullable, so an alert type may be given with only a maximum
        /// value.
        /// </summary>
        bool UpdateAlertSettings(string imei, Common.Enumerator.EnumAlertTypes type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled);

        /// <summary>
        /// Removes the setting for one EnumAlertTypes value, while ResetAlertSettings takes only
        /// the IMEI.
        /// </summary>
        bool DeleteAlertSetting(string imei, Common.Enumerator.EnumAlertTypes type);

        bool ResetAlertSettings(string imei);

        /// <summary>
        /// Both timers are plain ints, passed with the on/off flag in one call.
        /// </summary>
        bool UpdateNotationSettings(string imei, bool isNotationEnabled, int timerDisconnected, int timerAfterStop);

        /// <summary>
        /// Separate from ReturnTcuToNorvelixStock; both take only the IMEI.
        /// </summary>
        bool ReturnTcuStock(string Imei);
    }
}
