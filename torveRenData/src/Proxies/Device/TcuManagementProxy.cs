using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Common = _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    /// <summary>
    /// Stock of telematics units (TCUs), keyed by IMEI: purchase, sale to a company, binding to a
    /// machine and to a licence key, blocking and return to stock, alert and notation settings.
    /// </summary>
    public class TcuManagementProxy : MongoBaseNew<Common.Domain.TcuManagement>, ITcuManagement
    {
        /// <summary>
        /// The company that buys every TCU first and takes it back (Device.IsNorvelixCompany).
        /// </summary>
        private const string NorvelixCompanyId = "588f2e77ba57d02cc837589e";

        public TcuManagementProxy() : base(true, true, true, true, false) { }

        private FilterDefinition<Common.Domain.TcuManagement> ImeiFilter(string Imei)
        {
            return this.mongoFilter.Eq(x => x.Imei, long.Parse(Imei));
        }

        private bool UpdateByImei(string Imei, params UpdateDefinition<Common.Domain.TcuManagement>[] updates)
        {
            return this.MongoUpdate(this.ImeiFilter(Imei), this.mongoUpdate.Combine(updates));
        }

        private List<Common.Domain.TcuManagement> GetAllBetween<TField>(Expression<Func<Common.Domain.TcuManagement, TField>> field, Interval interval)
        {
            return this.MongoList(this.mongoFilter.And(
                this.mongoFilter.Gte(field, (TField)(object)interval.Start),
                this.mongoFilter.Lte(field, (TField)(object)interval.End)));
        }

        /// <summary>
        /// Unbinds the TCU from its machine and licence and puts it back in stock.
        /// </summary>
        private List<UpdateDefinition<Common.Domain.TcuManagement>> ReturnToStockUpdates()
        {
            return new List<UpdateDefinition<Common.Domain.TcuManagement>>
            {
                this.mongoUpdate.Set(x => x.Status, EnumTcuManagementStatus.IN_STOCK),
                this.mongoUpdate.Set(x => x.IsBeingUsedAsPoC, false),
                this.mongoUpdate.Unset(x => x.DeviceId),
                this.mongoUpdate.Unset(x => x.DeviceManufacturer),
                this.mongoUpdate.Unset(x => x.InstallationDateTime),
                this.mongoUpdate.Unset(x => x.LastLicenseKey)
            };
        }

        public void Insert(Common.Domain.TcuManagement TcuManagementData)
        {
            this.MongoInsert(TcuManagementData);
        }

        /// <summary>
        /// A TCU enters stock once: an IMEI already registered returns false without writing.
        /// </summary>
        public bool Create(string Imei, DateTime AcquisitionDateTime, string InvoiceNumber, string UserId, string ownership)
        {
            if (this.GetByImei(Imei) != null) return false;

            this.MongoInsert(new Common.Domain.TcuManagement
            {
                Imei = long.Parse(Imei),
                AcquisitionDateTime = AcquisitionDateTime,
                InvoiceNumber = InvoiceNumber,
                Ownership = ObjectId.Parse(ownership),
                Status = EnumTcuManagementStatus.IN_STOCK
            });

            return true;
        }

        /// <summary>
        /// Gives the TCU the owner company's alert limits (Company.AlertsValue, keyed by alert type
        /// code); an owner without limits leaves the TCU as it is.
        /// </summary>
        public void UpdateDefaultAlert(Common.Domain.TcuManagement tcu, string ownership)
        {
            var alertsValue = new General.CompanyProxy().GetAlertsValue(ownership);

            if (alertsValue == null || alertsValue.Count == 0) return;

            var alerts = alertsValue.ToDictionary(
                x => (EnumAlertTypes)int.Parse(x.Key),
                x => new AlertSetting { MaxValue = x.Value.MaxValue, MinValue = x.Value.MinValue, Timer = x.Value.Timer, IsCabinAlertEnabled = x.Value.IsCabinAlertEnabled });

            this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, tcu.Id), this.mongoUpdate.Set(x => x.Alerts, alerts));
        }

        public bool TransferOwnership(string Imei, string Iccid, string InvoiceSaleNumber, string OwnerCompanyId, DateTime TransferDateTime)
        {
            return this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.Iccid, Iccid),
                this.mongoUpdate.Set(x => x.InvoiceSaleNumber, InvoiceSaleNumber),
                this.mongoUpdate.Set(x => x.Ownership, ObjectId.Parse(OwnerCompanyId)),
                this.mongoUpdate.Set(x => x.OwnershipTransferDateTime, TransferDateTime));
        }

        public bool BindTcuToMachine(string Imei, string DeviceId, int Manufacturer, DateTime InstallationDateTime, bool IsPoc)
        {
            return this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                this.mongoUpdate.Set(x => x.DeviceManufacturer, Manufacturer),
                this.mongoUpdate.Set(x => x.InstallationDateTime, InstallationDateTime),
                this.mongoUpdate.Set(x => x.IsBeingUsedAsPoC, IsPoc),
                this.mongoUpdate.Set(x => x.Status, EnumTcuManagementStatus.INSTALLED));
        }

        /// <summary>
        /// The key becomes the TCU's last licence and lifts a block; a renewal ends the
        /// reactivation process.
        /// </summary>
        public void BindTcuToLicenseKey(string Imei, string KeyNumber, bool? isRenovation = false)
        {
            var updates = new List<UpdateDefinition<Common.Domain.TcuManagement>>
            {
                this.mongoUpdate.Set(x => x.LastLicenseKey, KeyNumber),
                this.mongoUpdate.Set(x => x.Status, EnumTcuManagementStatus.ACTIVATED),
                this.mongoUpdate.Unset(x => x.BlockDateTime)
            };

            if (isRenovation.GetValueOrDefault())
                updates.Add(this.mongoUpdate.Set(x => x.InReactivationProcess, false));

            this.UpdateByImei(Imei, updates.ToArray());
        }

        /// <summary>
        /// The new TCU takes the machine and the licence key (hash) of the one it replaces.
        /// </summary>
        public void SwitchTcuManagementInfos(string imeiNew, string deviceIdNew, string hash)
        {
            this.UpdateByImei(imeiNew,
                this.mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceIdNew)),
                this.mongoUpdate.Set(x => x.LastLicenseKey, hash),
                this.mongoUpdate.Set(x => x.Status, string.IsNullOrEmpty(hash) ? EnumTcuManagementStatus.INSTALLED : EnumTcuManagementStatus.ACTIVATED));
        }

        public bool BlockTcu(string Imei)
        {
            return this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.Status, EnumTcuManagementStatus.BLOCKED),
                this.mongoUpdate.Set(x => x.BlockDateTime, DateTimeUtil.UtcNow));
        }

        /// <summary>
        /// Unlike ReturnTcuStock, the TCU also goes back to Norvelix's ownership and loses the sale
        /// data.
        /// </summary>
        public bool ReturnTcuToNorvelixStock(string Imei)
        {
            var updates = this.ReturnToStockUpdates();
            updates.Add(this.mongoUpdate.Set(x => x.Ownership, ObjectId.Parse(NorvelixCompanyId)));
            updates.Add(this.mongoUpdate.Unset(x => x.OwnershipTransferDateTime));
            updates.Add(this.mongoUpdate.Unset(x => x.InvoiceSaleNumber));

            return this.UpdateByImei(Imei, updates.ToArray());
        }

        public bool ReturnTcuStock(string Imei)
        {
            return this.UpdateByImei(Imei, this.ReturnToStockUpdates().ToArray());
        }

        public void UpdateDeviceId(string id, string deviceId, int manufacturer)
        {
            this.MongoUpdate(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(deviceId)),
                this.mongoUpdate.Set(x => x.DeviceManufacturer, manufacturer)));
        }

        public void UpdateIccid(string Imei, string Iccid)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.Iccid, Iccid));
        }

        public void UpdateMachine(string Imei, string DeviceId)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.DeviceId, ObjectId.Parse(DeviceId)));
        }

        public void UpdateStatus(string Imei, EnumTcuManagementStatus status)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.Status, status));
        }

        public void UpdateLastLicenseAndInstalation(string Imei, string key, DateTime date)
        {
            this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.LastLicenseKey, key),
                this.mongoUpdate.Set(x => x.InstallationDateTime, date));
        }

        public void UpdateLicenseAndStatus(string Imei, string newLicenseKey)
        {
            this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.LastLicenseKey, newLicenseKey),
                this.mongoUpdate.Set(x => x.Status, EnumTcuManagementStatus.ACTIVATED));
        }

        public void UpdatePoc(string Imei, bool poc)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.IsBeingUsedAsPoC, poc));
        }

        public void UpdateAcquisitionDateTime(string Imei, DateTime Acquisition)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.AcquisitionDateTime, Acquisition));
        }

        public void UpdateInstallationDateTime(string Imei, DateTime Installation)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.InstallationDateTime, Installation));
        }

        public void UpdateTcu(string Imei, string InvoiceNumber, string ReasonDamage, DateTime AcquisitionDateTime, EnumTcuManagementStatus Status, bool isPoc)
        {
            this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.InvoiceNumber, InvoiceNumber),
                this.mongoUpdate.Set(x => x.ReasonDamage, ReasonDamage),
                this.mongoUpdate.Set(x => x.AcquisitionDateTime, AcquisitionDateTime),
                this.mongoUpdate.Set(x => x.Status, Status),
                this.mongoUpdate.Set(x => x.IsBeingUsedAsPoC, isPoc));
        }

        public void UpdateTcuToPending(string Imei)
        {
            this.UpdateStatus(Imei, EnumTcuManagementStatus.PENDING);
        }

        public void UpdateRequestHistory(string Imei, List<TCURequest> request)
        {
            this.UpdateByImei(Imei, this.mongoUpdate.Set(x => x.RequestHistory, request));
        }

        /// <summary>
        /// Drops the pending activation requests and ends a reactivation in progress.
        /// </summary>
        public void CancelActivationRequest(string Imei)
        {
            this.UpdateByImei(Imei,
                this.mongoUpdate.Unset(x => x.RequestHistory),
                this.mongoUpdate.Set(x => x.InReactivationProcess, false));
        }

        public Common.Domain.TcuManagement GetByImei(string Imei)
        {
            return this.MongoFirstOrDefault(this.ImeiFilter(Imei));
        }

        public Common.Domain.TcuManagement GetByIccid(string Iccid)
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Iccid, Iccid));
        }

        /// <summary>
        /// Copies the machine, manufacturer and SIM card of the device whose serial number is the
        /// IMEI; nothing changes when no such device exists.
        /// </summary>
        public void UpdateTracerInfo(string Imei)
        {
            var device = new DeviceProxy().GetBySerialNumber(Imei);

            if (device == null) return;

            this.UpdateByImei(Imei,
                this.mongoUpdate.Set(x => x.DeviceId, device.ID),
                this.mongoUpdate.Set(x => x.DeviceManufacturer, device.Manufacturer),
                this.mongoUpdate.Set(x => x.Iccid, device.ICCID));
        }

        public Common.Domain.TcuManagement GetByKey(string KeyNumber)
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.LastLicenseKey, KeyNumber));
        }

        public List<Common.Domain.TcuManagement> GetAllByOwnership(string OwnerCompanyId)
        {
            return this.MongoList(this.mongoFilter.Eq(x => x.Ownership, ObjectId.Parse(OwnerCompanyId)));
        }

        public List<Common.Domain.TcuManagement> GetAllByStatus(EnumTcuManagementStatus Status)
        {
            return this.MongoList(Status == EnumTcuManagementStatus.ALL ? this.mongoFilter.Empty : this.mongoFilter.Eq(x => x.Status, Status));
        }

        public List<Common.Domain.TcuManagement> GetAllUsedInPocs()
        {
            return this.MongoList(this.mongoFilter.Eq(x => x.IsBeingUsedAsPoC, true));
        }

        public List<Common.Domain.TcuManagement> GetAllBoughtBetween(Interval interval)
        {
            return this.GetAllBetween(x => x.AcquisitionDateTime, interval);
        }

        public List<Common.Domain.TcuManagement> GetAllInstalledBetween(Interval interval)
        {
            return this.GetAllBetween(x => x.InstallationDateTime, interval);
        }

        public List<Common.Domain.TcuManagement> GetAllTransferredBetween(Interval interval)
        {
            return this.GetAllBetween(x => x.OwnershipTransferDateTime, interval);
        }

        public List<Common.Domain.TcuManagement> GetAllBlockedBetween(Interval interval)
        {
            return this.GetAllBetween(x => x.BlockDateTime, interval);
        }

        public List<Common.Domain.TcuManagement> GetAllByImeis(List<long> imeis)
        {
            return this.MongoList(this.mongoFilter.In(x => x.Imei, imeis));
        }

        public void DeleteByImei(string Imei)
        {
            this.MongoDelete(this.ImeiFilter(Imei));
        }

        public void Delete(string id)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }

        public void DeleteAllByOwnership(string OwnerCompanyId)
        {
            this.MongoDelete(this.mongoFilter.Eq(x => x.Ownership, ObjectId.Parse(OwnerCompanyId)));
        }

        public bool UpdateAlertSettings(string imei, EnumAlertTypes type, int maxValue, int? minValue, int? timer, bool isCabinAlertEnabled)
        {
            return this.UpdateByImei(imei, this.mongoUpdate.Set($"{nameof(Common.Domain.TcuManagement.Alerts)}.{type}", new AlertSetting
            {
                MaxValue = maxValue,
                MinValue = minValue,
                Timer = timer,
                IsCabinAlertEnabled = isCabinAlertEnabled
            }));
        }

        public bool DeleteAlertSetting(string imei, EnumAlertTypes type)
        {
            return this.UpdateByImei(imei, this.mongoUpdate.Unset($"{nameof(Common.Domain.TcuManagement.Alerts)}.{type}"));
        }

        public bool ResetAlertSettings(string imei)
        {
            return this.UpdateByImei(imei, this.mongoUpdate.Unset(x => x.Alerts));
        }

        public bool UpdateNotationSettings(string imei, bool isNotationEnabled, int timerDisconnected, int timerAfterStop)
        {
            return this.UpdateByImei(imei, this.mongoUpdate.Set(x => x.NotationSettings, new NotationSettings
            {
                isNotationEnabled = isNotationEnabled,
                TimerDisconnected = timerDisconnected,
                TimerAfterStop = timerAfterStop
            }));
        }
    }
}
