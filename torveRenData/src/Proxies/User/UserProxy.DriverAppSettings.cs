/*
 * Writes individual user settings to the MongoDB user document and then refreshes the user cache
 * with the result. The methods follow one of two patterns. In the first, a single top-level field
 * is set directly, and the user is then fetched with Get so the cache receives it after the write.
 * In the second, the user is loaded first, a nested settings object or list is changed in memory,
 * that whole object is written back with one Set, and the same in-memory user goes to the cache.
 * Every method parses userId with ObjectId.Parse, so a string that is not a valid ObjectId throws
 * before anything is written.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// Sets only ActivationTime. Get runs after MongoUpdate, so the cache receives the user as
        /// Get returns it once the new time has been written.
        /// </summary>
        public void UpdateActivationTime(string userId, System.DateTime utc)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.ActivationTime, utc));

            // Wait blocks the caller until the cache update finishes, so the method returns only
            // after both the store and the cache are updated. An exception from the cache update
            // surfaces here wrapped in an AggregateException.
            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// A null saaSSetting is stored as a default UserSaaSSetting rather than null. Combine
        /// applies both Sets in one update, so RefreshLogin becomes true whenever the SaaS setting
        /// changes.
        /// </summary>
        public Common.Domain.User UpdateSaaSSetting(string userId, UserSaaSSetting saaSSetting)
        {            
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.SaaSSetting, saaSSetting ?? new UserSaaSSetting()),
                    mongoUpdate.Set(x => x.RefreshLogin, true)));

            // Fetching after the write means the returned user and the cached user both carry the
            // new SaaSSetting and RefreshLogin values.
            var user = Get(userId);
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
            return user;
        }
        
        /// <summary>
        /// Replaces both alert values together. Devices is stored as the list passed in, not merged
        /// with the stored one.
        /// </summary>
        public void UpdateAlertWithoutSignalSetting(string userId, int minutesForAlert, List<string> devices)
        {
            var user = Get(userId);
            // The default object only gives the next two lines something to write into. Its
            // Minutes and Devices are overwritten at once, so they never reach the store.
            user.AlertWithoutSignalSetting ??= new()
            {
                Devices = [],
                Minutes = 0
            };

            user.AlertWithoutSignalSetting.Minutes = minutesForAlert;
            user.AlertWithoutSignalSetting.Devices = devices;

            // Writes the whole AlertWithoutSignalSetting subdocument, replacing any stored
            // version.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.AlertWithoutSignalSetting, user.AlertWithoutSignalSetting));

            // The cache receives the in-memory user changed above, not a re-read copy.
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Keeps one DriverAppSettings entry per DriverGroupId. If an entry exists, only its
        /// modules and out-of-area blocker fields change. Otherwise a new entry is appended. If
        /// several entries share a group id, FirstOrDefault means only the first one is updated.
        /// </summary>
        public void UpdateDriverAppSetting(string userId, string groupId, List<EnumDriverAppModules> modules, bool blockerOutArea,
            List<string> areasType)
        {
            var user = Get(userId);
            if (user.DriverAppSettings == null)
                user.DriverAppSettings = new();

            var registration =
                user.DriverAppSettings.FirstOrDefault(x => x.DriverGroupId == groupId);
            if (registration != null)
            {
                // Other fields of an existing entry, such as the checklist and area settings it
                // was created with, are left as they are.
                registration.Modules = modules;
                registration.BlockerOutArea = blockerOutArea;
                registration.AreasTypeBlockerOutArea = areasType;
            }
            else
            {
                // A new entry takes the user-level checklist, type, lead-time, area-control and
                // expense-filling values as they are at creation. For example, a user with
                // DoNotAllowAddNewType true who adds group g1 gets an entry with true. A later
                // UpdateDoNotAllowAddNewType(false) sets only the top-level field, so the stored
                // g1 entry keeps true.
                user.DriverAppSettings.Add(new DriverAppSettings()
                {
                    DriverGroupId = groupId,
                    Modules = modules,
                    DoNotAllowIdentificationIfChecklistIsExpired = user.DoNotAllowIdentificationIfChecklistIsExpired,
                    DoNotAllowAddNewType = user.DoNotAllowAddNewType,
                    PreventLeadTimeWithOpenChecklist = user.PreventLeadTimeWithOpenChecklist,
                    
                    AreaControlSetting = user.AreaControlSetting,
                    ExpenseFillingSetting = user.ExpenseFillingSetting,
                    BlockerOutArea = blockerOutArea,
                    AreasTypeBlockerOutArea = areasType
                });
            }             

            // Writes the entire list, so the stored list matches the in-memory one exactly,
            // including entries this call did not touch.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DriverAppSettings, user.DriverAppSettings));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// RemoveAll drops every entry with the given group id, duplicates included. If none match,
        /// the list is written back unchanged. If the user had no list, an empty list is stored.
        /// </summary>
        public void DeleteDriverAppSetting(string userId, string driverGroupId)
        {
            var user = Get(userId);
            user.DriverAppSettings ??= new();

            user.DriverAppSettings.RemoveAll(x => x.DriverGroupId == driverGroupId);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DriverAppSettings, user.DriverAppSettings));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
        
        /// <summary>
        /// Both tax fields are overwritten on every call. A missing TaxSetting is created first so
        /// the assignments have a target.
        /// </summary>
        public void UpdateTaxSetting(string userId, bool sameCity, EnumUserTax tax)
        {
            var user = Get(userId);

            user.TaxSetting ??= new();
            user.TaxSetting.SameCity = sameCity;
            user.TaxSetting.Tax = tax;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.TaxSetting, user.TaxSetting));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
        
        public void UpdateBankOfHoursSetting(string userId, bool enabled, EnumBankOfHoursType type,
            int value)
        {
            var user = Get(userId);

            // Creating the object here lets a first call on a user without this setting store a
            // complete setting.
            user.BankOfHourSetting ??= new();

            // A disabled bank of hours is always stored as NONE with value 0, whatever the
            // caller sent. For example, (false, CONSIDER_FIRST_HOURS, 40) is saved as (false, NONE, 0).
            if (!enabled)
            {
                type = EnumBankOfHoursType.NONE;
                value = 0;
            }

            // When enabled is true, type and value are stored exactly as passed.
            user.BankOfHourSetting.Enabled = enabled;
            user.BankOfHourSetting.Type = type;
            user.BankOfHourSetting.Value = value;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.BankOfHourSetting, user.BankOfHourSetting));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
        
        /// <summary>
        /// Like the other single-field setters down to UpdateFooterTextJourneyPdf, this writes
        /// without loading the user first. It then calls Get after the write so the cache holds the
        /// updated flag.
        /// </summary>
        public void UpdateEnabledLastDriver(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnabledLastDriver, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnabledDuplicateExpense(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnabledDuplicateExpense, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnabledJourneyForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnabledJourneyForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnabledLeadTimeForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnabledLeadTimeForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// Sets EnableRouteOrderForApp. The same write-then-Get-then-cache sequence applies.
        /// </summary>
        public void UpdateEnableRouteOrderForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnableRouteOrderForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnableAutomaticOdometerForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnableAutomaticOdometerForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        public void UpdateDisableShowAutomaticOdometerInExpense(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DisableShowAutomaticOdometerInExpense, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateKeepExpensesUnderAnalysis(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.KeepExpensesUnderAnalysis, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        /// <summary>
        /// The maximum difference is stored as given; this method checks no range on it.
        /// </summary>
        public void UpdateExpenseAutomaticOdometerMaximumDifference(string userId, int max)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.ExpenseAutomaticOdometerMaximumDifference, max));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnableRequiredPhotoForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnableRequiredPhotoForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnableMaintenanceProgress(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnableMaintenanceProgress, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// Stores isAllowed in IsDriverAllowedToStartMaintenance. The parameter name differs from
        /// the other setters, but the flow is the same.
        /// </summary>
        public void UpdateIsDriverAllowedToStartMaintenance(string userId, bool isAllowed)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.IsDriverAllowedToStartMaintenance, isAllowed));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        public void UpdateEnabledOriginAsAreaForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.EnabledOriginAsAreaForApp, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        /// <summary>
        /// Sets the top-level PreventLeadTimeWithOpenChecklist field. That field is one of the
        /// values a new driver app entry takes at creation in UpdateDriverAppSetting.
        /// </summary>
        public void UpdatePreventLeadTimeWithOpenChecklistForApp(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.PreventLeadTimeWithOpenChecklist, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        /// <summary>
        /// Writes the DoNotAllowAccessJourney field. The method name ends in ForDriver, but the
        /// field name does not.
        /// </summary>
        public void UpdateDoNotAllowAccessJourneyForDriver(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DoNotAllowAccessJourney, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        /// <summary>
        /// This top-level value is also taken by new driver app entries. Entries that already exist
        /// keep their own value.
        /// </summary>
        public void UpdateDoNotAllowIdentificationIfChecklistIsExpired(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DoNotAllowIdentificationIfChecklistIsExpired, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }
        
        /// <summary>
        /// Same as the previous setter: only the top-level DoNotAllowAddNewType changes, and stored
        /// driver app entries are left as they are.
        /// </summary>
        public void UpdateDoNotAllowAddNewType(string userId, bool enabled)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.DoNotAllowAddNewType, enabled));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// The footer text is stored as given, with no trimming or length handling here.
        /// </summary>
        public void UpdateFooterTextJourneyPdf(string userId, string text)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.FooterTextJourneyPdf, text));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// Loads the user so the whole MacroSetting can be written back with only StoppedTolerance
        /// changed. The stored InMotionTolerance keeps the value it had when the user was loaded.
        /// </summary>
        public void UpdateMacroStoppedTolerance(string userId, int stoppedTolerance)
        {
            var user = Get(userId);
            user.MacroSetting ??= new();

            user.MacroSetting.StoppedTolerance = stoppedTolerance;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.MacroSetting, user.MacroSetting));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Sets the field named UpdateDriverListEmbedded to doUpdate through the same
        /// write-then-Get-then-cache sequence.
        /// </summary>
        public void UpdateDriverListEmbedded(string userId, bool doUpdate)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.UpdateDriverListEmbedded, doUpdate));

            Task.Run(async () => { await UserCache.Update(this.Get(userId)); }).Wait();
        }

        /// <summary>
        /// Mirror of UpdateMacroStoppedTolerance: only InMotionTolerance changes, and
        /// StoppedTolerance is written back as loaded.
        /// </summary>
        public void UpdateMacroInMotionTolerance(string userId, int inMotionTolerance)
        {
            var user = Get(userId);
            user.MacroSetting ??= new();

            user.MacroSetting.InMotionTolerance = inMotionTolerance;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.MacroSetting, user.MacroSetting));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
        
        /// <summary>
        /// Performs a partial update in which each null argument leaves its stored value in place.
        /// For example, with stored values (3, 10, 20), a call with (5, null, null) saves (5, 10,
        /// 20).
        /// </summary>
        public void UpdateAreaControlSetting(string userId, int? minimunTimeToConsiderStop, int? minimunTimeToGroupSameArea,
            int? minimunStoppedTimeOutOfArea)
        {
            var user = Get(userId);
            // A user without area control gets a new object with empty Macro and AreaGroupsId
            // lists. The minimum-time fields of that new object come from the AreaControlSetting
            // defaults unless an argument is given.
            user.AreaControlSetting ??= new()
            {
                Macro = [],
                AreaGroupsId = []
            };

            if (minimunTimeToConsiderStop != null)
            {
                user.AreaControlSetting.MinimunTimeToConsiderStop = (int)minimunTimeToConsiderStop;
            }

            if (minimunTimeToGroupSameArea != null)
            {
                user.AreaControlSetting.MinimunTimeToGroupSameArea = (int)minimunTimeToGroupSameArea;
            }

            if (minimunStoppedTimeOutOfArea != null)
            {
                user.AreaControlSetting.MinimunStoppedTimeOutOfArea = (int)minimunStoppedTimeOutOfArea;
            }
            // Writes the whole AreaControlSetting subdocument. Driver app entries created
            // afterwards take this object as it is then stored on the user.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));

            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
    }
}
