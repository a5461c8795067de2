/*
 * Splits a trip's messages into alternating stop and moving entries. The Moving index list is read
 * as flat start/end pairs of message positions. Each pass turns the gap from the previous moving
 * segment's end to the next pair's start into a stop entry, then adds the pair itself as a moving
 * entry with odometer distance and speed figures. Boundary messages are shared, so a stop includes
 * the message where moving resumes. When there are no moving pairs, the whole message list becomes
 * a single stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static _torveRen.Common.Domain.DeviceTrip;

namespace _torveRen.Common.Device.Trip.Model
{
    class Directions
    {
        /// <summary>
        /// Requires indexes to hold both the Moving and Idling keys, because the dictionary indexer
        /// throws on a missing key. The Moving list is consumed in place, so it is empty in the
        /// caller's dictionary once this returns.
        /// </summary>
        internal static List<Domain.DeviceTrip.DirectionStopData> Run(Dictionary<Compute.TripState, List<int>> indexes, List<Domain.DeviceMessageNew> messages)
        {
            List<Domain.DeviceTrip.DirectionStopData> data = new List<Domain.DeviceTrip.DirectionStopData>();
            // Holds the moving segment handled in the previous pass; its endIndex is where the
            // next stop begins.
            Compute.Index lastWorkingIndex = new();
            var workingItems = indexes[Compute.TripState.Moving];
            // With no moving pairs, the entire trip is one stop that spans the first message to
            // the last.
            if (workingItems.Count == 0)
            {
                var idlingItemsNoMoving = indexes[Compute.TripState.Idling];
                List<Domain.DeviceMessageNew>? idlingMessagesNoMoving = null;
                if (idlingItemsNoMoving.Count > 0)
                {
                    // Only the first Idling pair is used, read as an inclusive start and end
                    // position, so idling time is measured from that pair alone.
                    idlingMessagesNoMoving = messages.GetRange(idlingItemsNoMoving[0], idlingItemsNoMoving[1] - idlingItemsNoMoving[0] + 1);
                }

                // The area comes from the first message that carries one. Its entrance and exit
                // times are set to the first and last message times of the segment.
                var areaNoMoving = messages.FirstOrDefault(x => x.Area != null)?.Area;
                // Durations are millisecond spans between the first and last message times, cast
                // to uint. Ignition covers the whole segment.
                data.Add(new DirectionStopData
                {
                    StartTime = messages.First().PositionDateTime,
                    EndTime = messages.Last().PositionDateTime,
                    Location = Location.Run(messages),
                    Duration = new DurationData
                    {
                        Ignition = (uint)(messages.Last().PositionDateTime - messages.First().PositionDateTime).TotalMilliseconds,
                        Idling = idlingMessagesNoMoving == null
                                ? (uint?)null
                                : (uint)(idlingMessagesNoMoving.Last().PositionDateTime - idlingMessagesNoMoving.First().PositionDateTime).TotalMilliseconds
                    },
                    Area = areaNoMoving == null
                                ? (AreaData?)null
                                : new AreaData
                                {
                                    Id = areaNoMoving.Id,
                                    EntranceTime = messages.First().PositionDateTime,
                                    ExitTime = messages.Last().PositionDateTime,
                                    Code = areaNoMoving.Code,
                                    Name = areaNoMoving.Name,
                                    Type = areaNoMoving.Type,
                                    AreaTypeId = areaNoMoving.AreaTypeId,
                                    AreaTypeName = areaNoMoving.AreaTypeName
                                }
                });
                return data;
            }
            while (workingItems.Count > 0)
            {
                // On the first pass the stop starts at message 0; after that it starts at the
                // previous moving segment's end. For example, with Moving [3,7,10,12], the first
                // pass yields stop 0..3 and moving 3..7, and the second yields stop 7..10 and
                // moving 10..12.
                var lastWorkingStartIndex = lastWorkingIndex.endIndex == 0 ? 0 : lastWorkingIndex.endIndex;
                var lastWorkingEndIndex = workingItems[0];
                // Equal bounds mean there is no gap, for example when moving starts at message 0
                // or right where the previous moving segment ended, so no stop entry is added.
                if (lastWorkingStartIndex != lastWorkingEndIndex)
                {
                    var lastWorkingMessages = messages.GetRange(lastWorkingStartIndex, lastWorkingEndIndex - lastWorkingStartIndex + 1);
                    // Idling positions are narrowed to those inside this stop's inclusive range.
                    // The first two that remain are treated as the idling start and end.
                    var lastWorkingIdlingItems = indexes[Compute.TripState.Idling].Where(x => x >= lastWorkingStartIndex && x <= lastWorkingEndIndex).ToList();
                    List<Domain.DeviceMessageNew>? idlingMessages = null;
                    if (lastWorkingIdlingItems.Count > 0)
                    {
                        idlingMessages = messages.GetRange(lastWorkingIdlingItems[0], lastWorkingIdlingItems[1] - lastWorkingIdlingItems[0] + 1);
                    }

                    var area = lastWorkingMessages.FirstOrDefault(x => x.Area != null)?.Area;
                    data.Add(new DirectionStopData
                    {
                        StartTime = lastWorkingMessages.First().PositionDateTime,
                        EndTime = lastWorkingMessages.Last().PositionDateTime,
                        Location = Location.Run(lastWorkingMessages),
                        Duration = new DurationData
                        {
                            Ignition = (uint)(lastWorkingMessages.Last().PositionDateTime - lastWorkingMessages.First().PositionDateTime).TotalMilliseconds,
                            Idling = idlingMessages == null
                                    ? (uint?)null
                                    : (uint)(idlingMessages.Last().PositionDateTime - idlingMessages.First().PositionDateTime).TotalMilliseconds
                        },
                        Area = area == null
                                    ? (AreaData?)null
                                    : new AreaData
                                    {
                                        Id = area.Id,
                                        EntranceTime = lastWorkingMessages.First().PositionDateTime,
                                        ExitTime = lastWorkingMessages.Last().PositionDateTime,
                                        Code = area.Code,
                                        Name = area.Name,
                                        Type = area.Type,
                                        AreaTypeId = area.AreaTypeId,
                                        AreaTypeName = area.AreaTypeName
                                    }
                    });
                }
                // Records this moving pair so the next pass can start its stop at endIndex.
                lastWorkingIndex.startIndex = workingItems[0];
                lastWorkingIndex.endIndex = workingItems[1];
                lastWorkingIndex.packs = messages.GetRange(lastWorkingIndex.startIndex, lastWorkingIndex.endIndex - lastWorkingIndex.startIndex + 1);

                var areaWorking = lastWorkingIndex.packs.FirstOrDefault(x => x.Area != null)?.Area;
                // Distance uses the first and last messages that report an odometer; when none do,
                // Total is null through lifted nullable arithmetic. The speed average counts only
                // positive readings.
                data.Add(new DirectionStopData
                {
                    StartTime = lastWorkingIndex.packs.First().PositionDateTime,
                    EndTime = lastWorkingIndex.packs.Last().PositionDateTime,
                    Distance = new DistanceData
                    {
                        StartOdometer = lastWorkingIndex.packs.FirstOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer,
                        EndOdometer = lastWorkingIndex.packs.LastOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer,
                        Total = lastWorkingIndex.packs.LastOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer - lastWorkingIndex.packs.FirstOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer
                    },
                    Common = new CommonData
                    {
                        MaxSpeed = lastWorkingIndex.packs.Max(x => x.Telemetry.Speed),
                        AverageSpeed = lastWorkingIndex.packs.Where(x => x.Telemetry.Speed > 0).Average(x => x.Telemetry.Speed),
                    },
                    Location = Location.Run(lastWorkingIndex.packs),
                    Area = areaWorking == null
                                ? (AreaData?)null
                                : new AreaData
                                {
                                    Id = areaWorking.Id,
                                    EntranceTime = lastWorkingIndex.packs.First().PositionDateTime,
                                    ExitTime = lastWorkingIndex.packs.Last().PositionDateTime,
                                    Code = areaWorking.Code,
                                    Name = areaWorking.Name,
                                    Type = areaWorking.Type,
                                    AreaTypeId = areaWorking.AreaTypeId,
                                    AreaTypeName = areaWorking.AreaTypeName
                                }
                });
                // Drops the pair just handled so the next pass reads the following start/end pair.
                // Messages after the last pair's end produce no entry.
                workingItems.RemoveRange(0, 2);
            }
            return data;
        }

    }
}
