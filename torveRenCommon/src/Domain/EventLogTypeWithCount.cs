/*
 * Pairs an event log type with a counter and also keeps the type's integer value.
 */
using _torveRen.Common.Enumerator;
using System;

namespace _torveRen.Common.Domain;

public class EventLogTypeWithCount
{
    public EventLogTypeWithCount() { }
    /// <summary>
    /// Only this constructor fills TypeValue from type; setting Type later does not update
    /// TypeValue.
    /// </summary>
    public EventLogTypeWithCount(EnumEventLogType type, int counter)
    {
        Type = type;
        Counter = counter;
        TypeValue = (int)type;
    }

    public EnumEventLogType Type { get; set; }
    public int TypeValue { get; set; }
    public int Counter { get; set; }
}
