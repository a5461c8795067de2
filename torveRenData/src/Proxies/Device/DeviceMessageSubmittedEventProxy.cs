/*
 * Keeps a queue-like collection of snapshots of submitted device messages. Insert copies most
 * fields of a DeviceMessage into a new event with an empty area list. Readers take events oldest
 * first by PositionDateTime, optionally skipping some devices and limiting the count. Processed
 * events are removed by their own Id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageSubmittedEventProxy : MongoBaseNew<DeviceMessageSubmittedEvent>, IDeviceMessageSubmittedEvent
    {
        public DeviceMessageSubmittedEventProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(DeviceMessage message)
        {
            // Location is not copied, and Areas starts empty. Each call inserts a new event, so
            // the same message submitted twice yields two events.
            MongoInsert(new DeviceMessageSubmittedEvent
            {
                DeviceMessageId = message.Id,
                PositionDateTime = message.PositionDateTime, 
                DeviceId = message.DeviceId, 
                Driver = message.Driver,
                Events = message.Events,
                SequenceNumber = message.SequenceNumber, 
                Flag = message.Flag,
                Gps = message.Gps, 
                Info = message.Info,
                Telemetry = message.Telemetry, 
                Macro = message.Macro,
                Network = message.Network,
                Areas = [],
            });
        }

        /// <summary>
        /// Removal uses the event's own Id, not the DeviceMessageId that Get searches by.
        /// </summary>
        public void Remove(string itemId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)));
        }

        public void Remove(List<string> itemsId)
        {
            MongoDelete(mongoFilter.In(x => x.Id, itemsId.Select(ObjectId.Parse)));
        }

        public List<DeviceMessageSubmittedEvent> GetAll(List<string> ignoredDevices, int limit = 500)
        {
            // With no ignored devices no filter is built at all. Results are sorted by position
            // time, so a batch of 500 is the 500 oldest events left.
            return MongoList(
                ignoredDevices.Count == 0 ? mongoFilter.Empty : mongoFilter.Nin(x => x.DeviceId, ignoredDevices.Select(ObjectId.Parse)),
                mongoSort.Ascending(x => x.PositionDateTime),
                limit: limit
            );
        }

        public List<DeviceMessageSubmittedEvent> GetAllByDevice(string deviceId)
        {
            // Unlike GetAll, this has no limit and returns every pending event of the device.
            return MongoList(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)), mongoSort.Ascending(x => x.PositionDateTime));
        }

        public List<DeviceMessageSubmittedEvent> GetAllFirst(int limit)
        {
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.PositionDateTime), limit: limit);
        }

        public DeviceMessageSubmittedEvent Get(string deviceGpsId)
        {
            // Looks up by message id and returns null when no event holds it.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceMessageId, ObjectId.Parse(deviceGpsId)));
        }

        public long GetTotal()
        {
            return MongoCount(mongoFilter.Empty);
        }
    }
}
