/*
 * Stores share tokens for devices. Add inserts a token and returns the same object. Update changes
 * only the expiration time. GetAll fetches the tokens for a list of devices and removes expired
 * ones in memory, while Get and Remove work by id and ignore expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Data.Framework.Context;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceShareTokenProxy : MongoBaseNew<DeviceShareToken>, IDeviceShareToken
    {
        public DeviceShareTokenProxy() : base(true, true, true, true, false)
        {
        }

        public DeviceShareToken Add(DeviceShareToken deviceSharedToken)
        {
            this.MongoInsert(deviceSharedToken);
            return deviceSharedToken;
        }
        public void Update(string id, DateTime expirationTime)
        {
            // Combine wraps a single Set, so ExpirationTime is the only field written.
            this.MongoUpdate(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), mongoUpdate.Combine(new[] { mongoUpdate.Set(x => x.ExpirationTime, expirationTime) }));
        }
        public DeviceShareToken Get(string id)
        {
            return this.MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
        public List<DeviceShareToken> GetAll(List<string> devicesId)
        {
            // Expired tokens are still read from the database and dropped afterwards by IsExpired.
            // A null list makes the Select throw.
            return this.MongoList(mongoFilter.In(x => x.DeviceId, devicesId.Select(ObjectId.Parse))).Where(x => !x.IsExpired).ToList();
        }
        public void Remove(string id)
        {
            this.MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }
    }
}
