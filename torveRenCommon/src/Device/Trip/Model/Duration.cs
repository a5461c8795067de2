/*
 * Totals how long a device spent in each trip state by summing the time between the first and last
 * message of every indexed segment. For each Compute.TripState, the caller supplies a flat list of
 * start/end index pairs into messages. Run cuts out each pair's messages and adds that span, in
 * milliseconds, to the total for that state. Idling segments also count toward a tolerance total
 * once they reach the device's maximum idling time. RunningOutsidePeriod segments are split again
 * with Compute.GetTripIndexes to measure idling and engine time inside them. The DurationData
 * result also carries the whole message span, the hourmeter readings, speed-exceed event time and
 * telemetry RPM sums.
 */
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Enumerator;

namespace _torveRen.Common.Device.Trip.Model
{
    internal class Duration
    {
        /// <summary>
        /// Preconditions: messages must not be empty, because First and Last are called on it for
        /// the ignition span. Each list in indexes must hold an even number of valid, inclusive
        /// positions into messages. The hourmeter argument is optional; when it is absent, it is
        /// computed from messages.
        /// </summary>
        internal static DurationData Run(Dictionary<Compute.TripState, List<int>> indexes, List<DeviceMessageNew> messages, Domain.Device device, List<DeviceEventLog>? events = null,
            HourmeterValidator.Result? hourmeter = null)
        {
            // Each total's duration starts as null, and the "?? 0" pattern below turns it into a
            // number only when a segment of that state is found. A state with no segments is
            // therefore reported as null rather than 0.
            var workingMetrics = new Compute.Metrics();
            var maneuveringMetrics = new Compute.Metrics();
            var dislocatingMetrics = new Compute.Metrics();
            var idlingMetrics = new Compute.Metrics();
            var idlingToleranceMetrics = new Compute.Metrics();
            var rpmPerformanceMetrics = new Compute.Metrics();
            var rpmEconomicMetrics = new Compute.Metrics();
            var ignitionMetrics = new Compute.Metrics();
            var runningOutsidePeriodMetrics = new Compute.Metrics();

            var movingMetrics = new Compute.Metrics();
            var engineMetrics = new Compute.Metrics();
            var engineRunningOutsidePeriodMetrics = new Compute.Metrics();
            var idlingOutsidePeriodMetrics = new Compute.Metrics();
            var idlingToleranceOutsidePeriodMetrics = new Compute.Metrics();
            // These two Index holders are reused for every pair; their fields are overwritten on
            // each pass instead of being allocated anew.
            var outsideIndex1 = new Compute.Index();
            var outsideIndex2 = new Compute.Index();

            var indexList = new List<int>();
            var outsideIndexList = new List<int>();
            foreach (var index in indexes)
            {
                if (index.Value.Count == 0) continue;
                // ToList copies the caller's list, so the RemoveRange calls below consume the copy
                // and leave indexes unchanged.
                indexList = index.Value.ToList();

                // The list is read as consecutive pairs: entries 0 and 1 are one segment. The loop
                // drops that pair at the end of each pass until nothing is left.
                while (indexList.Count > 0)
                {
                    outsideIndex1.startIndex = indexList[0];
                    outsideIndex1.endIndex = indexList[1];

                    // The range is inclusive of both ends: the pair [4, 9] gives GetRange(4, 6),
                    // which is messages 4 through 9.
                    outsideIndex1.packs = messages
                        .GetRange(outsideIndex1.startIndex, (outsideIndex1.endIndex - outsideIndex1.startIndex) + 1);

                    switch (index.Key)
                    {
                        case Compute.TripState.Working:
                            // A segment's length is the time between its first and last
                            // PositionDateTime. A segment with a single message therefore adds 0.
                            workingMetrics.duration = (workingMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;

                        case Compute.TripState.Maneuvering:
                            maneuveringMetrics.duration = (maneuveringMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;

                        case Compute.TripState.Dislocating:
                            dislocatingMetrics.duration = (dislocatingMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;

                        case Compute.TripState.Idling:
                            // The whole idling segment is added to Idling, and the same amount is
                            // added to IdlingTolerance when it reaches the threshold.
                            var duration = (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            var currentIdlingDuration = (uint?)duration;
                            if (device.MaxIdlingTime > 0)
                            {
                                // The threshold is MaxIdlingTime × 60000 ms. With a value of 5, it
                                // is 300000: a 420000 ms idle adds 420000 to both totals, while a
                                // 240000 ms idle adds only to Idling. A MaxIdlingTime of 0 or less
                                // turns the tolerance total off.
                                if (currentIdlingDuration >= (device.MaxIdlingTime * 60000))
                                {
                                    idlingToleranceMetrics.duration = (idlingToleranceMetrics.duration ?? 0) + currentIdlingDuration;
                                }
                            }
                            idlingMetrics.duration = (idlingMetrics.duration ?? 0) + currentIdlingDuration;
                            break;

                        case Compute.TripState.Moving:
                            duration = (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            var currentMovingDuration = (uint?)duration;
                            movingMetrics.duration = (movingMetrics.duration ?? 0) + currentMovingDuration;
                            break;

                        case Compute.TripState.EngineRunning:
                            engineMetrics.duration = (engineMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;

                        case Compute.TripState.RunningOutsidePeriod:
                            // The full span of the outside-period segment goes to
                            // RunningOutsidePeriod first. Its contents are then measured
                            // separately below.
                            runningOutsidePeriodMetrics.duration = (runningOutsidePeriodMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;

                            // GetTripIndexes is run on the segment's own messages. Its positions
                            // are therefore relative to outsideIndex1.packs, not to messages, and
                            // the GetRange below uses that slice. Only the Idling and
                            // EngineRunning states it returns are added up; other states are
                            // passed over.
                            foreach (var outsideIndex in Compute.GetTripIndexes(outsideIndex1.packs))
                            {
                                outsideIndexList = outsideIndex.Value.ToList();

                                while (outsideIndexList.Count > 0)
                                {
                                    outsideIndex2.startIndex = outsideIndexList[0];
                                    outsideIndex2.endIndex = outsideIndexList[1];

                                    outsideIndex2.packs = outsideIndex1.packs
                                        .GetRange(outsideIndex2.startIndex, (outsideIndex2.endIndex - outsideIndex2.startIndex) + 1);

                                    switch (outsideIndex.Key)
                                    {
                                        case Compute.TripState.Idling:
                                            duration = (uint)(outsideIndex2.packs.Last().PositionDateTime - outsideIndex2.packs.First().PositionDateTime).TotalMilliseconds;
                                            var currentIdlingDuration2 = (uint?)duration;

                                            if (device.MaxIdlingTime > 0)
                                            {
                                                // This uses the same whole-segment tolerance rule as
                                                // the main Idling case, but the result goes to the
                                                // outside-period totals.
                                                if (currentIdlingDuration2 >= (device.MaxIdlingTime * 60000))
                                                {
                                                    idlingToleranceOutsidePeriodMetrics.duration = (idlingToleranceOutsidePeriodMetrics.duration ?? 0) + currentIdlingDuration2;
                                                }
                                            }

                                            idlingOutsidePeriodMetrics.duration = (idlingOutsidePeriodMetrics.duration ?? 0) + currentIdlingDuration2;
                                            break;
                                        case Compute.TripState.EngineRunning:
                                            engineRunningOutsidePeriodMetrics.duration = (engineRunningOutsidePeriodMetrics.duration ?? 0) + (uint)(outsideIndex2.packs.Last().PositionDateTime - outsideIndex2.packs.First().PositionDateTime).TotalMilliseconds;
                                            break;
                                    }

                                    // This removes the nested pair just handled; it mirrors the
                                    // outer loop's use of consecutive pairs.
                                    outsideIndexList.RemoveRange(0, 2);
                                }
                            }
                            break;

                        case Compute.TripState.RpmEconomic:
                            rpmEconomicMetrics.duration = (rpmEconomicMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;

                        case Compute.TripState.RpmPerformance:
                            rpmPerformanceMetrics.duration = (rpmPerformanceMetrics.duration ?? 0) + (uint)(outsideIndex1.packs.Last().PositionDateTime - outsideIndex1.packs.First().PositionDateTime).TotalMilliseconds;
                            break;
                    }
                    // Removing two entries moves on to the next start/end pair of the current
                    // state.
                    indexList.RemoveRange(0, 2);
                }
            }

            // Ignition covers the whole message list, from first to last timestamp, whatever the
            // state segments say.
            ignitionMetrics.duration = (ignitionMetrics.duration ?? 0) + (uint)(messages.Last().PositionDateTime - messages.First().PositionDateTime).TotalMilliseconds;

            // A hourmeter result passed in by the caller is kept. Only when none is given is it
            // derived from the same messages.
            hourmeter ??= HourmeterValidator.Run(messages);

            // SpeedExceed is null when no events list is passed; otherwise it is the sum of
            // TotalTime over SPEED_EXCEED entries. For each RPM total, the Any check returns null
            // when no message carries that telemetry value. Without it, Sum over nullables would
            // give 0, because it skips nulls. When some values are present, the sum also skips
            // messages that lack the value.
            return new DurationData
            {
                Working = workingMetrics.duration,
                Moving = movingMetrics.duration,
                Maneuvering = maneuveringMetrics.duration,
                Dislocating = dislocatingMetrics.duration,
                Idling = idlingMetrics.duration,
                IdlingTolerance = idlingToleranceMetrics.duration,
                SpeedExceed = events?.Where(x => x.Type == EnumEventLogType.SPEED_EXCEED)?.Sum(x => x.TotalTime),
                Ignition = ignitionMetrics.duration,
                Engine = engineMetrics.duration,
                StartHourmeter = hourmeter.Start,
                EndHourmeter = hourmeter.End,
                RunningOutsidePeriod = runningOutsidePeriodMetrics.duration,
                IdlingOutsidePeriod = idlingOutsidePeriodMetrics.duration,
                IdlingToleranceOutsidePeriod = idlingToleranceOutsidePeriodMetrics.duration,
                EngineOutsidePeriod = engineRunningOutsidePeriodMetrics.duration,
                RpmDanger = messages.Any(x => x.Telemetry != null && x.Telemetry.RpmDanger != null) ? messages.Sum(x => x.Telemetry?.RpmDanger) : null,
                RpmPower = messages.Any(x => x.Telemetry != null && x.Telemetry.RpmPower != null) ? messages.Sum(x => x.Telemetry?.RpmPower) : null,
                RpmRetarder = messages.Any(x => x.Telemetry != null && x.Telemetry.RpmRetarder != null) ? messages.Sum(x => x.Telemetry?.RpmRetarder) : null,
                RpmSlowRunning = messages.Any(x => x.Telemetry != null && x.Telemetry.RpmSlowRunning != null) ? messages.Sum(x => x.Telemetry?.RpmSlowRunning) : null,
                RpmTorque = messages.Any(x => x.Telemetry != null && x.Telemetry.RpmTorque != null) ? messages.Sum(x => x.Telemetry?.RpmTorque) : null,
                RpmEconomy = rpmEconomicMetrics.duration,
                RpmPerformance = rpmPerformanceMetrics.duration
            };
        }
    }
}
