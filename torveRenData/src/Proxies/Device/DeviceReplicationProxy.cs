/*
 * Keeps one record per device that holds the device's owner and the list of users the device is
 * shared with, using the MongoBase query and save helpers. Adding a user looks up the device's
 * record, creates it if absent, appends the user and saves. After that it clears the device-group
 * cache, blocking until the clear finishes. Removing users pulls them from the list, then cleans
 * the device's alerts for that user, and either deletes the user's device-group entries or clears
 * the group cache. The remaining methods look records up by device, by record id, by owner or by
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Utilities;
using _torveRen.Common.Domain;
using System.Linq.Expressions;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceReplicationProxy : MongoBase<DeviceReplication, MongoSecondary>, IDeviceReplication
    {
        public DeviceReplicationProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Inserts a record with an empty Users list so the public Add can append to it straight
        /// away. It is only reached when GetByDevice found nothing.
        /// </summary>
        private DeviceReplication Add(string deviceId, string ownerId)
        {
            DeviceReplication deviceReplication = new DeviceReplication()
            {
                ID_Device = ObjectId.Parse(deviceId),
                ID_Owner = ObjectId.Parse(ownerId),
                Users = new List<DeviceUserReplication>()
            };

            this.MongoAdd(deviceReplication);

            return deviceReplication;
        }
        public DeviceReplication Add(string deviceId, string ownerId, string userId, bool canSendCommands)
        {
            // ownerId is only used when no record exists yet; an existing record keeps its stored
            // owner.
            DeviceReplication deviceReplication = this.GetByDevice(deviceId) ?? this.Add(deviceId, ownerId);

            // Nothing here checks for duplicates, so calling Add twice for the same user leaves
            // two entries in Users.
            deviceReplication.Users.Add(new DeviceUserReplication()
            {
                CanSendCommands = canSendCommands,
                ID_User = ObjectId.Parse(userId),
                IsVerified = true
            });

            // Writes the whole document. A new device therefore goes through MongoAdd and then
            // this MongoSave.
            this.MongoSave(deviceReplication);

            // The Wait makes Add return only after the group cache has been cleared.
            Task.Run(async () =>
            {
                await Caching.DeviceCache.RemoveAllDeviceGroups();
            }).Wait();

            return deviceReplication;
        }
        public Boolean IsUserAdded(string deviceId, string userId)
        {
            // The dotted path Users.ID_User matches if any element of Users carries the user id,
            // so this is true when the device record lists that user.
            return this.MongoSingle(Query.And(Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId)), Query.EQ(PropertyName(x => x.Users) + ".ID_User", ObjectId.Parse(userId)))) != null;
        }
        public void DeleteUser(string deviceId, string userId, Boolean removeGroups = true)
        {
            DeviceReplication deviceReplication = this.GetByDevice(deviceId);
            if (deviceReplication == null)
            {
                return;
            }

            List<DeviceUserReplication> users = deviceReplication.Users;
            DeviceUserReplication userToRemove = users.FirstOrDefault(x => x.ID_User == ObjectId.Parse(userId));
            if (userToRemove == null)
            {
                return;
            }

            // 1. Remove user from Replication
            users.Remove(userToRemove);
            // Saved before the alert and group cleanup, so if a later step throws, the user is
            // already gone from the record.
            this.MongoSave(deviceReplication);

            // 2. Remove device from Alert
            new DeviceAlertProxy().CleanDevice(deviceId, userId);

            // 3. Remove device from DeviceGroup
            if (removeGroups == true)
            {
                new DeviceGroupProxy().DeleteFromAnyGroup(deviceId, userId, null, null);
            }
            else
            {
                // Groups are kept, but cached group data may still include the device, so the
                // cache is cleared instead.
                Task.Run(async () =>
                {
                    await Caching.DeviceCache.RemoveAllDeviceGroups();
                }).Wait();
            }
        }
        public void DeleteUser(List<string> deviceIds, string userId, Boolean removeGroups = true)
        {
            if (deviceIds == null || deviceIds.Count == 0)
            {
                return;
            }

            // Blank ids are dropped and duplicates removed before parsing. For example, two copies
            // of the same id plus one blank string give a single ObjectId. A malformed id throws
            // here, before anything is changed.
            List<ObjectId> deviceObjectIds = deviceIds
                .Where(deviceId => !String.IsNullOrWhiteSpace(deviceId))
                .Distinct()
                .Select(ObjectId.Parse)
                .ToList();

            if (deviceObjectIds.Count == 0)
            {
                return;
            }

            // A single multi-document update pulls every Users entry with this ID_User from each
            // matching record. Devices without a record are not touched by it, yet the loop below
            // still cleans alerts and groups for every listed device.
            this.MongoUpdate(
                Query.In(PropertyName(x => x.ID_Device), deviceObjectIds.Select(id => BsonValue.Create(id))),
                Update.Pull(PropertyName(x => x.Users), Query.EQ("ID_User", ObjectId.Parse(userId))),
                UpdateFlags.Multi
            );

            // Mantiene alert/grupos coherentes sin cambiar el contrato original.
            foreach (string deviceId in deviceObjectIds.Select(id => id.ToString()))
            {
                new DeviceAlertProxy().CleanDevice(deviceId, userId);

                if (removeGroups == true)
                {
                    new DeviceGroupProxy().DeleteFromAnyGroup(deviceId, userId, null, null);
                }
            }

            // Si no se han quitado explícitamente los grupos en el ciclo anterior, limpiamos cache.
            if (removeGroups == false)
            {
                // Runs once, after all devices are processed, rather than once per device.
                Task.Run(async () =>
                {
                    await Caching.DeviceCache.RemoveAllDeviceGroups();
                }).Wait();
            }
        }
        public void Delete(string deviceId)
        {
            this.MongoDelete(Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId)));

            Task.Run(async () =>
            {
                await Caching.DeviceCache.RemoveAllDeviceGroups();
            }).Wait();
        }
        public DeviceReplication GetByDevice(string deviceId)
        {
            return this.MongoSingle(Query.EQ(PropertyName(x => x.ID_Device), ObjectId.Parse(deviceId)));
        }
        public DeviceReplication Get(string replicationId)
        {
            return this.MongoSingle(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(replicationId)));
        }
        public List<DeviceReplication> GetAll(string ownerId)
        {
            return this.MongoSelect(x => (x.ID_Owner == ObjectId.Parse(ownerId))).ToList();
        }
        public List<DeviceReplication> GetAllByUser(string userId)
        {
            return this.MongoSelect(x => x.Users.Any(y => y.ID_User == ObjectId.Parse(userId))).ToList();
        }
        public Boolean HasDevice(string userId)
        {
            // ElemMatch on Users is true for any record listing the user, whether or not that user
            // is the owner.
            return this.MongoCount(Query.ElemMatch("Users", Query.EQ("ID_User", ObjectId.Parse(userId)))) > 0;
        }

        internal void CreateIndexes()
        {
        }
    }
}
