/*
 * Summarizes one device trip's telemetry into a CommonData record. Run walks the per-state index
 * pairs, slices the matching messages, and adds each slice's fuel-counter growth to the working,
 * idling or dislocating totals held in three Compute.Metrics objects. It then derives the
 * trip-wide fuel use from the engine counter, falling back to the fuel-level percentage and tank
 * capacity. It finishes with speed, RPM and pitch maxima and averages taken over the whole message
 * list.
 */
using System.Text.Json;
using _torveRen.Common.Domain;
using static _torveRen.Common.Domain.DeviceTrip;
using _torveRen.Common.Extension;

namespace _torveRen.Common.Device.Trip.Model;

internal class Common
{
    /// <summary>
    /// Each list in indexes holds flat start/end pairs of message positions, both inclusive, so its
    /// count must be even and every position must fall inside messages.
    /// </summary>
    internal static CommonData Run(
        Dictionary<Compute.TripState, List<int>> indexes,
        List<DeviceMessageNew> messages,
        Domain.Device device,
        User user
    )
    {
        // A per-state fuel total stays null until a segment of that state matches a case below, so
        // a state never seen reports null rather than zero.
        var workingIndex = new Compute.Metrics();
        var idlingIndex = new Compute.Metrics();
        var dislocatingIndex = new Compute.Metrics();
        var index = new Compute.Index();
        int? fuelConsumed = null;

        foreach (var dictionaryItem in indexes)
        {
            if (dictionaryItem.Value.Count == 0)
            {
                continue;
            }

            // Works on a copy so that removing consumed pairs below leaves the caller's lists
            // untouched.
            var items = dictionaryItem.Value.ToList();
            while (items.Count > 0)
            {
                index.startIndex = items[0];
                index.endIndex = items[1];
                // The count adds one because the end position is inclusive: the pair [3, 7] takes
                // the five messages at positions 3 to 7.
                index.packs = messages.GetRange(
                    index.startIndex,
                    index.endIndex - index.startIndex + 1
                );

                switch (dictionaryItem.Key)
                {
                    // The Working and Dislocating guards need a fuel counter above zero, and
                    // Idling has no guard at all. Segments without readings
                    // therefore add nothing to the other two states but still turn idle fuel from
                    // null to zero.
                    case Compute.TripState.Working when index.packs.Any(x =>
                        x.Telemetry?.EngineTotalFuelUsed is > 0
                    ):
                        var fuelWorked = (double?)(
                            index
                                .packs.LastOrDefault(x => x.Telemetry?.EngineTotalFuelUsed is > 0)
                                ?.Telemetry.EngineTotalFuelUsed
                            - index
                                .packs.FirstOrDefault(x =>
                                    x.Telemetry?.EngineTotalFuelUsed is > 0
                                )
                                ?.Telemetry.EngineTotalFuelUsed
                        );
                        // The total starts at zero on the first matching segment, so later
                        // segments add to it instead of leaving it null.
                        workingIndex.fuelConsumption ??= 0;
                        workingIndex.fuelConsumption += fuelWorked;
                        break;
                    case Compute.TripState.Idling:
                        // Length of the idle segment in milliseconds, from its first to its last
                        // message time.
                        var idlingTime =
                            (uint)(
                                index.packs.Last().PositionDateTime
                                - index.packs.First().PositionDateTime
                            ).TotalMilliseconds;

                        // For the user's company id that matches the fixed value, an idle segment
                        // counts only when the device has a positive MaxIdlingTime and the segment
                        // lasts at least that long; the multiplication by 60 000 treats
                        // MaxIdlingTime as minutes, so a limit of 5 needs 300 000 ms.
                        if (user.CompanyId.ToString() == "588f2e77ba57d02cc837589d"
                            && !(device.MaxIdlingTime > 0 && idlingTime >= device.MaxIdlingTime * 60_000))
                        {
                            break;
                        }

                        var fuelIdlling = (double?)(
                            index
                                .packs.LastOrDefault(x => x.Telemetry?.EngineTotalFuelUsed > 0)
                                ?.Telemetry.EngineTotalFuelUsed
                            - index
                                .packs.FirstOrDefault(x => x.Telemetry?.EngineTotalFuelUsed > 0)
                                ?.Telemetry.EngineTotalFuelUsed
                        );
                        idlingIndex.fuelConsumption ??= 0;
                        // A segment with no positive counter reading gives a null difference,
                        // which adds zero here, unlike the Working and Dislocating totals.
                        idlingIndex.fuelConsumption += fuelIdlling ?? 0;
                        break;
                    case Compute.TripState.Dislocating when index.packs.Any(x =>
                        x.Telemetry?.EngineTotalFuelUsed is > 0
                    ):
                        var fuelDislocating = (double?)(
                            index
                                .packs.LastOrDefault(x => x.Telemetry?.EngineTotalFuelUsed > 0)
                                ?.Telemetry.EngineTotalFuelUsed
                            - index
                                .packs.FirstOrDefault(x =>
                                    x.Telemetry?.EngineTotalFuelUsed is > 0
                                )
                                ?.Telemetry.EngineTotalFuelUsed
                        );
                        dislocatingIndex.fuelConsumption ??= 0;
                        dislocatingIndex.fuelConsumption += fuelDislocating;
                        break;
                }

                // Drops the pair just handled; the loop ends once every pair is consumed.
                items.RemoveRange(0, 2);
            }
        }

        // Trip-wide fuel is the growth of the cumulative counter between its first and last
        // positive readings, for example 1250 minus 1200 gives 50; the cast to int drops any
        // fraction.
        fuelConsumed =
            (int?)(
                messages.LastOrDefault(x => x.Telemetry.EngineTotalFuelUsed is > 0)?.Telemetry.EngineTotalFuelUsed
                - messages.FirstOrDefault(x => x.Telemetry.EngineTotalFuelUsed is > 0)?.Telemetry.EngineTotalFuelUsed
                );


        // Without a positive counter reading, the fuel-level sensor gives the estimate instead.
        if (fuelConsumed is null)
        {
            if (messages.Any(x => x.Telemetry.FuelLevelOne != null))
            {
                var start = messages
                    .FirstOrDefault(x => x.Telemetry.FuelLevelOne != null)
                    ?.Telemetry.FuelLevelOne;
                var end = messages
                    .LastOrDefault(x => x.Telemetry.FuelLevelOne != null)
                    ?.Telemetry.FuelLevelOne;
                var consumictionPercent = start - end;
                var maxSize = device.FuelCapacity;
                // The level drop is a percentage of the tank, so a fall from 80 to 60 with a
                // capacity of 200 gives 20 * 200 / 100 = 40 liters; a null level or capacity
                // leaves the result null.
                var liters = consumictionPercent * maxSize / 100;
                fuelConsumed = liters != null ? (int)liters : null;
            }
        }

        // The averages over nullable values return null when no message passes the filter, and the
        // filters on a positive value keep stopped or missing readings out. FuelConsumption
        // repeats the counter difference and uses the level-based estimate only when that
        // difference is null.
        var commonData = new CommonData
        {
            MaxSpeed = messages.Max(x => x.Telemetry.Speed),
            AverageSpeed = messages
                .Where(x => x.Telemetry.Speed.GetValueOrDefault() > 0)
                .Average(x => x.Telemetry.Speed),
            AverageWorkingSpeed = messages
                .Where(x =>
                    x.Flag.Working.GetValueOrDefault()
                    && x.Telemetry.Speed.GetValueOrDefault() > 0
                )
                .Average(x => x.Telemetry.Speed),
            AverageDislocatingSpeed = messages
                .Where(x =>
                    x.Flag.Dislocating.GetValueOrDefault()
                    && x.Telemetry.Speed.GetValueOrDefault() > 0
                )
                .Average(x => x.Telemetry.Speed),
            MaxRpm = messages.Max(x => x.Telemetry.Rpm),
            AverageRpm = (int?)
                messages.Where(x => x.Telemetry.Rpm.GetValueOrDefault() > 0).Average(x => x.Telemetry.Rpm),
            AverageWorkingRpm = (int?)
                messages
                    .Where(x =>
                        x.Flag.Working.GetValueOrDefault() && x.Telemetry.Rpm.GetValueOrDefault() > 0
                    )
                    .Average(x => x.Telemetry.Rpm),
            FuelConsumption =
                messages.LastOrDefault(x => x.Telemetry.EngineTotalFuelUsed is > 0)?.Telemetry.EngineTotalFuelUsed
                - messages.FirstOrDefault(x => x.Telemetry.EngineTotalFuelUsed is > 0)?.Telemetry.EngineTotalFuelUsed
                ?? fuelConsumed,
            IdlingFuelConsumption = idlingIndex.fuelConsumption,
            WorkingFuelConsumption = workingIndex.fuelConsumption,
            DislocatingFuelConsumption = dislocatingIndex.fuelConsumption,
            AveragePitch = messages
                .Where(x => x.Telemetry.Pitch.HasValue)
                .Average(x => x.Telemetry.Pitch),
            AverageSpeedOutsidePeriod = messages
                .Where(x =>
                    x.Telemetry.Speed.GetValueOrDefault() > 0
                    && x.Flag.RunningOutsidePeriod.GetValueOrDefault()
                )
                .Average(x => x.Telemetry.Speed)
        };

        // The per-state totals are copied into the result as they stand, so any of them may still
        // be null.
        return commonData;
    }
}
