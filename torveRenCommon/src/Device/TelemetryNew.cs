/*
 * Builds telemetry summaries for one device from its GPS positions and the CAN bus readings
 * attached to them. GetTrips cuts the time-ordered positions into runs where CAN data is present
 * and the engine is running. For each run it derives start and end counters, event counts, time
 * totals, CO2 and speed and RPM distributions, and calls GetTotalTripConsumption for fuel used.
 * GetMetrics instead splits the positions into groups by hour of day and geofence area, and passes
 * each group to Update, which turns consecutive position pairs into parameter rows and aggregates.
 * One TelemetryFixDataNew instance is passed to every Update call, so each group continues from
 * the last position and last nonzero readings of the group before it.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using MongoDB.Bson;

namespace _torveRen.Common.Device
{
    public static class TelemetryNew
    {
        /// <summary>
        /// Returns one DeviceCanBusTrip per run, in time order. Events are assigned to a trip by
        /// timestamp only. As a side effect, device.CO2Emission may be created and its
        /// KilometersPerLiter overwritten.
        /// </summary>
        public static List<DeviceCanBusTrip> GetTrips(Domain.Device device,List<Data.Device.DeviceGpsData> positions, List<DeviceEventLog> events)
        {
            var returnList = new List<DeviceCanBusTrip>();

            //Faz o agrupamento dos GPS por Trips
            var gpsDataList = new List<Data.Device.DeviceGpsData>(positions).Where(x => x.IsReconstruction != true)
                .OrderBy(x => x.CreationTime).ToList();

            // Reconstructed points were filtered out above; a null IsReconstruction counts as not
            // reconstructed. Each pass removes at least one point from the head of the list,
            // either a whole trip run or a single point that cannot start one, so the loop always
            // ends.
            while (gpsDataList.Count > 0)
            {
                // TakeWhile stops at the first point that has no CAN data or whose engine is not
                // running, so a trip is a contiguous run in time order. A lone qualifying point
                // still makes a one-position trip. This check also guarantees that every
                // DeviceCanBus accessed later for this trip, including in GetTotalTripConsumption,
                // is non-null.
                var gpsDataTripList = gpsDataList.TakeWhile(x => x.DeviceCanBus != null && x.EngineRunning == true).ToList();
                
                //Verifica se tem gps data na lista
                if (gpsDataTripList.Count > 0)
                {
                    //Remove os pontos da Trip da lista de GPS
                    gpsDataList.RemoveRange(0, gpsDataTripList.Count);

                    // First and last bound the trip start time and the inclusive event window.
                    // Start counters take the first positive reading, and end counters the last
                    // reading not below the start. Example: odometer 0, 1200, 1210, 1195 gives
                    // start 1200 and end 1210, because 1195 is skipped.
                    var first = gpsDataTripList.First();
                    var last = gpsDataTripList.Last();
        
                    //Busca o Odometro inicial
                    double startOdometer =
                        gpsDataTripList.FirstOrDefault(x => x.DeviceCanBus.Odometer > 0)?.DeviceCanBus.Odometer ?? 0;
                    //Busca o Odometro final
                    double endOdometer = gpsDataTripList
                        .LastOrDefault(x => x.DeviceCanBus.Odometer >= startOdometer)?.DeviceCanBus.Odometer ?? startOdometer;
        
                    //Busca o Hourmeter Inicial
                    int startHourmeter =
                        gpsDataTripList.FirstOrDefault(x => x.DeviceCanBus.Hourmeter > 0)?.DeviceCanBus.Hourmeter ?? 0;
                    //Busca o Hourmeter Final
                    int endHourmeter =
                        gpsDataTripList.LastOrDefault(x => x.DeviceCanBus.Hourmeter >= startHourmeter)?.DeviceCanBus.Hourmeter ??
                        startHourmeter;
        
                    //Busca o consumo inicial
                    int startConsumption =
                        gpsDataTripList.FirstOrDefault(x => x.DeviceCanBus.FuelConsumption > 0)?.DeviceCanBus.FuelConsumption ?? 0;
                    //Busca o consumo final
                    int endConsumption =
                        gpsDataTripList
                            .LastOrDefault(x => x.DeviceCanBus.FuelConsumption >= startConsumption)?.DeviceCanBus.FuelConsumption ??
                        0;

                    //Busca alertas do evento
                    List<DeviceEventLog> tripEvents = events.Where(x =>
                        x.CreationTime <= last.CreationTime && x.CreationTime >= first.CreationTime
                    ).ToList();

                    // Takes the first point with a non-blank driver id that differs from the
                    // string form of ObjectId.Empty. If no point has one, the trip's DriverId is
                    // left null.
                    var driverId = gpsDataTripList
                        .FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.DriverId != ObjectId.Empty.ToString())
                        ?.DriverId ?? null;
                    
                    // Every event counter counts tripEvents of one type. SpeedRange and RpmRange
                    // start empty and are filled below.
                    var trip = new DeviceCanBusTrip
                    {
                        DeviceId = device.ID,
                        CreationTime = first.CreationTime,

                        EndConsumption = endConsumption,
                        StartConsumption = startConsumption,
                        TotalConsumption = GetTotalTripConsumption(device,gpsDataTripList, startConsumption, endConsumption),

                        EndOdometer = endOdometer,
                        StartOdometer = startOdometer,

                        EndHourmeter = endHourmeter,
                        StartHourmeter = startHourmeter,

                        TotalAbruptAcceleration =
                            tripEvents.Count(x => x.Type == EnumEventLogType.ACCELERATION_EXCEED),

                        TotalAbruptDeceleration =
                            tripEvents.Count(x => x.Type == EnumEventLogType.DECELERATION_EXCEED),

                        TotalAbruptCurve =
                            tripEvents.Count(x => x.Type == EnumEventLogType.CURVE_EXCEED),

                        TotalSpeedExceed =
                            tripEvents.Count(x => x.Type == EnumEventLogType.SPEED_EXCEED),
                        
                        TotalOfLowAdBlueLvl = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.LOW_ADBLUE_LVL),
                        
                        TotalOfLowFuelLevel = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.LOW_FUEL_LVL),
                        
                        TotalOfMaxFuelLevelDrop = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.FUEL_LEVEL_DROP),
                        
                        TotalOfEngineOffToleranceAfterStop = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.ENGINE_OFF_TOLERANCE_AFTER_STOP),
                        
                        TotalOfNeutralPoint = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.NEUTRAL_POINT),
                        
                        TotalOfKickdown = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.KICKDOWN),
                        
                        TotalOfSupply = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.SUPPLY),
                        
                        TotalOfRpmExceed = 
                            tripEvents.Count(x => x.Type == EnumEventLogType.RPM_MOVING_EXCEED),

                        SpeedRange = new List<DeviceCanBusTripRange>(),

                        RpmRange = new List<DeviceCanBusTripRange>(),
                        
                        DriverId = !string.IsNullOrEmpty(driverId) ? ObjectId.Parse(driverId) : null
                    };
                    var returnItem = trip;

                    // The accumulators below are in seconds. idlingTime tracks only the current
                    // unbroken stationary stretch, while totalIdlingTime adds up all stationary
                    // time in the trip.
                    Data.Device.DeviceGpsData previous = null;
                    double engineOn = 0;
                    double engineOnMoving = 0;
                    double engineOnWithMotorBrake = 0;
                    double totalIdlingTime = 0;
                    double idlingTimeOverTolerance = 0;
                    double idlingTime = 0;
                    double slowRunning = 0;
                    double timeWithSpeedExceeded = 0;

                    // Each interval between consecutive points is credited to the state of the
                    // earlier point, so the last point's own state adds no time. Example: speed 0
                    // at 10:00:00, speed 40 at 10:00:30, then a point at 10:01:00 give 30 s idle
                    // and 30 s moving.
                    for (int i = 0; i < gpsDataTripList.Count; i++)
                    {
                        Data.Device.DeviceGpsData current = gpsDataTripList[i];

                        if (previous != null)
                        {
                            double seconds = current.CreationTime.Subtract(previous.CreationTime).TotalSeconds;
                            engineOn += seconds;

                            // A moving interval closes any open idle stretch. The stretch is
                            // judged against the limit and then reset.
                            if (previous.Speed > 0)
                            {
                                engineOnMoving += seconds;
                                //Verifica se tem tempo acima da marcha lenta para somar no descumprimento do limite de tempo da marcha lenta
                                if (device.MaxIdlingTime > 0
                                    && idlingTime > (device.MaxIdlingTime * 60))
                                {
                                    // The whole stretch is added, not only the part above the
                                    // limit. MaxIdlingTime is multiplied by 60 before it is
                                    // compared with seconds. Example: MaxIdlingTime 5 gives a 300
                                    // s limit, so a 420 s stop adds 420.
                                    idlingTimeOverTolerance += idlingTime;
                                }

                                //Zera o tempo de marcha lenta
                                idlingTime = 0;
                            }
                            else
                            {
                                totalIdlingTime += seconds;
                                //Acumula o tempo de marcha lenta
                                idlingTime += seconds;
                            }

                            // DeviceCanBus is non-null here because the run was selected with that
                            // condition.
                            if (previous.DeviceCanBus.MotorBrake == true)
                            {
                                engineOnWithMotorBrake += seconds;
                            }

                            if (previous.SlowRunning == true)
                            {
                                slowRunning += seconds;
                            }

                            // Time counts as over speed if the point is flagged, or if it exceeds
                            // the device's MaxSpeed. A MaxSpeed of 0 disables the second test.
                            if (previous.SpeedExceed || (device.MaxSpeed > 0 && previous.Speed > device.MaxSpeed))
                            {
                                timeWithSpeedExceeded += seconds;
                            }
                        }

                        previous = current;
                    }

                    //Verifica se tem tempo acima da marcha lenta para somar no descumprimento do limite de tempo da marcha lenta
                    if (device.MaxIdlingTime > 0
                        && idlingTime > (device.MaxIdlingTime * 60))
                    {
                        // An idle stretch still open at the trip's last point is checked here,
                        // because the loop only closes a stretch when a moving interval follows
                        // it.
                        idlingTimeOverTolerance += idlingTime;
                    }

                    // The time totals are converted from seconds to minutes.
                    returnItem.EngineOn = engineOn / 60;
                    returnItem.EngineOnMoving = engineOnMoving / 60;
                    returnItem.EngineOnWithMotorBrake = engineOnWithMotorBrake / 60;
                    returnItem.IdlingTime = totalIdlingTime > 0 ? totalIdlingTime / 60 : 0;
                    returnItem.IdlingTimeOverTolerance = idlingTimeOverTolerance / 60;
                    returnItem.SlowRunning = slowRunning / 60;
                    // TimeWithSpeedExceeded stays in seconds. For idling consumption, IdlingTime
                    // in minutes is divided by 60 to get hours, then multiplied by
                    // FuelTypeIdlingMultiplier times 1.1 and rounded to 2 decimals. Example: 90
                    // minutes with multiplier 2 gives 1.5 × 2.2 = 3.3.
                    returnItem.TimeWithSpeedExceeded = timeWithSpeedExceeded;

                    //Verifica se tem tempo de marcha lenta para calcular o consumo
                    if (returnItem.IdlingTime > 0)
                    {
                        //Calcula o consumo referente ao tempo de marcha lenta
                        returnItem.IdlingConsumption =
                            Math.Round((returnItem.IdlingTime.Value/60) * (device.FuelTypeIdlingMultiplier * 1.1), 2);
                    }

                    // CO2Emission is created on demand so its per-liter factors can be read below.
                    // A newly created one carries whatever defaults CO2Emission sets.
                    if (device.CO2Emission == null)
                    {
                        device.CO2Emission = new CO2Emission();
                    }
            
                    // Writes onto the caller's device object, so after GetTrips returns, this
                    // holds the last trip's value.
                    device.CO2Emission.KilometersPerLiter = returnItem.KilometersPerLiter;
                    
                    // CO2 is TotalOdometer multiplied by the per-liter factor for the device's
                    // fuel type. TotalOdometer and KilometersPerLiter are read from the trip
                    // object, which was only given start and end readings here.
                    if (returnItem.TotalOdometer > 0)
                    {
                        // Fuel type codes are 3 for diesel, 1 for ethanol, 2 for gasoline and 4 for
                        // flex. Any other type leaves CO2Emission unset.
                        if (device.FuelType == 3)
                        {
                            returnItem.CO2Emission = returnItem.TotalOdometer * device.CO2Emission.DieselValuePerLiter;
                        }
                        else if (device.FuelType == 1)
                        {
                            returnItem.CO2Emission = returnItem.TotalOdometer * device.CO2Emission.EtanolValuePerLiter;
                        }
                        else if (device.FuelType == 2)
                        {
                            returnItem.CO2Emission = returnItem.TotalOdometer * device.CO2Emission.GasolineValuePerLiter;
                        }
                        else if (device.FuelType == 4)
                        {
                            returnItem.CO2Emission = returnItem.TotalOdometer * device.CO2Emission.FlexValuePerLiter;
                        }
                    }

                    #region "Busca o percentual gasto em por faixa de velocidade"
                    var speedRanges = new List<int>();
                    // Bucket starts are 0, 5, …, 245, which makes 50 buckets.
                    for (int i = 0; i < 250; i += 5)
                    {
                        speedRanges.Add(i);
                    }

                    //Consulta o percentual limitado
                    var speedGroup = gpsDataTripList.Where(x => x.DeviceCanBus.Speed != null)
                        .GroupBy(x => speedRanges.LastOrDefault(r => r <= x.DeviceCanBus.Speed))
                        .OrderBy(x => x.Key).ToList();
                    // Each point with a CAN speed was grouped under the largest bucket start not
                    // above its speed. So 63 falls in bucket 60 and is reported as 60–64, and
                    // every speed of 245 or more falls in bucket 245. A negative speed matches no
                    // start and gets the default key 0.
                    if (speedGroup.Any())
                    {
                        foreach (var item in speedGroup)
                        {
                            // The percentage is taken over all trip points, including those with
                            // no CAN speed, so the bucket values can add up to less than 100.
                            var add = new DeviceCanBusTripRange()
                            {
                                Start = item.Key,
                                End = item.Key + 4,
                                Value = ((double)item.Count() / gpsDataTripList.Count) * 100,
                                IsPercentage = true
                            };
                            returnItem.SpeedRange.Add(add);
                        }
                    }
                    #endregion

                    #region "Busca o percentual em RPM"
                    var rpmRanges = new List<int>();
                    // RPM bucket starts are 0, 100, …, 9900, which makes 100 buckets of width 100.
                    for (int i = 0; i < 10000; i += 100)
                    {
                        rpmRanges.Add(i);
                    }

                    //Consulta o percentual limitado
                    var rpmGroup = gpsDataTripList.Where(x => x.DeviceCanBus.Rpm != null)
                        .GroupBy(x => rpmRanges.LastOrDefault(r => r <= x.DeviceCanBus.Rpm))
                        .OrderBy(x => x.Key).ToList();
                    if (rpmGroup.Any())
                    {
                        foreach (var item in rpmGroup)
                        {
                            // Same grouping and percentage rule as for speed. Example: 1530 rpm
                            // falls in bucket 1500, reported as 1500–1599, and any value from 9900
                            // up falls in bucket 9900.
                            var percentage = ((double)item.Count() / gpsDataTripList.Count) * 100;
                            var add = new DeviceCanBusTripRange()
                            {
                                Start = item.Key,
                                End = item.Key + 99,
                                Value = percentage,
                                IsPercentage = true
                            };
                            returnItem.RpmRange.Add(add);
                        }
                    }
                    #endregion
                    returnList.Add(returnItem);
                }
            else
                {
                    // A head point that cannot begin a trip is dropped on its own, and the loop
                    // looks for a run again from the next point.
                    gpsDataList.RemoveRange(0, 1);
                    continue;
                }

            }

            return returnList;
        }

        /// <summary>
        /// Prefers the CAN cumulative fuel consumption counter. Only when no position has a
        /// positive counter does it estimate fuel used from fuel level percentage and FuelCapacity.
        /// Every position must have a non-null DeviceCanBus. Returns 0 when neither source gives a
        /// usable result.
        /// </summary>
        public static double GetTotalTripConsumption(Domain.Device device,List<Data.Device.DeviceGpsData> positions,int startFuelConsumption,int endFuelConsumption)
        {
            //Busca o total consumido
            double totalConsumption = 0d;
            //Busca se tem nível de combustivel com base na CAN
            bool hasFuelConsumption = positions.Any(x => x.DeviceCanBus.FuelConsumption > 0);
            //Busca se tem nível de combustivel com base no sensor
            bool hasFuelLevel = positions.Any(x => x.DeviceCanBus.FuelLevel > 0);

            if (hasFuelConsumption)
            {
                // The counter difference is used only when start is positive and end is strictly
                // above it. Example: 5400 and 5460 give 60; end equal to start leaves 0.
                if (startFuelConsumption > 0
                    && endFuelConsumption > startFuelConsumption)
                {
                    totalConsumption = endFuelConsumption - startFuelConsumption;
                }
            }
            else if (hasFuelLevel)
            {
                //Busca o primeiro nivel de combustivel maior que zero
                var firstFuelLevel = positions
                    .FirstOrDefault(x => x.DeviceCanBus.FuelLevel > 0 && x.Speed > 5)?.DeviceCanBus.FuelLevel;

                //Busca o último nivel de combustivel menor que o primeiro
                var lastFuelLevel = positions
                    .LastOrDefault(x => x.DeviceCanBus.FuelLevel <= firstFuelLevel && x.Speed > 5)?.DeviceCanBus.FuelLevel;

                //Calcula o total consumido
                int? totalPercentage = firstFuelLevel - lastFuelLevel;

                // The first level comes from a point moving faster than 5, and the last is the
                // latest such point with a level at or below it. The first point meets that
                // condition itself, so the difference is never negative. Example: 80% to 65% with
                // capacity 300 gives 15 / 100 × 300 = 45. If no moving point has a level, both
                // values are null and the result stays 0.
                if (totalPercentage.HasValue)
                {
                    totalConsumption = ((double)totalPercentage.Value) / 100 * device.FuelCapacity;
                }
            }

            return totalConsumption;
        }

        /// <summary>
        /// Groups are built in input order from non-null positions. A new group starts whenever the
        /// hour of day or the geofence area differs from the open group. Only the Hour component is
        /// compared, so consecutive points on different days in the same hour share a group, and an
        /// hour or area that recurs later starts a separate group.
        /// </summary>
        public static List<DeviceMetricTelemetry> GetMetrics(Domain.Device device,List<Data.Device.DeviceGpsData> positions)
        {
            var groups = new List<GroupDeviceGpsNew>();

            // A group with a null list means no group is open yet.
            GroupDeviceGpsNew groupItem = new GroupDeviceGpsNew();
            foreach (var position in positions)
            {
                // A non-empty geofence id is parsed with ObjectId.Parse. Positions without a
                // geofence get a null area, and consecutive null areas count as the same area.
                ObjectId? areaId = null;
                if (position != null)
                {
                    if (!string.IsNullOrEmpty(position.DeviceGeoFence?.Id))
                    {
                        areaId = ObjectId.Parse(position.DeviceGeoFence.Id);
                    }
                    
                    if (groupItem.ListDeviceGpsData == null || (groupItem.DateTime.Hour != position.CreationTime.Hour
                                                                || groupItem.AreaId != areaId))
                    {
                        if (groupItem.ListDeviceGpsData != null)
                        {
                            groups.Add(groupItem);
                        }

                        groupItem = new GroupDeviceGpsNew()
                        {
                            DateTime = position.CreationTime,
                            AreaId = !string.IsNullOrEmpty(position.DeviceGeoFence?.Id) ? ObjectId.Parse(position.DeviceGeoFence.Id) : null,
                            AreaName = position.DeviceGeoFence?.Name,
                            ListDeviceGpsData = new List<Data.Device.DeviceGpsData>()
                        };
                    }

                    groupItem.ListDeviceGpsData.Add(position);
                }
            }

            // Adds the last open group, which the loop itself never closes.
            if(groupItem.ListDeviceGpsData != null)
            {
                groups.Add(groupItem);
            }

            //Variável com a última informação do parâmetro
            TelemetryFixDataNew lastValue = new TelemetryFixDataNew();

            // lastValue is created once and passed by ref into every Update call in DateTime
            // order, so each group's aggregates and first row link to the previous group's data.
            List<DeviceMetricTelemetry> returnList = new List<DeviceMetricTelemetry>();
            foreach (var item in groups.OrderBy(x => x.DateTime))
            {
                var returnItem = new DeviceMetricTelemetry()
                {
                    DeviceId = device.ID,
                    DateTime = item.DateTime,
                    AreaId = item.AreaId,
                    AreaName = item.AreaName 
                };

                // Each group's positions are sorted by time before being paired, since the
                // intervals depend on that order.
                Update(device, item.ListDeviceGpsData.OrderBy(x => x.CreationTime).ToList(), ref returnItem, ref lastValue);

                // Groups that produced no parameter rows are left out of the result. This happens
                // for single-position groups and for groups where no pair's first point has CAN
                // data.
                if (returnItem?.Parameters != null && returnItem.Parameters.Count > 0)
                {
                    returnList.Add(returnItem);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Turns consecutive position pairs into DeviceMetricTelemetryParameter rows on item and
        /// fills item's aggregates. It reads lastValue to seed the value lists and the first pair,
        /// and updates it as rows are processed.
        /// </summary>
        private static void Update(Domain.Device device, List<Data.Device.DeviceGpsData> positions, ref DeviceMetricTelemetry item,
            ref TelemetryFixDataNew lastValue)
        {
            // With zero or one position it returns before touching lastValue, so the next group
            // still continues from an earlier group's final position.
            if (positions.Count <= 1)
                return;

            // These lists feed the averages, maxima and first-to-last differences computed at the
            // end.
            List<double> speed = new List<double>();
            List<double> rpm = new List<double>();
            List<double> odometer = new List<double>();
            List<double> fuelConsumption = new List<double>();
            List<double> aceleratorPedal = new List<double>();
            List<double> fuelLevel = new List<double>();
            List<double> fuelLevel2 = new List<double>();
            List<double> adBlueLevel = new List<double>();
            List<double> engineTemperature = new List<double>();

            var hourmeterEngine = 0d;
            var hourmeterMotorBrake = 0d;
            var hourmeterMoving = 0d;
            var accelerationExceed = 0;
            var decelerationExceed = 0;
            var curveExceed = 0;

            // Seeding with the carried values makes averages and differences span the group
            // boundary. Example: a carried odometer of 1000 and readings 1002, 1005 give a
            // distance of 5 instead of 3.
            if (lastValue.SpeedWorking > 0)
                speed.Add(lastValue.SpeedWorking);

            if (lastValue.RpmWorking > 0)
                rpm.Add(lastValue.RpmWorking);

            if (lastValue.Odometer > 0)
                odometer.Add(lastValue.Odometer);

            if (lastValue.FuelConsumption > 0)
                fuelConsumption.Add(lastValue.FuelConsumption);

            if (lastValue.AceleratorPedalPositionAverage > 0)
                aceleratorPedal.Add(lastValue.AceleratorPedalPositionAverage);

            if (lastValue.AdBlueLevel > 0)
                adBlueLevel.Add(lastValue.AdBlueLevel);

            if (lastValue.FuelLevel > 0)
                fuelLevel.Add(lastValue.FuelLevel);

            if (lastValue.FuelLevel2 > 0)
                fuelLevel2.Add(lastValue.FuelLevel2);

            if (lastValue.EngineTemperature > 0)
                engineTemperature.Add(lastValue.EngineTemperature);

            Data.Device.DeviceGpsData firstData = null;
            Data.Device.DeviceGpsData secondData = null;

            // With a carried position, the first row pairs the previous group's last position with
            // this group's first, so n positions make n rows. Without one, the first position only
            // opens the first pair, giving n - 1 rows.
            if (lastValue.Position != null)
                firstData = lastValue.Position;

            for (int i = 0; i < positions.Count; i++)
            {
                secondData = positions[i];

                //Caso só tenha a linha atual, não remove os dados
                if (firstData != null && firstData.DeviceCanBus != null)
                {
                    // The path holds only the interval's starting point.
                    HashSet<DeviceMetricTelemetryPosition> path = new HashSet<DeviceMetricTelemetryPosition>()
                    {
                        new()
                        {
                            Latitude = firstData.Latitude,
                            Longitude = firstData.Longitude
                        }
                    };

                    // Each row describes firstData over the interval up to secondData. Speed and
                    // Rpm prefer the CAN value and fall back to the position's own field. Altitude
                    // falls back to the next point when it is not positive.
                    var row = new DeviceMetricTelemetryParameter()
                    {
                        DateTime = firstData.CreationTime,
                        TimeElapsed = (secondData.CreationTime - firstData.CreationTime).TotalSeconds,
                        Speed = firstData.DeviceCanBus.Speed ?? firstData.Speed,
                        Rpm = firstData.DeviceCanBus.Rpm ?? firstData.Rpm,
                        Odometer = firstData.DeviceCanBus.Odometer,
                        FuelLevel = firstData.DeviceCanBus.FuelLevel,
                        FuelLevel2 = firstData.DeviceCanBus.FuelLevel2,
                        FuelConsumption = firstData.DeviceCanBus.FuelConsumption,
                        EngineTemperature = firstData.DeviceCanBus.EngineTemperature,
                        PedalBrake = firstData.DeviceCanBus.Brake,
                        MotorBrake = firstData.DeviceCanBus.MotorBrake,
                        ParkingBrake = firstData.DeviceCanBus.ParkingBreak,
                        Altitude = firstData.Altitude > 0 ? firstData.Altitude : secondData.Altitude,
                        AccelerationExceed = firstData.DeviceCanBus.AccelerationExceed,
                        DecelerationExceed = firstData.DeviceCanBus.DecelerationExceed,
                        CurveExceed = firstData.DeviceCanBus.CurveExceed,
                        Path = path,
                        AceleratorPedalPositionAverage = firstData.DeviceCanBus.AceleratorPedalPositionAverage,
                        AceleratorPedalPositionMax = firstData.DeviceCanBus.AceleratorPedalPositionMax,
                        PedalAccelerator = firstData.DeviceCanBus.AceleratorPedalPositionAverage,
                        AdBlueLvl = firstData.DeviceCanBus.AdBlueLvl
                    };

                    //Valida se tem rpm antes de atribuir os valores
                    if (row.Rpm > 0)
                    {
                        // Only rows with positive RPM reach this block. Rows without RPM are still
                        // added to Parameters but do not feed the aggregates or lastValue.
                        if (row.Odometer > 0)
                        {
                            //Pega o odometro, para em seguida subtrair o maior odometro - o menor para ter o valor total do percorrido
                            odometer.Add(row.Odometer.Value);
                            //Grava para preencher o próximo valor caso seja zero
                            lastValue.Odometer = row.Odometer.Value;
                        }

                        //Valida se tem velocidade antes de atribuir os valores
                        if (row.Speed > 0)
                        {
                            //Pega a velocidade para calcular a média e a máxima
                            speed.Add(row.Speed.Value);
                            //Grava para preencher o próximo valor caso seja zero
                            lastValue.SpeedWorking = row.Speed.Value;
                        }

                        rpm.Add(row.Rpm.Value);
                        //Grava para preencher o próximo valor caso seja zero
                        lastValue.RpmWorking = row.Rpm.Value;

                        // The engine hourmeter adds the seconds of intervals that start with the
                        // engine turning. The moving and motor-brake hourmeters need positive
                        // speed or an active motor brake as well.
                        hourmeterEngine += row.TimeElapsed.Value;

                        if (row.Speed > 0)
                        {
                            hourmeterMoving += row.TimeElapsed.Value;
                        }

                        if (row.MotorBrake is true)
                        {
                            hourmeterMotorBrake += row.TimeElapsed.Value;
                        }

                        // The pedal position is accepted whenever it is non-null, including zero,
                        // while the level and temperature readings below need positive values.
                        if (row.AceleratorPedalPositionAverage != null)
                        {
                            aceleratorPedal.Add(row.AceleratorPedalPositionAverage.Value);
                            lastValue.AceleratorPedalPositionAverage = row.AceleratorPedalPositionAverage.Value;
                        }

                        if (row.AdBlueLvl > 0)
                        {
                            adBlueLevel.Add(row.AdBlueLvl.Value);
                            lastValue.AdBlueLevel = row.AdBlueLvl.Value;
                        }

                        if (row.FuelLevel > 0)
                        {
                            fuelLevel.Add(row.FuelLevel.Value);
                            lastValue.FuelLevel = row.FuelLevel.Value;
                        }

                        if (row.FuelLevel2 > 0)
                        {
                            fuelLevel2.Add(row.FuelLevel2.Value);
                            lastValue.FuelLevel2 = row.FuelLevel2.Value;
                        }

                        if (row.FuelConsumption > 0)
                        {
                            fuelConsumption.Add(row.FuelConsumption.Value);
                            lastValue.FuelConsumption = row.FuelConsumption.Value;
                        }

                        if (row.EngineTemperature > 0)
                        {
                            engineTemperature.Add(row.EngineTemperature.Value);
                            lastValue.EngineTemperature = row.EngineTemperature.Value;
                        }

                        if (row.AccelerationExceed is true)
                            accelerationExceed++;

                        if (row.DecelerationExceed is true)
                            decelerationExceed++;

                        if (row.CurveExceed is true)
                            curveExceed++;
                    }

                    // Parameters is created lazily, so it stays null when no pair's first point
                    // has CAN data.
                    if (item.Parameters == null)
                    {
                        item.Parameters = new List<DeviceMetricTelemetryParameter>();
                    }

                    item.Parameters.Add(row);
                }

                firstData = secondData;
            }

            #region "Aplicando valores nulos"
            //Verifica se tem parâmetro
            if (item.Parameters != null)
            {
                //Verifica inconsistência na telemetria trás valor nulo, valida o anterior e o atual para completar nulo
                for (int row = 0; row < item.Parameters.Count - 1; row++)
                {
                    // When both the current and the next fuel level are nonzero, the next level is
                    // not allowed to rise above the current one. The clamped row is read as the
                    // current row on the following pass, so the cap carries forward: 50, 52, 53
                    // becomes 50, 50, 50. AdBlue is clamped the same way, but only inside that
                    // fuel-level condition and when both AdBlue values are nonzero.
                    var itemAtual = item.Parameters[row];
                    var itemProximo = item.Parameters[row + 1];

                    //Verifica se tem valor de combustível atual e anterior
                    if (itemAtual.FuelLevel.GetValueOrDefault() != 0 && itemProximo.FuelLevel.GetValueOrDefault() != 0)
                    {
                        if (itemAtual.FuelLevel < itemProximo.FuelLevel)
                        {
                            item.Parameters[row + 1].FuelLevel = itemAtual.FuelLevel;
                        }

                        if (itemAtual.AdBlueLvl.GetValueOrDefault() != 0)
                        {
                            if (itemProximo.AdBlueLvl.GetValueOrDefault() != 0)
                            {
                                if (itemAtual.AdBlueLvl < itemProximo.AdBlueLvl)
                                {
                                    item.Parameters[row + 1].AdBlueLvl = itemAtual.AdBlueLvl;
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // Keeps this group's last position so the next group's first row starts from it.
            lastValue.Position = secondData;

            //Pega o odometro final
            if (odometer.Count > 0)
            {
                // Distance runs from the first positive reading to the last reading not below it.
                // It is set only when that last reading is positive.
                var firstOdometer = odometer.FirstOrDefault(x => x > 0);
                var lastOdometer = odometer.LastOrDefault(x => x >= firstOdometer);
                if (lastOdometer > 0)
                {
                    item.Odometer = lastOdometer - firstOdometer;
                }
            }

            //Tira a média do working por minuto
            if (speed.Count > 0)
            {
                // The average and maximum include the carried value from the previous group when
                // it was positive.
                item.SpeedWorking = speed.Average();
                item.MaxSpeed = speed.Max();
            }

            if (rpm.Count > 0)
            {
                item.RpmWorking = rpm.Average();
                item.MaxRpm = rpm.Max();
            }

            if (fuelConsumption.Count > 0)
            {
                // Same first-to-last difference as the odometer, applied to the cumulative fuel
                // consumption counter.
                var firstOdometer = fuelConsumption.FirstOrDefault(x => x > 0);
                var lastOdometer = fuelConsumption.LastOrDefault(x => x >= firstOdometer);
                if (lastOdometer > 0)
                {
                    item.FuelConsumption = lastOdometer - firstOdometer;
                }
            }

            if (engineTemperature.Count > 0)
            {
                item.EngineTemperature = engineTemperature.Average();
            }

            // Seconds are converted to minutes. A zero total leaves the item's field unchanged.
            if (hourmeterEngine > 0)
                item.HourmeterEngine = hourmeterEngine / 60;

            if (hourmeterMotorBrake > 0)
                item.HourmeterMotorBrake = hourmeterMotorBrake / 60;

            if (hourmeterMoving > 0)
                item.HourmeterEngineMoving = hourmeterMoving / 60;

            // The exceed counts come only from rows with positive RPM.
            if (accelerationExceed > 0)
                item.TotalAccelerationExceed = accelerationExceed;

            if (decelerationExceed > 0)
                item.TotalDecelerationExceed = decelerationExceed;

            if (curveExceed > 0)
                item.TotalCurveExceed = curveExceed;
        }
    }
}
