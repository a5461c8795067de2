/*
 * Stores DeviceMessageNew records as DeviceMessageNewSubmittedEvent documents, reads them back in
 * batches ordered by PositionDateTime, counts them and deletes them by id. Remove filters on the
 * same Id values that GetAll returns.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using MongoDB.Driver;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Data.Interfaces.Device;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceMessageNewSubmittedEventProxy : MongoBaseNew<DeviceMessageNewSubmittedEvent>, IDeviceMessageNewSubmittedEvent
    {
        public void Insert(DeviceMessageNew message)
        {
            MongoInsert(message.Clone<DeviceMessageNewSubmittedEvent>());
        }

        public void Insert(List<DeviceMessageNew> messages)
        {
            // Every message is converted with Clone before anything is written, and the whole list
            // then goes to one MongoInsert call.
            MongoInsert(messages.Select(x => x.Clone<DeviceMessageNewSubmittedEvent>()).ToList());
        }

        public void Remove(List<string> itemsId)
        {
            // Each string is parsed to an ObjectId, so one malformed id makes ObjectId.Parse throw
            // before the delete is sent.
            MongoDelete(mongoFilter.In(x => x.Id, itemsId.Select(MongoDB.Bson.ObjectId.Parse)));
        }

        public List<DeviceMessageNewSubmittedEvent> GetAll(int limit = 5000)
        {
            // Oldest PositionDateTime first, starting at offset 0 and holding at most limit
            // documents, which defaults to 5000.
            return MongoList(mongoFilter.Empty, mongoSort.Ascending(x => x.PositionDateTime), 0, limit);
        }

        public long GetTotal()
        {
            return MongoCount(mongoFilter.Empty);
        }

        public DeviceMessageNewSubmittedEventProxy() : base(true, true, true, true, false)
        {
        }
    }
}
