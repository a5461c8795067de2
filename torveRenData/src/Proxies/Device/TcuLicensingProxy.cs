/*
 * Stores and manages TCU license documents in a MongoDB collection through the inherited Mongo
 * helpers, from key generation to querying, activation, revocation, expiry and deletion. A license
 * is created as ISSUED, or as QUEUED already tied to a device and IMEI. It becomes ACTIVE through
 * Activate or by promotion when the active license expires, and leaves that state as EXPIRED or
 * REVOKED. Activation and expiry also drive the TCU record through the TCU management proxy, which
 * binds, blocks or returns units to stock. Activation and revocation of an active license also
 * update the device's active-license flag through the device proxy. UnbindTcuLicensingHash moves a
 * key back to ISSUED so it can be activated again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Common = _torveRen.Common;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Threading.Tasks;
using _torveRen.Data.Caching;

namespace _torveRen.Data.Proxies.Device
{
    public partial class TcuLicensingProxy : MongoBaseNew<Common.Domain.TcuLicensing>, ITcuLicensing
    {
        /// <summary>
        /// Each proxy instance gets its own TCU management proxy, used to bind keys, block units,
        /// return units to stock and look up TCU records by key or IMEI.
        /// </summary>
        private readonly TcuManagementProxy tcuManagementProxy = new TcuManagementProxy();

        /// <summary>
        /// Reached only through the UpdateDeviceActiveLicenseStatus overloads, which skip calls
        /// that have no device id.
        /// </summary>
        private readonly DeviceProxy deviceProxy = new DeviceProxy();

        public TcuLicensingProxy() : base(true, true, true, true, false) { }

        /// <summary>
        /// Parsed as an ObjectId by Revoke and stored as the RevokingExecutor when the code revokes
        /// a license on its own rather than on a user's request.
        /// </summary>
        private const string AutomaticRevokingExecutor = "552522d424c9391284555cc9";

        /// <summary>
        /// Written as the revoke reason when EvaluateAndProcessActiveLicense finds an expired
        /// active license whose key has no TCU record.
        /// </summary>
        private const string MissingTcuRevokeReason = "Licença revogada automaticamente pois não foi encontrada uma TCU vinculada.";
        private const string ReturnedToStockRevokeReason = "Equipamento retornado para o estoque da Norvelix.";
        /// <summary>
        /// Returns Revoke's result, so an unknown or already revoked key yields false and nothing
        /// is written.
        /// </summary>
        private bool RevokeReturnedToStock(Common.Domain.TcuLicensing license)
        {
            return Revoke(license.KeyNumber, AutomaticRevokingExecutor, ReturnedToStockRevokeReason);
        }

        /// <summary>
        /// Overload for the nullable id stored on a license, used by Revoke; a license without a
        /// DeviceId leaves every device untouched.
        /// </summary>
        private void UpdateDeviceActiveLicenseStatus(ObjectId? deviceId, bool isWithAnActiveLicense)
        {
            if (!deviceId.HasValue) return;

            deviceProxy.UpdateActiveLicenseStatus(deviceId.Value.ToString(), isWithAnActiveLicense);
        }

        /// <summary>
        /// Overload for string ids; null, empty or whitespace ids return before the device proxy is
        /// called.
        /// </summary>
        private void UpdateDeviceActiveLicenseStatus(string deviceId, bool isWithAnActiveLicense)
        {
            if (string.IsNullOrWhiteSpace(deviceId)) return;

            deviceProxy.UpdateActiveLicenseStatus(deviceId, isWithAnActiveLicense);
        }

        /// <summary>
        /// Sets the owning company of the license with this key, with no existence check.
        /// ObjectId.Parse throws a FormatException when newOwner is not a valid 24-digit hex id.
        /// </summary>
        public void UpdateOwner(string key, string newOwner)
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.KeyNumber, key));
            this.MongoUpdate(filter, this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Ownership, ObjectId.Parse(newOwner))));
        }

        /// <summary>
        /// Duration is in months and is counted from CreationDateTime, not from activation.
        /// AddMonths clamps the day, so a license created on the 31st with duration 1 expires on
        /// the last day of the following month.
        /// </summary>
        public void UpdateDuration(string key, int duration)
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.KeyNumber, key));

            var license = this.MongoFirstOrDefault(filter);

            // An unknown key returns silently, because the new expiration cannot be computed
            // without the stored creation date.
            if (license == null) return;

            var expirationDateTime = license.CreationDateTime.AddMonths(duration);

            this.MongoUpdate(filter, this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Duration, duration),
                this.mongoUpdate.Set(x => x.ExpirationDateTime, expirationDateTime)));
        }

        /// <summary>
        /// Builds keys shaped like XXXXX-XXXXX-XXXXX, 17 characters in all, from uppercase letters
        /// and digits. RandomNumberGenerator gives each character a cryptographically random index
        /// into the 36-symbol alphabet, so a part has 36^5 = 60,466,176 possible values. The
        /// HashSet silently drops a part that repeats an earlier one, so the loop runs until three
        /// different parts exist. This makes the chance of a collision with an existing key small,
        /// but callers still check the database.
        /// </summary>
        private static string GenerateKeyNumber()
        {
            // Generating a key number with three distinct groups of 5 alphanumeric characters, uppercase, and divided by hyphens
            var keySet = new HashSet<string>();
            while (keySet.Count < 3)
            {
                // Repeat yields the alphabet five times, and Select picks one random character
                // from each copy, giving a five-character part.
                var part = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 5)
                    .Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
                keySet.Add(part);
            }
            return string.Join("-", keySet);
        }

        /// <summary>
        /// Any KeyNumber the caller set is replaced. The loop regenerates until MongoCount finds no
        /// document with that key. The passed object is changed in place and returned, so the
        /// caller sees the generated key on its own instance.
        /// </summary>
        public Common.Domain.TcuLicensing Insert(Common.Domain.TcuLicensing TcuLicensingData)
        {
            // Generate a unique KeyNumber before inserting
            string keyNumber;
            do
            {
                keyNumber = GenerateKeyNumber();
            } while (MongoCount(mongoFilter.Eq(x => x.KeyNumber, keyNumber)) != 0);

            TcuLicensingData.KeyNumber = keyNumber;
            base.MongoInsert(TcuLicensingData);
            return TcuLicensingData;
        }

        /// <summary>
        /// Creates an unbound license in ISSUED state with no device, activation or expiration
        /// data; Activate fills those in later. Both id strings go through ObjectId.Parse, which
        /// throws on malformed input before anything is inserted.
        /// </summary>
        public Common.Domain.TcuLicensing Create(string CreatorUserId, string OwnerCompanyId, int Duration, bool isRenovation, bool isPoc)
        {
            // Generate a unique KeyNumber before inserting
            string keyNumber;
            do
            {
                keyNumber = GenerateKeyNumber();
            } while (MongoCount(mongoFilter.Eq(x => x.KeyNumber, keyNumber)) != 0);

            // A single timestamp is taken so that CreationDateTime, and later expirations computed
            // from it by UpdateDuration, use one consistent UTC instant.
            var date = DateTimeUtil.UtcNow;

            var license = new Common.Domain.TcuLicensing
            {
                KeyNumber = keyNumber,
                CreationDateTime = date,
                Creator = ObjectId.Parse(CreatorUserId),
                Ownership = ObjectId.Parse(OwnerCompanyId),
                Duration = Duration,
                Status = EnumTcuLicensingStatus.ISSUED,
                IsRenovation = isRenovation,
                IsPoc = isPoc
            };
            base.MongoInsert(license);
            return license;
        }

        /// <summary>
        /// Queued licenses are tied to their device and IMEI from the start and are always marked
        /// as renovations. They get no expiration until UpdateQueuedLicense promotes them.
        /// long.Parse throws when imei is not a plain integer, and no insert happens then.
        /// </summary>
        public Common.Domain.TcuLicensing CreateQueuedLicense(string CreatorUserId, string OwnerCompanyId, string DeviceId, int Duration, bool isPoc, string imei)
        {
            // Generate a unique KeyNumber before inserting
            string keyNumber;
            do
            {
                keyNumber = GenerateKeyNumber();
            } while (MongoCount(mongoFilter.Eq(x => x.KeyNumber, keyNumber)) != 0);

            var date = DateTimeUtil.UtcNow;

            var license = new Common.Domain.TcuLicensing
            {
                KeyNumber = keyNumber,
                Imei = long.Parse(imei),
                DeviceId = ObjectId.Parse(DeviceId),
                CreationDateTime = date,
                Creator = ObjectId.Parse(CreatorUserId),
                Ownership = ObjectId.Parse(OwnerCompanyId),
                Duration = Duration,
                Status = EnumTcuLicensingStatus.QUEUED,
                IsRenovation = true,
                IsPoc = isPoc
            };
            base.MongoInsert(license);
            return license;
        }

        /// <summary>
        /// Returns an empty list without querying when there are no keys. Duplicate keys are
        /// removed before the single $in query. NewCreateQueuedLicenses passes this method to the
        /// key helper to check which candidate keys already exist.
        /// </summary>
        public List<Common.Domain.TcuLicensing> NewGetByKeys(List<string> keyNumbers)
        {
            if (keyNumbers == null || keyNumbers.Count == 0)
                return new List<Common.Domain.TcuLicensing>();

            var keys = keyNumbers.Distinct().ToList();

            var filter = this.mongoFilter.In(x => x.KeyNumber, keys);

            return this.MongoList(filter);
        }

        /// <summary>
        /// Batch form of CreateQueuedLicense: the helper builds one license per device tuple, then
        /// gives them keys using GenerateKeyNumber and this class's NewGetByKeys lookup, and all of
        /// them are written in a single insert-many call.
        /// </summary>
        public void NewCreateQueuedLicenses(
    string creatorUserId,
    string ownerCompanyId,
    int duration,
    List<(string deviceId, bool isPoc, string imei)> devices)
        {
            // A null or empty device list returns before the helper or the database is touched.
            if (devices == null || devices.Count == 0)
                return;

            var licenses = Helpers.QueuedLicenseHelper.NewCreate(
                creatorUserId,
                ownerCompanyId,
                duration,
                devices);

            // IMPORTANTE:
            // NewAssignUniqueKeys espera um delegate do tipo Func<List<string>, List<TcuLicensing>>.
            // Passando NewGetByKeys diretamente, o compilador infere o tipo do parâmetro corretamente.
            Helpers.QueuedLicenseHelper.NewAssignUniqueKeys(
                licenses,
                GenerateKeyNumber,
                NewGetByKeys);

            // usa insert many
            MongoInsert(
                licenses,
                new InsertManyOptions
                {
                    IsOrdered = true
                });
        }

        /// <summary>
        /// Finds the ACTIVE license whose Imei equals the device's SerialNumber parsed as a long,
        /// marks it EXPIRED with an expiration of now, and then runs the normal Activate flow for
        /// the new key. Returns false without writing anything when the IMEI has no active license;
        /// otherwise it returns Activate's result.
        /// </summary>
        public bool OverwriteLicense(string KeyNumber, string OwnerCompanyId, string ActivationExecuterUserId, Common.Domain.Device device, bool? isRenovation)
        {
            var currentQueuedLicenseFilter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.Imei, long.Parse(device.SerialNumber)),
                this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE));

            var currentQueuedLicense = this.MongoFirstOrDefault(currentQueuedLicenseFilter);

            if (currentQueuedLicense == null) return false;

            var revoceQueuedLicenseUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.EXPIRED),
                this.mongoUpdate.Set(x => x.ExpirationDateTime, DateTimeUtil.UtcNow));

            // The update reuses the lookup filter, so it targets documents that have this IMEI and
            // ACTIVE status.
            this.MongoUpdate(currentQueuedLicenseFilter, revoceQueuedLicenseUpdate);

            return this.Activate(KeyNumber, OwnerCompanyId, ActivationExecuterUserId, device, isRenovation);
        }

        /// <summary>
        /// Activates an ISSUED key on a device and returns false, with no writes, if any
        /// precondition fails. The key must exist in ISSUED state, the license's Ownership must
        /// equal the device's CompanyId, and the device must have no ACTIVE license. On success the
        /// license document is updated first, then the TCU is bound to the key, then the device's
        /// active-license flag is set.
        /// </summary>
        public bool Activate(string KeyNumber, string OwnerCompanyId, string ActivationExecuterUserId, Common.Domain.Device device, bool? isRenovation)
        {
            var date = DateTimeUtil.UtcNow;

            var keyFilter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.KeyNumber, KeyNumber),
                this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ISSUED));

            var tcuFilter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.DeviceId, device.ID),
                this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE));

            var tcuLicense = this.MongoFirstOrDefault(keyFilter);
            var activeLicense = this.MongoFirstOrDefault(tcuFilter);

            // Ownership is compared with device.CompanyId; the OwnerCompanyId argument is used
            // only for the renovation lookup below.
            if (tcuLicense == null || tcuLicense.Ownership != device.CompanyId || activeLicense != null)
                return false;

            var duration = tcuLicense.Duration;

            // A null isRenovation counts as false, so the license keeps its own stored Duration.
            if (isRenovation.GetValueOrDefault())
            {
                // For renovations the duration is chosen in order: the company's
                // RenovationDuration when set, otherwise the Duration of the license last bound to
                // this TCU. If neither exists, activation fails before any write.
                var companyRenovationDuration = new Data.Proxies.General.CompanyProxy().GetById(OwnerCompanyId).RenovationDuration;

                if (companyRenovationDuration.HasValue)
                    duration = companyRenovationDuration.Value;
                else
                {
                    var previousLicenseKey = this.tcuManagementProxy.GetByImei(device.SerialNumber).LastLicenseKey;
                    if (previousLicenseKey != null)
                        duration = this.GetByKey(previousLicenseKey).Duration;
                    else
                        return false;
                }
            }

            // Expiration is counted from the activation time. For example, with duration 12 the
            // license expires 12 months after this call, whatever its creation date.
            var update = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.ACTIVE),
                this.mongoUpdate.Set(x => x.ActivationDateTime, date),
                this.mongoUpdate.Set(x => x.ActivationExecutor, ObjectId.Parse(ActivationExecuterUserId)),
                this.mongoUpdate.Set(x => x.DeviceId, device.ID),
                this.mongoUpdate.Set(x => x.Imei, long.Parse(device.SerialNumber)),
                this.mongoUpdate.Set(x => x.Iccid, device.ICCID),
                this.mongoUpdate.Set(x => x.Duration, duration),
                this.mongoUpdate.Set(x => x.UserId, device.ID_User),
                this.mongoUpdate.Set(x => x.ExpirationDateTime, date.AddMonths(duration)));

            // keyFilter still requires ISSUED status, so the update applies only to a key that was
            // not activated in the meantime.
            this.MongoUpdate(keyFilter, update);

            this.tcuManagementProxy.BindTcuToLicenseKey(device.SerialNumber, KeyNumber, isRenovation);

            this.UpdateDeviceActiveLicenseStatus(device.ID, true);

            return true;
        }

        /// <summary>
        /// Unknown or already revoked keys return false without writing. Revoking the Active
        /// license also clears the device's active-license flag.
        /// </summary>
        public bool Revoke(string KeyNumber, string RevokingExecutor, string RevokeReason)
        {
            // The document is read before the update so that its previous status is known
            // afterwards.
            var keyFilter = this.mongoFilter.Eq(x => x.KeyNumber, KeyNumber);

            var license = this.MongoFirstOrDefault(keyFilter);

            if (license == null || license.Status == EnumTcuLicensingStatus.REVOKED) return false;

            this.MongoUpdate(keyFilter, this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.REVOKED),
                this.mongoUpdate.Set(x => x.RevokingDateTime, DateTimeUtil.UtcNow),
                this.mongoUpdate.Set(x => x.RevokingExecutor, ObjectId.Parse(RevokingExecutor)),
                this.mongoUpdate.Set(x => x.RevokeReason, RevokeReason)));

            // license holds the status from before the update, so only a license that was ACTIVE
            // clears its device's flag; revoking an ISSUED or QUEUED license leaves the device as
            // it is.
            if (license.Status == EnumTcuLicensingStatus.ACTIVE)
                this.UpdateDeviceActiveLicenseStatus(license.DeviceId, false);

            return true;
        }

        /// <summary>
        /// Revokes the TCU's Active license as returned to stock; false when it has none.
        /// </summary>
        public bool ReturnLicense(string Imei)
        {
            // GetActiveByTcu parses the IMEI with long.Parse, which throws for a non-numeric
            // value.
            var license = this.GetActiveByTcu(Imei);

            if (license == null) return false;

            return this.RevokeReturnedToStock(license);
        }

        /// <summary>
        /// ObjectId.Parse throws on a malformed id; a valid id with no document returns null.
        /// </summary>
        public Common.Domain.TcuLicensing Get(string LicenseId)
        {
            var filter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(LicenseId));
            var result = this.MongoFirstOrDefault(filter);
            return result;
        }

        /// <summary>
        /// A single $in query covers all ids, and the results include licenses in every status.
        /// </summary>
        public List<Common.Domain.TcuLicensing> GetByDeviceIds(List<ObjectId?> DeviceId)
        {
            var filter = this.mongoFilter.In(x => x.DeviceId, DeviceId);
            var result = this.MongoList(filter);
            return result;
        }

        public Common.Domain.TcuLicensing GetByKey(string KeyNumber)
        {
            var filter = this.mongoFilter.Eq(x => x.KeyNumber, KeyNumber);
            var result = this.MongoFirstOrDefault(filter);
            return result;
        }

        /// <summary>
        /// If several ACTIVE licenses exist for the device, only the first match is returned; null
        /// means the device has none.
        /// </summary>
        public Common.Domain.TcuLicensing GetActiveByMachine(string DeviceId)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId)),
                    this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE));
            var result = this.MongoFirstOrDefault(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllByMachine(string DeviceId)
        {
            var filter = this.mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(DeviceId));
            var result = this.MongoList(filter);
            return result;
        }

        /// <summary>
        /// Matches on the numeric Imei field, so the string is parsed with long.Parse first and
        /// must hold only digits.
        /// </summary>
        public Common.Domain.TcuLicensing GetActiveByTcu(string Imei)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Eq(x => x.Imei, long.Parse(Imei)),
                    this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE));
            var result = this.MongoFirstOrDefault(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllByTcu(string Imei)
        {
            var filter = this.mongoFilter.Eq(x => x.Imei, long.Parse(Imei));
            var result = this.MongoList(filter);
            return result;
        }

        /// <summary>
        /// ICCID is compared as a string, with no parsing, so the match is exact.
        /// </summary>
        public Common.Domain.TcuLicensing GetActiveBySimCard(string Iccid)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Eq(x => x.Iccid, Iccid),
                    this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE));
            var result = this.MongoFirstOrDefault(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllBySimCard(string Iccid)
        {
            var filter = this.mongoFilter.Eq(x => x.Iccid, Iccid);
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllCreatedBy(string Creator)
        {
            var filter = this.mongoFilter.Eq(x => x.Creator, ObjectId.Parse(Creator));
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllFromOwner(string Ownership)
        {
            var filter = this.mongoFilter.Eq(x => x.Ownership, ObjectId.Parse(Ownership));
            var result = this.MongoList(filter);
            return result;
        }

        /// <summary>
        /// Same query as GetAllFromOwner, but the result is ordered by
        /// TcuLicenseSelectionHelper.Order before it is returned.
        /// </summary>
        public List<Common.Domain.TcuLicensing> NewGetAllFromOwner(string Ownership)
        {
            var filter = this.mongoFilter
                .Eq(x => x.Ownership, ObjectId.Parse(Ownership));

            var result = this.MongoList(filter);

            var ordered = Helpers.Licensing.TcuLicenseSelectionHelper.Order(result);

            return ordered.ToList(); // preserva compatibilidade de assinatura (List<TcuLicensing>)
        }

        /// <summary>
        /// ALL adds no status condition, so every license of the owner is returned; the ownership
        /// condition is always applied.
        /// </summary>
        public List<Common.Domain.TcuLicensing> GetAllFromOwnerByStatus(string Ownership, EnumTcuLicensingStatus Status)
        {
            var filters = new List<FilterDefinition<Common.Domain.TcuLicensing>>();
            if (Status != EnumTcuLicensingStatus.ALL) filters.Add(this.mongoFilter.Eq(x => x.Status, Status));
            filters.Add(this.mongoFilter.Eq(x => x.Ownership, ObjectId.Parse(Ownership)));
            var filter = this.mongoFilter.And(filters);
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllWithDuration(int Duration)
        {
            var filter = this.mongoFilter.Eq(x => x.Duration, Duration);
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllByStatus(EnumTcuLicensingStatus Status)
        {
            var filter = this.mongoFilter.Eq(x => x.Status, Status);
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllByActivationExecutor(string ActivationExecutor)
        {
            var filter = this.mongoFilter.Eq(x => x.ActivationExecutor, ObjectId.Parse(ActivationExecutor));
            var result = this.MongoList(filter);
            return result;
        }

        /// <summary>
        /// Batch expiry for ACTIVE licenses whose ExpirationDateTime is strictly before now. Each
        /// license is looked up by key in the TCU records, and a license with no TCU record is left
        /// ACTIVE and untouched. Queued replacements are not considered here;
        /// EvaluateAndProcessActiveLicense handles that path one license at a time.
        /// </summary>
        public void FindAndUpdateExpiredLicenses()
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.ACTIVE),
                this.mongoFilter.Lt(x => x.ExpirationDateTime, DateTimeUtil.UtcNow));

            var expiredLicenses = this.MongoList(filter);

            if (expiredLicenses.Count > 0)
            {
                foreach (var expiredLicense in expiredLicenses)
                {
                    var associatedTcu = this.tcuManagementProxy.GetByKey(expiredLicense.KeyNumber);

                    var expiredLicenseFilter = this.mongoFilter.Eq(x => x.Id, expiredLicense.Id);

                    if (associatedTcu != null)
                    {

                        // A unit used as a proof of concept is returned to stock before its
                        // license is expired and the unit is blocked.
                        if (associatedTcu.IsBeingUsedAsPoC)
                        {
                            this.tcuManagementProxy.ReturnTcuToNorvelixStock(expiredLicense.Imei.ToString());
                        };

                        // Filtering by Id limits the status change to this one document.
                        this.MongoUpdate(expiredLicenseFilter, this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.EXPIRED));
                        this.tcuManagementProxy.BlockTcu(associatedTcu.Imei.ToString());
                    }
                };
            }
        }

        /// <summary>
        /// Changes only the expiration date, without an existence or status check, so an ACTIVE
        /// license's expiry can be moved either way before the next evaluation.
        /// </summary>
        public void UpdateExpiration(string key, DateTime expirationDateTime)
        {
            var keyFilter = this.mongoFilter.Eq(x => x.KeyNumber, key);
            this.MongoUpdate(keyFilter, this.mongoUpdate.Set(x => x.ExpirationDateTime, expirationDateTime));
        }

        /// <summary>
        /// Decides the outcome for one license and applies the writes for it. A license that is not
        /// ACTIVE returns UNPROCESSED with no queries. A license that has not expired reports
        /// ACTIVE or ACTIVE_WITH_SCHEDULED_REPLACEMENT. An expired one is revoked when its key has
        /// no TCU record, replaced when the device has a QUEUED license, and otherwise expired with
        /// the TCU blocked.
        /// </summary>
        public EnumLicenseEvaluationResult EvaluateAndProcessActiveLicense(Common.Domain.TcuLicensing license)
        {
            if (license.Status != EnumTcuLicensingStatus.ACTIVE) return EnumLicenseEvaluationResult.UNPROCESSED;

            var statusUpdateFilter = this.mongoFilter.Eq(x => x.Id, license.Id);

            var deviceId = license.DeviceId;

            var queuedLicenseFilter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.DeviceId, deviceId),
                this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.QUEUED)
                );

            // The queued lookup runs before the expiry test because the result for a license that
            // has not expired also depends on it.
            var queuedLicense = this.MongoFirstOrDefault(queuedLicenseFilter);

            // The comparison is inclusive: a license whose expiration equals the current instant
            // still counts as active.
            if (license.ExpirationDateTime >= DateTimeUtil.UtcNow)
            {
                if (queuedLicense != null) return EnumLicenseEvaluationResult.ACTIVE_WITH_SCHEDULED_REPLACEMENT;

                return EnumLicenseEvaluationResult.ACTIVE;
            }

            var tcu = this.tcuManagementProxy.GetByKey(license.KeyNumber);

            if (tcu == null)
            {
                // Revoke reads the license again and sees it as ACTIVE, so the device's
                // active-license flag is cleared as part of this revocation.
                this.Revoke(license.KeyNumber, AutomaticRevokingExecutor, MissingTcuRevokeReason);
                return EnumLicenseEvaluationResult.REVOKED;
            }

            if (queuedLicense != null)
            {
                // The old license is expired before the queued one is promoted, and the TCU
                // binding then moves to the queued key. The device's active-license flag is not
                // touched, because the device still holds an active license.
                this.MongoUpdate(statusUpdateFilter, this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.EXPIRED));
                this.UpdateQueuedLicense(queuedLicense);
                this.tcuManagementProxy.BindTcuToLicenseKey(tcu.Imei.ToString(), queuedLicense.KeyNumber, queuedLicense.IsRenovation);
                return EnumLicenseEvaluationResult.EXPIRED_AND_REPLACED;
            }

            else
            {
                // Same handling as FindAndUpdateExpiredLicenses: a proof-of-concept unit is
                // returned to stock first, then the license is expired and the TCU is blocked.
                if (tcu.IsBeingUsedAsPoC)
                {
                    this.tcuManagementProxy.ReturnTcuToNorvelixStock(license.Imei.ToString());
                };

                this.MongoUpdate(statusUpdateFilter, this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.EXPIRED));
                this.tcuManagementProxy.BlockTcu(tcu.Imei.ToString());
                return EnumLicenseEvaluationResult.EXPIRED;
            }
        }

        /// <summary>
        /// Promotes a queued license to ACTIVE. Its creator is recorded as activation executor, and
        /// its expiry runs Duration months from now. DeviceId and Imei are not written here because
        /// CreateQueuedLicense already stored them.
        /// </summary>
        private void UpdateQueuedLicense(Common.Domain.TcuLicensing queuedLicense)
        {
            var date = DateTimeUtil.UtcNow;

            var queuedLicenseFilter = mongoFilter.Eq(x => x.Id, queuedLicense.Id);

            var queuedLicenseUpdate = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.ACTIVE),
                this.mongoUpdate.Set(x => x.ActivationDateTime, date),
                this.mongoUpdate.Set(x => x.ActivationExecutor, queuedLicense.Creator),
                this.mongoUpdate.Set(x => x.ExpirationDateTime, date.AddMonths(queuedLicense.Duration))
            );

            this.MongoUpdate(queuedLicenseFilter, queuedLicenseUpdate);
        }

        /// <summary>
        /// Both interval bounds are inclusive, so a license created exactly at Start or End is
        /// included.
        /// </summary>
        public List<Common.Domain.TcuLicensing> GetAllCreatedBetween(Interval interval)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Gte(x => x.CreationDateTime, interval.Start),
                    this.mongoFilter.Lte(x => x.CreationDateTime, interval.End));
            var result = this.MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllActivatedBetween(Interval interval)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Gte(x => x.ActivationDateTime, interval.Start),
                    this.mongoFilter.Lte(x => x.ActivationDateTime, interval.End));
            var result = this.MongoList(filter);
            return result;
        }

        /// <summary>
        /// Only licenses with EXPIRED status are returned, so a revoked license is excluded even if
        /// its expiration falls inside the interval.
        /// </summary>
        public List<Common.Domain.TcuLicensing> GetAllExpiredBetween(Interval interval)
        {
            var filter = this.mongoFilter.And(
                    this.mongoFilter.Eq(x => x.Status, EnumTcuLicensingStatus.EXPIRED),
                    this.mongoFilter.Gte(x => x.ExpirationDateTime, interval.Start),
                    this.mongoFilter.Lte(x => x.ExpirationDateTime, interval.End));
            var result = MongoList(filter);
            return result;
        }

        public List<Common.Domain.TcuLicensing> GetAllByType(bool isRenovation, string ownership)
        {

            var filter = this.mongoFilter.And(
            this.mongoFilter.Eq(x => x.IsRenovation, isRenovation),
            this.mongoFilter.Eq(x => x.Ownership, ObjectId.Parse(ownership)));
            var result = MongoList(filter);
            return result;
        }


        /// <summary>
        /// Removes the document outright; the TCU binding and the device's active-license flag are
        /// not changed.
        /// </summary>
        public void DeleteByKey(string KeyNumber)
        {
            var filter = this.mongoFilter
                .Eq(x => x.KeyNumber, KeyNumber);

            this.MongoDelete(filter);
        }

        /// <summary>
        /// Deletes every license of the company in one call, whatever their status.
        /// </summary>
        public void DeleteAllByOwnership(string OwnerCompanyId)
        {
            var filter = this.mongoFilter
                .Eq(x => x.Ownership, ObjectId.Parse(OwnerCompanyId));

            this.MongoDelete(filter);
        }

        /// <summary>
        /// The license is found by document Id, not by key, and only the notification timestamp
        /// changes.
        /// </summary>
        public void UpdateLastEmailNotification(string licenseId, DateTime lastEmailNotification)
        {

            var keyFilter = this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(licenseId));

            this.MongoUpdate(keyFilter, this.mongoUpdate.Set(x => x.LastEmailNotification, lastEmailNotification));
        }

        /// <summary>
        /// The swap itself is done by TcuLicenseSwapHelper, which receives the base class's bmg
        /// member along with both device ids and IMEIs; a null result means it did not complete and
        /// returns false. Each device it returns is then refreshed in DeviceCache, one at a time;
        /// Wait blocks until each update ends and rethrows any failure wrapped in an
        /// AggregateException.
        /// </summary>
        public bool SwitchLicenses(string deviceIdOld, string imeiOld, string deviceIdNew, string IccidNew, string imeiNew)
        {
            var devices = Data.Helpers.Licensing.TcuLicenseSwapHelper.Execute(
                bmg,
                deviceIdOld,
                imeiOld,
                deviceIdNew,
                imeiNew);

            if (devices == null) return false;

            foreach (var device in devices)
            {
                Task.Run(async () =>
                {
                    await DeviceCache.Update(device);
                }).Wait();
            }

            return true;
        }

        /// <summary>
        /// Matches on IMEI regardless of status and clears DeviceId, Iccid and Imei, but keeps
        /// Status, dates and Duration. An ACTIVE license therefore stays ACTIVE with no device
        /// attached.
        /// </summary>
        public bool UnbindTcuLicensing(string imei)
        {
            var keyFilter = this.mongoFilter.And(this.mongoFilter.Eq(x => x.Imei, long.Parse(imei)));

            var license = this.MongoFirstOrDefault(keyFilter);
            if (license == null) return false;

            var update = this.mongoUpdate.Combine(
                this.mongoUpdate.Unset(x => x.DeviceId),
                this.mongoUpdate.Unset(x => x.Iccid),
                this.mongoUpdate.Unset(x => x.Imei)
                );

            this.MongoUpdate(keyFilter, update);

            return true;
        }

        /// <summary>
        /// Resets a license, found by key, to ISSUED. It clears the device, activation, expiry,
        /// user, IMEI and ICCID fields, so Activate, which requires ISSUED, can bind the key again.
        /// Creator, Ownership and Duration are kept. The TCU record and the device's flag are not
        /// changed here.
        /// </summary>
        public bool UnbindTcuLicensingHash(string code)
        {
            var keyFilter = this.mongoFilter.And(this.mongoFilter.Eq(x => x.KeyNumber, code));
            var license = this.MongoFirstOrDefault(keyFilter);
            if (license == null) return false;

            var update = this.mongoUpdate.Combine(
                this.mongoUpdate.Set(x => x.Status, EnumTcuLicensingStatus.ISSUED),
                this.mongoUpdate.Unset(x => x.DeviceId),
                this.mongoUpdate.Unset(x => x.ActivationDateTime),
                this.mongoUpdate.Unset(x => x.ActivationExecutor),
                this.mongoUpdate.Unset(x => x.ExpirationDateTime),
                this.mongoUpdate.Unset(x => x.UserId),
                this.mongoUpdate.Unset(x => x.Imei),
                this.mongoUpdate.Unset(x => x.Iccid)
                );

            this.MongoUpdate(keyFilter, update);

            return true;
        }

        /// <summary>
        /// new ObjectId throws on a malformed id or userId. A missing document returns false before
        /// any write is attempted.
        /// </summary>
        public bool UpdateUserId(string id, string userId)
        {
            var filter = this.mongoFilter.And(
                this.mongoFilter.Eq(x => x.Id, new ObjectId(id))
            );

            if (this.MongoFirstOrDefault(filter) is null) return false;

            this.MongoUpdate(
                filter,
                this.mongoUpdate.Combine(
                    this.mongoUpdate.Set(x => x.UserId, new ObjectId(userId))
                )
            );

            return true;
        }

    }
}
