/*
 * Stores per-user area-control, lead-time, map-layer, status-flow, risk-management, command and
 * RFID settings in MongoDB, then refreshes the user cache. Most methods follow one sequence: read
 * the user with Get, create the settings sub-object if it is null, change one field, write the
 * whole sub-object back with a Set filtered by the parsed ObjectId, then block on UserCache.Update
 * with the in-memory user. The SaveAreasTo methods, UpdateGroupsOfStatusFlowSetting,
 * UpdateCommandSetting and UpdateRfidSetting instead write first and then call Get, so the cache
 * gets the user as read after the write.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// Replaces AreasUnblockedOutOfAllowedPeriod wholesale with the given list; passing null
        /// stores null, and duplicates are kept as given.
        /// </summary>
        public void UpdateAreasUnblockedOutOfAllowedPeriod(string userId, List<string> listAreasUnblocked)
        {
            var user = Get(userId);
            // A new AreaControlSetting starts with empty Macro and AreaGroupsId collections so
            // those are stored as empty collections rather than null; its other fields keep their
            // type defaults.
            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }
            user.AreaControlSetting.AreasUnblockedOutOfAllowedPeriod = listAreasUnblocked;
            // The whole AreaControlSetting is Set, not just the changed field, so every other
            // field in it is written back with the value Get returned. If Get returns null, the
            // property access above throws before any write.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            // Task.Run plus Wait blocks the caller until the cache update finishes; a cache
            // failure surfaces as an AggregateException after the database write has already
            // happened, so the two can then disagree.
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Same sequence as UpdateAreasUnblockedOutOfAllowedPeriod, but replaces
        /// AreasPTOTriggerAllowed.
        /// </summary>
        public void UpdateAreasPTOTriggerAllowed(string userId, List<string> listPTOTriggerAllowed)
        {
            var user = Get(userId);
            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }
            user.AreaControlSetting.AreasPTOTriggerAllowed = listPTOTriggerAllowed;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Same sequence, but replaces AreasDoorTriggerAllowed with the given list.
        /// </summary>
        public void UpdateAreasDoorTriggerAllowed(string userId, List<string> listDoorTriggerAllowed)
        {
            var user = Get(userId);
            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }
            user.AreaControlSetting.AreasDoorTriggerAllowed = listDoorTriggerAllowed;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Same sequence, but replaces AreaTypesToConsiderDealerships.
        /// </summary>
        public void UpdateAreaTypesToConsiderDealerships(string userId, List<string> listAreaTypesToConsiderDealerships)
        {
            var user = Get(userId);
            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }
            user.AreaControlSetting.AreaTypesToConsiderDealerships = listAreaTypesToConsiderDealerships;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Same sequence, but replaces AreasDisallowedStoppedTime.
        /// </summary>
        public void UpdateAreasDisallowedStoppedTime(string userId, List<string> listAreasDisallowedStoppedTime)
        {
            var user = Get(userId);
            if (user.AreaControlSetting == null)
            {
                user.AreaControlSetting = new AreaControlSetting
                {
                    Macro = new List<KeyValuePair<int, string>>(),
                    AreaGroupsId = new HashSet<string>()
                };
            }
            user.AreaControlSetting.AreasDisallowedStoppedTime = listAreasDisallowedStoppedTime;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Lead-time setters share one sequence: create LeadTimeSetting if null, change one field,
        /// and Set the whole LeadTimeSetting back.
        /// </summary>
        public void UpdateAreaTypeLeadTime(string userId, List<string> lstAreaType)
        {
            var user = Get(userId);
            // The empty AllowedAreasType from the new object is overwritten at once here, so a
            // null lstAreaType is stored as null.
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.AllowedAreasType = lstAreaType;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// The distance is stored without a range check, so zero or negative values are kept as
        /// given.
        /// </summary>
        public void UpdateDistanceToMakeClusterLeadTime(string userId, int distanceInMeters)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.DistanceToMakeCluster = distanceInMeters;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Volume is stored as given, with no bounds.
        /// </summary>
        public void UpdateVolumeLeadTime(string userId, int volume)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.Volume = volume;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// The ??= form creates the same empty AreaControlSetting as the explicit null checks
        /// above.
        /// </summary>
        public void UpdateImportAreaRadius(string userId, int radius)
        {
            var user = Get(userId);
            user.AreaControlSetting ??= new AreaControlSetting
            {
                Macro = new List<KeyValuePair<int, string>>(),
                AreaGroupsId = new HashSet<string>()
            };
            user.AreaControlSetting.ImportAreaRadius = radius;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreaControlSetting, user.AreaControlSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Only the flag changes; all other LeadTimeSetting fields are written back as read.
        /// </summary>
        public void UpdateOnlyEndLeadTimeAfterArrivalTime(string userId, bool onlyEndLeadTimeAfterArrivalTime)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.OnlyEndLeadTimeAfterArrivalTime = onlyEndLeadTimeAfterArrivalTime;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// The tolerance is stored unchecked; its unit is whatever the LeadTimeSetting readers
        /// expect.
        /// </summary>
        public void UpdateToleranceForSendingEmail(string userId, int toleranceForSendingEmail)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.ToleranceForSendingEmail = toleranceForSendingEmail;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Origin and Destiny are assigned before one write, so both reach the database in a single
        /// update; either may be null.
        /// </summary>
        public void UpdateLeadTimeOriginAndDestiny(string userId, LeadTimeArea origin, LeadTimeArea destiny)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.Origin = origin;
            user.LeadTimeSetting.Destiny = destiny;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }
        /// <summary>
        /// No read precedes the write here; Get runs inside the cache task after the update, so the
        /// cache receives the stored list.
        /// </summary>
        public void SaveAreasToComputeDistance(string userId, List<string> areas)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreasIdToComputeDistance, areas));
            Task.Run(async () => { await UserCache.Update(Get(userId)); }).Wait();
        }

        /// <summary>
        /// Same as SaveAreasToComputeDistance but for AreasIdToShowAlert.
        /// </summary>
        public void SaveAreasToShowAlert(string userId, List<string> areas)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.AreasIdToShowAlert, areas));
            Task.Run(async () => { await UserCache.Update(Get(userId)); }).Wait();
        }

        /// <summary>
        /// Time is stored as given, with no range check.
        /// </summary>
        public void UpdateTimeLeadTime(string userId, int time)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.Time = time;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Appends without a duplicate check, so calling twice with the same name and link stores
        /// two identical layers.
        /// </summary>
        public void UpdateLayer(string userId, string name, string link)
        {
            Common.Domain.User user = Get(userId);
            if (user.MyMapLayers == null)
            {
                user.MyMapLayers= new List<MyMapLayer>();
            }
            // The new layer is added to the list Get returned, and that whole list is then Set, so
            // layers already stored are kept.
            user.MyMapLayers.Add(new MyMapLayer() { Name = name, Link = link });
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.MyMapLayers, user.MyMapLayers));
            Task.Run(async () =>{ await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// Returns the user after removal so the caller can use the updated layer list without
        /// reading again.
        /// </summary>
        public Common.Domain.User RemoveLayer(string userId, string name, string link)
        {
            Common.Domain.User user = Get(userId);
            if (user.MyMapLayers != null)
            {
                // RemoveAll drops every layer whose Name and Link both match exactly by ordinal
                // string equality; for example two stored copies of one pair both go. If none
                // match, the unchanged list is still written.
                user.MyMapLayers.RemoveAll(x => x.Name == name && x.Link == link);
                MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.MyMapLayers, user.MyMapLayers));
            }
            // The cache is refreshed even when MyMapLayers was null and nothing was written.
            Task.Run(async () =>{await UserCache.Update(user);}).Wait();
            return user;
        }

        /// <summary>
        /// MaxOffset takes the value in meters as passed, unchecked.
        /// </summary>
        public void UpdateMaxOffsetLeadTime(string userId, int maximumMeters)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.MaxOffset = maximumMeters;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// A null KmToFinishRouteAndNotify is stored as null, clearing any earlier value.
        /// </summary>
        public void UpdateKmToFinishRouteAndNotify(string userId, int? KmToFinishRouteAndNotify)
        {
            var user = Get(userId);
            user.LeadTimeSetting ??= new LeadTimeSetting { AllowedAreasType = new List<string>() };
            user.LeadTimeSetting.KmToFinishRouteAndNotify = KmToFinishRouteAndNotify;
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.LeadTimeSetting, user.LeadTimeSetting));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
        }

        /// <summary>
        /// The groups list overwrites GroupOfDevicesWithStatusFlow wholesale; the cache then
        /// reloads from the database.
        /// </summary>
        public void UpdateGroupsOfStatusFlowSetting(string userId, List<string> groups)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.GroupOfDevicesWithStatusFlow, groups));
            Task.Run(async () => { await UserCache.Update(Get(userId)); }).Wait();
        }

        public Common.Domain.User UpdateRiskManagementProgram(string userId, RiskManagementProgram riskManagement)
        {
            var user = Get(userId);

            // A null argument becomes an empty program, and null Alerts or Responsibles become
            // empty lists, so the stored program never has those as null.
            riskManagement ??= new RiskManagementProgram();
            riskManagement.Alerts ??= new List<MonitoringAlerts>();
            riskManagement.Responsibles ??= new List<string>();
            // CreationTime is reset on every call, even when the program already had one, and the
            // caller's object is changed in place.
            riskManagement.CreationTime = DateTimeUtil.Now;
            user.RiskManagementProgram = riskManagement;

            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.RiskManagementProgram, user.RiskManagementProgram));
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
            return user;
        }

        public Common.Domain.User UpdateCommandSetting(string userId, UserCommandSetting userCommandSetting)
        {
            // A null setting is stored as a new default UserCommandSetting; Get runs after the
            // write, so the returned and cached user hold the stored value.
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.CommandSetting, userCommandSetting ?? new UserCommandSetting()));
            var user = Get(userId);
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
            return user;
        }
        /// <summary>
        /// Same write-then-read order as UpdateCommandSetting, with null replaced by a new
        /// UserRfidSetting.
        /// </summary>
        public Common.Domain.User UpdateRfidSetting(string userId, UserRfidSetting userRfidSetting)
        {
            MongoUpdate(mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId)), mongoUpdate.Set(x => x.RfidSetting, userRfidSetting ?? new UserRfidSetting()));
            var user = Get(userId);
            Task.Run(async () => { await UserCache.Update(user); }).Wait();
            return user;
        }
    }
}
