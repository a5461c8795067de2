/*
 * Writes and reads GPS delivery points through the MongoBase class and the legacy Query builders,
 * unlike the filter definitions used by the other proxies. Ids arrive as strings and are parsed to
 * ObjectId both when storing and when querying, because the documents hold them as ObjectId.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.Device
{
    public class DeliveryProxy : MongoBase<Delivery, MongoSecondary>, IDelivery
    {
        public DeliveryProxy() : base(true, true, true) { }

        /// <summary>
        /// Each id string must be a valid ObjectId, or ObjectId.Parse throws before anything is
        /// written.
        /// </summary>
        public void Add(string userId, string deviceId, string deviceGpsId, double latitude, double longitude,
            DateTime creationTime)
        {
            var delivery = new Common.Domain.Delivery
            {
                UserId = ObjectId.Parse(userId),
                DeviceId = ObjectId.Parse(deviceId),
                DeviceGpsId = ObjectId.Parse(deviceGpsId),
                Latitude = latitude,
                Longitude = longitude,
                CreationTime = creationTime
            };

            // Unacknowledged write: the call returns without waiting for the server, so a failed
            // insert is not reported to the caller.
            MongoAdd(delivery, WriteConcern.Unacknowledged);
        }

        /// <summary>
        /// Ids are converted to ObjectId BsonValues so the In match compares against the stored
        /// type. Both interval bounds are inclusive, and a null device list or interval throws.
        /// </summary>
        public List<Common.Domain.Delivery> GetAll(List<string> devicesId, Interval interval)
        {
            return MongoSelect(Query.And(
                Query.In(PropertyName(x => x.DeviceId), devicesId.Select(x => BsonValue.Create(ObjectId.Parse(x)))),
                Query.GTE(PropertyName(x => x.CreationTime), interval.Start),
                Query.LTE(PropertyName(x => x.CreationTime), interval.End)
                ))
                .ToList();
        }
        #region Indexes
        internal void CreateIndexes()
        {
           
        }

        #endregion
    }
}
