/*
 * Keeps, per driver, a set of reset dates limited to recent days. Add upserts one document per
 * driver and merges dates into its Metrics array, Remove pulls a single date back out, and GetAll
 * returns only drivers that still have at least one date stored.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;


namespace _torveRen.Data.Proxies.Device
{
    public class DriverResetProxy : MongoBaseNew<DriverReset>, IDriverReset
    {
        public DriverResetProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Each id in driversId must parse as an ObjectId, or ObjectId.Parse throws partway through
        /// the loop after earlier drivers were already updated.
        /// </summary>
        public void Add(List<string> driversId, Interval interval)
        {
            // A day counts as recent while fewer than 90 whole days have passed, so a day 95 days
            // back is dropped. A future day gives a negative Days value and is kept.
            List<DateTime> recentDays = interval.EachInterval().Where(x => DateTimeUtil.Now.Subtract(x).Days < 90).ToList();

            if (!recentDays.Any())
                return;

            // The HashSet drops repeated days. AddToSetEach then adds only the dates a driver's
            // array does not already hold.
            HashSet<DateTime> metrics = new HashSet<DateTime>(recentDays.ToArray());

            foreach (string driverId in driversId)
                MongoUpdate(mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(driverId)),
                            mongoUpdate.AddToSetEach(x => x.Metrics, metrics),
                            new UpdateOptions { IsUpsert = true });
        }

        public void Remove(string deviceId, DateTime date)
        {
            MongoUpdate(mongoFilter.Eq(x => x.DriverId, ObjectId.Parse(deviceId)),
                        mongoUpdate.Pull(x => x.Metrics, date));
        }

        public List<DriverReset> GetAll()
        {
            // Drivers whose dates have all been removed still have a document but are left out
            // here.
            return MongoList(mongoFilter.SizeGt(x => x.Metrics, 0));
        }

        #region Index

        internal void CreateIndexes()
        {
        }

        #endregion
    }
}
