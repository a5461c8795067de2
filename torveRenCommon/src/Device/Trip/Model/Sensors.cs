/*
 * Splits a device's messages into periods during which each configured sensor type reports an
 * active status. For each period it records start and end times, locations and the areas crossed.
 * Types are matched to readings by position: the n-th configured type is checked against the n-th
 * reading that has a status. Each type scans its own copy of the messages, cutting off leading
 * runs of active readings one after another.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Enumerator;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device.Trip.Model;

internal static class Sensors
{
    /// <summary>
    /// Returns null rather than an empty list when no active period is found.
    /// </summary>
    internal static List<SensorData> Run(this List<DeviceMessageNew> data, Domain.Device device, _torveRen.Common.Domain.User user)
    {
        var sensors = new List<SensorData>();

        // Only messages carrying at least one sensor reading take part.
        var deviceMessages = data.Where(x => x.Sensors is { Count: > 0 }).ToList();

        if (deviceMessages.Count > 0 && device.Sensors != null)
        {
            var index = 0;
            // Temperature is removed from the passed device's own sensor list before positions are
            // counted. The index then walks the remaining types in order.
            device.Sensors.RemoveAll(x => x == EnumSensorType.TEMPERATURE);
            foreach (var type in device.Sensors)
            {
                // A fresh copy per type keeps removals made for one type from affecting the next.
                var deviceMessagesToSave = Utilities.Convert.CloneList(deviceMessages);

                while (deviceMessagesToSave.Count > 0)
                {
                    // The run continues while a message has at least as many readings as
                    // configured types. Its index-th status-bearing reading must also be true and
                    // of the current type.
                    var deviceMessageTmp = deviceMessagesToSave.TakeWhile(x =>
                        x.Sensors.Count >= device.Sensors.Count &&
                        x.Sensors.Where(s => s.Status != null).ToList().ElementAtOrDefault(index)?.Status == true &&
                        x.Sensors.Where(s => s.Status != null).ToList().ElementAtOrDefault(index)?.Type == type).ToList();

                    // Messages that fail the test are dropped one at a time until a new active run
                    // begins.
                    if (deviceMessageTmp.Count == 0)
                    {
                        deviceMessagesToSave.RemoveRange(0, 1);
                        continue;
                    }

                    // The message right after the run is appended but stays in the list, so the
                    // period ends when the sensor is next seen inactive. Example: A and B active,
                    // C inactive gives a period from A to C. C is then dropped on the next pass.
                    deviceMessagesToSave.RemoveRange(0, deviceMessageTmp.Count);
                    if (deviceMessagesToSave.Count > 0)
                    {
                        deviceMessageTmp.Add(deviceMessagesToSave.First());
                    }


                    var startMessage = deviceMessageTmp.First();
                    var endMessage = deviceMessageTmp.Last();

                    // Areas are computed by Areas.Run over the same messages that bound the
                    // period, including the trailing one.
                    sensors.Add(new SensorData
                    {
                        StartTime = startMessage.PositionDateTime,
                        EndTime = endMessage.PositionDateTime,
                        Location = new LocationData
                        {
                            Start = startMessage.Location,
                            End = endMessage.Location
                        },
                        Areas = Areas.Run(deviceMessageTmp, device, user),
                        Type = type
                    });
                }

                index++;
            }

        }
        if (sensors.Count <= 0) return null;
        return sensors;
    }
}
