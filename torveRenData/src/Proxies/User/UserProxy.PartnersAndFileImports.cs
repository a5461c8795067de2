/*
 * Persists user-level settings (maintenance notification thresholds, partner integrations,
 * CSV-style file import layouts, notification flags, default movement periods and area lists) to
 * the user's MongoDB document and then refreshes the user cache. Most methods load the user with
 * Get, change the in-memory object, write the whole affected sub-document or array with a Set on
 * the document whose ID matches userId, and pass the changed user to UserCache.Update.
 * DisablePartner, UpdatePartnerIndex and UpdateDefaultPeriodOfMovement instead write first and
 * call Get afterwards, so the cache gets the user as Get returns it after the write. Each cache
 * refresh is run through Task.Run and blocked on with Wait, so the methods stay synchronous.
 */
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<_torveRen.Common.Domain.User>, IUser
    {
        /// <summary>
        /// Creates the notification setting if the user has none, then overwrites all six
        /// thresholds, so a caller must always send every value and not only the ones that changed.
        /// </summary>
        public void SaveMaintenanceNotification(string userId, int daysMaintenance, int kilometersMaintenance, int daysForRepeat, int kilometersForRepeat, int hoursMaintenance, int hoursForRepeat)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            user.MaintenanceNotificationSetting ??= new MaintenanceNotificationSetting();

            user.MaintenanceNotificationSetting.DaysBeforeMaintenance = daysMaintenance;
            user.MaintenanceNotificationSetting.KilometersBeforeMaintenance = kilometersMaintenance;
            user.MaintenanceNotificationSetting.KilometersForRepeat = kilometersForRepeat;
            user.MaintenanceNotificationSetting.DaysForRepeat = daysForRepeat;
            user.MaintenanceNotificationSetting.HoursBeforeMaintenance = hoursMaintenance;
            user.MaintenanceNotificationSetting.HoursForRepeat = hoursForRepeat;

            // The whole MaintenanceNotificationSetting object is replaced in the database, so
            // fields of that object not assigned above keep whatever the loaded user held.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                    mongoUpdate.Set(x => x.MaintenanceNotificationSetting, user.MaintenanceNotificationSetting));

            // Wait blocks the calling thread until the cache update ends; a failure in
            // UserCache.Update reaches the caller wrapped in an AggregateException.
            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// Upserts one integration inside the user's Integrations array, keyed by the pair of
        /// Partner and Id, so the same partner type can appear more than once with different ids.
        /// </summary>
        public void SavePartner(string userId, PartnerIntegration partner)
        {
            _torveRen.Common.Domain.User user = Get(userId);
            
            user.Integrations ??= [];

            // A partner whose Id does not match any stored entry, including a new one with a
            // default Id, falls through to the insert branch.
            PartnerIntegration? integration = user.Integrations.FirstOrDefault(x => x.Partner == partner.Partner && x.Id == partner.Id);
            
            if (integration != null)
            {
                // Only the listed fields are copied onto the stored entry; Id, UserId,
                // CreationTime and any other stored fields of the integration keep their stored
                // values.
                integration.Enabled = partner.Enabled;
                integration.UserName = partner.UserName;
                integration.Password = partner.Password;
                integration.Path = partner.Path;
                integration.SecurityKey = partner.SecurityKey;
                integration.Code = partner.Code;
                integration.Token = partner.Token;
                integration.IsAutomaticOdometer = partner.IsAutomaticOdometer;
                integration.InconsistentFuelExpenseAlert = partner.InconsistentFuelExpenseAlert;
            }
            else
            {
                // A new entry always gets a fresh ObjectId, the owner's ID and the current UTC
                // time, overwriting whatever the caller put in those fields; the passed object
                // itself is added, so the caller sees these values after the call.
                partner.Id = ObjectId.GenerateNewId();
                partner.UserId = user.ID;
                partner.CreationTime = DateTimeUtil.UtcNow;
                user.Integrations.Add(partner);
            }

            // The whole Integrations array is written back, not only the changed element.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.Integrations, user.Integrations));

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// Removes the integration matching both partner type and integrationId; if the user has no
        /// integrations or nothing matches, neither the database nor the cache is touched.
        /// </summary>
        public void DeletePartner(string userId, string integrationId, EnumPartnerIntegration partner)
        {
            _torveRen.Common.Domain.User user = Get(userId);
            if (user.Integrations == null) return;
            if (user.Integrations.FirstOrDefault(x => x.Partner == partner && x.Id == ObjectId.Parse(integrationId)) != null)
            {
                // RemoveAll drops every entry with that pair, should more than one exist, before
                // the array is rewritten.
                user.Integrations.RemoveAll(x => x.Partner == partner && x.Id == ObjectId.Parse(integrationId));                

                MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.Integrations, user.Integrations));

                Task.Run(async () => await UserCache.Update(user)).Wait();
            }
        }

        /// <summary>
        /// Works without loading the user first: the ElemMatch filter picks the document only if it
        /// has an integration with this partner and id, and the positional $ in the field paths
        /// points the Set operations at that matched element.
        /// </summary>
        public void DisablePartner(string userId, string integrationId, EnumPartnerIntegration partner, string exception)
        {
            // If no integration matches, the filter matches no document and nothing is written,
            // but the cache refresh below still runs.
            MongoUpdate(mongoFilter.And(
                                        mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                                        mongoFilter.ElemMatch(x => x.Integrations, i => i.Partner == partner && i.Id == ObjectId.Parse(integrationId))
                                        ),
                        mongoUpdate.Combine(mongoUpdate.Set("Integrations.$.Enabled", false),
                                            mongoUpdate.Set("Integrations.$.LastExcepetion", exception)));

            // The user is read again after the write so the cache receives the disabled flag and
            // the stored exception text.
            Task.Run(async () => await UserCache.Update(this.Get(userId))).Wait();
        }

        /// <summary>
        /// Same positional update pattern as DisablePartner, setting only the Index of the matched
        /// integration; Combine wraps a single Set here.
        /// </summary>
        public void UpdatePartnerIndex(string userId, string integrationId, EnumPartnerIntegration partner, int index)
        {
            MongoUpdate(mongoFilter.And(
                            mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                            mongoFilter.ElemMatch(x => x.Integrations, i => i.Partner == partner && i.Id == ObjectId.Parse(integrationId))
                        ),
            mongoUpdate.Combine(mongoUpdate.Set("Integrations.$.Index", index)));

            // Reloads the user after the write, as the in-memory user was never changed in this
            // method.
            Task.Run(async () => await UserCache.Update(this.Get(userId))).Wait();
        }

        /// <summary>
        /// Replaces or adds one expense import layout: each int argument is a column position read
        /// from imported rows, and the nullable ones let a column be absent.
        /// </summary>
        public _torveRen.Common.Domain.User SaveExpenseFileImport(string userId, string id, string name, string description, int ignoreFirstLines,
                                                    char separator, string providerId, string providerName, string categoryId,
                                                    string category, string subCategory, int plateIndex, int dateIndex, int timeIndex,
                                                    string dateTimeIndexFormat, int? receiptNumberIndex, int valueIndex, int? quantityIndex,
                                                    int? odometerIndex, int? odometerIndexMultiplier, int? averageByKmIndex, int? descriptionIndex,
                                                    int? companyDocumentIndex, int? providerDocumentIndex, int? categoryIndex, int? subCategoryIndex,
                                                    int? driverIndex, int? costPerLiterIndex, string image, bool allowDuplicate)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            // Removing by id before adding makes this an edit when id exists and an add otherwise;
            // with stored layouts [A, B] and id A the list becomes [B] and then [B, new], so an
            // edited layout moves to the end and gets a new Id.
            user.ExpenseFileSetting?.RemoveAll(x => x.Id == id);

            // Runs after the removal because RemoveAll is skipped on a null list; the list is then
            // created so Add has a target.
            user.ExpenseFileSetting ??= [];

            user.ExpenseFileSetting.Add(new ExpenseFileSetting()
            {
                Id = ObjectId.GenerateNewId().ToString(),
                Name = name,
                Description = description,
                ProviderId = providerId,
                ProviderName = providerName,
                CategoryId = categoryId,
                Category = category,
                SubCategory = subCategory,
                IgnoreFirstRolls = ignoreFirstLines,
                Separator = separator,
                PlateIndex = plateIndex,
                DateIndex = dateIndex,
                TimeIndex = timeIndex,
                DateTimeIndexFormat = dateTimeIndexFormat,
                ReceiptNumberIndex = receiptNumberIndex,
                ValueIndex = valueIndex,
                QuantityIndex = quantityIndex,
                OdometerIndex = odometerIndex,
                OdometerIndexMultiplier = odometerIndexMultiplier,
                AverageByKmIndex = averageByKmIndex,
                DescriptionIndex = descriptionIndex,
                CompanyDocumentIndex = companyDocumentIndex,
                ProviderDocumentIndex = providerDocumentIndex,
                CategoryIndex = categoryIndex,
                SubCategoryIndex = subCategoryIndex,
                DriverIndex = driverIndex,
                CostPerLiterIndex = costPerLiterIndex,
                Image = image,
                AllowDuplicate = allowDuplicate
            });

            // The complete ExpenseFileSetting list is written, so the removal and the addition
            // reach the database in one update.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.ExpenseFileSetting, user.ExpenseFileSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            // Returns the changed user so the caller can read the new layout and its generated Id.
            return user;
        }

        /// <summary>
        /// Same remove-then-add flow as SaveExpenseFileImport, for lead time layouts, where every
        /// column position is required.
        /// </summary>
        public _torveRen.Common.Domain.User SaveLeadTimeFileImport(string userId, string id, string name, string description, int ignoreFirstRolls,
                                                          char separator, int codRefLeadTimeIndex, int plateIndex, int dateIndex, int clientCodeIndex,
                                                          int clientNameIndex, int streetIndex, int countyIndex, int stateIndex, int cepIndex)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            // A matching id is removed first; the layout added below always gets a newly generated
            // Id, not the one passed in.
            user.LeadTimeFileSettings?.RemoveAll(x => x.Id == id);

            user.LeadTimeFileSettings ??= [];

            user.LeadTimeFileSettings.Add(new LeadTimeFileSetting()
            {
                Id = ObjectId.GenerateNewId().ToString(),
                Name = name,
                Description = description,
                IgnoreFirstRolls = ignoreFirstRolls,
                Separator = separator,
                CodRefLeadTimeIndex = codRefLeadTimeIndex,
                PlateIndex = plateIndex,
                DateIndex = dateIndex,
                ClientCodeIndex = clientCodeIndex,
                ClientNameIndex = clientNameIndex,
                StreetIndex = streetIndex,
                CountyIndex = countyIndex,
                StateIndex = stateIndex,
                CepIndex = cepIndex
            });

            // Writes the whole LeadTimeFileSettings list back to the user document.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.LeadTimeFileSettings, user.LeadTimeFileSettings));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Same remove-then-add flow for maintenance import layouts, which mix fixed values
        /// (maintenance type, provider, branch, recipients) with optional column positions.
        /// </summary>
        public _torveRen.Common.Domain.User SaveMaintenanceFileImport(string userId, string id, string name, string description, int ignoreFirstRolls,
                                                              char separator, int plateIndex, EnumMaintenanceType maintenanceType, string providerId,
                                                              string providerName, int? providerDocumentIndex, string branchId, string branchName,
                                                              int? branchDocumentIndex, EnumMaintenancePreventiveType? type, int? maintenanceValueIndex,
                                                              List<string>? maintenances, int? maintenancesIndex, List<string> recipients, int? commentIndex)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            // Removes the layout being edited by id; the replacement below is appended with a
            // fresh Id.
            user.MaintenanceFileSettings?.RemoveAll(x => x.Id == id);

            user.MaintenanceFileSettings ??= [];

            // The maintenances and recipients lists are assigned by reference, not rebuilt here.
            user.MaintenanceFileSettings.Add(new MaintenanceFileSetting()
            {
                Id = ObjectId.GenerateNewId().ToString(),
                Name = name,
                Description = description,
                IgnoreFirstRolls = ignoreFirstRolls,
                Separator = separator,
                PlateIndex = plateIndex,
                MaintenanceType = maintenanceType,
                ProviderId = providerId,
                ProviderName = providerName,
                ProviderDocumentIndex = providerDocumentIndex,
                BranchId = branchId,
                BranchName = branchName,
                BranchDocumentIndex = branchDocumentIndex,
                Type = type,
                MaintenanceValueIndex = maintenanceValueIndex,
                Maintenances = maintenances,
                MaintenancesIndex = maintenancesIndex,
                Recipients = recipients,
                MaintenanceCommentIndex = commentIndex
            });

            // Replaces the whole MaintenanceFileSettings list in the user document.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.MaintenanceFileSettings, user.MaintenanceFileSettings));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Removes the expense layout with this id; the database and the cache are updated even if
        /// nothing matched.
        /// </summary>
        public _torveRen.Common.Domain.User DeleteExpenseFileImport(string userId, string id)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            // With a null list RemoveAll is skipped and the Set below writes null to the field.
            user.ExpenseFileSetting?.RemoveAll(x => x.Id == id);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.ExpenseFileSetting, user.ExpenseFileSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Same removal flow as DeleteExpenseFileImport for lead time layouts, including the write
        /// of a null list when the user has none.
        /// </summary>
        public _torveRen.Common.Domain.User DeleteLeadTimeFileImport(string userId, string id)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            user.LeadTimeFileSettings?.RemoveAll(x => x.Id == id);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.LeadTimeFileSettings, user.LeadTimeFileSettings));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Same removal flow for maintenance layouts; the changed user is returned to the caller.
        /// </summary>
        public _torveRen.Common.Domain.User DeleteMaintenanceFileImport(string userId, string id)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            user.MaintenanceFileSettings?.RemoveAll(x => x.Id == id);

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.MaintenanceFileSettings, user.MaintenanceFileSettings));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Replaces the stored periods with the given list without loading the user first, then
        /// reloads it for the cache.
        /// </summary>
        public void UpdateDefaultPeriodOfMovement(string userId, List<Period> periods)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.DefaultPeriodOfMovement, periods));

            Task.Run(async () => await UserCache.Update(this.Get(userId))).Wait();
        }

        /// <summary>
        /// Creates the notification setting with an empty AllowedAlerts set when missing, so the
        /// stored object never has a null set after this call; then only AutomaticHide is changed.
        /// </summary>
        public _torveRen.Common.Domain.User UpdateNotificationSettingAutomaticHide(string userId, bool automaticHide)
        {
            _torveRen.Common.Domain.User user = Get(userId);
            user.NotificationSetting ??= new NotificationSetting() { AllowedAlerts = new HashSet<EnumEventLogType>() };
            user.NotificationSetting.AutomaticHide = automaticHide;

            // The whole NotificationSetting object is written, carrying its other fields as they
            // were loaded.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.NotificationSetting, user.NotificationSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();

            return user;
        }

        /// <summary>
        /// Same flow as UpdateNotificationSettingAutomaticHide but for PlaySound, and returns
        /// nothing.
        /// </summary>
        public void UpdateNotificationSettingPlaySound(string userId, bool playSound)
        {
            _torveRen.Common.Domain.User user = Get(userId);
            user.NotificationSetting ??= new NotificationSetting() { AllowedAlerts = new HashSet<EnumEventLogType>() };
            user.NotificationSetting.PlaySound = playSound;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.NotificationSetting, user.NotificationSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// Sets the area types considered for journeys, creating the area control setting when it
        /// is missing.
        /// </summary>
        public void UpdateAreaTypeSetting(string userId, List<string> lstAreaType)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            if (user.AreaControlSetting == null)
            {
                // A new setting starts with empty Macro and AreaGroupsId collections so the
                // written object does not carry null collections in them.
                user.AreaControlSetting = new AreaControlSetting()
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }

            user.AreaControlSetting.AreaToConsiderJourney = lstAreaType;

            // The whole AreaControlSetting object is replaced, so the other area lists keep the
            // values that were loaded.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// Same create-if-missing flow as UpdateAreaTypeSetting, replacing only the list of areas
        /// where events are avoided.
        /// </summary>
        public void UpdateAreaToAvoidEvents(string userId, List<string> listAvoidEventAreaType)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting()
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }

            user.AreaControlSetting.AreaToAvoidEvents = listAvoidEventAreaType;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

        /// <summary>
        /// Same create-if-missing flow, replacing only the list of areas with an allowed period.
        /// </summary>
        public void UpdateAreasAllowedPeriod(string userId, List<string> listAreasAllowedPeriod)
        {
            _torveRen.Common.Domain.User user = Get(userId);

            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting()
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }

            user.AreaControlSetting.AreasAllowedPeriod = listAreasAllowedPeriod;

            // Writes the whole AreaControlSetting back before refreshing the cache with the same
            // user object.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));

            Task.Run(async () => await UserCache.Update(user)).Wait();
        }

    }
}
