/*
 * Records how many items a background task handled and how long it took, stamped with the current
 * UTC time, and reads back the latest record for a given event type.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using System;


namespace _torveRen.Data.Proxies.Device
{
    public class EventLogMetricProxy : MongoBaseNew<EventLogMetric>, IEventLogMetric
    {
        public EventLogMetricProxy() : base(false, true)
        {
            doUseTempCollection = false;
        }

        public void Insert(EventLogMetric.EventType type, TimeSpan duration, int count)
        {
            MongoInsert(new EventLogMetric
            {
                Type = type,
                Count = count,
                TaskDuration = duration,
                CreationTime = DateTimeUtil.UtcNow
            });
        }

        public EventLogMetric GetLast(EventLogMetric.EventType type)
        {
            // The latest record is taken as the one with the highest Id, not the newest
            // CreationTime.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Type, type),
                                       mongoSort.Descending(x => x.Id),
                                       false,
                                       true);
        }
    }
}
