/*
 * Derives device event logs (fuel drop, refuel, speed, road speed, working period, idling and
 * driving time) from a device's position messages. The constructor stores the inputs and sorts
 * messages by PositionDateTime. Process then runs the detectors in a fixed order over one shared
 * event list, and each detector works on that list and hands it to the next. Most detectors take
 * the leading run of messages that meets a condition with TakeWhile and remove it, or remove a
 * single message when no run starts there, and then measure the run's duration or odometer change.
 * In the period and time detectors, an existing event of the same type is updated through
 * UpdateEvent instead of being duplicated, and any failure is logged and the list returned as it
 * stands.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using MongoDB.Bson;

namespace _torveRen.Common.Device.Trip
{
    /// <summary>
    /// Usado para auxiliar o processamento de um device, segue com a lógica original
    /// </summary>
    public class Events
    {
        #region PRIVATE VARS

        /// <summary>
        /// Position messages for the device, reordered by PositionDateTime in the constructor so
        /// the run-detection loops below see readings oldest first.
        /// </summary>
        private List<DeviceMessageNew> messages;
        /// <summary>
        /// Shared event list that every step of Process reads and extends; entries can be updated
        /// in place or, for road-speed events, removed and rebuilt.
        /// </summary>
        private List<DeviceEventLog> events;

        /// <summary>
        /// Used only by HasTripBeforePeriod to decide whether the engine-off alert is suppressed;
        /// may be null.
        /// </summary>
        private DeviceTrip lastTrip;
        private readonly Domain.Device device;
        /// <summary>
        /// Supplies only the list of area ids allowed outside the movement period; when it is null
        /// the area-control check is skipped.
        /// </summary>
        private readonly User user;

        #endregion

        #region PUBLIC

        /// <summary>
        /// Messages must not be null, since Sort enumerates them immediately; events defaults to a
        /// new empty list so the steps can always add to it.
        /// </summary>
        public Events(Domain.Device device, List<DeviceMessageNew> messages, List<DeviceEventLog> events = null, User user = null, DeviceTrip lastTrip = null)
        {
            this.messages = messages;
            this.device = device;
            this.events = events ?? new List<DeviceEventLog>();
            this.user = user;
            this.lastTrip = lastTrip;

            // Sorting here is what makes the TakeWhile runs in the detectors contiguous in time;
            // apart from the road-speed step, the internal methods do not sort on their own.
            Sort();
        }

        private void Sort()
        {
            // OrderBy with ToList builds a new ordered list, so the caller's list keeps its own
            // order.
            this.messages = this.messages.OrderBy(x => x.PositionDateTime).ToList();
        }

        /// <summary>
        /// Each step receives the list returned by the previous one, so events added earlier are
        /// visible to the duplicate checks of later steps.
        /// </summary>
        public List<DeviceEventLog> Process()
        {
            //Eventos do tipo locação e No Motion não são verificados por aqui pois não passam pela regra da demoração (ver ALLM2M)
            try
            {
                // Location enrichment runs first so events that arrived with only coordinates get
                // a Location before anything else reads them.
                events = ProcessEventsLocation(events, messages);
                events = ProcessEventsBasedOnSpeed(events, device, messages);
                events = ProcessEventsBasedOnPeriod(events, device, messages, user, lastTrip);
                events = ProcessEventsBasedOnTelemetry(events, device, messages);
                // Road-speed events are discarded and recomputed on every run, unlike the other
                // steps, which merge with what is already present.
                events = ProcessEventsBasedOnRoadSpeed(events, device, messages);
                events = ProcessEventsBasedOnTime(events, device, messages);

                return events;
            }
            catch (Exception ex)
            {
                // Because each step mutates the list in place, the list returned after a failure
                // holds whatever the failing step had already changed, including road-speed events
                // removed but not yet re-added.
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return events;
            }
        }

        #endregion

        #region INTERNAL

        /// <summary>
        /// Detects fuel drops and refuelling over engine-on runs. Both halves take the leading run
        /// of readings with engine on and a positive FuelLevelOne and remove it. They then compare
        /// each reading with a moving reference level and add an event when the difference reaches
        /// the device threshold and no event of that type already covers the stretch.
        /// </summary>
        internal List<DeviceEventLog> ProcessEventsBasedOnTelemetry(List<DeviceEventLog> events, Domain.Device device, List<DeviceMessageNew> messages)
        {
            // Both fuel checks need at least one message, CAN enabled and FuelLevelOne among the
            // telemetry the device reports.
            if (messages.Count > 0 && device.CanEnabled && device.TelemetryInformation != null && device.TelemetryInformation.Contains(Enumerator.Telemetry.Information.FuelLevelOne))
            {
                // With no configured drop threshold the whole fuel-drop half is skipped.
                if (device.MaxFuelLevelDrop != null)
                {
                    // Route-reconstruction messages are left out, so rebuilt positions never start
                    // or split a run.
                    List<DeviceMessageNew> positions = Utilities.Convert.CloneList(messages.Where(x => x.TransmissionReason != Enumerator.Telemetry.TransmissionReason.ROUTE_RECONSTRUCTION).ToList());

                    // Declared outside the loop, so the reference level carries over from one
                    // engine-on run into the next.
                    int? fuelLevelBeforeIgnition = null;

                    while (positions.Count > 0)
                    {
                        DeviceMessageNew positionFrom = null;
                        // Leading run only: TakeWhile stops at the first reading with engine off
                        // or without a positive fuel level.
                        List<DeviceMessageNew> ignitionOn = positions.TakeWhile(x => x.Flag.Engine != null && x.Flag.Engine.Value && x.Telemetry.FuelLevelOne != null && x.Telemetry.FuelLevelOne > 0).ToList();

                        //Se não tem nenhum item excluí para evitar loop infinito
                        if (ignitionOn.Count == 0)
                        {
                            // Dropping one message guarantees progress when the head reading does
                            // not start a run.
                            positions.RemoveRange(0, 1);
                            continue;
                        }

                        // The run is removed before it is examined, so the next iteration starts
                        // at the reading that broke it.
                        positions.RemoveRange(0, ignitionOn.Count);

                        foreach (DeviceMessageNew positionTo in ignitionOn)
                        {
                            // The first reading of each run only becomes positionFrom; comparisons
                            // start with the second.
                            if (positionFrom != null)
                            {
                                // Null while the reference is still unset, which makes the
                                // threshold comparison false. Example with threshold 10 and levels
                                // 80, 78, 60 in one run: at 78 the difference is null and the
                                // reference becomes 78; at 60 it is 18, so a drop is recorded with
                                // the 78 reading as generating position.
                                int? fuelLevelDifference = fuelLevelBeforeIgnition - positionTo.Telemetry?.FuelLevelOne;

                                //Se a diferença de combustível com a primeira posição com igição ligada e com a ultima for maior que o configurado no cadastro do device
                                if (fuelLevelDifference >= device.MaxFuelLevelDrop &&
                                    events.FirstOrDefault(x => x.Type == Enumerator.EnumEventLogType.FUEL_LEVEL_DROP &&
                                                               x.CreationTime >= positionFrom.PositionDateTime.AddMinutes(-2) &&
                                                               x.CreationTime <= positionTo.PositionDateTime) == null)
                                {

                                    // Appended only when no FUEL_LEVEL_DROP was created between
                                    // two minutes before positionFrom and positionTo; the drop
                                    // amount travels with the event.
                                    events.Add(new DeviceEventLog(
                                        Enumerator.EnumEventLogType.FUEL_LEVEL_DROP,
                                        device,
                                        positionFrom, //Primeira posição com identificação de combustível
                                        new List<DeviceMessageNew>()
                                        {
                                            positionTo, //Posição corrente de validação
                                            positionFrom //Primeira posição com identificação de combustível
                                        },
                                        fuelLevelDifference,
                                        false));
                                }

                                // The reference moves to the current reading, so each reading is
                                // compared with the one just before it, not with the level at
                                // ignition.
                                fuelLevelBeforeIgnition = positionTo.Telemetry?.FuelLevelOne ?? fuelLevelBeforeIgnition;
                            }

                            // Each reading becomes the start point of the next comparison, so the
                            // event window spans only two consecutive readings.
                            positionFrom = positionTo;
                        }
                    }
                }
            }

            if (messages.Count > 0 && device.CanEnabled && device.TelemetryInformation != null && device.TelemetryInformation.Contains(Enumerator.Telemetry.Information.FuelLevelOne))
            {
                // Refuel detection runs only when a supply tolerance is configured.
                if (device.ToleranceToConsiderFuelSupply != null)
                {
                    // Same filtering as the drop check, but this list is not passed through
                    // CloneList.
                    List<DeviceMessageNew> positions = messages.Where(x => x.TransmissionReason != Enumerator.Telemetry.TransmissionReason.ROUTE_RECONSTRUCTION).ToList();

                    // Same carry-over rule as the drop check, with its own independent reference.
                    int? fuelLevelBeforeIgnition = null;

                    while (positions.Count > 0)
                    {
                        DeviceMessageNew positionFrom = null;
                        List<DeviceMessageNew> ignitionOn = positions.TakeWhile(x => x.Flag.Engine != null && x.Flag.Engine.Value && x.Telemetry.FuelLevelOne != null && x.Telemetry.FuelLevelOne > 0).ToList();

                        //Se não tem nenhum item excluí para evitar loop infinito
                        if (ignitionOn.Count == 0)
                        {
                            positions.RemoveRange(0, 1);
                            continue;
                        }

                        positions.RemoveRange(0, ignitionOn.Count);

                        foreach (DeviceMessageNew positionTo in ignitionOn)
                        {
                            if (positionFrom != null)
                            {
                                // Readings without a fuel level neither compare nor move the
                                // reference.
                                if (positionTo.Telemetry?.FuelLevelOne != null)
                                {
                                    // Positive when the level rose. Example with tolerance 15:
                                    // reference 30 followed by a reading of 50 gives 20, so a
                                    // SUPPLY event is added unless one was created between two
                                    // minutes before positionFrom and positionTo.
                                    int? fuelLevelDifference = positionTo.Telemetry?.FuelLevelOne - fuelLevelBeforeIgnition;

                                    if (fuelLevelDifference >= device.ToleranceToConsiderFuelSupply && events.FirstOrDefault(x => x.Type == Enumerator.EnumEventLogType.SUPPLY
                                                                                                                                  && x.CreationTime >= positionFrom.PositionDateTime.AddMinutes(-2) &&
                                                                                                                                  x.CreationTime <= positionTo.PositionDateTime) == null)
                                    {
                                        // Unlike the drop event, no amount is stored.
                                        events.Add(new DeviceEventLog(Enumerator.EnumEventLogType.SUPPLY, device, positionFrom, new List<DeviceMessageNew>() { positionTo, positionFrom }, null, false));
                                    }

                                    fuelLevelBeforeIgnition = positionTo.Telemetry?.FuelLevelOne ?? fuelLevelBeforeIgnition;
                                }
                            }

                            positionFrom = positionTo;
                        }
                    }
                }
            }

            // Returns the same list it received, with any new fuel events appended.
            return events;
        }

        /// <summary>
        /// Refines existing SPEED_EXCEED events from positions rather than creating new ones. For
        /// each event it picks the positions belonging to the excess, moves the event to the
        /// fastest of them and fills in duration, distance and averages.
        /// </summary>
        internal List<DeviceEventLog> ProcessEventsBasedOnSpeed(List<DeviceEventLog> events, Domain.Device device, List<DeviceMessageNew> messages)
        {
            // One working copy is shared by all events and only trimmed from the front, which
            // works because the events are visited in CreationTime order.
            var positionsTemp = Utilities.Convert.CloneList(messages);

            foreach (var evt in events.Where(x => x.Type == EnumEventLogType.SPEED_EXCEED).OrderBy(x => x.CreationTime).ToList())
            {
                List<DeviceMessageNew> positionsForthComputing;
                DeviceMessageNew positionReducesSpeed = null;

                // Maioria dos dispositivos, quando identifica excesso de velocidade enviará esta informação relacionado aos X segundos que ele passou acima da 
                // velocidade
                if ((device.IsMaxPb || device.Manufacturer == (int)Enumerator.EnumManufacturer.XIRGO) && evt.TotalTime != null && evt.TotalTime > 0)
                {
                    // Removendo todos os dados de posição que está antes do inicio do evento começar, para não fazer operações com dados inválidos
                    positionsTemp.RemoveAll(x => x.PositionDateTime < evt.CreationTime.AddSeconds(-((double)evt.TotalTime.Value) - 2));

                    // Filtrando todos os dados com a velocidade acima do configurado para o device, porém apenas dos dados que estão dentro do tempo de exceder velocidade 
                    // (evita excluir dados errados)
                    positionsForthComputing = positionsTemp.TakeWhile(x => x.PositionDateTime <= evt.CreationTime).ToList();
                }
                else
                {
                    // Without a reported duration the excess is taken to start at the event time,
                    // so earlier positions are dropped.
                    positionsTemp.RemoveAll(x => x.PositionDateTime < evt.CreationTime);

                    // Leading run at or above MaxSpeed from the event time onward; it is empty
                    // when the first remaining position is already below the limit.
                    positionsForthComputing = positionsTemp.TakeWhile(x => x.Telemetry.Speed >= device.MaxSpeed).ToList();

                    // Filtrando o primeiro dado que a velocidade está abaixo do configurado para indicar a normalização
                    positionReducesSpeed = positionsTemp.FirstOrDefault(x => x.Telemetry.Speed <= device.MaxSpeed);
                }

                // Caso existe posições acima da velocidade permitida 
                if (positionsForthComputing.Any())
                {
                    // Null only when no position in the run has a speed.
                    double? maxSpeed = positionsForthComputing.Max(x => x.Telemetry.Speed);

                    // Filtrando a primeira posição encontrada, para iniciar na primeira posição com a excesso de velocidade, isto auxilia caso 
                    // existe outros eventos com dados repetidos, por exemplo excesso de velocidade em uma rota de ida e volta
                    DeviceMessageNew dataToSave = positionsForthComputing.First(x => x.Telemetry.Speed == maxSpeed);

                    // A duration reported by the device wins; otherwise it is the seconds from the
                    // first position of the run to the first position at or below the limit, and
                    // it stays null when no such position exists.
                    double? totalTime = evt.TotalTime ?? (positionReducesSpeed?.PositionDateTime.Subtract(positionsForthComputing.First().PositionDateTime).TotalSeconds);

                    // Example: an event at 10:00:30 with TotalTime 30 on an IsMaxPb device keeps
                    // positions from 09:59:58 to 10:00:30; if the fastest one is at 10:00:10, the
                    // time differs and the event is rewritten to 10:00:10.
                    if ((int?)totalTime != evt.TotalTime || dataToSave.PositionDateTime != evt.CreationTime)
                    {
                        // The cast truncates fractional seconds, so 12.7 becomes 12.
                        evt.TotalTime = (int?)totalTime;

                        evt.DeviceGpsId = dataToSave.Id; // Gps Gerador
                        evt.CreationTime = dataToSave.PositionDateTime;

                        evt.DriverCode = dataToSave.Driver?.Code;
                        evt.DriverId = dataToSave.Driver?.Id;

                        evt.IgnitionOn = dataToSave.Flag.Ignition.GetValueOrDefault();
                        evt.Rpm = dataToSave.Telemetry.Rpm.GetValueOrDefault();
                        evt.Speed = dataToSave.Telemetry.Speed.GetValueOrDefault();

                        evt.Longitude = dataToSave.Telemetry?.Longitude;
                        evt.Latitude = dataToSave.Telemetry?.Latitude;

                        evt.Location = dataToSave.Location;
                        evt.AreaName = dataToSave.Area?.Name;

                        // Distance is the odometer of the last position of the run minus that of
                        // the first.
                        evt.TotalDistance = positionsForthComputing.Last().Telemetry.Odometer - positionsForthComputing.First().Telemetry.Odometer;
                        evt.AverageSpeed = positionsForthComputing.Average(x => x.Telemetry.Speed);

                        evt.Update = true;
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Rebuilds road-speed events from positions that have road information. Within each
        /// engine-on run it finds stretches where speed exceeds the limit for the road and groups
        /// them by road type and road limit. It then records one event for each group whose
        /// duration exceeds the configured tolerance.
        /// </summary>
        internal List<DeviceEventLog> ProcessEventsBasedOnRoadSpeed(List<DeviceEventLog> events, Domain.Device device, List<DeviceMessageNew> messages)
        {
            // Clears this instance's field, not the events argument; through Process they are the
            // same list, so earlier road-speed events are replaced by the ones built below.
            this.events.RemoveAll(X => X.Type == Enumerator.EnumEventLogType.ROAD_SPEED_EXCEED);
            // Only positions with road information take part, and they are sorted here, so this
            // step does not depend on the constructor's ordering.
            List<DeviceMessageNew> positionsTemp = messages.Where(w => w.Location?.RoadInfo != null).OrderBy(o => o.PositionDateTime).ToList();
            List<DeviceEventLog> deviceEventLogs = new List<DeviceEventLog>();
            while (positionsTemp.Count > 0)
            {
                // Engine-on run; a null flag counts as engine off.
                List<DeviceMessageNew> ignitionOn = positionsTemp.TakeWhile(x => x.Flag?.Engine ?? false).ToList();
                if (ignitionOn.Count == 0)
                {
                    positionsTemp.RemoveRange(0, 1);
                    continue;
                }
                positionsTemp.RemoveRange(0, ignitionOn.Count);
                while (ignitionOn.Count > 0)
                {
                    // A position counts only when the road limit from the device settings is
                    // positive and the speed is strictly above it, so a road with no usable limit
                    // ends a stretch.
                    List<DeviceMessageNew> ignitionOnWithExcessOfSpeed = ignitionOn.TakeWhile(x => Utils.GetMaxSpeedByRoute(device.RoadSpeedSetting, x.Location, device.MaxSpeed) > 0 && x.Telemetry?.Speed > Utils.GetMaxSpeedByRoute(device.RoadSpeedSetting, x.Location, device.MaxSpeed)).ToList();
                    if (ignitionOnWithExcessOfSpeed.Count == 0)
                    {
                        // Skips one engine-on reading that is not over the limit, so the inner
                        // loop always advances.
                        ignitionOn.RemoveRange(0, 1);
                        continue;
                    }
                    ignitionOn.RemoveRange(0, ignitionOnWithExcessOfSpeed.Count);
                    // Within one stretch, readings on different road types or road limits become
                    // separate groups, each a candidate event.
                    foreach (var group in ignitionOnWithExcessOfSpeed.GroupBy(a => new { a.Location.RoadType, a.Location.RoadInfo.Speed }).ToList())
                    {
                        List<DeviceMessageNew> withExcessOfSpeed = group.Select(s => s).ToList();
                        if (withExcessOfSpeed.Any())
                        {
                            // Fastest reading of the group; it becomes the generating position.
                            DeviceMessageNew max = withExcessOfSpeed.Where(w => w.Location != null).OrderByDescending(o => o.Telemetry.Speed).FirstOrDefault();
                            // The first reading after the stretch, no longer over the limit,
                            // closes the duration so the event ends where speed dropped back;
                            // every group of the stretch gets that same reading appended.
                            if (ignitionOn.Count > 0)
                                withExcessOfSpeed.Add(ignitionOn[0]);
                            double? speedLimit = Utils.GetMaxSpeedByRoute(device.RoadSpeedSetting, max?.Location, device.MaxSpeed);
                            // Writes the limit actually applied back into the road information of
                            // the fastest reading, so the Location stored on the event carries it.
                            if (max?.Location?.RoadInfo != null)
                                max.Location.RoadInfo.Speed = (int)speedLimit.GetValueOrDefault();
                            // Duration must be strictly longer than the tolerance in seconds,
                            // which counts as zero when none is set. Example: readings at 10:00:00
                            // and 10:00:20 over the limit and 10:00:40 back under give 40 seconds,
                            // so tolerance 30 adds an event and tolerance 40 does not.
                            if ((int)withExcessOfSpeed.Last().PositionDateTime.Subtract(withExcessOfSpeed.First().PositionDateTime).TotalSeconds > (device.RoadSpeedSetting?.Tolerance).GetValueOrDefault())
                            {
                                // TotalDistance uses the first and last readings with a non-zero
                                // odometer, and AverageSpeed leaves out the appended closing
                                // reading when there is one.
                                deviceEventLogs.Add(new DeviceEventLog
                                {
                                    Type = Enumerator.EnumEventLogType.ROAD_SPEED_EXCEED,
                                    DeviceId = device.ID,
                                    DeviceName = device.NameFormatted,
                                    AreaName = max.Area?.Name,
                                    DeviceMaxSpeed = (int?)speedLimit,
                                    CreationTime = max.PositionDateTime,
                                    DeviceGpsId = max.Id,
                                    DriverCode = max.Driver?.Code != null ? _torveRen.Common.Text.Text.OnlyNumbersAnLetters(max.Driver?.Code) : string.Empty,
                                    DriverId = max.Driver?.Id,
                                    IgnitionOn = max.Flag.Ignition.GetValueOrDefault(),
                                    Rpm = max.Telemetry.Rpm.GetValueOrDefault(),
                                    Speed = max.Telemetry.Speed.GetValueOrDefault(),
                                    Longitude = max.Telemetry.Longitude,
                                    Latitude = max.Telemetry.Latitude,
                                    Location = max.Location,
                                    DriverName = max.Driver?.Name,
                                    IsRaining = max.Flag.Raining,
                                    StartTime = withExcessOfSpeed.First().PositionDateTime,
                                    EndTime = withExcessOfSpeed.Last().PositionDateTime,
                                    TotalTime = (int?)withExcessOfSpeed.Last().PositionDateTime.Subtract(withExcessOfSpeed.First().PositionDateTime).TotalSeconds,
                                    TotalDistance = withExcessOfSpeed.LastOrDefault(x => x.Telemetry?.Odometer != null && x.Telemetry.Odometer != 0)?.Telemetry.Odometer - withExcessOfSpeed.FirstOrDefault(x => x.Telemetry?.Odometer != null && x.Telemetry.Odometer != 0)?.Telemetry.Odometer,
                                    AverageSpeed = ignitionOn.Count > 0 ? withExcessOfSpeed.Take(withExcessOfSpeed.Count - 1).Average(x => x.Telemetry.Speed) : withExcessOfSpeed.Average(x => x.Telemetry.Speed)
                                });
                            }
                        }
                    }
                }
            }
            // New road-speed events are appended only after all runs are processed.
            events.AddRange(deviceEventLogs.ToList());
            return events;
        }

        /// <summary>
        /// Checks working-period rules for each local day. It raises an alert when the vehicle
        /// showed no ignition before the period start. It also keeps at most one
        /// moving-outside-period event and one area-outside-period event per day, both updated in
        /// place as later runs are found.
        /// </summary>
        internal List<DeviceEventLog> ProcessEventsBasedOnPeriod(List<DeviceEventLog> events, Domain.Device device, List<DeviceMessageNew> messages, User user, DeviceTrip lastTrip)
        {
            if (messages.Count > 0)
            {
                // Groups by the calendar date of local time; within a group the messages keep the
                // list's order.
                foreach (IGrouping<DateTime, DeviceMessageNew> messagesByLocalDate in messages.GroupBy(x => x.LocalPositionDateTime.Date))
                {
                    List<DeviceMessageNew> messageDay = messagesByLocalDate.ToList();
                    DayOfWeek day = messagesByLocalDate.Key.Date.DayOfWeek;
                    // Period for that weekday; without one, only the engine-off alert is skipped
                    // and the two outside-period checks below still run.
                    var period = device.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == day);

                    if (period != null)
                    {
                        List<DeviceMessageNew> positionsTempToEngineOffAlert = Utilities.Convert.CloneList(messageDay);

                        // Alerta de que o veículo está parado dentro da hora permitida
                        if (device.EnableEngineOffAlertInWorkPeriod && positionsTempToEngineOffAlert.Count > 0)
                        {
                            // Applies only when the day has readings before the start hour and its
                            // last reading is at or after it.
                            if (messageDay.Any(x => x.LocalPositionDateTime.Hour < period.Start) && messageDay.Last().LocalPositionDateTime.Hour >= period.Start)
                            {
                                // Leaves only the readings whose hour is before the period start.
                                positionsTempToEngineOffAlert.RemoveAll(x => x.LocalPositionDateTime.Hour >= period.Start);

                                // First pre-start reading with ignition on; null means there is
                                // none.
                                DeviceMessageNew positionToOfPeriod = positionsTempToEngineOffAlert.FirstOrDefault(x => x.Flag.Ignition != null && x.Flag.Ignition.Value);

                                // No pre-start ignition and no trip before the period means the
                                // vehicle was off when work should have begun.
                                if (positionToOfPeriod == null && !HasTripBeforePeriod(lastTrip, period))
                                {
                                    // An existing event of this type from any day prevents a new
                                    // one.
                                    if (events.FirstOrDefault(x => x.Type == EnumEventLogType.OFF_DURING_WORKING_PERIOD) == null)
                                    {
                                        // The generating position is the reading right after the
                                        // last pre-start one in the day's list, which exists
                                        // because the day's last reading is at or after the start
                                        // hour.
                                        events.Add(new DeviceEventLog(
                                            Enumerator.EnumEventLogType.OFF_DURING_WORKING_PERIOD,
                                            device,
                                            messageDay[messageDay.IndexOf(positionsTempToEngineOffAlert.Last()) + 1],
                                            new List<DeviceMessageNew>() { positionsTempToEngineOffAlert.Last() }));
                                    }
                                }
                            }
                        }
                    }

                    List<DeviceMessageNew> positionTempToPeriodOfMovement = Utilities.Convert.CloneList(messageDay);

                    // Alerta de que o veículo está rodando fora da hora permitida
                    while (positionTempToPeriodOfMovement.Count > 0)
                    {
                        // Run of readings flagged as outside the allowed period with engine on.
                        List<DeviceMessageNew> runningOutsidePeriod = positionTempToPeriodOfMovement.TakeWhile(x => x.Flag.RunningOutsidePeriod != null && x.Flag.RunningOutsidePeriod.Value && x.Flag.Engine != null && x.Flag.Engine.Value).ToList();

                        //Se não tem nenhum item excluí para evitar loop infinito
                        if (runningOutsidePeriod.Count == 0)
                        {
                            positionTempToPeriodOfMovement.RemoveRange(0, 1);
                            continue;
                        }

                        positionTempToPeriodOfMovement.RemoveRange(0, runningOutsidePeriod.Count);

                        double idlingTime = 0;
                        // Span of the run in seconds; compared below with the stored TotalTime.
                        idlingTime = (runningOutsidePeriod.LastOrDefault().PositionDateTime - runningOutsidePeriod.FirstOrDefault().PositionDateTime).TotalSeconds;

                        double? kmDifference = runningOutsidePeriod.LastOrDefault().Telemetry.Odometer - runningOutsidePeriod.FirstOrDefault().Telemetry.Odometer;

                        // A null tolerance lets every run through, and a tolerance of zero or less
                        // rejects every run; otherwise the run needs more distance than the
                        // tolerance. Example: tolerance 2 skips a run with an odometer difference
                        // of 1.5 and keeps one with 3. A null difference is also skipped when a
                        // tolerance is set.
                        if (device.KmToleranceOutOfHours != null && (device.KmToleranceOutOfHours <= 0 || !(kmDifference > device.KmToleranceOutOfHours)))
                            continue;

                        DeviceMessageNew last = runningOutsidePeriod.LastOrDefault();

                        //Verifica se no trecho verificado existe algum outro evento
                        DeviceEventLog eventMoving = events.FirstOrDefault(x => x.Type == Enumerator.EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD && x.LocalCreationTime.Date == last.LocalPositionDateTime.Date);
                        // At most one such event per local date: a differing duration overwrites
                        // it with this run, an equal one leaves it as it is, and no second event
                        // is added.
                        if (eventMoving != null)
                        {
                            if (eventMoving.TotalTime != idlingTime)
                            {
                                int index = events.IndexOf(eventMoving);
                                // UpdateEvent changes and returns the same instance, so storing it
                                // back leaves the list position unchanged.
                                eventMoving = UpdateEvent(eventMoving, last, runningOutsidePeriod);
                                events[index] = eventMoving;
                                continue;
                            }
                        }

                        if (eventMoving == null)
                        {
                            events.Add(new DeviceEventLog(Enumerator.EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD, device, last, runningOutsidePeriod));
                        }
                    }


                    List<DeviceMessageNew> positionsTempAreaControl = Utilities.Convert.CloneList(messageDay);

                    // Ids of areas where running outside the period is allowed, compared as
                    // strings against each area id.
                    List<string> areasAllowedPeriod = user?.AreaControlSetting?.AreasAllowedPeriod;

                    // Alerta de que o veículo está rodando fora da hora permitida
                    while (positionsTempAreaControl.Count > 0 && areasAllowedPeriod != null)
                    {
                        // Unlike the moving check, the engine flag is not needed, and a reading
                        // with no area counts as outside the allowed areas.
                        List<DeviceMessageNew> runningOutsidePeriod = positionsTempAreaControl.TakeWhile(x => x.Flag.RunningOutsidePeriod != null &&
                                                                                                              x.Flag.RunningOutsidePeriod.Value &&
                                                                                                              (x.Area == null || !areasAllowedPeriod.Contains(x.Area.Id.ToString()))).ToList();

                        //Se não tem nenhum item excluí para evitar loop infinito
                        if (runningOutsidePeriod.Count == 0)
                        {
                            positionsTempAreaControl.RemoveRange(0, 1);
                            continue;
                        }

                        positionsTempAreaControl.RemoveRange(0, runningOutsidePeriod.Count);

                        DeviceMessageNew last = runningOutsidePeriod.LastOrDefault();

                        double idlingTime = (runningOutsidePeriod.LastOrDefault().PositionDateTime - runningOutsidePeriod.First().PositionDateTime).TotalSeconds;

                        //Verifica se no trecho verificado existe algum outro evento
                        DeviceEventLog eventAreaControl = events.FirstOrDefault(x => x.Type == EnumEventLogType.AREA_OUTSIDE_ALLOWED_PERIOD && x.LocalCreationTime.Date == last.LocalPositionDateTime.Date);
                        // Same one-event-per-date rule as the moving check.
                        if (eventAreaControl != null)
                        {
                            if (eventAreaControl.TotalTime != idlingTime)
                            {
                                int index = events.IndexOf(eventAreaControl);
                                eventAreaControl = UpdateEvent(eventAreaControl, last, runningOutsidePeriod);
                                events[index] = eventAreaControl;
                                continue;
                            }
                        }

                        if (eventAreaControl == null)
                        {
                            events.Add(new DeviceEventLog(EnumEventLogType.AREA_OUTSIDE_ALLOWED_PERIOD, device, last, runningOutsidePeriod));
                        }
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Detects idling and long uninterrupted driving in two passes over the messages. Both
        /// passes use leading runs and merge with an existing event of the same type found in a
        /// time window.
        /// </summary>
        public static List<DeviceEventLog> ProcessEventsBasedOnTime(List<DeviceEventLog> events, Domain.Device device, List<DeviceMessageNew> messages)
        {
            if (messages.Count > 0)
            {
                // Route-reconstruction messages are excluded from both passes.
                var positionsTemp = messages.Where(x => x.TransmissionReason != Enumerator.Telemetry.TransmissionReason.ROUTE_RECONSTRUCTION).ToList();

                while (positionsTemp.Count > 0)
                {
                    // Run of readings that are idling with engine on; null flags count as false.
                    List<DeviceMessageNew> idlingGroup = positionsTemp.TakeWhile(x => x.Flag.Idling.GetValueOrDefault() && x.Flag.Engine.GetValueOrDefault()).ToList();

                    // Se não achou nenhum ocioso exclui o item da lista original para não ficar preso no loop
                    if (idlingGroup.Count == 0)
                    {
                        positionsTemp.RemoveRange(0, 1);
                        continue;
                    }

                    positionsTemp.RemoveRange(0, idlingGroup.Count);

                    // The reading that ended the idling is appended so the duration reaches it; it
                    // stays in the list and becomes the head of the next iteration.
                    if (positionsTemp.Count > 0)
                        idlingGroup.Add(positionsTemp.First());

                    double idlingTime = 0;

                    idlingTime = (idlingGroup.LastOrDefault().PositionDateTime - idlingGroup.FirstOrDefault().PositionDateTime).TotalSeconds;

                    // MaxIdlingTime is in minutes. Example: 5 gives 300 seconds, so a run from
                    // 08:00:00 to 08:05:00 qualifies.
                    if (device.MaxIdlingTime > 0 && idlingTime >= (device.MaxIdlingTime * 60))
                    {
                        var last = idlingGroup.LastOrDefault();
                        var first = idlingGroup.FirstOrDefault();

                        //Verifica se no trecho verificado existe algum outro evento
                        DeviceEventLog eventIdling = events.FirstOrDefault(x => x.Type == Enumerator.EnumEventLogType.IDLING_TIME &&
                                                                                x.CreationTime >= last.PositionDateTime.AddSeconds((120 + idlingTime) * -1) &&
                                                                                x.CreationTime <= last.PositionDateTime);
                        // The lookup reaches back 120 seconds plus the idling duration from the
                        // run's last reading, so an event already placed anywhere in this run is
                        // found and updated rather than duplicated.
                        if (eventIdling != null)
                        {
                            if (eventIdling.TotalTime != idlingTime)
                            {
                                int index = events.IndexOf(eventIdling);
                                eventIdling = UpdateEvent(eventIdling, last, idlingGroup);
                                events[index] = eventIdling;
                                continue;
                            }
                        }

                        if (eventIdling == null)
                        {
                            events.Add(new DeviceEventLog(
                                EnumEventLogType.IDLING_TIME,
                                device,
                                last,
                                idlingGroup));
                        }
                    }
                }

                // A fresh filtered list, since the idling pass consumed the first one.
                var positions = messages.Where(x => x.TransmissionReason != Enumerator.Telemetry.TransmissionReason.ROUTE_RECONSTRUCTION).ToList();

                while (positions.Count > 0)
                {
                    // Run of readings flagged as moving; unlike idling, no closing reading is
                    // appended.
                    List<DeviceMessageNew> movingGroup = positions.TakeWhile(x => x.Flag.Moving.GetValueOrDefault()).ToList();

                    // Se não achou nenhum dirigindo, exclui o item da lista original para não ficar preso no loop
                    if (movingGroup.Count == 0)
                    {
                        positions.RemoveRange(0, 1);
                        continue;
                    }

                    positions.RemoveRange(0, movingGroup.Count);

                    double maxDrivingTotalSeconds = 0;
                    maxDrivingTotalSeconds = (movingGroup.LastOrDefault().PositionDateTime - movingGroup.FirstOrDefault().PositionDateTime).TotalSeconds;

                    // The run must be strictly longer than the configured minutes times 60.
                    if (device.MaxTimeInUninterruptedDriving > 0 && maxDrivingTotalSeconds > ((double?)device.MaxTimeInUninterruptedDriving * 60))
                    {
                        // A run with no positive speed does not count.
                        if (movingGroup.Any(x => x.Telemetry.Speed > 0))
                        {
                            var last = movingGroup.LastOrDefault();

                            //Verifica se no trecho verificado existe algum outro evento
                            DeviceEventLog eventMaxDriving = events.FirstOrDefault(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED &&
                                                                                        x.CreationTime >= last.PositionDateTime.AddMinutes(-10) &&
                                                                                        x.CreationTime <= last.PositionDateTime.AddMinutes(10));
                            // An existing event within ten minutes either side of the run's last
                            // reading is treated as the same one.
                            if (eventMaxDriving != null)
                            {
                                if (eventMaxDriving.TotalTime != maxDrivingTotalSeconds)
                                {
                                    int index = events.IndexOf(eventMaxDriving);
                                    eventMaxDriving = UpdateEvent(eventMaxDriving, last, movingGroup);
                                    events[index] = eventMaxDriving;
                                    continue;
                                }
                            }

                            if (eventMaxDriving == null)
                            {
                                events.Add(new DeviceEventLog(
                                    EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED,
                                    device,
                                    last,
                                    movingGroup));
                            }
                        }
                    }
                }
            }

            return events;
        }

        /// <summary>
        /// Fills Location on events that have coordinates but no location, taking it from the
        /// message whose Id equals the event's DeviceGpsId. Events without a matching message, or
        /// whose message has no location, stay unchanged.
        /// </summary>
        internal List<DeviceEventLog> ProcessEventsLocation(List<DeviceEventLog> events, List<DeviceMessageNew> messages)
        {
            foreach (var evt in events.Where(x => x.Location == null && x.Latitude != null && x.Longitude != null))
            {
                if (evt.Location == null)
                {
                    DeviceMessageNew deviceMessage = messages.FirstOrDefault(x => x.Id == evt.DeviceGpsId);

                    if (deviceMessage != null)
                    {
                        if (deviceMessage.Location != null)
                        {
                            evt.Location = deviceMessage.Location;
                            evt.Update = true;
                        }
                    }
                }
            }

            return events;
        }


        #endregion

        #region SHARED
        /// <summary>
        /// Rewrites an event from a generating position and the run it belongs to, and returns the
        /// same instance. Point fields come from position; duration, distance, start and end come
        /// from the first and last items of positionsList, which must not be empty. Example: a run
        /// from 10:00:00 to 10:04:30 gives TotalTime 270.
        /// </summary>
        public static DeviceEventLog UpdateEvent(DeviceEventLog evt, DeviceMessageNew position, List<DeviceMessageNew> positionsList)
        {
            // A missing area becomes an empty name, and a missing driver gives ObjectId.Empty
            // below.
            evt.AreaName = position.Area?.Name ?? "";
            evt.CreationTime = position.PositionDateTime;
            evt.DeviceGpsId = position.Id;
            evt.DriverCode = _torveRen.Common.Text.Text.OnlyNumbersAnLetters(position.Driver?.Code);
            evt.DriverId = position.Driver?.Id ?? ObjectId.Empty;
            evt.IgnitionOn = position.Flag.Ignition.GetValueOrDefault();
            evt.Rpm = (position.Telemetry?.Rpm).GetValueOrDefault();
            evt.Speed = position.Telemetry.Speed.GetValueOrDefault();
            evt.Longitude = position.Telemetry.Longitude;
            evt.Latitude = position.Telemetry.Latitude;
            evt.FuelLevelOne = position.Telemetry.FuelLevelOne.GetValueOrDefault();
            evt.AdBlueLevel = position.Telemetry.AdBlueLevel.GetValueOrDefault();
            evt.IsRaining = position.Flag.Raining.GetValueOrDefault();
            // The cast truncates fractional seconds.
            evt.TotalTime = (int)(positionsList.Last().PositionDateTime - positionsList.First().PositionDateTime).TotalSeconds;
            evt.TotalDistance = positionsList.Last().Telemetry.Odometer - positionsList.First().Telemetry.Odometer;
            evt.Location = position.Location;
            evt.StartTime = positionsList.First().PositionDateTime;
            evt.EndTime = positionsList.Last().PositionDateTime;
            evt.Update = true;

            return evt;
        }

        /// <summary>
        /// True when the last trip started or ended on the same weekday as the period, at an hour
        /// before its start. Only weekday and hour are compared, not the calendar date, so a trip
        /// from an earlier week on that weekday also counts.
        /// </summary>
        private bool HasTripBeforePeriod(DeviceTrip lastTrip, Period period)
        {
            if (lastTrip != null)
            {
                if ((lastTrip.LocalStartTime.Date.DayOfWeek == period.DayOfWeek && lastTrip.LocalStartTime.Hour < period.Start) ||
                    (lastTrip.LocalEndTime.Date.DayOfWeek == period.DayOfWeek && lastTrip.LocalEndTime.Hour < period.Start))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
