/*
 * Counts a trip's event log entries per event type, giving one EventData per distinct type.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;

namespace _torveRen.Common.Device.Trip.Model;

internal class Event
{
    internal static List<EventData> Run( List<DeviceEventLog> events)
    {
        var filterEvents = events
            .GroupBy(x=>x.Type)
            .ToList();

        // An empty input gives null, not an empty list.
        return filterEvents.Count == 0
            ? null 
            : filterEvents.Select(x=>new EventData
                {
                    Type = x.Key , 
                    Total = (uint)x.Count()
                }
            ).ToList();
    }
    
    
}
