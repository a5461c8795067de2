/*
 * Splits a device's position messages into trips, one per continuous run of ignition-on messages,
 * and builds a DeviceTrip for each. The constructor sorts the messages by time and checks them,
 * then Run consumes the list from the front, cutting one trip at a time. For each trip it collects
 * the events inside the trip's time window and marks where each driving state starts and ends, via
 * GetTripIndexes. The model builders compute the trip's sections from those packs and indexes, and
 * Run then adjusts fuel, CO2, distance limits, score and expense-based consumption. The odometer
 * at the end of each trip is carried into the next trip's distance and area work.
 */
using _torveRen.Common.Device.Trip.Model;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device.Trip
{
    public class Compute
    {
        /// <summary>
        /// Not readonly because Run consumes it: messages are removed from the front as trips are
        /// cut, so a second Run on the same instance sees what the first left.
        /// </summary>
        private List<DeviceMessageNew> messages;
        private readonly List<DeviceEventLog> events;
        private readonly User user;
        private readonly Domain.Device device;
        private readonly DeviceGroup deviceGroup;
        private readonly Domain.Expense expense;
        private readonly List<Domain.Expense> deviceExpenses;
        /// <summary>
        /// Carried from trip to trip: after each trip Run stores its end odometer here for the next
        /// trip's distance and area calculations.
        /// </summary>
        private double? lastTripOdometer;

        // Construtor do sistema
        public Compute(User user, Domain.Device device, List<DeviceMessageNew> messages, List<DeviceEventLog> events, Domain.Expense expense = null, DeviceGroup deviceGroup = null, double? lastTripOdometer = null)
        {
            // Sort must come before Run, because trip cutting relies on messages in time order.
            this.messages = messages;
            this.user = user;
            this.device = device;
            this.deviceGroup = deviceGroup;
            this.events = events;
            this.expense = expense;
            this.lastTripOdometer = lastTripOdometer;

            Sort();
            Validate();
        }
        // Construtor do webresources
        public Compute(User user)
        {
            // Leaves messages, device and events null; of the public methods only ComputeScore
            // works from user alone.
            this.user = user;
        }

        private void Sort()
        {
            // OrderBy is a stable sort, so messages with equal PositionDateTime keep their input
            // order.
            messages = messages.OrderBy(x => x.PositionDateTime)?.ToList();
        }

        private void Validate()
        {
            // Each instance handles one device; mixing DeviceIds would merge different vehicles
            // into one trip.
            if (messages.GroupBy(x => x.DeviceId).Count() > 1)
            {
                throw new Exception("Can not have more then one device!");
            }

            // Zero or one message throws, so Run always starts with at least two messages.
            if (messages.Count <= 1)
            {
                throw new Exception("Not enough data to process!");
            }
        }

        public List<DeviceTrip> Run()
        {
            var trips = new List<DeviceTrip>();

            // Each pass either drops one leading ignition-off message or cuts one trip; the loop
            // ends when the list is empty.
            while (messages.Count > 0)
            {
                // Messages before the ignition turns on belong to no trip and are discarded one at
                // a time.
                if (messages[0].Flag.Ignition == false)
                {
                    messages.RemoveAt(0);
                    continue;
                }

                if (device.Manufacturer == EnumManufacturer.GALILEO.ToInt())
                {
                    // Filters the whole remaining list again on every pass for this manufacturer;
                    // the first message is then rechecked, because the filter may have left an
                    // ignition-off message, or nothing, at the front.
                    messages = messages.Where(x => x.TransmissionReason != Enumerator.Telemetry.TransmissionReason.GALILEO_HEAD_PACK_EVENT).ToList();
                    if (messages.Count == 0 || messages[0].Flag.Ignition == false) continue;
                }

                // The trip is the longest leading run of ignition-on messages.
                var packs = messages.TakeWhile(x => x.Flag.Ignition == true).ToList();

                // The cut messages leave the list. The message that ended the run is copied into
                // packs but stays in the list, so it closes this trip and is then dropped as
                // ignition-off on the next pass.
                messages.RemoveRange(0, packs.Count);
                if (messages.Count > 0)
                {
                    // When data runs out while the ignition is still on, no closing message is
                    // appended and Finished comes out false.
                    packs.Add(messages.First());
                }

                // Only events timed between the first and last pack are kept, bounds included.
                // When the events field is null this stays null.
                var events = this.events?.Where(x => x.CreationTime >= packs.First().PositionDateTime && x.CreationTime <= packs.Last().PositionDateTime)?.ToList();

                // Computed once and shared by every builder below that takes indexes.
                var indexes = GetTripIndexes(packs);

                var trip = new DeviceTrip
                {
                    Id = ObjectId.GenerateNewId(),
                    DeviceShortId = device.ShortId,
                    DeviceId = packs.First().DeviceId,
                    DriverId = packs.FirstOrDefault(x => x.Driver?.Id != null)?.Driver.Id,
                    AssistantDriverId = packs.FirstOrDefault(x => x.AssistantDriver?.Id != null)?.AssistantDriver.Id,
                    StartMessageId = packs.First().Id,
                    EndMessageId = packs.Last().Id,
                    StartTime = packs.First().PositionDateTime,
                    EndTime = packs.Last().PositionDateTime,
                    StartTimeOutsidePeriod = packs.FirstOrDefault(f => f.Flag.RunningOutsidePeriod == true)?.PositionDateTime,
                    EndTimeOutsidePeriod = packs.LastOrDefault(f => f.Flag.RunningOutsidePeriod == true)?.PositionDateTime,

                    Location = Location.Run(packs),
                    Common = Model.Common.Run(indexes, packs, device, user),
                    Agri = Agri.Run(indexes, packs, device),
                    Report = Report.Run(indexes, packs),
                    Distance = Model.Distance.Run(indexes, packs, device, lastTripOdometer),
                    Duration = Duration.Run(indexes, packs, device, events),
                    Events = Event.Run(events),
                    Sensors = Sensors.Run(packs, device, user),
                    Areas = Areas.Run(packs, device, user, lastTripOdometer),
                    DirectionsStops = Directions.Run(indexes, packs),

                    DeviceName = device.NameFormatted,
                    DeviceGroupId = deviceGroup?.ID ?? ObjectId.Empty,
                    DeviceManagementId = device.ManagementId,
                    DeviceGroupName = deviceGroup?.NameFormatted ?? "",
                    DeviceManagementName = device.ManagementName,
                    DriverName = packs.FirstOrDefault(x => x.Driver?.Name != null)?.Driver.NameFormatted ?? packs.FirstOrDefault(x => x.Driver?.Code != null)?.Driver.NameFormatted,
                    AssistantDriverName = packs.FirstOrDefault(x => x.AssistantDriver != null)?.AssistantDriver.NameFormatted,
                    Finished = packs.Last().Flag.Ignition == false,
                    RoadsSummary = RoadSummary.Run(events, device),
                    Climate = Climate.Run(indexes, packs, device)
                };

                // before computing the score
                if (trip.Duration != null)
                {
                    // Copied before any scoring, with 0 when the duration has no outside-period
                    // time.
                    trip.TotalTimeOutsidePeriod = trip.Duration.RunningOutsidePeriod ?? 0;
                }

                if (trip.AssistantDriverName != null)
                {
                    // For example, driver "Ana" and assistant "Rui" give "Ana e Rui (Ajudante)".
                    trip.DriverName += (" e " + trip.AssistantDriverName + " (Ajudante)");
                }

                // A trip longer than three days, with TotalTime read as milliseconds, is dropped:
                // it is not added to the result and lastTripOdometer is not advanced.
                if (TimeSpan.FromMilliseconds(trip.TotalTime).TotalDays > 3) continue;

                if (trip.Duration.IdlingTolerance.HasValue && trip.Common.IdlingFuelConsumption == null)
                {
                    // Idle tolerance in milliseconds becomes hours and is multiplied by the
                    // fuel-type multiplier plus ten percent. For example, 1,800,000 ms is 0.5 h;
                    // with multiplier 2 this gives 0.5 × 2.2 = 1.1. It only fills a value the
                    // builders left null.
                    trip.Common.IdlingFuelConsumption = Math.Round((trip.Duration.IdlingTolerance.Value / 3600000d) * (device.FuelTypeIdlingMultiplier * 1.1), 2);
                }

                if (trip.Distance.Total > 0 && (device.CO2Emission != null || trip.Common.FuelConsumption != null))
                {
                    if (device.CO2Emission == null)
                    {
                        // Changes the device object passed in, so the new CO2Emission remains for
                        // later trips in this run and for the caller.
                        device.CO2Emission = new Domain.CO2Emission();
                    }

                    // When FuelConsumption is null the division gives null and the previous value
                    // is kept. For example, 120 km over 10 gives 12. This value only serves as the
                    // non-zero check below; the emission itself uses a per-liter factor times
                    // distance.
                    device.CO2Emission.KilometersPerLiter = (trip.Distance.Total / trip.Common.FuelConsumption) ?? device.CO2Emission.KilometersPerLiter;

                    if (device.CO2Emission.KilometersPerLiter != 0)
                    {
                        // Fuel type codes follow the comments below; any other code leaves
                        // Co2Emission unset. This runs before the distance limit below, so it can
                        // use a distance that is later cleared.
                        switch (device.FuelType)
                        {
                            // Diesel
                            case 3:
                                trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.DieselValuePerLiter;
                                break;
                            // Flex
                            case 4:
                                trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.FlexValuePerLiter;
                                break;
                            // Alcool
                            case 1:
                                trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.EtanolValuePerLiter;
                                break;
                            // Gasolina
                            case 2:
                                trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.GasolineValuePerLiter;
                                break;
                        }
                    }
                }

                // Outside-period distances that are not positive or exceed 3000 are cleared to
                // null.
                if (trip.Distance.RunningOutsidePeriod <= 0 || trip.Distance.RunningOutsidePeriod > 3000)
                {
                    trip.Distance.RunningOutsidePeriod = null;
                }

                // The same 0 to 3000 limit applies to the total; once cleared, no score is
                // computed and expense-based consumption is skipped.
                if (trip.Distance.Total <= 0 || trip.Distance.Total > 3000)
                {
                    trip.Distance.Total = null;
                }

                if (trip.Distance.Total != null)
                {
                    // Only trips with a kept distance are scored, so ComputeScore receives a
                    // positive total no greater than 3000.
                    trip.Score = ComputeScore(trip);
                }
                if (expense != null)
                {
                    if (trip.Common.FuelConsumption == null || trip.Common.FuelConsumption == 0)
                    {
                        double averageConsumption = expense.AverageConsumption.IntToDouble();
                        // The expense applies when dated no more than 90 days before trip start
                        // (later dates also pass), and its average is used only when strictly
                        // between 0 and 30.
                        if (expense.DateOfExpense >= trip.StartTime.AddDays(-90))
                            if (trip.Distance.Total != null && averageConsumption > 0 && averageConsumption < 30)
                            {
                                // For example, 150 km with an average of 10 gives 15.
                                trip.Common.FuelConsumption = trip.Distance.Total.Value / averageConsumption;
                            }
                    }
                }

                // Read before Add; a trip without a Distance section sets null for the next trip.
                lastTripOdometer = trip.Distance?.EndOdometer;

                trips.Add(trip);
            }

            // Returns a new list holding the same trip objects.
            return new List<DeviceTrip>(trips);
        }

        public double? ComputeScore(DeviceTrip trip)
        {
            // Without user weights, a default ScoreWeightData built with true is used.
            var scoreWeight = user.ScoreWeight ?? new User.ScoreWeightData(true);

            // Trips shorter than the configured minimum get no score (null) rather than a low one.
            if (scoreWeight.MinimumDistance > trip.Distance.Total) return null;

            // Sums one penalty per configured event type; a null weight skips that type entirely.
            var score = 0.0;
            if (scoreWeight.TrafficFine != null)
            {
                score += GetEventScore(trip.TrafficFineQuantity ?? 0, scoreWeight.TrafficFine ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.Speed != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.SPEED_EXCEED) ?? 0, scoreWeight.Speed ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.SpeedInVia != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.ROAD_SPEED_EXCEED) ?? 0, scoreWeight.SpeedInVia ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.HarshAcceleration != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.ACCELERATION_EXCEED) ?? 0, scoreWeight.HarshAcceleration ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.HarshBraking != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.DECELERATION_EXCEED) ?? 0, scoreWeight.HarshBraking ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.SharpCurve != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.CURVE_EXCEED) ?? 0, scoreWeight.SharpCurve ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.CriticalAcceleration != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_ACCELERATION_EXCEED) ?? 0, scoreWeight.CriticalAcceleration ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.CriticalBraking != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_DECELERATION_EXCEED) ?? 0, scoreWeight.CriticalBraking ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.CriticalCurve != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_CURVE_EXCEED) ?? 0, scoreWeight.CriticalCurve ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.MaxDirectionTime != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED) ?? 0, scoreWeight.MaxDirectionTime ?? 0, trip.Distance.Total ?? 0);
            }
            if (scoreWeight.Idling != null)
            {
                score += GetEventScore(trip.Events?.Count(x => x.Type == EnumEventLogType.IDLING_TIME) ?? 0, scoreWeight.Idling ?? 0, trip.Distance.Total ?? 0);
            }

            // The penalty sum is turned into a 0–10 scale. For example, 2 speed events with weight
            // 1 over 40 km give 0.05, so the score is (1 − 0.05) × 10 = 9.5; a sum above 1 ends at
            // 0.
            score = Math.Round((1 - score) * 10, 2);
            if (score < 0) score = 0;
            if (score > 10) score = 10;

            return score;
        }

        private double GetEventScore(int numberOfEvents, double weight, double correction)
        {
            // Penalty is events × weight per unit of distance, with any zero input giving 0, which
            // also avoids dividing by zero. For example, 3 events × 2 / 60 = 0.1.
            return (numberOfEvents == 0 || weight == 0 || correction == 0) ? 0 : ((numberOfEvents * weight) / correction);
        }

        /// <summary>
        /// Keys of the dictionary from GetTripIndexes; each names a per-pack flag or RPM band whose
        /// start and end positions are tracked.
        /// </summary>
        internal enum TripState
        {
            Working,
            Idling,
            Maneuvering,
            Dislocating,
            Moving,
            EngineRunning,
            RunningOutsidePeriod,
            RpmEconomic,
            RpmPerformance
        }

        internal class Index
        {
            public int startIndex;
            public int endIndex;
            public List<DeviceMessageNew> packs;
        }

        internal class Metrics
        {
            public uint? duration = null;
            public double? fuelConsumption = null;
            public double? applicationTotalVolume = null;
            public double? averageApplicationRate = null;
            public double? area = null;
            public double? distance = null;
        }

        /// <summary>
        /// For each state, records the pack indexes where the state switches on or off, so the
        /// lists read as start, end, start, end. For example, Working flags F,T,T,F,T give 1, 3, 4,
        /// and because the state is still on at the end, 4 is added again, making the pairs [1,3]
        /// and [4,4].
        /// </summary>
        internal static Dictionary<TripState, List<int>> GetTripIndexes(IReadOnlyList<DeviceMessageNew> packs)
        {
            bool workingTrip = false;
            bool dislocatingTrip = false;
            bool maneuveringTrip = false;
            bool idlingTrip = false;
            bool movingTrip = false;
            bool engineTrip = false;
            bool outsidePeriod = false;
            bool rpmEconomic = false;
            bool rpmPerformance = false;

            var indexes = new Dictionary<TripState, List<int>>
            {
                { TripState.Working, new List<int>() },
                { TripState.Moving, new List<int>() },
                { TripState.Maneuvering, new List<int>() },
                { TripState.Idling, new List<int>() },
                { TripState.Dislocating, new List<int>() },
                { TripState.EngineRunning, new List<int>() },
                { TripState.RunningOutsidePeriod, new List<int>() },
                { TripState.RpmEconomic, new List<int>() },
                { TripState.RpmPerformance, new List<int>() }
            };

            for (var i = 0; i < packs.Count; i++)
            {
                // The first pack is compared against a missing previous pack, which counts as
                // false, so a state already on at index 0 opens a range at 0.
                var lastPack = i > 0 ? packs[i - 1] : null;
                var currentPack = packs[i];

                if ((currentPack.Flag?.Working ?? false) != (lastPack?.Flag?.Working ?? false))
                {
                    indexes[TripState.Working].Add(i);
                    // Tracks whether the range is open, so an unclosed range can be closed at the
                    // last index after the loop.
                    workingTrip = !workingTrip;
                }

                if ((currentPack.Flag?.Maneuvering ?? false) != (lastPack?.Flag?.Maneuvering ?? false))
                {
                    indexes[TripState.Maneuvering].Add(i);
                    maneuveringTrip = !maneuveringTrip;
                }

                if ((currentPack.Flag?.Dislocating ?? false) != (lastPack?.Flag?.Dislocating ?? false))
                {
                    indexes[TripState.Dislocating].Add(i);
                    dislocatingTrip = !dislocatingTrip;
                }

                if ((currentPack.Flag?.Idling ?? false) != (lastPack?.Flag?.Idling ?? false))
                {
                    indexes[TripState.Idling].Add(i);
                    idlingTrip = !idlingTrip;
                }

                if ((currentPack.Flag?.Moving ?? false) != (lastPack?.Flag?.Moving ?? false))
                {
                    indexes[TripState.Moving].Add(i);
                    movingTrip = !movingTrip;
                }

                if ((currentPack.Flag?.Engine ?? false) != (lastPack?.Flag?.Engine ?? false))
                {
                    indexes[TripState.EngineRunning].Add(i);
                    engineTrip = !engineTrip;
                }

                if ((currentPack.Flag?.RunningOutsidePeriod ?? false) != (lastPack?.Flag?.RunningOutsidePeriod ?? false))
                {
                    indexes[TripState.RunningOutsidePeriod].Add(i);
                    outsidePeriod = !outsidePeriod;
                }

                // A missing telemetry or RPM makes the comparison false, the same as an RPM above
                // 1850.
                if ((currentPack.Telemetry?.Rpm <= 1850) != (lastPack?.Telemetry?.Rpm <= 1850))
                {
                    indexes[TripState.RpmEconomic].Add(i);
                    rpmEconomic = !rpmEconomic;
                }
                // A value of exactly 1851 falls in neither band: it is not <= 1850 and not > 1851.
                if ((currentPack.Telemetry?.Rpm > 1851) != (lastPack?.Telemetry?.Rpm > 1851))
                {
                    indexes[TripState.RpmPerformance].Add(i);
                    rpmPerformance = !rpmPerformance;
                }

            }

            // Closes any range still open at the end with the last pack index. This can add that
            // index a second time, as a range of one pack.
            if (workingTrip)
                indexes[TripState.Working].Add(packs.Count - 1);

            if (maneuveringTrip)
                indexes[TripState.Maneuvering].Add(packs.Count - 1);

            if (dislocatingTrip)
                indexes[TripState.Dislocating].Add(packs.Count - 1);

            if (idlingTrip)
                indexes[TripState.Idling].Add(packs.Count - 1);

            if (movingTrip)
                indexes[TripState.Moving].Add(packs.Count - 1);

            if (engineTrip)
                indexes[TripState.EngineRunning].Add(packs.Count - 1);

            if (outsidePeriod)
                indexes[TripState.RunningOutsidePeriod].Add(packs.Count - 1);

            if (rpmPerformance)
                indexes[TripState.RpmPerformance].Add(packs.Count - 1);

            if (rpmEconomic)
                indexes[TripState.RpmEconomic].Add(packs.Count - 1);

            return indexes;
        }
    }
}
