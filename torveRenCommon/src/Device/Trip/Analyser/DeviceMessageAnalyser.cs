/*
 * Answers timing and trip questions about the ordered messages of the one device given at
 * construction. The gap to the next message is found by position in the stored array. The area and
 * working-time totals take trip indexes from a caller-supplied list and pass them, with a list
 * copy of the stored messages, to Agri.Run or Duration.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Enumerator;
using System.Collections.Immutable;
using _torveRen.Common.Device.Trip.Model;

namespace _torveRen.Common.Device.Trip.Analyser;

public class DeviceMessageAnalyser
{
    private readonly Domain.Device _device;

    private readonly ImmutableArray<DeviceMessageNew> _messages;

    public DeviceMessageAnalyser(Domain.Device device, ImmutableArray<DeviceMessageNew> messages)
    {
        _device = device;
        _messages = messages;
    }

    /// <summary>
    /// Returns zero when the message is not found or is the last one. Otherwise it subtracts
    /// position times. Example: messages at 10:00:00 and 10:00:30 give 30 seconds for the first.
    /// The first match found by IndexOf decides.
    /// </summary>
    public TimeSpan ElapsedInSeconds(DeviceMessageNew current)
    {
        var index = _messages.IndexOf(current);

        if (index == -1 || index == _messages.Length - 1) return TimeSpan.Zero;
        var next = _messages[index + 1];
        return next.PositionDateTime - current.PositionDateTime;
    }

    public double TotalAreaInHectare(List<DeviceMessageNew> messages)
    {
        // Indexes come from the argument list but are applied to the stored messages. A null
        // WorkingArea yields 0.
        var trip = Agri.Run(Compute.GetTripIndexes(messages), _messages.ToList(), _device);

        return trip.WorkingArea ?? 0;
    }

    public double? TotalElapsedInSeconds(List<DeviceMessageNew> messages)
    {
        var trip = Duration.Run(Compute.GetTripIndexes(messages), _messages.ToList(), _device, null);

        // A missing working time becomes 0, so this never returns null despite the nullable type.
        return trip.Working.GetValueOrDefault();
    }
}
