/*
 * Splits a trip's messages into alternating stop and movement entries, using the Moving state's
 * index pairs to cut the message list. Each stop runs from the end of the previous moving pair (or
 * message 0) to the start of the next one, so boundary messages belong to both neighbouring
 * entries. Each movement entry also gets odometer distance and speed figures. When there are no
 * moving pairs, the whole message list becomes a single stop. Idling time, location (from
 * Location.Run on the segment) and area are filled the same way for every entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;

namespace _torveRen.Common.Device.Trip.Model;
using static _torveRen.Common.Device.Trip.Compute;

internal class Directions
{
    /// <summary>
    /// Index lists hold flat pairs, [start, end, start, end, ...], of inclusive positions into
    /// messages, and both the Moving and Idling keys must be present. Messages must be non-empty
    /// because First() and Last() are called on it. Movement pairs are consumed with RemoveRange on
    /// the list taken straight from the dictionary, so the caller's Moving list is empty after this
    /// call.
    /// </summary>
    internal static List<DirectionStopData> Run(Dictionary<Compute.TripState, List<int>> indexes, List<DeviceMessageNew> messages)
    {
        var result = new List<DirectionStopData>();
        var indexSchedule = new Index();
        var movingIndexes = indexes[TripState.Moving];

        if (movingIndexes.Count == 0)
        {
            var idlingIndexes = indexes[TripState.Idling];

            List<DeviceMessageNew>? idlingPacks = null;

            if (idlingIndexes.Count > 0)
            {
                // Only the first Idling pair is used. GetRange counts are end - start + 1 because
                // the end positions are inclusive.
                idlingPacks = messages.GetRange(idlingIndexes[0], (idlingIndexes[1] - idlingIndexes[0]) + 1);
            }

            // Area comes from the first message that carries one. Its entrance and exit times are
            // the segment bounds, not the moment the area was actually entered.
            var areaData = messages.FirstOrDefault(x => x.Area != null)?.Area;

            // Ignition is the whole span in milliseconds, cast to uint. Idling stays null when
            // there is no idling pair.
            result.Add(new DirectionStopData
            {
                StartTime = messages.First().PositionDateTime,
                EndTime = messages.Last().PositionDateTime,
                Location = Location.Run(messages),
                Duration = new DurationData
                {
                    Ignition = (uint)(messages.Last().PositionDateTime - messages.First().PositionDateTime)
                        .TotalMilliseconds,
                    Idling = idlingPacks == null
                        ? null
                        : (uint)(idlingPacks.Last().PositionDateTime - idlingPacks.First().PositionDateTime).TotalMilliseconds
                },
                Area = areaData == null ? null : new AreaData
                {
                    Id = areaData.Id,
                    EntranceTime = messages.First().PositionDateTime,
                    ExitTime = messages.Last().PositionDateTime,
                    Code = areaData.Code,
                    Name = areaData.Name,
                    Type = areaData.Type,
                    AreaTypeId = areaData.AreaTypeId,
                    AreaTypeName = areaData.AreaTypeName
                }
            });
            return result;
        }

        while (movingIndexes.Count > 0)
        {
            // endIndex starts at 0 and afterwards holds the end of the previous moving pair, so
            // each stop begins where the last movement ended. Example: Moving [5, 10, 15, 20]
            // gives stop 0–5, moving 5–10, stop 10–15, moving 15–20, and messages after 20 produce
            // no entry.
            var stopStartIndex = indexSchedule.endIndex is 0 ? 0 : indexSchedule.endIndex;
            var stopEndIndex = movingIndexes[0];

            // A trip that starts moving at index 0, or a moving pair that begins exactly where the
            // previous one ended, yields no stop entry.
            if (stopStartIndex != stopEndIndex)
            {
                var stopPacks = messages.GetRange(stopStartIndex, (stopEndIndex - stopStartIndex) + 1);

                // Idling positions are filtered to those inside this stop's bounds, and the first
                // two that remain are read as its idling span.
                var idlingIndexes = indexes[TripState.Idling].Where(x => x >= stopStartIndex && x <= stopEndIndex).ToList();

                List<DeviceMessageNew>? idlingPacks = null;
                if (idlingIndexes.Count > 0)
                {
                    idlingPacks = messages.GetRange(idlingIndexes[0], (idlingIndexes[1] - idlingIndexes[0]) + 1);
                }

                var areaData = stopPacks.FirstOrDefault(x => x.Area != null)?.Area;

                result.Add(new DirectionStopData
                {
                    StartTime = stopPacks.First().PositionDateTime,
                    EndTime = stopPacks.Last().PositionDateTime,
                    Location = Location.Run(stopPacks),
                    Duration = new DurationData
                    {
                        Ignition = (uint)(stopPacks.Last().PositionDateTime - stopPacks.First().PositionDateTime)
                            .TotalMilliseconds,
                        Idling = idlingPacks == null
                            ? null
                            : (uint)(idlingPacks.Last().PositionDateTime - idlingPacks.First().PositionDateTime)
                            .TotalMilliseconds
                    },
                    Area = areaData == null ? null : new AreaData
                    {
                        Id = areaData.Id,
                        EntranceTime = stopPacks.First().PositionDateTime,
                        ExitTime = stopPacks.Last().PositionDateTime,
                        Code = areaData.Code,
                        Name = areaData.Name,
                        Type = areaData.Type,
                        AreaTypeId = areaData.AreaTypeId,
                        AreaTypeName = areaData.AreaTypeName
                    }
                });
            }

            // indexSchedule keeps this pair's bounds so that the next iteration's stop starts at
            // endIndex.
            indexSchedule.startIndex = movingIndexes[0];
            indexSchedule.endIndex = movingIndexes[1];
            indexSchedule.packs = messages.GetRange(indexSchedule.startIndex,
                (indexSchedule.endIndex - indexSchedule.startIndex) + 1);
            var areaDataMessage = indexSchedule.packs.FirstOrDefault(x => x.Area != null)?.Area;

            // Total is the last non-null odometer minus the first in the segment, and it is null
            // when no message has an odometer. AverageSpeed skips speeds that are zero or below,
            // so it is null when the segment never reports a positive speed.
            result.Add(new DirectionStopData
            {
                StartTime = indexSchedule.packs.First().PositionDateTime,
                EndTime = indexSchedule.packs.Last().PositionDateTime,

                Distance = new DistanceData
                {
                    StartOdometer = indexSchedule.packs.FirstOrDefault(x => x.Telemetry.Odometer != null)
                        ?.Telemetry.Odometer,
                    EndOdometer = indexSchedule.packs.LastOrDefault(x => x.Telemetry.Odometer != null)
                        ?.Telemetry.Odometer,
                    Total = indexSchedule.packs.LastOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer -
                            indexSchedule.packs.FirstOrDefault(x => x.Telemetry.Odometer != null)?.Telemetry.Odometer
                },
                Common = new CommonData
                {
                    MaxSpeed = indexSchedule.packs.Max(x => x.Telemetry.Speed),
                    AverageSpeed =
                        indexSchedule.packs.Where(x => x.Telemetry.Speed > 0).Average(x => x.Telemetry.Speed)
                },
                Location = Location.Run(indexSchedule.packs),
                Area = areaDataMessage == null
                    ? null
                    : new AreaData
                    {
                        Id = areaDataMessage.Id,
                        EntranceTime = indexSchedule.packs.First().PositionDateTime,
                        ExitTime = indexSchedule.packs.Last().PositionDateTime,
                        Code = areaDataMessage.Code,
                        Name = areaDataMessage.Name,
                        Type = areaDataMessage.Type,
                        AreaTypeId = areaDataMessage.AreaTypeId,
                        AreaTypeName = areaDataMessage.AreaTypeName
                    }
            });

            // Dropping the handled pair brings the next pair to the front, and the loop ends once
            // the list is empty.
            movingIndexes.RemoveRange(0, 2);
        }

        return result;
    }
}
