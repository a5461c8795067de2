/*
 * Declares the data-access contract for Tcu license records. Licenses can be created singly,
 * queued for a device, or queued in a batch. They can then be activated, overwritten, revoked,
 * switched, unbound and returned, and queried by key, device, IMEI, SIM ICCID, creator, owner,
 * status, type and time interval. Lookups return domain TcuLicensing objects or lists of them, and
 * state-changing calls return a bool or nothing. Ids, keys and IMEIs are passed as strings, except
 * GetByDeviceIds, which takes nullable MongoDB ObjectIds.
 */
using System.Collections.Generic;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ITcuLicensing
    {
        /// <summary>
        /// Takes a built TcuLicensing and returns a TcuLicensing, so callers can keep the returned
        /// instance instead of the argument.
        /// </summary>
        Common.Domain.TcuLicensing Insert(Common.Domain.TcuLicensing TcuLicensingData);

        void UpdateOwner(string key, string newOwner);

        void UpdateDuration(string key, int duration);

        Common.Domain.TcuLicensing Create(string CreatorUserId, string OwnerCompanyId, int Duration, bool isRenovation, bool isPoc);

        /// <summary>
        /// Unlike Create, this variant ties the new license to a device id and IMEI at creation and
        /// takes no renovation flag.
        /// </summary>
        Common.Domain.TcuLicensing CreateQueuedLicense(string CreatorUserId, string OwnerCompanyId, string DeviceId, int Duration, bool isPoc,string imei);

        /// <summary>
        /// isRenovation is a nullable bool, so null is a third value callers can pass besides true
        /// and false. The device is passed as a domain object, while the key and user ids are
        /// strings.
        /// </summary>
        bool Activate(string KeyNumber, string OwnerCompanyId, string ActivationExecuterUserId, Common.Domain.Device device, bool? isRenovation);

        /// <summary>
        /// Has the same parameter list as Activate, so a call site can move between the two without
        /// reshaping its arguments. Both report their outcome as a bool.
        /// </summary>
        bool OverwriteLicense(string KeyNumber, string OwnerCompanyId, string ActivationExecuterUserId, Common.Domain.Device device, bool? isRenovation);

        bool Revoke(string KeyNumber, string RevokingExecutor, string RevokeReason);

        Common.Domain.TcuLicensing Get(string licenseId);

        /// <summary>
        /// Takes a list of nullable ObjectId values rather than the string device ids used by
        /// GetActiveByMachine and GetAllByMachine.
        /// </summary>
        List<Common.Domain.TcuLicensing> GetByDeviceIds(List<MongoDB.Bson.ObjectId?> DeviceId);

        Common.Domain.TcuLicensing GetByKey(string KeyNumber);

        /// <summary>
        /// Batch counterpart of GetByKey: it takes a list of key numbers and returns a list.
        /// </summary>
        List<Common.Domain.TcuLicensing> NewGetByKeys(List<string> keyNumbers);

        /// <summary>
        /// Batch counterpart of CreateQueuedLicense. Creator, owner and duration are shared across
        /// the batch, while each tuple supplies its own device id, POC flag and IMEI. It returns
        /// nothing, so the created records have to be read back through the query methods.
        /// </summary>
        void NewCreateQueuedLicenses(string creatorUserId, string ownerCompanyId, int duration, List<(string deviceId, bool isPoc, string imei)> devices);

        /// <summary>
        /// Returns a single license for the device, while GetAllByMachine returns a list. The same
        /// single-versus-list pairing repeats for IMEI and SIM ICCID below.
        /// </summary>
        Common.Domain.TcuLicensing GetActiveByMachine(string DeviceId);

        List<Common.Domain.TcuLicensing> GetAllByMachine(string DeviceId);

        Common.Domain.TcuLicensing GetActiveByTcu(string Imei);

        List<Common.Domain.TcuLicensing> GetAllByTcu(string Imei);

        Common.Domain.TcuLicensing GetActiveBySimCard(string Iccid);

        List<Common.Domain.TcuLicensing> GetAllBySimCard(string Iccid);

        List<Common.Domain.TcuLicensing> GetAllCreatedBy(string Creator);

        List<Common.Domain.TcuLicensing> GetAllFromOwner(string Ownership);

        List<Common.Domain.TcuLicensing> NewGetAllFromOwner(string Ownership);

        List<Common.Domain.TcuLicensing> GetAllFromOwnerByStatus(string Ownership, EnumTcuLicensingStatus Status);

        List<Common.Domain.TcuLicensing> GetAllWithDuration(int Duration);

        List<Common.Domain.TcuLicensing> GetAllByStatus(EnumTcuLicensingStatus Status);

        List<Common.Domain.TcuLicensing> GetAllByActivationExecutor(string ActivationExecutor);

        /// <summary>
        /// Takes no arguments and returns nothing, so which licenses it touches is decided entirely
        /// inside the implementation.
        /// </summary>
        void FindAndUpdateExpiredLicenses();

        List<Common.Domain.TcuLicensing> GetAllCreatedBetween(Interval interval);

        List<Common.Domain.TcuLicensing> GetAllActivatedBetween(Interval interval);

        List<Common.Domain.TcuLicensing> GetAllExpiredBetween(Interval interval);

        List<Common.Domain.TcuLicensing> GetAllByType(bool isRenovation, string ownership);

        void DeleteByKey(string KeyNumber);

        void DeleteAllByOwnership(string OwnerCompanyId);

        void UpdateLastEmailNotification(string licenseId, System.DateTime lastEmailNotification);

        /// <summary>
        /// Takes the old device id and IMEI together with the new device id, ICCID and IMEI. The
        /// bool reports whether the switch was carried out.
        /// </summary>
        bool SwitchLicenses(string deviceIdOld, string imeiOld, string deviceIdNew, string IccidNew, string imeiNew);

        bool UnbindTcuLicensing(string imei);

        bool UpdateUserId(string id, string userId);

        bool ReturnLicense(string Imei);

        /// <summary>
        /// Returns an EnumLicenseEvaluationResult rather than a bool, so callers branch on the enum
        /// value for the license they pass.
        /// </summary>
        EnumLicenseEvaluationResult EvaluateAndProcessActiveLicense(Common.Domain.TcuLicensing license);

        void UpdateExpiration(string key, System.DateTime expirationDateTime);
    }
}
