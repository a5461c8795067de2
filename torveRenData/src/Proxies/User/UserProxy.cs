/*
 * Stores user records in a MongoDB collection and keeps a user cache in step with most writes. The
 * three Add overloads normalize the email and documents, validate fields, and build a new User
 * with defaults: encrypted password, every nonzero alert type allowed, and a status and privilege
 * chosen per overload. Each Add then inserts the user and, once an id is assigned, pushes it into
 * the cache and clears the cached employee entries. Most update methods write a single filtered
 * update keyed by the parsed ObjectId, then refresh the cache either from a fresh Get or from the
 * copy they edited in memory. Every cache call runs on the thread pool and is waited on, so a
 * method returns only after its cache work has finished.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Security;
using _torveRen.Common.Text;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<_torveRen.Common.Domain.User>, IUser
    {
        public UserProxy() : base(true, false, true, true, false)
        {
        }

        /// <summary>
        /// Opens a change stream with an empty filter, so the cursor reports changes to any user
        /// document. The caller owns the returned cursor and disposes it when done.
        /// </summary>
        public IAsyncCursor<ChangeStreamDocument<_torveRen.Common.Domain.User>> Watch()
        {
            return MongoWatch(mongoChangeFilterFilter.Empty, null);
        }

        /// <summary>
        /// Status is always BLOCKED here. When userId is given, the new record becomes a SUB_USER
        /// linked through ID_User to that id; otherwise it is a USER with an empty ID_User. For
        /// branchId and countryId only null counts as absent.
        /// </summary>
        public _torveRen.Common.Domain.User Add(string companyId, string name, bool isCompany, string document, string document2, string email, string phone, string password, List<EnumPermission> permissions, string branchId, string updateUserId, string updateUserName, int paymentDay = 5,
                                            string userId = null, bool? hasPermissionForAllDevices = null, string countryId = null, string timeZoneInfoId = null, string uf = null, string cityCode = null, bool? isGroupSelectionMode = null, List<string> selectedGroups = null)
        {
            email = email.Trim().ToLower();
            // Both documents are filtered by OnlyNumbersAnLetters and lowercased before the 1–50
            // length check, so the limit applies to the reduced value rather than to the raw
            // input.
            document = document.OnlyNumbersAnLetters("").ToLower();
            document2 = document2.OnlyNumbersAnLetters("").ToLower();
            // These checks run before anything is built or written, so if one of them throws,
            // neither the collection nor the cache changes.
            Asserter.Check(name, 1, 100);
            Asserter.CheckIfNotNullOrEmpty(document, 1, 50);
            Asserter.CheckEmail(email);
            // The length check sees the untrimmed password, but only the trimmed string is
            // encrypted. A nine-character input "  abcd   " passes the minimum of 6 yet stores the
            // encryption of "abcd".
            Asserter.Check(password, 6, 50);
            var guid = Guid.NewGuid();
            // AllowedAlerts starts with every EnumEventLogType value except the one equal to 0.
            // LastCheckPayment starts at DateTime.MinValue, and Timestamp holds the current UTC
            // time in ticks.
            var user = new _torveRen.Common.Domain.User()
            {
                Guid = guid,
                Name = name,
                IsCompany = isCompany,
                Document = document,
                Document2 = document2,
                Email = email,
                Telephone = phone,
                Password = Cryptography.Encrypt(password.Trim()),
                PaymentDay = paymentDay,
                Status = EnumUserStatus.BLOCKED.ToInt(),
                CreationTime = DateTimeUtil.UtcNow,
                LastCheckPayment = DateTime.MinValue,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                Privileges = userId != null ? EnumPrivilege.SUB_USER : EnumPrivilege.USER,
                Permissions = permissions,
                ID_User = userId != null ? ObjectId.Parse(userId) : ObjectId.Empty,
                BranchId = branchId != null ? ObjectId.Parse(branchId) : ObjectId.Empty,
                DoNotIncludeProtestInformation = true,
                NotificationSetting = new NotificationSetting()
                {
                    AllowedAlerts = new HashSet<EnumEventLogType>(Enum.GetValues(typeof(EnumEventLogType)).OfType<EnumEventLogType>().Where(x => (int)x != 0).ToList())
                },
                CompanyId = ObjectId.Parse(companyId),
                CountryId = countryId == null ? ObjectId.Empty : ObjectId.Parse(countryId),
                Uf = uf,
                CityCode = cityCode,
                TimeZoneInfoId = timeZoneInfoId,
                UpdateUserId = updateUserId,
                UpdateUserName = updateUserName,
            };

            // The optional flags overwrite the User defaults only when a value is actually passed.
            // A null list or null bool leaves the object's own initial value.
            if (hasPermissionForAllDevices.HasValue) user.IsAllDevicesEnabled = hasPermissionForAllDevices.Value;
            if (isGroupSelectionMode.HasValue) user.IsGroupSelectionModeActive = isGroupSelectionMode.Value;
            if (selectedGroups != null) user.SelectedGroupIds = selectedGroups;

            // The following id check relies on MongoInsert filling in user.ID. An empty id skips
            // both cache steps, and the user is still returned.
            MongoInsert(user);

            if (user.ID != ObjectId.Empty)
            {
                // Task.Run with Wait blocks the caller until the cache write completes. A failure
                // there surfaces as an AggregateException after the document is already stored.
                Task.Run(async () => await UserCache.Input(user)).Wait();

                // The cache's employee entries are dropped after each successful insert, so later
                // reads rebuild them with the new user included.
                Task.Run(async () => await UserCache.RemoveAllEmployees()).Wait();
            }

            return user;
        }

        /// <summary>
        /// Unlike the other overloads, this one takes status and privilege as arguments, starts
        /// with an empty permission list, and sets ActivationTime only when status is ACTIVE. For
        /// branchId and countryId, both null and empty string count as absent.
        /// </summary>
        public _torveRen.Common.Domain.User Add(string companyId, string name, string fantasyName, bool isCompany, string document, string document2, string email, string phone, string password, string updateUserId, string updateUserName, bool billByBranch, bool oneBillPerBranch, int paymentDay = 5,
                                            EnumUserStatus status = EnumUserStatus.BLOCKED, EnumPrivilege privilege = EnumPrivilege.SUB_USER, string branchId = null, string countryId = null, string responsible = null, string responsibleName = null, string timeZoneInfoId = null, int numberSentRegistrationEmails = 0, string uf = null, string cityCode = null)
        {
            email = email.Trim().ToLower();
            document = document.OnlyNumbersAnLetters("").ToLower();
            document2 = document2.OnlyNumbersAnLetters("").ToLower();
            Asserter.Check(name, 1, 100);
            Asserter.CheckIfNotNullOrEmpty(document, 1, 50);
            Asserter.CheckEmail(email);
            Asserter.Check(password, 6, 50);
            var guid = Guid.NewGuid();
            var user = new _torveRen.Common.Domain.User()
            {
                Guid = guid,
                Name = name,
                FantasyName = fantasyName,
                BranchId = !string.IsNullOrEmpty(branchId) ? ObjectId.Parse(branchId) : ObjectId.Empty,
                CompanyId = ObjectId.Parse(companyId),
                IsCompany = isCompany,
                Document = document,
                Document2 = document2,
                Email = email,
                Telephone = phone,
                Password = Cryptography.Encrypt(password.Trim()),
                PaymentDay = paymentDay,
                Status = status.ToInt(),
                CreationTime = DateTimeUtil.UtcNow,
                ActivationTime = status == EnumUserStatus.ACTIVE ? DateTimeUtil.UtcNow : null,
                LastCheckPayment = DateTime.MinValue,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                DoNotIncludeProtestInformation = true,
                Privileges = privilege,
                Permissions = new List<EnumPermission>(),
                Responsible = responsible,
                ResponsibleName = responsibleName,
                NotificationSetting = new NotificationSetting()
                {
                    AllowedAlerts = new HashSet<EnumEventLogType>(Enum.GetValues(typeof(EnumEventLogType)).OfType<EnumEventLogType>().Where(x => (int)x != 0).ToList())
                },
                CountryId = string.IsNullOrEmpty(countryId) ? ObjectId.Empty : ObjectId.Parse(countryId),
                TimeZoneInfoId = timeZoneInfoId,
                UpdateUserId = updateUserId,
                UpdateUserName = updateUserName,
                NumberSentRegistrationEmails = numberSentRegistrationEmails,
                BillByBranch = billByBranch,
                OneBillPerBranch = oneBillPerBranch,
                Uf = uf,
                CityCode = cityCode,
            };

            MongoInsert(user);

            if (user.ID != ObjectId.Empty)
            {
                Task.Run(async () => await UserCache.Input(user)).Wait();

                Task.Run(async () => await UserCache.RemoveAllEmployees()).Wait();
            }

            return user;
        }

        /// <summary>
        /// This overload is the same as the first, plus a DriversId list, but it leaves Uf and
        /// CityCode unset.
        /// </summary>
        public _torveRen.Common.Domain.User Add(string companyId, string name, bool isCompany, string document, string document2, string email, string phone, string password, List<EnumPermission> permissions, string branchId, string updateUserId, string updateUserName, List<string> driversId, int paymentDay = 5,
                                            string userId = null, bool? hasPermissionForAllDevices = null, string countryId = null, string timeZoneInfoId = null, bool? isGroupSelectionMode = null, List<string> selectedGroups = null)
        {
            email = email.Trim().ToLower();
            document = document.OnlyNumbersAnLetters("").ToLower();
            document2 = document2.OnlyNumbersAnLetters("").ToLower();
            Asserter.Check(name, 1, 100);
            Asserter.CheckIfNotNullOrEmpty(document, 1, 50);
            Asserter.CheckEmail(email);
            Asserter.Check(password, 6, 50);
            var guid = Guid.NewGuid();
            var user = new _torveRen.Common.Domain.User()
            {
                Guid = guid,
                Name = name,
                IsCompany = isCompany,
                Document = document,
                Document2 = document2,
                Email = email,
                Telephone = phone,
                Password = Cryptography.Encrypt(password.Trim()),
                PaymentDay = paymentDay,
                Status = EnumUserStatus.BLOCKED.ToInt(),
                CreationTime = DateTimeUtil.UtcNow,
                LastCheckPayment = DateTime.MinValue,
                Timestamp = DateTimeUtil.UtcNow.Ticks,
                Privileges = userId != null ? EnumPrivilege.SUB_USER : EnumPrivilege.USER,
                Permissions = permissions,
                ID_User = userId != null ? ObjectId.Parse(userId) : ObjectId.Empty,
                BranchId = branchId != null ? ObjectId.Parse(branchId) : ObjectId.Empty,
                DoNotIncludeProtestInformation = true,
                NotificationSetting = new NotificationSetting()
                {
                    AllowedAlerts = new HashSet<EnumEventLogType>(Enum.GetValues(typeof(EnumEventLogType)).OfType<EnumEventLogType>().Where(x => (int)x != 0).ToList())
                },
                CompanyId = ObjectId.Parse(companyId),
                CountryId = countryId == null ? ObjectId.Empty : ObjectId.Parse(countryId),
                TimeZoneInfoId = timeZoneInfoId,
                UpdateUserId = updateUserId,
                UpdateUserName = updateUserName,
                DriversId = driversId,
            };

            if (hasPermissionForAllDevices.HasValue) user.IsAllDevicesEnabled = hasPermissionForAllDevices.Value;
            if (isGroupSelectionMode.HasValue) user.IsGroupSelectionModeActive = isGroupSelectionMode.Value;
            if (selectedGroups != null) user.SelectedGroupIds = selectedGroups;

            MongoInsert(user);

            if (user.ID != ObjectId.Empty)
            {
                Task.Run(async () => await UserCache.Input(user)).Wait();

                Task.Run(async () => await UserCache.RemoveAllEmployees()).Wait();
            }

            return user;
        }

        /// <summary>
        /// Only Name, DateOfBirth and Timestamp change. A null dateOfBirth is written as null
        /// rather than skipped.
        /// </summary>
        public void Update(string userId, string name, DateTime? dateOfBirth)
        {
            Asserter.Check(name, 1, 100);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.DateOfBirth, dateOfBirth),
                    mongoUpdate.Set(x => x.Timestamp, DateTimeUtil.UtcNow.Ticks)
            ));

            // Get runs after the write, so the cache receives the stored document instead of a
            // locally patched copy.
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// The stored flag is the inverse of the argument: enable true writes
        /// DoNotIncludeProtestInformation false. This method, like the other single-field setters,
        /// leaves Timestamp unchanged.
        /// </summary>
        public void UpdateDoIncludeProtestInformation(string userId, bool enable)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DoNotIncludeProtestInformation, !enable)
            );

            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        public void UpdateSendBuzzerWithBlocker(string userId, bool enable)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.SendBuzzerWithBlocker, enable)
            );

            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        public void UpdateSpeedMaxToSendBlocker(string userId, int speed)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.SpeedMaxToSendBlocker, speed)
            );

            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        public void UpdateDefaultGroupDeviceName(string userId, string groupDeviceName)
        {
            // The group name must be 1 to 100 characters before anything is written.
            Asserter.Check(groupDeviceName, 1, 100);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DefaultDeviceGroupName, groupDeviceName)
            );

            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// The user is read first, the list is changed in memory, and the whole list is written
        /// back. The same object is then passed to the cache without reading it again.
        /// </summary>
        public void AddResponsible(string userId, string responsableId)
        {
            var user = Get(userId);

            // A missing list is created here, so the first responsible added to a user yields a
            // one-item list instead of a null reference.
            if (user.Responsables == null)
                user.Responsables = new List<string>();

            // The id is appended only when it is not already present, so adding the same id twice
            // leaves the list unchanged.
            if (user.Responsables.All(x => x != responsableId))
                user.Responsables.Add(responsableId);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Responsables, user.Responsables)
            );

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        public void RemoveResponsible(string userId, string responsableId)
        {
            var user = Get(userId);

            // If Responsables is null, nothing is removed, and the Set below writes null back
            // unchanged. Every copy of the id is removed, not just the first.
            user.Responsables?.RemoveAll(x => x == responsableId);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Responsables, user.Responsables)
            );

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// This sets the single Responsible id and name fields and does not touch the Responsables
        /// list.
        /// </summary>
        public void UpdateResponsible(string userId, string responsibleId, string responsibleName)
        {
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Responsible, responsibleId),
                    mongoUpdate.Set(x => x.ResponsibleName, responsibleName)
            ));

            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
        }

        /// <summary>
        /// This follows the same read, edit and write-back pattern as AddResponsible, applied to
        /// MergedUsers. A null list is created, and duplicate ids are ignored.
        /// </summary>
        public void AddAccount(string userId, string accountId)
        {
            var user = Get(userId);

            if (user.MergedUsers == null)
                user.MergedUsers = new List<string>();

            if (user.MergedUsers.All(x => x != accountId))
                user.MergedUsers.Add(accountId);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.MergedUsers, user.MergedUsers)
            );

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        public void RemoveAccount(string userId, string accountId)
        {
            var user = Get(userId);

            // If MergedUsers is null, this is a no-op, and null is written back.
            user.MergedUsers?.RemoveAll(x => x == accountId);

            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.MergedUsers, user.MergedUsers)
            );

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        public void DeleteFromBase(string userId)
        {
            // Only the document is deleted; no cache method is called here.
            MongoDelete(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)));
        }

        /// <summary>
        /// The current record is read first because ActivationTime, BlockingTime and the fallback
        /// for Document all depend on stored values.
        /// </summary>
        public void Update(string userId, string branchId, string name, List<EnumPermission> permissions, EnumUserStatus status, string document = "", bool? hasPermissionForAllDevices = null, bool? isGroupSelectionMode = null, List<string> selectedGroups = null)
        {
            var user = Get(userId);

            Asserter.Check(name, 1, 100);

            var updates = new List<UpdateDefinition<_torveRen.Common.Domain.User>>();

            // branchId is always parsed and written, so this overload can move the user to another
            // branch but cannot clear the branch.
            updates.Add(mongoUpdate.Set(x => x.BranchId, ObjectId.Parse(branchId)));
            updates.Add(mongoUpdate.Set(x => x.Name, name));
            updates.Add(mongoUpdate.Set(x => x.Permissions, permissions));
            updates.Add(mongoUpdate.Set(x => x.Status, status.ToInt()));
            updates.Add(mongoUpdate.Set(x => x.Timestamp, DateTimeUtil.UtcNow.Ticks));
            // An empty or null document keeps the stored value. A non-empty one is written as
            // given, without the filtering and lowercasing that Add applies.
            updates.Add(mongoUpdate.Set(x => x.Document, !string.IsNullOrEmpty(document) ? document : user.Document));

            // ActivationTime is set only the first time the user becomes ACTIVE. Later activations
            // keep the original time.
            if (status == EnumUserStatus.ACTIVE && user.ActivationTime == null)
            {
                updates.Add(mongoUpdate.Set(x => x.ActivationTime, DateTimeUtil.UtcNow));
            }

            // Repeated BLOCKED updates keep the first blocking time: blocked at T1 and saved again
            // as blocked at T2 still stores T1. Any status other than BLOCKED clears BlockingTime
            // to null.
            if (status == EnumUserStatus.BLOCKED)
            {
                if (user.BlockingTime == null)
                {
                    updates.Add(mongoUpdate.Set(x => x.BlockingTime, DateTimeUtil.UtcNow));
                }
            }
            else
            {
                updates.Add(mongoUpdate.Set(x => x.BlockingTime, null));
            }

            // The optional settings add a Set only when a value is supplied, so omitted arguments
            // leave those stored fields as they are.
            if (hasPermissionForAllDevices.HasValue) updates.Add(mongoUpdate.Set(x => x.IsAllDevicesEnabled, hasPermissionForAllDevices.Value));
            if (isGroupSelectionMode.HasValue) updates.Add(mongoUpdate.Set(x => x.IsGroupSelectionModeActive, isGroupSelectionMode.Value));
            if (selectedGroups != null) updates.Add(mongoUpdate.Set(x => x.SelectedGroupIds, selectedGroups));

            // All collected Sets are combined into one update, so the fields change in a single
            // write.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(updates));

            // The cache is refreshed from a fresh Get after the write, and the earlier copy is not
            // used for this.
            Task.Run(async () => await UserCache.Update(Get(userId))).Wait();
            // Cached device groups are cleared on every call of this overload, whether or not any
            // group-related argument was passed.
            Task.Run(async () => await DeviceCache.RemoveAllDeviceGroups()).Wait();
        }
    }
}
