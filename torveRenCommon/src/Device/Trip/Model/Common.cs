/*
 * Aggregates one trip's messages into summary figures: maximum and average speed and RPM, average
 * pitch, and fuel use split by trip state. Fuel is normalized once, then summed over the per-state
 * message position lists that the caller supplies in indexes.
 */
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device.Trip.Model
{
    class Common
    {
        /// <summary>
        /// The fuel fields come from the position lists in indexes, while the speed and RPM figures
        /// filter messages by each message's own Working, Dislocating or RunningOutsidePeriod flag.
        /// </summary>
        internal static Domain.DeviceTrip.CommonData Run(
            Dictionary<Compute.TripState, List<int>> indexes, List<Domain.DeviceMessageNew> messages)
        {

            var fuelConsumption = FuelConsumptionNormalizer.Run(messages);
            // TryGetValue leaves the list null when a state is absent from indexes, and that null
            // list is what gets passed to Sum.
            indexes.TryGetValue(Compute.TripState.Working, out var workingItems);
            indexes.TryGetValue(Compute.TripState.Idling, out var idlingItems);
            indexes.TryGetValue(Compute.TripState.Dislocating, out var dislocatingItems);
            var fuelConsumptionWorking = fuelConsumption.Sum(workingItems);
            var fuelConsumptionIdling = fuelConsumption.Sum(idlingItems);
            var fuelConsumptionDislocating = fuelConsumption.Sum(dislocatingItems);
            // Speed and RPM averages skip readings that are not above zero, so stopped samples do
            // not pull them down. The int? casts drop the fraction of the RPM averages, so an
            // average of 1499.8 becomes 1499. Flag checks use == true, so only messages whose flag
            // is exactly true count.
            return new Domain.DeviceTrip.CommonData
            {
                MaxSpeed = messages.Max(x => x.Telemetry.Speed),
                AverageSpeed = messages.Where(x => x.Telemetry.Speed > 0).Average(x => x.Telemetry.Speed),
                AverageWorkingSpeed = messages.Where(x => x.Flag.Working == true && x.Telemetry.Speed > 0).Average(x => x.Telemetry.Speed),
                AverageDislocatingSpeed = messages.Where(x => x.Flag.Dislocating == true && x.Telemetry.Speed > 0).Average(x => x.Telemetry.Speed),
                MaxRpm = messages.Max(x => x.Telemetry.Rpm),
                AverageRpm = (int?)messages.Where(x => x.Telemetry.Rpm > 0).Average(x => x.Telemetry.Rpm),
                AverageWorkingRpm = (int?)messages.Where(x => x.Flag.Working == true && x.Telemetry.Rpm > 0).Average(x => x.Telemetry.Rpm),
                FuelConsumption = fuelConsumption.Total,
                IdlingFuelConsumption = fuelConsumptionIdling,
                WorkingFuelConsumption = fuelConsumptionWorking,
                DislocatingFuelConsumption = fuelConsumptionDislocating,
                AveragePitch = messages.Where(x => x.Telemetry.Pitch != null).Average(x => x.Telemetry.Pitch),
                AverageSpeedOutsidePeriod = messages.Where(x => x.Telemetry.Speed > 0 && x.Flag.RunningOutsidePeriod==true).Average(x => x.Telemetry.Speed),
            };
        }
    }
}
