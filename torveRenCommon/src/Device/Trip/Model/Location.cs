/*
 * Picks the first and last messages that have a location, and also the first and last located
 * messages flagged as running outside the period; any position with no match stays null.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;

namespace _torveRen.Common.Device.Trip.Model;

internal class Location
{
    internal static LocationData Run( List<DeviceMessageNew> messages)
    {
        return new LocationData
        {
            Start = messages.FirstOrDefault(x => x.Location != null)?.Location,
            End = messages.LastOrDefault(x => x.Location != null)?.Location,
            StartOutsidePeriod = messages.FirstOrDefault(x => x.Location != null && x.Flag.RunningOutsidePeriod == true)?.Location,
            EndOutsidePeriod = messages.LastOrDefault(x => x.Location != null && x.Flag.RunningOutsidePeriod == true)?.Location
        };
    }
}
