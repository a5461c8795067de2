/*
 * Stores and reads device GPS submission events in MongoDB through helpers inherited from
 * MongoBaseNew. The single-record Insert builds a DeviceGpsSubmittedEvent from separate values and
 * turns the three id strings into ObjectIds. The list Insert writes ready-made events in creation
 * order. Reads and removals key on different fields: Remove works on the document Id,
 * GetAllByDevice on DeviceId and Get on DeviceGpsId, so callers must pass the matching kind of id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.Device
{
    public class DeviceGpsSubmittedEventProxy : MongoBaseNew<DeviceGpsSubmittedEvent>
                                            , IDeviceGpsSubmittedEvent
    {
        public DeviceGpsSubmittedEventProxy() : base(true, false, true, true, false) { }

        public void Insert(string deviceGpsId,
                           string deviceId,
                           string driverId,
                           bool trueDriver,
                           List<string> drivers,
                           double latitude,
                           double longitude,
                           double speed,
                           string northAngle,
                           DeviceCanBus deviceCanBus,
                           DeviceComm deviceComm,
                           DeviceEvent deviceEvent,
                           DeviceInput deviceInput,
                           DeviceLinearInput deviceLinearInput,
                           DeviceOutput deviceOutput,
                           DeviceMacroInput deviceMacroInput,
                           DateTime creationTime,
                           bool? engineRunning,
                           bool? isReconstruction,
                           bool? isLoraMessage,
                           bool? slowRunning,
                           long? memoryIndex,
                           DeviceMessageEventDetail deviceEventDetail)
        {
            // deviceGpsId, deviceId and driverId are parsed with ObjectId.Parse inside the
            // initializer, which throws on a null or malformed string, so a bad id aborts the call
            // before MongoInsert runs. If deviceComm is null, or its IButton is null, IButton is
            // stored as an empty string rather than null. The nullable flags and memoryIndex are
            // stored as given.
            MongoInsert(new DeviceGpsSubmittedEvent
            {
                DeviceGpsId = ObjectId.Parse(deviceGpsId),
                DeviceId = ObjectId.Parse(deviceId),
                DriverId = ObjectId.Parse(driverId),
                TrueDriver = trueDriver,
                Drivers = drivers,
                Speed = speed,
                CreationTime = creationTime,
                Longitude = longitude,
                Latitude = latitude,
                DeviceCanBus = deviceCanBus,
                DeviceComm = deviceComm,
                DeviceEvent = deviceEvent,
                DeviceInput = deviceInput,
                DeviceLinearInput = deviceLinearInput,
                DeviceOutput = deviceOutput,
                NorthAngle =northAngle,
                DeviceMacroInput = deviceMacroInput,
                EngineRunning = engineRunning,
                IsReconstruction=isReconstruction,
                IsLoraMessage = isLoraMessage,
                SlowRunning = slowRunning,
                Memoryindex = memoryIndex,
                IButton = deviceComm?.IButton ?? "",
                DeviceEventDetail = deviceEventDetail
            });
        }
        public void Insert(List<DeviceGpsSubmittedEvent> submittedEvents)
        {
            // The batch is sorted by CreationTime ascending into a new list before the insert, so
            // the caller's list keeps its own order. For example, events stamped t3, t1, t2 are
            // written t1, t2, t3. A null list throws before anything is written.
            MongoInsert(submittedEvents.OrderBy(x => x.CreationTime).ToList());
        }
        public void Remove(string itemId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(itemId)));
        }
        public void Remove(List<string> itemsId)
        {
            MongoDelete(mongoFilter.In(x => x.Id, itemsId.Select(ObjectId.Parse)));
        }
        public List<DeviceGpsSubmittedEvent> GetAll(int limit = 500)
        {
            // Passes an empty filter with the ascending CreationTime sort, so the oldest events
            // come first, and a limit of 500 unless the caller gives one.
            return MongoList(mongoFilter.Empty,
                            mongoSort.Ascending(x => x.CreationTime), 0, limit, false);
        }
        public List<DeviceGpsSubmittedEvent> GetAllByDevice(string deviceId)
        {
            return MongoList(mongoFilter.Eq(x => x.DeviceId, ObjectId.Parse(deviceId)),
                            mongoSort.Ascending(x => x.CreationTime));
        }
        public DeviceGpsSubmittedEvent Get(string deviceGpsId)
        {
            // Keyed on DeviceGpsId, not on the document Id that Remove takes.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.DeviceGpsId, ObjectId.Parse(deviceGpsId)));
        }
        public long GetTotal()
        {
            return MongoCount(mongoFilter.Empty);
        }
    }
}
