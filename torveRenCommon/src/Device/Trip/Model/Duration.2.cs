/*
 * Totals how long a device spent in each trip state by turning index pairs into message ranges and
 * summing their time spans, then adds hourmeter, speed-exceed and RPM figures into one
 * DurationData. Run walks a dictionary that maps each state to a list of inclusive start and end
 * positions into messages, read in consecutive pairs. Each pair's span is the last message's
 * PositionDateTime minus the first's, in milliseconds. Spans marked RunningOutsidePeriod are split
 * again with GetTripIndexes to find idling and engine time inside them. FilterHourmeterOutliers
 * supplies the start and end hourmeter readings after discarding values far from a middle reading.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;
using System.Linq;
using static _torveRen.Common.Device.Trip.Compute;
namespace _torveRen.Common.Device.Trip.Model
{
    class Duration
    {
        /// <summary>
        /// Each total starts as null and only becomes a number once a range for its state is seen,
        /// so a null in the result means no such range rather than zero. messages must hold at
        /// least one entry, since the ignition span reads its first and last items, and every index
        /// must fall inside it.
        /// </summary>
        internal static DurationData Run(Dictionary<TripState, List<int>> indexes, List<DeviceMessageNew> messages, Domain.Device device, List<DeviceEventLog> events = null)
        {
            Metrics workingDuration = new(), maneuveringDuration = new(), dislocatingDuration = new(), idlingDuration = new(), idlingToleranceDuration = new(), movingDuration = new(), engineOnDuration = new(), ignitionOnDuration = new(), rpmEconomic = new(), rpmPerformance = new(), runningOutsidePeriod = new(), idlingOutsidePeriod = new(), idlingToleranceOutsidePeriod = new(), engineOutsidePeriod = new();
            // Both packs are reused for every range, and their fields are overwritten before each
            // use, so nothing carries over between iterations.
            Compute.Index pack = new(), outsidePeriodPack = new();
            foreach (KeyValuePair<TripState, List<int>> indexesItem in indexes)
            {
                if (indexesItem.Value.Count != 0)
                {
                    // Works on a copy, so consuming pairs below leaves the caller's list
                    // untouched. The list is read two at a time, so it must hold an even count.
                    List<int> indexesData = indexesItem.Value.ToList();
                    while (indexesData.Count > 0)
                    {
                        pack.startIndex = indexesData[0];
                        pack.endIndex = indexesData[1];
                        // The end index is inclusive: start 3 and end 7 take five messages, 3
                        // through 7.
                        pack.packs = messages.GetRange(pack.startIndex, pack.endIndex - pack.startIndex + 1);
                        switch (indexesItem.Key)
                        {
                            case TripState.Working:
                                workingDuration.duration ??= 0;
                                // The span is measured between the range ends only, ignoring the
                                // spacing of messages inside it, so two readings 150 seconds apart
                                // add 150000.
                                workingDuration.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                            case TripState.Maneuvering:
                                maneuveringDuration.duration ??= 0;
                                maneuveringDuration.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                            case TripState.Dislocating:
                                dislocatingDuration.duration ??= 0;
                                dislocatingDuration.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                            case TripState.Idling:
                                uint duration = (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                if (device.MaxIdlingTime > 0)
                                {
                                    // MaxIdlingTime is multiplied by 60000 to compare against
                                    // milliseconds, so it is read as minutes. With 5, an idle span
                                    // of 360000 ms counts toward both totals, while one of 240000
                                    // ms only counts toward idling. A MaxIdlingTime of zero or
                                    // less leaves the tolerance total untouched.
                                    if (duration >= device.MaxIdlingTime * 60000)
                                    {
                                        idlingToleranceDuration.duration ??= 0;
                                        idlingToleranceDuration.duration += duration;
                                    }
                                }
                                idlingDuration.duration ??= 0;
                                idlingDuration.duration += duration;
                                break;
                            case TripState.Moving:
                                movingDuration.duration ??= 0;
                                uint driving = (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                movingDuration.duration += driving;
                                break;
                            case TripState.EngineRunning:
                                engineOnDuration.duration ??= 0;
                                engineOnDuration.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                            case TripState.RunningOutsidePeriod:
                                runningOutsidePeriod.duration ??= 0;
                                uint runningOutside = (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                runningOutsidePeriod.duration += runningOutside;
                                // GetTripIndexes classifies this slice on its own, so its indexes
                                // are relative to pack.packs, not to messages. Only its Idling and
                                // EngineRunning ranges are added here, and any other state it
                                // returns is passed over.
                                foreach (KeyValuePair<TripState, List<int>> indexesInsidePeriodItem in GetTripIndexes(pack.packs))
                                {
                                    List<int> indexesInsidePeriodData = indexesInsidePeriodItem.Value.ToList();
                                    while (indexesInsidePeriodData.Count > 0)
                                    {
                                        outsidePeriodPack.startIndex = indexesInsidePeriodData[0];
                                        outsidePeriodPack.endIndex = indexesInsidePeriodData[1];
                                        outsidePeriodPack.packs = pack.packs.GetRange(outsidePeriodPack.startIndex, outsidePeriodPack.endIndex - outsidePeriodPack.startIndex + 1);
                                        switch (indexesInsidePeriodItem.Key)
                                        {
                                            case TripState.Idling:
                                                uint durationInsidePeriodIdling = (uint)(outsidePeriodPack.packs.Last().PositionDateTime - outsidePeriodPack.packs.First().PositionDateTime).TotalMilliseconds;
                                                if (device.MaxIdlingTime > 0)
                                                {
                                                    // Applies the same minute-based tolerance rule as
                                                    // the top-level idling case, this time to idling
                                                    // found inside the outside-period span.
                                                    if (durationInsidePeriodIdling >= device.MaxIdlingTime * 60000)
                                                    {
                                                        idlingToleranceOutsidePeriod.duration ??= 0;
                                                        idlingToleranceOutsidePeriod.duration += durationInsidePeriodIdling;
                                                    }
                                                }
                                                idlingOutsidePeriod.duration ??= 0;
                                                idlingOutsidePeriod.duration += durationInsidePeriodIdling;
                                                break;
                                            case TripState.EngineRunning:
                                                engineOutsidePeriod.duration ??= 0;
                                                engineOutsidePeriod.duration += (uint)(outsidePeriodPack.packs.Last().PositionDateTime - outsidePeriodPack.packs.First().PositionDateTime).TotalMilliseconds;
                                                break;
                                        }
                                        indexesInsidePeriodData.RemoveRange(0, 2);
                                    }
                                }
                                break;
                            case TripState.RpmEconomic:
                                rpmEconomic.duration ??= 0;
                                rpmEconomic.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                            case TripState.RpmPerformance:
                                rpmPerformance.duration ??= 0;
                                rpmPerformance.duration += (uint)(pack.packs.Last().PositionDateTime - pack.packs.First().PositionDateTime).TotalMilliseconds;
                                break;
                        }
                        // Dropping the pair just handled moves the next start and end to positions
                        // 0 and 1. The loop ends once the list is empty.
                        indexesData.RemoveRange(0, 2);
                    }
                }
            }
            ignitionOnDuration.duration ??= 0;
            // Ignition time is the span of the whole message list, first to last, regardless of
            // any state ranges.
            ignitionOnDuration.duration += (uint)(messages.Last().PositionDateTime - messages.First().PositionDateTime).TotalMilliseconds;

            // filtrar horímetro antes de iniciar
            List<DeviceMessageNew> filtered = FilterHourmeterOutliers(messages);

            // Readings are taken in the order of filtered, which keeps the order of messages, so
            // start and end are the first and last surviving hourmeter values in that order.
            double? startHourmeter = filtered.FirstOrDefault(x => x.Telemetry?.EngineHourmeter.HasValue == true)?.Telemetry?.EngineHourmeter;
            double? endHourmeter = filtered.LastOrDefault(x => x.Telemetry?.EngineHourmeter.HasValue == true)?.Telemetry?.EngineHourmeter;

            // A non-increasing pair is discarded: a start of 1200.5 and an end of 1200.5 both
            // become null. If either value is null, the comparison is false and the values pass
            // through unchanged.
            if (endHourmeter <= startHourmeter)
            {
                // reset 
                startHourmeter = null;
                endHourmeter = null;
            }

            // SpeedExceed stays null when no event list was given. Each Rpm sum is computed only
            // when at least one message carries that field, because Sum skips nulls and would
            // otherwise yield 0 instead of null.
            DurationData tripDurationData = new()
            {
                Working = workingDuration.duration,
                Moving = movingDuration.duration,
                Maneuvering = maneuveringDuration.duration,
                Dislocating = dislocatingDuration.duration,
                Idling = idlingDuration.duration,
                IdlingTolerance = idlingToleranceDuration.duration,
                SpeedExceed = events?.Where(x => x.Type == EnumEventLogType.SPEED_EXCEED)?.Sum(x => x.TotalTime),
                Ignition = ignitionOnDuration.duration,
                Engine = engineOnDuration.duration,
                StartHourmeter = startHourmeter,
                EndHourmeter = endHourmeter,
                RunningOutsidePeriod = runningOutsidePeriod.duration,
                IdlingOutsidePeriod = idlingOutsidePeriod.duration,
                IdlingToleranceOutsidePeriod = idlingToleranceOutsidePeriod.duration,
                EngineOutsidePeriod = engineOutsidePeriod.duration,
                RpmDanger = messages.Any(x => x.Telemetry?.RpmDanger.HasValue == true) ? messages.Sum(x => x.Telemetry?.RpmDanger) : null,
                RpmPower = messages.Any(x => x.Telemetry?.RpmPower.HasValue == true) ? messages.Sum(x => x.Telemetry?.RpmPower) : null,
                RpmRetarder = messages.Any(x => x.Telemetry?.RpmRetarder.HasValue == true) ? messages.Sum(x => x.Telemetry?.RpmRetarder) : null,
                RpmSlowRunning = messages.Any(x => x.Telemetry?.RpmSlowRunning.HasValue == true) ? messages.Sum(x => x.Telemetry?.RpmSlowRunning) : null,
                RpmTorque = messages.Any(x => x.Telemetry?.RpmTorque.HasValue == true) ? messages.Sum(x => x.Telemetry?.RpmTorque) : null,
                RpmEconomy = rpmEconomic.duration.HasValue ? rpmEconomic.duration.Value : null,
                RpmPerformance = rpmPerformance.duration.HasValue ? rpmPerformance.duration.Value : null,
            };

            return tripDurationData;
        }
        /// <summary>
        /// Returns messages with outlying engine hourmeter readings removed, judged against a
        /// middle value of all readings. With fewer than five readings, no reading is kept: every
        /// message is returned with its hourmeter cleared, so Run then reports no start or end
        /// hourmeter.
        /// </summary>
        public static List<DeviceMessageNew> FilterHourmeterOutliers(List<DeviceMessageNew> messages)
        {
            // Only messages that carry a reading take part, sorted by position time so the
            // sampling below sees the earliest readings first.
            List<DeviceMessageNew> ordered = messages
                .Where(m => m.Telemetry?.EngineHourmeter.HasValue == true)
                .OrderBy(m => m.PositionDateTime)
                .ToList();

            if (ordered.Count < 5)
            {
                // Clears the reading on each message instead of dropping messages, and returns
                // them all.
                return messages.Select(m =>
                {
                    if (m.Telemetry != null)
                        m.Telemetry.EngineHourmeter = null;
                    return m;
                }).ToList();
            }

            // Groups the first 20 readings by value and takes the most frequent one. The result
            // only decides whether the clearing branch below runs.
            double? commonStart = ordered
                .Take(20)
                .GroupBy(m => m.Telemetry.EngineHourmeter)
                .OrderByDescending(g => g.Count())
                .FirstOrDefault()?.Key;

            if (commonStart == null)
            {
                return messages.Select(m =>
                {
                    if (m.Telemetry != null)
                        m.Telemetry.EngineHourmeter = null;
                    return m;
                }).ToList();
            }

            // Sorting the values and skipping half of them gives the upper middle value. For 100,
            // 101, 102, 103 and 500, Count / 2 is 2, which selects 102.
            double baseHourmeter = ordered.Select(m => m.Telemetry.EngineHourmeter.Value).OrderBy(h => h).Skip(ordered.Count / 2).First();
            double threshold = 10.0;

            // Messages without a reading are kept, while those with a reading survive only within
            // 10 of the base value. In the example, 500 is dropped and 100 through 103 remain. The
            // original message order is preserved.
            return messages
                .Where(m => m.Telemetry?.EngineHourmeter == null || Math.Abs(m.Telemetry.EngineHourmeter.Value - baseHourmeter) <= threshold)
                .ToList();
        }

    }
}
