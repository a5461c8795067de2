/*
 * Declares inserting a timing record of an event type with a duration and count, and reading the
 * latest record for one type.
 */
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device
{
    public interface IEventLogMetric
    {
        void Insert(EventLogMetric.EventType type, TimeSpan duration, int count);
        EventLogMetric GetLast(EventLogMetric.EventType type);
    }
}
