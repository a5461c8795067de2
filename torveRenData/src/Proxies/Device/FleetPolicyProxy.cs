/*
 * Stores fleet policies per user. Each call to Update adds a new settings entry with its own
 * timestamp and does not overwrite earlier ones. Delete only sets a flag. GetAll leaves out
 * flagged policies and sorts the rest by name in memory.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;


namespace _torveRen.Data.Proxies.Device
{
    public class FleetPolicyProxy : MongoBaseNew<FleetPolicy>, IFleetPolicy
    {
        public FleetPolicyProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// The caller's object is stamped and inserted, then returned as the same instance.
        /// </summary>
        public FleetPolicy Insert(FleetPolicy fleetPolicy)
        {
            fleetPolicy.CreationTime = DateTimeUtil.UtcNow;
            MongoInsert(fleetPolicy);
            return fleetPolicy;
        }

        public void Update(string fleetPolicyId, FleetPolicySettings settings, FleetPolicy fleetPolicy = null)
        {
            // A null group list is stored as an empty list. The fresh CreationTime makes each
            // entry differ from earlier ones, so AddToSet keeps appending instead of skipping
            // them.
            settings.GroupsId ??= new List<string>();
            settings.CreationTime = DateTimeUtil.UtcNow;

            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(fleetPolicyId)),
                        mongoUpdate.AddToSet(x => x.Settings, settings));

            // Renaming is a second, separate update, so the settings entry can be saved even when
            // the rename fails.
            if (fleetPolicy != null)
                MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(fleetPolicyId)),
                        mongoUpdate.Set(x => x.Name, fleetPolicy.Name));
        }

        public void Delete(string fleetPolicyId)
        {
            MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(fleetPolicyId)),
                        mongoUpdate.Set(x => x.Deleted, true));
        }

        public FleetPolicy Get(string fleetPolicyId)
        {
            return MongoSingle(mongoFilter.Eq(x => x.Id, ObjectId.Parse(fleetPolicyId)));
        }

        public List<FleetPolicy> GetAll(string userId)
        {
            // A policy counts as not deleted when it has no Deleted field at all or when Deleted
            // is false.
            return MongoList(mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                             mongoFilter.Or(mongoFilter.Exists(x => x.Deleted, false),
                                             mongoFilter.Eq(x => x.Deleted, false)))).OrderBy(x => x.Name).ToList();
        }
    }
}
