/*
 * Writes changes to a single user's MongoDB document and then refreshes that user in UserCache.
 * Each method filters on the document ID parsed from the userId string, builds an update from Set,
 * Combine or Pull, and applies it through MongoUpdate. Most methods then read the user back with
 * Get and hand it to UserCache.Update, so the cache receives the state after the write. The three
 * Update overloads rewrite a block of profile fields, using the stored user to decide
 * ActivationTime and BlockingTime. The other methods replace one setting, list or subdocument.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// NAO VALIDA, PODE RECEBER NULO QUE NAO ATUALIZA, APENAS 100% VALIDADO PELA CONTROLLER
        /// </summary>
        public void Update(string userId, ObjectId branchId, string name,
            List<EnumPermission> permissions, int status, long timestamp, string document, ObjectId? countryId, string timeZoneInfoId,
            string updateUserId, string updateUserName, string phone, bool? hasPermissionForAllDevices = null, bool? isGroupSelectionMode = null,
            List<string> selectedGroups = null)
        {
            // Read before MongoUpdate so the time fields below can be based on the stored values;
            // reading after the write would only see the new status.
            var currentUser = Get(userId);

            // Every field here is written with the value passed, including null. Example for the
            // time fields: with status ACTIVE and no stored ActivationTime it becomes the current
            // UTC time, and an existing one is kept; any other status keeps the stored
            // ActivationTime. BLOCKED keeps or sets BlockingTime in the same way, and any other
            // status clears it to null. RefreshLogin is set to true on every call.
            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.BranchId, branchId),
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.Telephone, phone),
                mongoUpdate.Set(x => x.Permissions, permissions),
                mongoUpdate.Set(x => x.Status, status),

                mongoUpdate.Set(x => x.ActivationTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.ACTIVE)
                                    ? (currentUser.ActivationTime ?? DateTimeUtil.UtcNow)
                                    : currentUser.ActivationTime),

                mongoUpdate.Set(x => x.BlockingTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.BLOCKED)
                    ? (currentUser.BlockingTime ?? DateTimeUtil.UtcNow)
                    : null),

                mongoUpdate.Set(x => x.Timestamp, timestamp),
                mongoUpdate.Set(x => x.Document, document),
                mongoUpdate.Set(x => x.CountryId, countryId),
                mongoUpdate.Set(x => x.TimeZoneInfoId, timeZoneInfoId),
                mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                mongoUpdate.Set(x => x.RefreshLogin, true)
                );

            // These optional flags are appended only when supplied; a null argument leaves the
            // stored value untouched instead of clearing it.
            if (hasPermissionForAllDevices.HasValue)
            {
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.IsAllDevicesEnabled, hasPermissionForAllDevices.Value));
            }

            // Same rule as above: only a non-null mode is written.
            if (isGroupSelectionMode.HasValue)
            {
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.IsGroupSelectionModeActive, isGroupSelectionMode.Value));
            }

            // Update selectedGroups if provided
            if (selectedGroups != null)
            {
                // Only a null list is skipped; an empty list is written and replaces the stored
                // group IDs with an empty list.
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.SelectedGroupIds, selectedGroups));
            }

            // The filter matches on the document ID, so at most one user is changed. A malformed
            // userId makes ObjectId.Parse throw.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                update
            );

            // Wait blocks the caller until the cache refresh finishes, and failures surface here
            // wrapped in an AggregateException. Get runs after the write, so the cache stores the
            // persisted document.
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Same as the overload above, except that this one also writes DriversId from driverIds,
        /// replacing the stored list even when it is null.
        /// </summary>
        public void Update(string userId, ObjectId branchId, string name,
            List<EnumPermission> permissions, int status, long timestamp, string document, ObjectId? countryId, string timeZoneInfoId,
            string updateUserId, string updateUserName, string phone, List<string> driverIds, bool? hasPermissionForAllDevices = null, bool? isGroupSelectionMode = null,
            List<string> selectedGroups = null)
        {
            // Read first for the same reason as in the first overload: the time fields depend on
            // the values stored before the update.
            var currentUser = Get(userId);

            var update = mongoUpdate.Combine(
                mongoUpdate.Set(x => x.BranchId, branchId),
                mongoUpdate.Set(x => x.Name, name),
                mongoUpdate.Set(x => x.Telephone, phone),
                mongoUpdate.Set(x => x.Permissions, permissions),
                mongoUpdate.Set(x => x.Status, status),
                mongoUpdate.Set(x => x.ActivationTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.ACTIVE) ? (currentUser.ActivationTime ?? DateTimeUtil.UtcNow) : currentUser.ActivationTime),
                mongoUpdate.Set(x => x.BlockingTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.BLOCKED) ? (currentUser.BlockingTime ?? DateTimeUtil.UtcNow) : null),
                mongoUpdate.Set(x => x.Timestamp, timestamp),
                mongoUpdate.Set(x => x.Document, document),
                mongoUpdate.Set(x => x.CountryId, countryId),
                mongoUpdate.Set(x => x.TimeZoneInfoId, timeZoneInfoId),
                mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                mongoUpdate.Set(x => x.RefreshLogin, true),
                mongoUpdate.Set(x => x.DriversId, driverIds)
                );

            // Optional flags follow the same null-means-unchanged rule as in the first overload.
            if (hasPermissionForAllDevices.HasValue)
            {
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.IsAllDevicesEnabled, hasPermissionForAllDevices.Value));
            }

            if (isGroupSelectionMode.HasValue)
            {
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.IsGroupSelectionModeActive, isGroupSelectionMode.Value));
            }

            // Update selectedGroups if provided
            if (selectedGroups != null)
            {
                update = mongoUpdate.Combine(update, mongoUpdate.Set(x => x.SelectedGroupIds, selectedGroups));
            }

            // Write first, then refresh the cache from a fresh read, as in the other overloads.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                update
            );

            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// This overload writes company and contact fields (IsCompany, Email, Document2) and the
        /// status times. It does not touch Permissions, RefreshLogin or the UpdateUserId and
        /// UpdateUserName audit fields.
        /// </summary>
        public void Update(string userId, ObjectId branchId, string name, bool isCompany, string document, string email,
            string document2, int status, ObjectId? countryId, string timeZoneInfoId,
            string phone)
        {
            // The stored user is needed before the write to keep or fill ActivationTime and
            // BlockingTime.
            var currentUser = Get(userId);

            // ActivationTime and BlockingTime follow the same status rule as in the overloads
            // above.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.BranchId, branchId),
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.IsCompany, isCompany),
                    mongoUpdate.Set(x => x.Document, document),
                    mongoUpdate.Set(x => x.Email, email),
                    mongoUpdate.Set(x => x.Telephone, phone),
                    mongoUpdate.Set(x => x.Document2, document2),
                    mongoUpdate.Set(x => x.Status, status),
                    mongoUpdate.Set(x => x.ActivationTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.ACTIVE) ? (currentUser.ActivationTime ?? DateTimeUtil.UtcNow) : currentUser.ActivationTime),
                    mongoUpdate.Set(x => x.BlockingTime, status == ((int)_torveRen.Common.Enumerator.EnumUserStatus.BLOCKED) ? (currentUser.BlockingTime ?? DateTimeUtil.UtcNow) : null),
                    mongoUpdate.Set(x => x.CountryId, countryId),
                    mongoUpdate.Set(x => x.TimeZoneInfoId, timeZoneInfoId)
                )
            );
            
            // Blocks until the cache holds the re-read user.
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Journey Report
        /// </summary>
        public void UpdateJourneyReport(string userId, List<EnumJourneyReport> listJourney)
        {
            // Replaces the whole report list; a null list is written as null.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.ListJourneyReport, listJourney)
            );
            
            // The cache refresh re-reads the document so the new list is included.
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Preferences Report
        /// </summary>
        public void UpdatePreferencesReport(string userId, bool enabled)
        {
            // Single-flag setter. Like the similar setters below, it writes the flag and then
            // refreshes the cache from a re-read.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.IsPreferencesReport, enabled)
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Ranking Consumption By Expenses
        /// </summary>
        public void UpdateRankingConsumptionByExpenses(string userId, bool enabled)
        {
            // Writes only this flag; no audit fields are updated.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.RankingConsumptionByExpenses, enabled)
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Driver Trip By Traffic Fine
        /// </summary>
        public void UpdateDriverTripByTrafficFine(string userId, bool enabled)
        {
            // Writes only this flag; no audit fields are updated.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DriverTripByTrafficFine, enabled)
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Change Icon By Type
        /// </summary>
        public void UpdateChangeIconByType(string userId, bool enable)
        {
            // Writes only this flag; no audit fields are updated.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.ChangeIconByType, enable)
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update Service Information Message
        /// </summary>
        public void UpdateServiceInformation(string userId, string updateUserId, string updateUserName, string description)
        {
            // The audit fields are written together with the description in one update, so they
            // always change along with it.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                    mongoUpdate.Set(x => x.ServiceInformation, description)
                )
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Sets the attachments of the user
        /// </summary>
        /// <param name="userId">the id of the user</param>
        /// <param name="updateUserId">the user id of the attachment</param>
        /// <param name="updateUserName">the user name of the attachment</param>
        /// <param name="attachments">the attachments</param>
        public void UpdateAttachments(string userId, string updateUserId, string updateUserName, List<string> attachments = null)
        {
            // Attachments defaults to null, and that null is written, so calling without a list
            // clears the stored attachments instead of leaving them alone.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                    mongoUpdate.Set(x => x.Attachments, attachments)
                )
            );
            
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Deletes a file of the attachment list of the user
        /// </summary>
        /// <param name="userId">the id of the user</param>
        /// <param name="url">the url of the file to be deleted</param>
        public void DeleteFile(string userId, string updateUserId, string updateUserName, string url)
        {
            // Pull removes every array element equal to url; if nothing matches, the list is
            // unchanged but the audit fields are still overwritten.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.UpdateUserId, updateUserId),
                    mongoUpdate.Set(x => x.UpdateUserName, updateUserName),
                    mongoUpdate.Pull(x => x.Attachments, url)
                )
            );
            
            // The re-read after the pull gives the cache the remaining attachments.
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Update the settings for Event Panel (UX Report)
        /// </summary>
        public Common.Domain.User UpdateEventSetting(string userId, List<string> justifications = null)
        {
            // The user is loaded and edited in memory; the edited EventSetting is then written
            // back as a whole subdocument.
            var user = Get(userId);

            // A missing EventSetting is created with an empty Justifications list, so the returned
            // user never has a null EventSetting.
            if (user.EventSetting == null)
            {
                user.EventSetting = new EventSetting()
                {
                    Justifications = new List<string>()
                };
            }

            // A null justifications argument keeps the existing list; an empty list replaces it.
            if (justifications != null)
            {
                user.EventSetting.Justifications = justifications;
            }

            // The whole EventSetting is overwritten, so any other fields in it are written back
            // exactly as they were loaded.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EventSetting, user.EventSetting)
            );

            // Unlike the other methods, the cache gets the in-memory user and not a fresh read. It
            // matches the database only in the EventSetting just written.
            Task.Run(async () =>
            {
                await UserCache.Update(user);
            }).Wait();

            // Returns the same instance that was passed to the cache.
            return user;
        }

        /// <summary>
        /// Updates the contact list for an user profile.
        /// </summary>
        /// <param name="userId"> User Id.</param>
        /// <param name="contacts"> Contact List.</param>
        public void UpdateUserContacts(string userId, List<UserContact> contacts)
        {
            // Replaces the full contact list; a null argument is written as null.
            MongoUpdate(
                mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.Contacts, contacts)
            );

            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }
    }
}
