/*
 * Splits one device's time-ordered messages into ignition-on trips that never cross a local
 * calendar day, then computes metrics and a driving score for each trip. The constructor sorts and
 * validates the messages. Run then consumes the list from the front. It cuts each trip at the
 * first ignition-off message or at a local day change, where it inserts two cloned boundary
 * messages so the trip resumes next day as a new trip. Each trip's message slice feeds
 * GetTripIndexes, HourmeterValidator and the Run helpers that fill the DeviceTrip, after which Run
 * applies the CO2, distance range, score and expense fuel rules and carries the end odometer into
 * the next trip.
 */
using _torveRen.Common.Device.Trip.Model;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using static _torveRen.Common.Enumerator.Telemetry;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device.Trip
{
    /// <summary>
    /// One instance serves one Run call: Run loops until the message list is empty, so calling it
    /// again on the same instance returns an empty list.
    /// </summary>
    public class Compute
    {
        /// <summary>
        /// Not readonly because Sort replaces the list and Run reassigns it when filtering Galileo
        /// head packs; Run also removes and inserts items in place.
        /// </summary>
        List<DeviceMessageNew> messages;
        /// <summary>
        /// May be null; eventsInPeriod is then null for every trip and is passed on as null to
        /// Duration, Event and RoadSummary.
        /// </summary>
        private readonly List<DeviceEventLog> events;
        private readonly User user;
        private readonly Domain.Device device;
        /// <summary>
        /// Optional; when null the trip gets ObjectId.Empty and an empty string for the group id
        /// and name.
        /// </summary>
        private readonly DeviceGroup deviceGroup;
        private readonly Expense expense;
        private readonly List<Expense> deviceExpenses;
        /// <summary>
        /// Seed odometer for the first trip's Distance and Areas calculation; Run overwrites it
        /// with each kept trip's EndOdometer, so trips chain their odometer readings.
        /// </summary>
        double? lastTripOdometer;
        /// <summary>
        /// Sort runs before Validate, so messages must be non-null and the checks apply to the
        /// ordered list.
        /// </summary>
        public Compute(
            User user,
            Domain.Device device,
            List<DeviceMessageNew> messages,
            List<DeviceEventLog> events,
            Expense expense = null,
            DeviceGroup deviceGroup = null,
            double? lastTripOdometer = null)
        {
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

        /// <summary>
        /// Sets only the user; ComputeScore reads just this field and the trip it is given, so
        /// scoring needs no messages.
        /// </summary>
        public Compute(User user)
        {
            this.user = user;
        }

        /// <summary>
        /// OrderBy is a stable sort, so messages with equal PositionDateTime keep their incoming
        /// order.
        /// </summary>
        void Sort() =>
            messages = messages.OrderBy(x => x.PositionDateTime).ToList();

        /// <summary>
        /// Rejects a list that mixes DeviceIds, because every trip takes its DeviceId from its
        /// first message. Also rejects lists of fewer than two messages, so an empty or
        /// single-message list throws before Run.
        /// </summary>
        void Validate()
        {
            if (messages.GroupBy(x => x.DeviceId).Count() > 1)
            {
                throw new Exception("Can not have more then one device!");
            }

            if (messages.Count <= 1)
            {
                throw new Exception("Not enough data to process!");
            }
        }

        /// <summary>
        /// Each pass peels one trip off the front of messages. Messages can also be pushed back
        /// onto the front, so the list is not simply consumed in order.
        /// </summary>
        public List<DeviceTrip> Run()
        {
            var trips = new List<DeviceTrip>();

            while (messages.Count > 0)
            {
                // Ignition-off messages never start a trip. This also drops the same-day limiter
                // that the previous pass added to its trip but left at the head of the list.
                if (messages[0].Flag.Ignition == false)
                {
                    messages.RemoveAt(0);
                    continue;
                }

                // Head-pack events are removed from the whole remaining list, not just the head,
                // and this is repeated on every pass for Galileo devices.
                if (device.Manufacturer == EnumExtention.ToInt(EnumManufacturer.GALILEO))
                {
                    // FOR GALALEO -> SKIP HEAD PACKAGET TO BE COHERENT
                    messages = messages
                        .Where(x => x.TransmissionReason != TransmissionReason.GALILEO_HEAD_PACK_EVENT)
                        .ToList();
                    // Falling through here would index an empty list or start a trip on an
                    // ignition-off message; continue re-checks the loop condition and the ignition
                    // test.
                    if (messages.Count == 0 || messages[0].Flag.Ignition == false) continue;
                }

                // The trip is bounded by the local date of its first message, not by UTC.
                var today = messages.First().LocalPositionDateTime.Date;
                // Example: ignition on at 08:00, 09:00 and 10:00, then off at 10:30 on the same
                // day, gives packs of three messages; the off message stops the TakeWhile.
                var packs = messages.TakeWhile(x => x.Flag.Ignition == true && x.LocalPositionDateTime.Date == today).ToList();
                messages.RemoveRange(0, packs.Count);

                
                if (messages.Count > 0)
                {
                    var m = messages.First();

                    // Same local date here means the head message stopped TakeWhile because its
                    // ignition was not on.
                    if (m.LocalPositionDateTime.Date == today)
                    {
                        // The message is copied into the trip but stays at the head of messages
                        // for the next pass to discard.
                        packs.Add(m); // Adiciona a mensagem do mesmo dia com ignição desligada -> Serve como Limitador
                    }
                    else
                    {
                        // Day-change split: the clone added to packs sits at one second before
                        // local midnight, and the clone pushed to the front of messages sits at
                        // midnight. Both carry the last message's data, including ignition on, so
                        // the next pass starts a new trip at midnight. Example: a trip with its
                        // last message at 23:50 on day D ends at D 23:59:59 local, converted to
                        // UTC via E_SOUTH_AMERICA_STANDARD_TIME, and the next trip starts at D+1
                        // 00:00:00.
                        var lastMessage = packs.Last();

                        var firstDateTime = today.AddDays(1);

                        // PACOTE ONDE TERMINA O DIA ATUAL
                        packs.Add(CreateBoundaryMessage(lastMessage, DateTimeUtil.ToUtc(firstDateTime.AddSeconds(-1), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)));

                        // PACOTE PERTENCENTE AO PROXIMO DIA DA SEMANA
                        messages.Insert(0, CreateBoundaryMessage(lastMessage,  DateTimeUtil.ToUtc(firstDateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME)));
                    }
                }

                // Inclusive window on UTC PositionDateTime from the first to the last message of
                // the trip, boundary or limiter included.
                List<DeviceEventLog> eventsInPeriod = this.events
                    ?.Where(x =>
                        x.CreationTime >= packs.First().PositionDateTime &&
                        x.CreationTime <= packs.Last().PositionDateTime)
                    .ToList();

                // Transition index lists per state, shared by several of the Run helpers below.
                var tripIndexes = GetTripIndexes(packs);

                var hourmeterValidatorResponse = HourmeterValidator.Run(packs);

                // Driver fields take the first message that has the value. DriverName falls back
                // to a driver with only a Code. Finished is true only when the trip ended on a
                // same-day ignition-off limiter; a midnight split or an exhausted list leaves it
                // false.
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
                    Common = Common.Run(tripIndexes, packs),                    
                    Agri = Agri.Run(tripIndexes, packs, device),
                    Report = Report.Run(tripIndexes, packs, hourmeterValidatorResponse),
                    Distance = Distance.Run(tripIndexes, packs, device, lastTripOdometer),
                    Duration = Duration.Run(tripIndexes, packs, device, eventsInPeriod, hourmeterValidatorResponse),
                    Events = Event.Run(eventsInPeriod),
                    Sensors = Sensors.Run(packs, device),
                    Areas = Areas.Run(packs, device, lastTripOdometer),
                    DirectionsStops = Directions.Run(tripIndexes, packs),
                    DeviceName = device.NameFormatted,
                    DeviceGroupId = deviceGroup?.ID ?? ObjectId.Empty,
                    DeviceManagementId = device.ManagementId,
                    DeviceGroupName = deviceGroup?.NameFormatted ?? "",
                    DeviceManagementName = device.ManagementName,
                    DriverName = packs.FirstOrDefault(x => x.Driver?.Name != null)?.Driver.NameFormatted ?? packs.FirstOrDefault(x => x.Driver?.Code != null)?.Driver.NameFormatted,
                    AssistantDriverName = packs.FirstOrDefault(x => x.AssistantDriver != null)?.AssistantDriver.NameFormatted,
                    Finished = packs.Last().Flag.Ignition == false,
                    RoadsSummary = RoadSummary.Run(eventsInPeriod, device),
                    Climate = Climate.Run(tripIndexes, packs, device),
                };

                // Without a Duration result, TotalTimeOutsidePeriod keeps its default.
                if (trip.Duration != null)
                {
                    trip.TotalTimeOutsidePeriod = trip.Duration.RunningOutsidePeriod ?? 0;
                }

                // Appends the assistant to DriverName; if no driver name was found, the text
                // starts with " e ".
                if (trip.AssistantDriverName != null)
                {
                    trip.DriverName += $" e {trip.AssistantDriverName} (Ajudante)";
                }

                // Trips longer than three days (TotalTime in milliseconds) are discarded before
                // CO2, score and fuel are computed, and lastTripOdometer is not advanced for them.
                if (TimeSpan.FromMilliseconds(trip.TotalTime).TotalDays > 3)
                {
                    continue;
                }

                // Runs before the 0–3000 range checks below, so CO2 is computed from the
                // unfiltered distance.
                if (trip.Distance.Total > 0)
                {
                    if (device.CO2Emission != null || trip.Common.FuelConsumption != null)
                    {
                        // Creates and stores the CO2Emission on the shared device object, so it
                        // persists for later trips in this Run.
                        device.CO2Emission ??= new CO2Emission();
                        // Division binds before ??, so this is (Total / FuelConsumption) ??
                        // previous value. Example: 150 km over 10 L gives 15. A null fuel
                        // consumption keeps the stored ratio.
                        device.CO2Emission.KilometersPerLiter = trip.Distance.Total / trip.Common.FuelConsumption ?? device.CO2Emission.KilometersPerLiter;

                        // A null ratio compares as not equal to 0 and passes. The ratio is only a
                        // gate here; the emission itself is distance times the per-liter value for
                        // the fuel type.
                        if (device.CO2Emission.KilometersPerLiter != 0)
                        {
                            // FuelType:
                            // 1. Etanol
                            // 2. Gasolina
                            // 3. Diesel
                            // 4. Flex
                            switch (device.FuelType)
                            {
                                // A FuelType outside 1 to 4 leaves Co2Emission unset.
                                case 3:// Diesel
                                    trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.DieselValuePerLiter;
                                    break;

                                case 4:// Flex
                                    trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.FlexValuePerLiter;
                                    break;

                                case 1:// Ethanol
                                    trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.EtanolValuePerLiter;
                                    break;

                                case 2:// Gasoline
                                    trip.Common.Co2Emission = trip.Distance.Total * device.CO2Emission.GasolineValuePerLiter;
                                    break;
                            }
                        }
                    }
                }

                // A null value compares false on both sides, so it stays null; only positive
                // values up to 3000 are kept.
                if (trip.Distance.RunningOutsidePeriod <= 0 || trip.Distance.RunningOutsidePeriod > 3000)
                {
                    trip.Distance.RunningOutsidePeriod = null;
                }

                // Same range rule for Total. A trip nulled here gets no score and no expense-based
                // fuel estimate.
                if (trip.Distance.Total <= 0 || trip.Distance.Total > 3000)
                {
                    trip.Distance.Total = null;
                }

                if (trip.Distance.Total != null)
                {
                    trip.Score = ComputeScore(trip);
                }

                // The expense fills FuelConsumption only when it was not measured (null or 0).
                if (expense != null)
                {
                    if (trip.Common.FuelConsumption == null || trip.Common.FuelConsumption == 0)// Se FuelConsumption for nulo ou 0
                    {
                        double averageConsumption = expense.AverageConsumption.IntToDouble();

                        // Expenses dated more than 90 days before the trip start are ignored; any
                        // later date passes.
                        if (expense.DateOfExpense >= trip.StartTime.AddDays(-90))// Gasto antigo é desconsiderado
                        {
                            if (trip.Distance.Total != null && averageConsumption > 0 && averageConsumption < 30)
                            {
                                // Example: Total 120 with averageConsumption 10 gives 12. Averages
                                // of 30 or more, or of 0 or less, are rejected.
                                trip.Common.FuelConsumption = trip.Distance.Total.Value / averageConsumption;
                            }
                        }
                    }
                }

                // Atualiza o odômetro final para a próxima simulação
                lastTripOdometer = trip.Distance?.EndOdometer;

                // Only trips that pass the three-day check are added, and only they advance the
                // odometer chain.
                trips.Add(trip);
            }

            // Returns a new list holding the same trip objects.
            return new List<DeviceTrip>(trips);
        }

        /// <summary>
        /// Copies the source message through Clone and changes only PositionDateTime; every other
        /// field, ignition included, comes from the source.
        /// </summary>
        private static DeviceMessageNew CreateBoundaryMessage(
            DeviceMessageNew source,
            DateTime positionDateTime)
        {
            var message = source.Clone();
            message.PositionDateTime = positionDateTime;
            return message;
        }

        /// <summary>
        /// The score is 10 minus ten times the sum of per-distance event penalties, rounded to two
        /// decimals and clamped to the range 0 to 10. It is null when the trip is shorter than the
        /// weight's MinimumDistance. If either value in that check is null, the comparison is false
        /// and scoring goes on.
        /// </summary>
        public double? ComputeScore(DeviceTrip trip)
        {
            // With no user weights, a ScoreWeightData built with true is used.
            var weight = user.ScoreWeight ?? new User.ScoreWeightData(true);

            if (weight.MinimumDistance > trip.Distance.Total)
            {
                return null;
            }

            double score = 0;

            // Every block follows the same pattern: a null weight skips the category, and
            // otherwise the event count times its weight, divided by distance, is added. Traffic
            // fines use TrafficFineQuantity; the other categories count trip Events by type.
            if (weight.TrafficFine != null)
            {
                score += GetEventScore(
                    (trip.TrafficFineQuantity ?? 0),
                    (weight.TrafficFine ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.Speed != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.SPEED_EXCEED) ?? 0,
                    (weight.Speed ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.SpeedInVia != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.ROAD_SPEED_EXCEED) ?? 0,
                    (weight.SpeedInVia ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.HarshAcceleration != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.ACCELERATION_EXCEED) ?? 0,
                    (weight.HarshAcceleration ?? 0),
                    (trip.Distance.Total ?? 0));
            }

            if (weight.HarshBraking != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.DECELERATION_EXCEED) ?? 0,
                    (weight.HarshBraking ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.SharpCurve != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.CURVE_EXCEED) ?? 0,
                    (weight.SharpCurve ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.CriticalAcceleration != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_ACCELERATION_EXCEED) ?? 0,
                    (weight.CriticalAcceleration ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.CriticalBraking != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_DECELERATION_EXCEED) ?? 0,
                    (weight.CriticalBraking ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.CriticalCurve != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.CRITIC_CURVE_EXCEED) ?? 0,
                    (weight.CriticalCurve ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.MaxDirectionTime != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED) ?? 0,
                    (weight.MaxDirectionTime ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            if (weight.Idling != null)
            {
                score += GetEventScore(
                    trip.Events?.Count(x => x.Type == EnumEventLogType.IDLING_TIME) ?? 0, 
                    (weight.Idling ?? 0),
                    (trip.Distance.Total ?? 0)
                );
            }

            // Example: 100 km, 2 speed events with weight 5, and no other events gives a penalty
            // of 2*5/100 = 0.1, so the score is (1 - 0.1) * 10 = 9.0.
            score = Math.Round((1 - (score)) * 10, 2);

            if (score < 0)
            {
                score = 0;
            }

            if (score > 10)
            {
                score = 10;
            }

            return score;
        }

        /// <summary>
        /// Events per unit of distance, scaled by weight. A zero count, weight or distance returns
        /// 0, which also avoids dividing by zero.
        /// </summary>
        double GetEventScore(int numberOfEvents, double weight, double correction)
        {
            if (numberOfEvents == 0 || weight == 0 || correction == 0)
            {
                return 0;
            }

            return (numberOfEvents * weight) / (double)correction;
        }

        /// <summary>
        /// Keys of the index dictionary built by GetTripIndexes.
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

        /// <summary>
        /// For each state, records the indexes where a message's flag differs from the previous
        /// message's. The first message is compared with false, so a state already on at index 0
        /// records 0. A state still on after the last message gets that last index appended. Each
        /// list therefore holds start/end pairs. Example: Working flags F,T,T,F,T give [1,3,4,4].
        /// </summary>
        internal static Dictionary<TripState, List<int>> GetTripIndexes(IReadOnlyList<DeviceMessageNew> packs)
        {
            bool working = false;
            bool maneuvering = false;
            bool dislocating = false;
            bool idling = false;
            bool moving = false;
            bool engine = false;
            bool runningOutsidePeriod = false;
            bool rpmEconomic = false;
            bool rpmPerformance = false;

            Dictionary<TripState, List<int>> dict = new()
            {
                {TripState.Working, new List<int>()},
                {TripState.Moving, new List<int>()},
                {TripState.Maneuvering, new List<int>()},
                {TripState.Idling, new List<int>()},
                {TripState.Dislocating, new List<int>()},
                {TripState.EngineRunning, new List<int>()},
                {TripState.RunningOutsidePeriod, new List<int>()},
                {TripState.RpmEconomic, new List<int>()},
                {TripState.RpmPerformance, new List<int>()}
            };

            for (int i = 0; i < packs.Count; i++)
            {
                // The first message has no previous one; the null-conditional chains then read as
                // false.
                DeviceMessageNew previous = i > 0 ? packs[i - 1] : null;
                DeviceMessageNew current = packs[i];

                // Working
                if ((current.Flag?.Working ?? false) != (previous?.Flag?.Working ?? false))
                {
                    // The bool only tracks whether the state is currently on, so an unclosed run
                    // can be closed after the loop.
                    dict[TripState.Working].Add(i);
                    working = !working;
                }

                // Maneuering
                if ((current.Flag?.Maneuvering ?? false) != (previous?.Flag?.Maneuvering ?? false))
                {
                    dict[TripState.Maneuvering].Add(i);
                    maneuvering = !maneuvering;
                }

                // Dislocating
                if ((current.Flag?.Dislocating ?? false) != (previous?.Flag?.Dislocating ?? false))
                {
                    dict[TripState.Dislocating].Add(i);
                    dislocating = !dislocating;
                }

                // Idling
                if ((current.Flag?.Idling ?? false) != (previous?.Flag?.Idling ?? false))
                {
                    dict[TripState.Idling].Add(i);
                    idling = !idling;
                }

                // Moving
                if ((current.Flag?.Moving ?? false) != (previous?.Flag?.Moving ?? false))
                {
                    dict[TripState.Moving].Add(i);
                    moving = !moving;
                }

                // Engine
                if ((current.Flag?.Engine ?? false) != (previous?.Flag?.Engine ?? false))
                {
                    dict[TripState.EngineRunning].Add(i);
                    engine = !engine;
                }

                // RunningOutsidePeriod
                if ((current.Flag?.RunningOutsidePeriod ?? false) != (previous?.Flag?.RunningOutsidePeriod ?? false))
                {
                    dict[TripState.RunningOutsidePeriod].Add(i);
                    runningOutsidePeriod = !runningOutsidePeriod;
                }

                // RpmEconomic
                if ((current.Telemetry?.Rpm <= 1850) != (previous?.Telemetry?.Rpm <= 1850))
                {
                    // A lifted comparison with a null Rpm or Telemetry yields false, so missing
                    // readings count as outside both RPM bands. Economic means at or below 1850,
                    // and performance means above 1851.
                    dict[TripState.RpmEconomic].Add(i);
                    rpmEconomic = !rpmEconomic;
                }

                // RpmPerformance
                if ((current.Telemetry?.Rpm > 1851) != (previous?.Telemetry?.Rpm > 1851))
                {
                    dict[TripState.RpmPerformance].Add(i);
                    rpmPerformance = !rpmPerformance;
                }
            }

            // Closes any run still open at the end with the last index, which keeps each list at
            // an even length.
            if (working)
            {
                dict[TripState.Working].Add(packs.Count - 1);
            }

            if (maneuvering)
            {
                dict[TripState.Maneuvering].Add(packs.Count - 1);
            }

            if (dislocating)
            {
                dict[TripState.Dislocating].Add(packs.Count - 1);
            }

            if (idling)
            {
                dict[TripState.Idling].Add(packs.Count - 1);
            }

            if (moving)
            {
                dict[TripState.Moving].Add(packs.Count - 1);
            }

            if (engine)
            {
                dict[TripState.EngineRunning].Add(packs.Count - 1);
            }

            if (runningOutsidePeriod)
            {
                dict[TripState.RunningOutsidePeriod].Add(packs.Count - 1);
            }                

            if (rpmPerformance)
            {
                dict[TripState.RpmPerformance].Add(packs.Count - 1);
            }

            if (rpmEconomic)
            {
                dict[TripState.RpmEconomic].Add(packs.Count - 1);
            }

            return dict;
        }

        /// <summary>
        /// Pairs a start and end index with the message list they refer to.
        /// </summary>
        internal class Index
        {
            public int startIndex;
            public int endIndex;
            public List<DeviceMessageNew> packs;
        }

        /// <summary>
        /// Nullable result slots for duration, applied volume, application rate, area and distance.
        /// </summary>
        internal class Metrics
        {
            public uint? duration;
            public double? applicationTotalVolume;
            public double? averageApplicationRate;
            public double? area;
            public double? distance;
        }
    }
}
