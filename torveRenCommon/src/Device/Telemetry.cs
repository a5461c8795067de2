/*
 * Turns a device's time-ordered positions into telemetry records, one per run of consecutive
 * positions that share an hour of the day and a geofence area. GetMetrics groups the positions
 * with ChronologicallyGroup. It then hands each group, sorted by time, to the CAN-enabled or the
 * CAN-disabled builder, which produces one parameter per interval between two positions: status,
 * speed, path, distance, counter deltas and work measures. A single TelemetryFixData is passed by
 * ref through every group, carrying the last position and the latest working values from one group
 * to the next. Records that end up with parameters get the nearest weather reading. Grain devices
 * then have their statuses reclassified across all records, and CalculateTotals, which runs last,
 * sums time per status from those final statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using _torveRen.Common.Abstractions;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using Convert = _torveRen.Common.Utilities.Convert;

namespace _torveRen.Common.Device
{
    public static class Telemetry
    {
        /// <summary>
        /// Builds the records in ascending start time. Because lastValueForm is shared by ref, the
        /// result depends on that order. Groups that yield no parameters are dropped, so the
        /// returned list can be shorter than the group list, or empty.
        /// </summary>
        public static List<DeviceMetricTelemetry> GetMetrics(Domain.Device device, List<IDevicePosition> positions, List<WeatherHistory> weather)
        {
            // Splits the positions into consecutive runs in the order they arrive, so unsorted
            // input fragments into more groups.
            var groupDeviceGps = ChronologicallyGroup(positions);

            // Lives across every group. The CAN-disabled builder starts each group from the
            // Position stored here by the previous group, so the gap between groups still becomes
            // an interval.
            var lastValueForm = new TelemetryFixData();

            var telemetries = new List<DeviceMetricTelemetry>();

            // Groups are processed oldest first so that lastValueForm always holds the preceding
            // group's state.
            foreach (var g in groupDeviceGps.OrderBy(x => x.DateTime))
            {
                var item = new DeviceMetricTelemetry()
                {
                    DeviceId = device.ID,
                    DateTime = g.DateTime,
                    AreaId = g.AreaId,
                    AreaName = g.AreaName,
                    Parameters = new List<DeviceMetricTelemetryParameter>()
                };

                // Both builders pair each position with its neighbour, so the group's positions
                // are sorted by CreationTime before they are handed over.
                if (device.CanEnabled)
                    ComputeRelativesCanEnabled(device, g.ListDeviceGpsData.OrderBy(x => x.CreationTime).ToList(), ref item, ref lastValueForm);
                else
                    ComputeRelativesCanDisabled(device, g.ListDeviceGpsData.OrderBy(x => x.CreationTime).ToList(), ref item, ref lastValueForm);

                // A group with a single usable position produces no interval and is discarded
                // here, so it gets neither weather nor totals.
                if (item?.Parameters != null && item.Parameters.Count > 0)
                {
                    item = SetWeather(item, weather);
                    telemetries.Add(item);
                }
            }

            // The harvester thresholds are computed from all records at once, so this must run
            // after every group is built and before the totals.
            if (device.IsGrain)
            {
                telemetries = SetStatusForHarvester(telemetries);
            }

            // Totals come last because they sum time per status, and the harvester pass above can
            // change statuses.
            foreach (var item in telemetries)
            {
                CalculateTotals(item);
            }

            return telemetries;
        }

        /// <summary>
        /// Opens a new group when the hour-of-day of the group's first position differs from the
        /// current position's hour, or when the geofence area changes. The position that closes a
        /// group is also added to that group before it starts the next one. For example, positions
        /// at 10:50, 10:58 and 11:03 in one area give [10:50, 10:58, 11:03] and a new group
        /// starting at 11:03, so the last interval of each group reaches into the next. Null
        /// positions are skipped.
        /// </summary>
        public static List<GroupDeviceGps> ChronologicallyGroup(List<IDevicePosition> positions)
        {
            var groupDeviceGps = new List<GroupDeviceGps>();

            // A group whose list is still null means no group is open yet; the first non-null
            // position always opens one.
            var local = new GroupDeviceGps();
            foreach (var item in positions)
            {
                // A position with no geofence keeps a null area, and null compares equal to null,
                // so consecutive positions outside any area stay together.
                ObjectId? areaId = null;
                if (item != null)
                {
                    if (item.DeviceGeoFence != null)
                        areaId = ObjectId.Parse(item.DeviceGeoFence.Id);

                    if (local.ListDeviceGpsData == null || local.DateTime.Hour != item.CreationTime.Hour || local.AreaId != areaId)
                    {
                        if (local.ListDeviceGpsData != null)
                        {
                            // The boundary position is shared by both groups.
                            local.ListDeviceGpsData.Add(item);
                            groupDeviceGps.Add(local);
                        }

                        local = new GroupDeviceGps
                        {
                            DateTime = item.CreationTime,
                            AreaId = item.DeviceGeoFence?.Id == null || string.IsNullOrEmpty(item.DeviceGeoFence.Id) ? null : ObjectId.Parse(item.DeviceGeoFence.Id),
                            AreaName = item.DeviceGeoFence?.Name,
                            ListDeviceGpsData = new List<IDevicePosition>()
                        };
                    }

                    local.ListDeviceGpsData.Add(item);
                }
            }

            // Closes the last open group. An empty list, or one holding only nulls, returns an
            // empty list.
            if (local.ListDeviceGpsData != null)
                groupDeviceGps.Add(local);

            return groupDeviceGps;
        }

        /// <summary>
        /// Returns the same record it was given, with Weather set when a station qualifies. The
        /// reference point is the last point enumerated from the path of the first parameter that
        /// has a path. A null weather list or a record without any path leaves the record
        /// unchanged.
        /// </summary>
        public static DeviceMetricTelemetry SetWeather(DeviceMetricTelemetry deviceMetricTelemetry, List<WeatherHistory> weatherHistories)
        {
            if (weatherHistories == null)
                return deviceMetricTelemetry;

            var parameterPosition = deviceMetricTelemetry.Parameters?.FirstOrDefault(x => x.Path != null);

            if (parameterPosition == null)
                return deviceMetricTelemetry;

            var takeLastPosition = new PointData()
            {
                Latitude = parameterPosition.Path.Last().Latitude,
                Longitude = parameterPosition.Path.Last().Longitude
            };
            // Overwrites Distance on the shared weather objects for each call, so the values
            // always reflect the record currently being processed.
            foreach (var item in weatherHistories)
            {
                item.Distance = Geo.GetDistance(takeLastPosition, new PointData()
                {
                    Latitude = item.Latitude,
                    Longitude = item.Longitude
                }, EnumDistanceType.KILOMETERS);
            }

            // Picks the closest station among readings whose local time is not later than this
            // record's time converted to the fixed time zone. This is the nearest qualifying
            // station, not the most recent reading. If no reading qualifies, Weather is left as it
            // was.
            var weatherHistory =
                weatherHistories.OrderBy(x => x.Distance).FirstOrDefault(x => x.LocalDateTime <= DateTimeUtil.ToLocal(deviceMetricTelemetry.DateTime, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME));

            if (weatherHistory != null)
                deviceMetricTelemetry.Weather = new DeviceMetricTelemetryWeather()
                {
                    WindDirection = weatherHistory.WindDirection,
                    Humidity = weatherHistory.Humidity,
                    Temperature = weatherHistory.Temperature,
                    WindVelocity = weatherHistory.WindVelocity,
                    DateTime = weatherHistory.DateTime,
                    WeatherStationId = weatherHistory.WeatherStationId.ToString(),
                    City = weatherHistory.City,
                    StationDistance = weatherHistory.Distance
                };

            return deviceMetricTelemetry;
        }

        /// <summary>
        /// Learns a speed threshold and a platform-height threshold from intervals that show
        /// harvesting. Those are intervals with a platform height, positive speed, and either a
        /// positive weight delta or positive loss. Any interval with positive speed at or below the
        /// speed threshold is then marked OPERATION when its platform height is at or below the
        /// height threshold, or when both weight and loss are positive. Statuses are only ever
        /// raised to OPERATION, never lowered.
        /// </summary>
        public static List<DeviceMetricTelemetry> SetStatusForHarvester(List<DeviceMetricTelemetry> telemetries)
        {
            var spped = new List<double>();
            var platformHeight = new List<double>();

            foreach (var item in telemetries)
            {
                // Values are rounded to four decimals before being collected, so the thresholds
                // are built from the rounded samples.
                foreach (var parameter in item?.Parameters.Where(x => x.PlatformHeight.HasValue && x.Speed.HasValue && x.Speed > 0
                                                                      && ((x.WeightTotalRelative.HasValue && x.WeightTotalRelative > 0) || (x.Loss.HasValue && x.Loss > 0))))
                {
                    platformHeight.Add(Math.Round(parameter.PlatformHeight.Value, 4));
                    spped.Add(Math.Round(parameter.Speed.Value, 4));
                }
            }

            // With no samples both thresholds stay 0. Speed then cannot be both above 0 and at
            // most 0, so no status changes.
            var platform = platformHeight.Count > 0 ? Utilities.Statistics.GetDeviationOuter2(platformHeight) : 0;
            var harvester = spped.Count > 0 ? Utilities.Statistics.GetDeviationOuter2(spped) : 0;

            foreach (var item in telemetries)
            {
                foreach (var parameter in item?.Parameters)
                {
                    // These are lifted nullable comparisons: a null speed, height, weight or loss
                    // makes its test false, so parameters missing those readings keep their
                    // status.
                    if (parameter.Speed > 0 && parameter.Speed <= harvester && parameter.PlatformHeight <= platform)
                        parameter.Status = EnumPositionStatus.OPERATION;
                    else if (parameter.Speed > 0 && parameter.Speed <= harvester && parameter.WeightTotalRelative > 0 && parameter.Loss > 0)
                        parameter.Status = EnumPositionStatus.OPERATION;
                }
            }

            return telemetries;
        }

        /// <summary>
        /// TimeElapsed is in seconds, so each hourmeter total here is in minutes. For example,
        /// three OPERATION intervals of 120 s each give HourmeterWorked = 6. HourmeterEngine counts
        /// every status except STOPPED_OFF, which includes STOPPED.
        /// </summary>
        public static void CalculateTotals(DeviceMetricTelemetry item)
        {
            item.HourmeterStoppedOff = item.Parameters.Where(x => x.Status == EnumPositionStatus.STOPPED_OFF).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterEngineStopped = item.Parameters.Where(x => x.Status == EnumPositionStatus.STOPPED).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterWorked = item.Parameters.Where(x => x.Status == EnumPositionStatus.OPERATION).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterDisplacement = item.Parameters.Where(x => x.Status == EnumPositionStatus.DISPLACEMENT).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterManeuver = item.Parameters.Where(x => x.Status == EnumPositionStatus.MANEUVER).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterSyrupSupply = item.Parameters.Where(x => x.Status == EnumPositionStatus.SYRUP_SUPPLY).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterEngine = item.Parameters.Where(x => x.Status != EnumPositionStatus.STOPPED_OFF).Select(x => x.TimeElapsed).Sum() / 60;
            item.HourmeterEngineMoving = item.Parameters.Where(x => x.Status == EnumPositionStatus.OPERATION || x.Status == EnumPositionStatus.DISPLACEMENT || x.Status == EnumPositionStatus.MANEUVER).Select(x => x.TimeElapsed)
                .Sum() / 60;

            // Média da velocidade e da rpm do motor, considerando apenas o tempo que a valtra estava trabalhando
            item.SpeedWorking = item.Parameters.Where(w => w.Status == EnumPositionStatus.OPERATION).Average(x => x.Speed);
            item.RpmWorking = item.Parameters.Where(w => w.Status == EnumPositionStatus.OPERATION).Average(x => x.Rpm);

            // A nullable sum skips nulls and returns 0 for no parameters, and that 0 is then
            // turned into null.
            item.Odometer = item.Parameters.Sum(x => x.OdometerRelative);

            if (item.Odometer == 0)
                item.Odometer = null; // banco não esta aceitando o status 0.

            item.FuelConsumption = item.Parameters.Sum(x => x.FuelConsumptionRelative);
            item.WeightTotal = item.Parameters.Sum(x => x.WeightTotalRelative);
            item.SprayTotal = item.Parameters.Sum(x => x.SprayTotalVolume);

            // Interval areas are built as m/s × s × width, so the sum is in square metres before
            // the conversion to hectares. A total of 0 stays 0.
            var totalAreaSquareMeters = item.Parameters.Sum(x => x.TotalArea);
            item.TotalArea = totalAreaSquareMeters is > 0 ? Calculator.SquareMeterToHectare(totalAreaSquareMeters) : 0;
        }

        /// <summary>
        /// Walks the positions with a `from` and a `to` pointer and builds one parameter per
        /// interval, taken mostly from the `from` CAN reading. Counter-type fields are the `to`
        /// minus `from` difference of the bus values. Positions without CAN data are never
        /// endpoints, though they still appear in the path window. Consecutive stopped positions
        /// are merged into one interval. If the list ends while such a run is still being merged,
        /// that run adds no parameter in this call.
        /// </summary>
        private static void ComputeRelativesCanEnabled(Domain.Device device, List<IDevicePosition> positions, ref DeviceMetricTelemetry item, ref TelemetryFixData lastValue)
        {
            // With fewer than two positions there is no interval, and lastValue.Position is left
            // untouched.
            if (positions.Count <= 1)
                return;

            item.Parameters ??= new List<DeviceMetricTelemetryParameter>();

            // The width falls back to 1 when no positive ImplementLength is set. Seeders multiply
            // it by the largest seed-line count seen, so 0.5 with 12 lines gives 6.
            var implementWidth = (device.ImplementLength.HasValue && device.ImplementLength > 0) ? device.ImplementLength.Value : 1;
            if (device.IsSeeder && positions.Max(x => x.DeviceCanBus?.Seed?.Count ?? 0) > 0)
                implementWidth *= positions.Max(x => x.DeviceCanBus?.Seed?.Count ?? 0);

            IDevicePosition from = null;
            IDevicePosition to = null;
            // These hold the last positive temperatures within this group only, and start as null
            // for every group.
            double? lastOilTemperature = null;
            double? lastRadiatorTemperature = null;
            // Holds `to` positions swallowed by a stopped run, so `from` can stay fixed until the
            // run ends.
            var positionsExcludedForStopped = new List<IDevicePosition>();

            for (var i = 0; i < positions.Count; i++)
            {
                to = positions[i];
                // A position without CAN data does not advance `from` and adds no parameter.
                if (to?.DeviceCanBus != null)
                {
                    var parameter = new DeviceMetricTelemetryParameter();

                    if (from?.DeviceCanBus != null)
                    {
                        parameter.DateTime = from.CreationTime;
                        parameter.ElevatorStatus = from.DeviceCanBus.ElevatorStatus;
                        parameter.TimeSpan = to.CreationTime - from.CreationTime;
                        parameter.TimeElapsed = (to.CreationTime - from.CreationTime).TotalSeconds;
                        // This is a provisional speed used by the area formula below; it is
                        // assigned again after the path is built.
                        parameter.Speed = from.DeviceCanBus.SpeedAverage ?? from.Speed;

                        #region colheitadeira

                        // Area is speed converted to m/s × seconds × width, in square metres. If
                        // the conversion gives 2 m/s over 10 s with width 6, the area is 120 m².
                        // Spray devices compute area in their own section below.
                        if (!device.IsSpray && parameter.Speed > 0 && parameter.TimeElapsed > 0)
                            parameter.TotalArea = Calculator.KilometerHourToMeterSecond(parameter.Speed) * parameter.TimeElapsed * implementWidth;

                        #endregion colheitadeira

                        #region empilhadeira

                        // Forklifts get their status only from whether Ignition equals 7; every
                        // other device uses Utils.GetStatus.
                        if (device.SubType == EnumFipeSubType.EMPILHADEIRA)
                            parameter.Status = from.Ignition != 7 ? EnumPositionStatus.OPERATION : EnumPositionStatus.STOPPED;
                        else
                        {
                            parameter.Status = Utils.GetStatus(from, device);

                            if (!device.IsSeeder && !device.IsCane && !device.IsForage && !device.IsGrain && !device.IsSpray && parameter.Status == EnumPositionStatus.DISPLACEMENT && parameter.RpmExtractor > 0)
                                parameter.Status = EnumPositionStatus.OPERATION;
                        }

                        // Filled only on the non-seeder path, and used to average speed for cane
                        // devices.
                        var speeds = new List<double>();

                        #endregion empilhadeira

                        // The seeder path holds only the two endpoints, but its distance runs over
                        // every position in the window between them.
                        if (device.IsSeeder)
                        {
                            parameter.Path = new HashSet<DeviceMetricTelemetryPosition>()
                            {
                                Convert.GetLatLong(from),
                                Convert.GetLatLong(to)
                            };

                            var metersOperation = Geo.GetDistance(positions.Where(x => from != null && x.CreationTime >= from.CreationTime && x.CreationTime <= to.CreationTime)
                                    .OrderBy(o => o.CreationTime).ToList()
                                , EnumDistanceType.METERS);

                            // Distance starts null on a new parameter, so this simply stores the
                            // window distance.
                            parameter.Distance = parameter.Distance.HasValue ? parameter.Distance + metersOperation : metersOperation;

                            parameter.OdometerRelative = device.CanInformation.ContainsFlag(EnumCanInformation.ODO) ? 0 : (int)parameter.Distance.Value;
                        }
                        else
                        {
                            // The comparer drops points it considers equal, so repeated fixes do
                            // not inflate the path.
                            var pathPoints = new HashSet<DeviceMetricTelemetryPosition>(new DeviceMetricTelemetryPositionComparer()) { Convert.GetLatLong(from) };
                            // The window includes positions without CAN data and those swallowed
                            // by a stopped run, so a merged interval's path and distance cover the
                            // whole run.
                            var positionsOperation = positions.Where(x => from != null && x.CreationTime >= from.CreationTime && x.CreationTime <= to.CreationTime)
                                .OrderBy(x => x.CreationTime).ToList();

                            DeviceMetricTelemetryPosition previous = null;

                            foreach (var item1 in positionsOperation)
                            {
                                pathPoints.Add(Convert.GetLatLong(item1));

                                speeds.Add(item1.Speed);

                                if (previous != null)
                                {
                                    // The distance is in kilometres and multiplied by 1000, so a
                                    // segment of 0.015 km adds 15 m to Distance.
                                    var metersOperation = Geo.GetDistance(Convert.GetLatLngData(previous), Convert.GetLatLngData(item1), EnumDistanceType.KILOMETERS) * 1000;

                                    parameter.Distance = parameter.Distance.HasValue ? parameter.Distance + metersOperation : metersOperation;

                                    // When the device reports its own odometer, the GPS-based
                                    // figure is set to 0. The odometer block below overwrites it
                                    // when both bus readings are present.
                                    parameter.OdometerRelative = device.CanInformation.ContainsFlag(EnumCanInformation.ODO) ? 0 : (int)parameter.Distance.Value;
                                }

                                // Only consecutive window points are measured, never `from` to
                                // `to` directly.
                                previous = Convert.GetLatLong(item1);
                            }

                            parameter.Path = pathPoints;
                        }

                        // Non-tracer cane devices use the mean of the window's GPS speeds; the
                        // window always contains `from` and `to`. Every other device uses the bus
                        // average, or the GPS speed when that is missing.
                        parameter.Speed = device.IsCane &&!device.IsTracer ? speeds.Average() : (from.DeviceCanBus.SpeedAverage ?? from.Speed);

                        #region Valtra

                        // Missing odometers become 0 on the shared position objects. The zero
                        // tests below then treat them as "no reading", and the change persists for
                        // later intervals.
                        to.DeviceCanBus.Odometer ??= 0;
                        from.DeviceCanBus.Odometer ??= 0;

                        parameter.Odometer = from.DeviceCanBus.Odometer;

                        // A zero on either end means no reading: 0 with ODO, else the GPS figure
                        // above is kept. A negative difference (a counter reset) is clamped to 0
                        // on the next line. For example, 15 230 − 15 100 gives 130.
                        parameter.OdometerRelative = (to.DeviceCanBus.Odometer == 0 || from.DeviceCanBus.Odometer == 0)
                            ? (device.CanInformation.ContainsFlag(EnumCanInformation.ODO) ? 0 : parameter.OdometerRelative)
                            : to.DeviceCanBus.Odometer - from.DeviceCanBus.Odometer;

                        parameter.OdometerRelative = parameter.OdometerRelative < 0 ? 0 : parameter.OdometerRelative;                        

                        parameter.Hourmeter =  from.DeviceCanBus.Hourmeter;

                        parameter.AdBlueLvl =  from.DeviceCanBus.AdBlueLvl ?? 0;

                        // A zero on either end gives 0, and a null end leaves the result null. For
                        // example, 1520.5 − 1520.0 gives 0.5, and a negative difference is clamped
                        // on the next line.
                        parameter.HourmeterRelative = (to.DeviceCanBus.Hourmeter == 0 || from.DeviceCanBus.Hourmeter == 0)
                            ? 0
                            : to.DeviceCanBus.Hourmeter - from.DeviceCanBus.Hourmeter;

                        parameter.HourmeterRelative = parameter.HourmeterRelative < 0 ? 0 : parameter.HourmeterRelative;

                        parameter.HourmeterWorked =  from.DeviceCanBus.HourmeterWorked;

                        parameter.HourmeterWorkedRelative = (to.DeviceCanBus.HourmeterWorked == 0 || from.DeviceCanBus.HourmeterWorked == 0)
                            ? 0
                            : to.DeviceCanBus.HourmeterWorked - from.DeviceCanBus.HourmeterWorked;

                        parameter.HourmeterWorkedRelative = parameter.HourmeterWorkedRelative < 0 ? 0 : parameter.HourmeterWorkedRelative;

                        parameter.WeightTotalAbsolute =  from.DeviceCanBus.TotalWeightHarvested;

                        parameter.FuelLevel =  from.DeviceCanBus.FuelLevel;

                        parameter.FuelConsumption =  from.DeviceCanBus.FuelTotal ;

                        // Both fuel totals must be positive. A drop in the total is clamped to 0
                        // on the next line rather than stored as a negative.
                        parameter.FuelConsumptionRelative = (to.DeviceCanBus.FuelTotal > 0 && from.DeviceCanBus.FuelTotal > 0)
                            ? to.DeviceCanBus.FuelTotal - from.DeviceCanBus.FuelTotal
                            : 0;

                        parameter.FuelConsumptionRelative = parameter.FuelConsumptionRelative < 0 ? 0 : parameter.FuelConsumptionRelative;

                        parameter.SprayFlow =  from.DeviceCanBus.SprayFlow;

                        parameter.SprayFlowRate =  from.DeviceCanBus.SprayFlowRate;

                        parameter.SpraySection =  from.DeviceCanBus.SpraySection;

                        parameter.Rpm =  from.DeviceCanBus.RpmAverage ?? from.Rpm;

                        parameter.OilPressure =  from.DeviceCanBus.OilPressure;

                        // With the flag set, a positive reading is stored and remembered. A
                        // missing reading during OPERATION reuses the last remembered value and is
                        // flagged as unavailable. In any other status the field stays unset.
                        if (device.CanInformation.ContainsFlag(EnumCanInformation.TOIL))
                        {
                            if (from.DeviceCanBus?.OilTemperature > 0)
                            {
                                parameter.OilTemperature =  from.DeviceCanBus.OilTemperature;
                                lastOilTemperature = from.DeviceCanBus.OilTemperature;
                            }
                            else if (parameter.Status == EnumPositionStatus.OPERATION)
                            {
                               parameter.OilTemperature =  lastOilTemperature;
                               parameter.OilTemperatureAvailable =  false;
                            } 
                        }

                        if (device.CanInformation.ContainsFlag(EnumCanInformation.TENG))
                        {
                            if ( from.DeviceCanBus?.RadiatorTemperature > 0)
                            {
                                parameter.RadiatorTemperature =  from.DeviceCanBus.RadiatorTemperature ?? 0;

                                lastRadiatorTemperature =  from.DeviceCanBus.RadiatorTemperature ?? 0;
                            }
                            else if (parameter.Status == EnumPositionStatus.OPERATION)
                            {
                                parameter.RadiatorTemperature =  lastRadiatorTemperature;
                                parameter.RadiatorTemperatureAvailable =  false;
                            }
                        }

                        parameter.PedalAccelerator =  from.DeviceCanBus.AceleratorPedalPositionAverage;

                        // Non-positive axle readings are stored as null rather than 0.
                        parameter.Axis2Weight =  from.DeviceCanBus.Axis2 is > 0 ? from.DeviceCanBus.Axis2 : null;

                        parameter.Axis3Weight =  from.DeviceCanBus.Axis3 is > 0 ? from.DeviceCanBus.Axis3 : null;

                        parameter.Torque =  from.DeviceCanBus.Torque;

                        parameter.AirAdmissionTemperature =  from.DeviceCanBus.AirAdmissionTemperature;

                        parameter.InstantFuel =  from.DeviceCanBus.InstantFuel;

                        // A non-positive altitude at `from` falls back to `to`'s altitude.
                        parameter.Altitude =  from.Altitude > 0 ? from.Altitude : to.Altitude;

                        parameter.SpeedX =  from.DeviceCanBus.SpeedX;

                        parameter.FuelRate =  from.DeviceMessageCanBusOne?.FuelRate;

                        parameter.RpmFromFertilizerSpreaderDisc =  from.DeviceMessageCanBusTwo?.RpmFromFertilizerSpreaderDisc;

                        parameter.ActualWorkingWidth =  from.DeviceMessageCanBusTwo?.ActualWorkingWidth;

                        parameter.ActualFertilizingApplicationRate =  from.DeviceMessageCanBusTwo?.ActualFertilizingApplicationRate;

                        // Measured on local times. It gates the detail sections below and feeds
                        // the spray area formula.
                        var timeElapsed = to.LocalCreationTime.Subtract(from.LocalCreationTime);

                        #endregion
                        
                        #region Harvester

                        // Harvest, spray and seeder details are computed only for intervals of 180
                        // s or less, unless the manufacturer test matches. A merged 10-minute
                        // stopped interval therefore skips them.
                        if (device.Manufacturer == EnumManufacturer.BELBEVIK.ToInt() || timeElapsed.TotalSeconds <= 180)
                        {
                            if (device.IsGrain) // obs. 20/04 cliente esta usando devices de categoria grain com equipamentos tipo cana de açucar.
                            {
                                parameter.Humidity =  from.DeviceCanBus.GrainMoisture;

                                // Loss is the raw average as a percentage of 251, so 125.5 gives
                                // 50. A missing or non-positive raw value gives null.
                                parameter.Loss =  from.DeviceCanBus.GrainLossAverage is > 0
                                    ? (from.DeviceCanBus.GrainLossAverage / 251f) * 100
                                    : null;

                                parameter.PlatformHeight =  from.DeviceCanBus.PlatformHeightAverage;

                                // Tracer platform heights are divided by 100 here.
                                if (parameter.PlatformHeight != null && device.IsTracer)
                                    parameter.PlatformHeight /= 100;

                                if (from.DeviceCanBus?.TotalWeightHarvested != null && to.DeviceCanBus?.TotalWeightHarvested != null)
                                {
                                    // The delta is truncated to int and can be negative when the
                                    // bus total drops.
                                    parameter.WeightTotalRelative = (int)((to.DeviceCanBus.TotalWeightHarvested - from.DeviceCanBus.TotalWeightHarvested));

                                    if (parameter.WeightTotalRelative > 0 && parameter.Speed > 0)
                                        parameter.WeightAverageArea = Math.Round(
                                            Calculator.KilogramPerHa(parameter.Speed.Value, parameter.WeightTotalRelative.Value,
                                                device.IsTracer ? 3 : 30, implementWidth), 0);

                                    // WeightTotal gets the same calculation as WeightAverageArea.
                                    // It stays the raw delta when that delta or the speed is not
                                    // positive.
                                    parameter.WeightTotal = (int)((to.DeviceCanBus.TotalWeightHarvested - from.DeviceCanBus.TotalWeightHarvested));

                                    if (parameter.WeightTotal > 0 && parameter.Speed > 0)
                                        parameter.WeightTotal = Math.Round(
                                            Calculator.KilogramPerHa(parameter.Speed.Value, parameter.WeightTotal.Value,
                                                device.IsTracer ? 3 : 30, implementWidth), 0);

                                    lastValue.TotalWeight = to.DeviceCanBus.TotalWeightHarvested.Value;
                                }

                                // An interval counts as working if it shows yield, loss or a rise
                                // in worked hours. The worked-hours difference here is not guarded
                                // against zero or null readings.
                                var valid = parameter.WeightAverageArea > 0 || parameter.Loss > 0 ||
                                            (to.DeviceCanBus.HourmeterWorked - from.DeviceCanBus.HourmeterWorked) > 0;

                                // Only working intervals update the carried speed and area.
                                if (valid && parameter.Speed != null && parameter.Speed > 0)
                                {
                                    if (parameter.TotalArea is > 0)
                                        lastValue.TotalArea = parameter.TotalArea.Value;

                                    lastValue.SpeedWorking = parameter.Speed.Value;
                                }

                                if (valid && parameter.Rpm != null && parameter.Rpm > 0)
                                    lastValue.RpmWorking = parameter.Rpm.Value;
                            }

                            // This one device, matched by its ID text, is handled like cane and
                            // forage devices below.
                            var validDevice = device.ID.ToString() == "5e5d36151ed1042f4caa3fb1";

                            if (device.IsCane || device.IsForage || validDevice) // cana de açúcar e forragem
                            {
                                // Tracers use the platform height and the others use the cut
                                // height. Cane heights are divided by 100 and all others by 10.
                                parameter.PlatformHeight = device.IsTracer ? from.DeviceCanBus.PlatformHeightAverage : from.DeviceCanBus.CutHeight;

                                if (parameter.PlatformHeight != null)
                                {
                                    if (device.IsCane)
                                        parameter.PlatformHeight /= 100;
                                    else
                                        parameter.PlatformHeight /= 10;
                                }

                                parameter.CuttingPressure =  from.DeviceCanBus.CutPressure * 100;

                                parameter.RpmExtractor =  from.DeviceCanBus.ExtractorRpmAverage;

                                parameter.HydraulicTemperature =  from.DeviceCanBus.HydraulicTemperatureAverage;

                                // For cane and forage, extractor rotation is what marks an
                                // interval as working.
                                if (parameter.RpmExtractor > 0)
                                {
                                    if (parameter.Speed > 0)
                                    {
                                        if (parameter.TotalArea is > 0)
                                            lastValue.TotalArea = parameter.TotalArea.Value;

                                        lastValue.SpeedWorking = parameter.Speed.Value;
                                    }

                                    if (parameter.Rpm != null && parameter.Rpm > 0)
                                        lastValue.RpmWorking = parameter.Rpm.Value;
                                }
                            }

                            #endregion

                            #region Spray

                            if (device.IsSpray)
                            {
                                // Prefers SprayPressure, then the kPa average, then the psi
                                // average.
                                parameter.SprayPressure = from.DeviceCanBus.SprayPressure != null
                                    ? from.DeviceCanBus.SprayPressure
                                    : from.DeviceCanBus.SprayPressureKpaAverage ?? from.DeviceCanBus.SprayPressurePsiAverage;

                                // The sum of the two scaled section values is used as the working
                                // width in the flow and area formulas below.
                                var sectionPressure = Calculator.SpraySectionBar(device, device.EventTag, parameter.SpraySection, implementWidth);

                                var min = sectionPressure[0] * 1000.0;
                                var max = sectionPressure[1] * 1000.0;
                                var avgSectionPressure = min + max;

                                if (parameter.SprayFlow != null)
                                {
                                    // Non-tracer raw flow is divided by 10 before any conversion.
                                    if (!device.IsTracer)
                                        parameter.SprayFlow = parameter.SprayFlow / 10;   // divide por 10 para trabalhar/modelar valores em decimal

                                    // Unless the PVFR flag is set or the device is a distributor,
                                    // flow is turned into a per-area rate by dividing by speed ×
                                    // width. With the PVFX flag it is first divided by the
                                    // device's flowmeter conversion.
                                    if (!device.CanInformation.ContainsFlag(EnumCanInformation.PVFR) && parameter.Speed > 0 && device.SubType != EnumFipeSubType.DISTRIBUIDOR)
                                    {
                                        if (device.CanInformation.ContainsFlag(EnumCanInformation.PVFX))
                                        {
                                            parameter.SprayFlow /= device.FlowmeterConversion;

                                            parameter.SprayFlow = Calculator.LiterSquareMeterToLiterHectare(parameter.SprayFlow) / (Calculator.KilometerHourToMeterSecond(parameter.Speed) * avgSectionPressure);
                                        }
                                        else
                                        {
                                            parameter.SprayFlow = Calculator.LiterSquareMeterToLiterHectare(parameter.SprayFlow / (Calculator.KilometerHourToMeterMinute(parameter.Speed) * avgSectionPressure));
                                        }
                                    }
                                }

                                if (parameter.SprayFlow != null)
                                {
                                    // A zero width or speed can make the rate infinite or NaN.
                                    // Such results, and negative ones, clear both flow fields.
                                    if (parameter.SprayFlow < 0 || double.IsInfinity(parameter.SprayFlow.Value) || double.IsNaN(parameter.SprayFlow.Value))
                                    {
                                        parameter.SprayFlow = null;
                                        parameter.SprayFlowRate = null;
                                    }

                                    // Flow readings taken while the engine reports no rpm are
                                    // discarded.
                                    if (parameter.Rpm == null || parameter.Rpm == 0)
                                    {
                                        parameter.SprayFlow = null;
                                        parameter.SprayFlowRate = null;
                                    }

                                    parameter.Status = Utils.GetStatus(from, device);
                                }

                                var hasSprayFlow = parameter.SprayFlow > 0;

                                // Only intervals with positive flow update the carried working
                                // speed and rpm.
                                if (hasSprayFlow)
                                {
                                    if (parameter.Speed > 0)
                                        lastValue.SpeedWorking = parameter.Speed.Value;

                                    if (parameter.Rpm > 0)
                                        lastValue.RpmWorking = parameter.Rpm.Value;
                                }

                                // With PVAT, area is the bus total-area delta × 100, clamped at 0.
                                if (device.CanInformation.ContainsFlag(EnumCanInformation.PVAT))
                                {
                                    parameter.TotalArea = (to.DeviceCanBus.TotalArea - from.DeviceCanBus.TotalArea) * 100;

                                    if (parameter.TotalArea < 0)
                                        parameter.TotalArea = 0;
                                }
                                else
                                {
                                    if (parameter.Speed > 0 && hasSprayFlow)
                                    {
                                        parameter.TotalArea = Calculator.KilometerHourToMeterSecond(parameter.Speed) * (timeElapsed.TotalSeconds * avgSectionPressure);
                                        // The computed area is written onto the `from` bus object,
                                        // so the carry-over check below sees it.
                                        from.DeviceCanBus.TotalArea = parameter.TotalArea;
                                    }
                                }

                                if (from.DeviceCanBus.TotalArea is > 0)
                                    lastValue.TotalArea = from.DeviceCanBus.TotalArea.Value;

                                // With PVVT, volume is the bus delta. Otherwise it is the rate
                                // converted per square metre × area, which is then written onto
                                // `to`'s bus object.
                                if (device.CanInformation.ContainsFlag(EnumCanInformation.PVVT))
                                {
                                    parameter.SprayTotal = from.DeviceCanBus.SprayTotalVolume;

                                    parameter.SprayTotalVolume = to.DeviceCanBus.SprayTotalVolume - from.DeviceCanBus.SprayTotalVolume;
                                }
                                else
                                {
                                    if (parameter.SprayFlow is > 0 && parameter.TotalArea is > 0)
                                    {
                                        parameter.SprayTotalVolume = Calculator.LiterHectareToLiterSquareMeter(parameter.SprayFlow) * parameter.TotalArea;

                                        to.DeviceCanBus.SprayTotalVolume = parameter.SprayTotalVolume;
                                    }
                                }

                                if (to.DeviceCanBus.SprayTotalVolume is > 0)
                                    lastValue.TotalSprayVolume = to.DeviceCanBus.SprayTotalVolume.Value;

                                // Negative, NaN or missing volumes end up null, so they drop out
                                // of the SprayTotal sum.
                                parameter.SprayTotalVolume = parameter.SprayTotalVolume == null || parameter.SprayTotalVolume < 0 || double.IsNaN(parameter.SprayTotalVolume.Value) ? null : parameter.SprayTotalVolume;
                            }

                            #endregion

                            // The seed average is taken from per-line counts first, then from
                            // frequency scaled by the tracer factor (default 1), then from the bus
                            // average. Each source needs a positive speed.
                            if (device.IsSeeder)
                            {
                                if (from.DeviceCanBus.Seed != null && parameter.Speed > 0)
                                {
                                    parameter.Seed = new List<KeyValueData<int, double?>>();

                                    foreach (var seed in from.DeviceCanBus.Seed)
                                    {
                                        var seedData = new KeyValueData<int, double?>
                                        {
                                            Key = seed.Key,
                                            Value = seed.Value
                                        };

                                        parameter.Seed.Add(seedData);
                                    }

                                    parameter.SeedAverage = Convert.SeedLineToSeedAverage(from.DeviceCanBus.Seed, parameter.Speed, parameter.TimeElapsed);
                                }
                                else if (from.DeviceCanBus.SeedFreq != null && parameter.Speed > 0)
                                    parameter.SeedAverage = Calculator.SeedPerSecondToSeedPerMeter(from.DeviceCanBus.SeedFreq.Value * (device.Tracer?.SeedFreqFactor > 0 ? device.Tracer.SeedFreqFactor.Value : 1), parameter.Speed.Value);
                                else if (from.DeviceCanBus.SeedAvg != null && parameter.Speed > 0)
                                    parameter.SeedAverage = from.DeviceCanBus.SeedAvg;

                                // For example, a line spacing of 50 and an average of 2 give 100 /
                                // 50 × 2 × 100 = 400. A null spacing counts as 1.
                                if (parameter.SeedAverage != null)
                                    parameter.SeedRate = 100.0 / (device.LineSpacing ?? 1) * parameter.SeedAverage * 100;

                                if (parameter.Status == EnumPositionStatus.OPERATION)
                                {
                                    if (parameter.Speed > 0)
                                    {
                                        if (parameter is {TotalArea: > 0})
                                            lastValue.TotalArea = parameter.TotalArea.Value;

                                        lastValue.SpeedWorking = parameter.Speed.Value;
                                    }

                                    if (parameter.Rpm != null && parameter.Rpm > 0)
                                        lastValue.RpmWorking = parameter.Rpm.Value;
                                }
                            }
                        }

                        // These carry the latest absolute odometer and fuel totals across groups.
                        if (parameter.Odometer > 0)
                            lastValue.Odometer = parameter.Odometer.Value;

                        if (parameter.FuelConsumption > 0)
                            lastValue.FuelConsumption = parameter.FuelConsumption.Value;

                        #region Empilhadeira

                        // These overrides run before the stopped-run check below, so an interval
                        // promoted to OPERATION here is never merged as stopped.
                        if (device.SubType != EnumFipeSubType.EMPILHADEIRA)
                        {
                            if (from.IsWorking == true)
                                parameter.Status = EnumPositionStatus.OPERATION;
                            else if ((device.HasNoWorkingVariable || device.IsCocalDevice) && parameter.Status == EnumPositionStatus.DISPLACEMENT &&
                                     device.WorkingGeoFenceEnabled && from.DeviceGeoFence?.IsWorkedArea == true)
                                parameter.Status = EnumPositionStatus.OPERATION;
                        }

                        #endregion
                    }

                    // If this interval is stopped and `to` is stopped too, `to` is buffered and
                    // `from` stays put. The next position then forms a longer interval from the
                    // same `from`.
                    if (parameter != null && parameter.Status == EnumPositionStatus.STOPPED && Utils.GetStatus(to, device) == EnumPositionStatus.STOPPED)
                        positionsExcludedForStopped.Add(to);
                    else
                    {
                        // When a stopped run ends, the merged interval gets speed 0 and the mean
                        // bus rpm of the buffered positions plus `from`. With no rpm readings that
                        // mean is null, so the value is 0.
                        if (parameter != null && parameter.Status == EnumPositionStatus.STOPPED && positionsExcludedForStopped.Count > 0)
                        {
                            positionsExcludedForStopped.Add(from);
                            parameter.Speed = 0;
                            parameter.Rpm =  positionsExcludedForStopped.Select(l => l.DeviceCanBus?.Rpm).Where(v => v.HasValue).Average() ?? 0;
                        }

                        positionsExcludedForStopped.Clear();

                        // The first usable position only sets `from`; its empty parameter is not
                        // added.
                        if (from != null)
                            item.Parameters.Add(parameter);

                        from = to;
                    }
                }
            }

            // Stores the list's last position even if it had no CAN data or was buffered; this
            // builder does not read Position back.
            lastValue.Position = to;
        }

        /// <summary>
        /// Starts from the previous group's last position, so the first interval may bridge two
        /// groups. For the very first group, the first position only becomes `from`. Each parameter
        /// is built from GPS speed, rpm and status at `from`, with area for OPERATION intervals and
        /// straight-line distance for moving ones.
        /// </summary>
        private static void ComputeRelativesCanDisabled(Domain.Device device, List<IDevicePosition> positions, ref DeviceMetricTelemetry item, ref TelemetryFixData lastValue)
        {
            var positionFrom = lastValue.Position;

            foreach (var positionTo in positions)
            {
                if (positionFrom != null)
                {
                    // If both ends are stationary, the pair is skipped without advancing
                    // positionFrom, so a standstill becomes one long interval once movement
                    // resumes. The list's last position is always paired, so a trailing standstill
                    // still yields an interval.
                    if (positionFrom.Speed <= 0 && positionTo.Speed <= 0 && positionTo.ID != positions.Last().ID)
                        continue;

                    var parameter = new DeviceMetricTelemetryParameter()
                    {
                        DateTime = positionFrom.CreationTime,
                        Speed = positionFrom.Speed,
                        Rpm = positionFrom.Rpm <= 0 ? null : positionFrom.Rpm,
                        TimeSpan = positionTo.CreationTime - positionFrom.CreationTime,
                        TimeElapsed = (positionTo.CreationTime - positionFrom.CreationTime).TotalSeconds,
                        Status = Utils.GetStatus(positionFrom, device),
                    };

                    // For devices with no working variable, displacement counts as OPERATION. When
                    // the working geofence is enabled, this happens only inside a worked area.
                    if (device.HasNoWorkingVariable && parameter.Status == EnumPositionStatus.DISPLACEMENT)
                    {
                        if (device.WorkingGeoFenceEnabled && positionFrom.DeviceGeoFence?.IsWorkedArea == true)
                            parameter.Status = EnumPositionStatus.OPERATION;
                        else if (!device.WorkingGeoFenceEnabled)
                            parameter.Status = EnumPositionStatus.OPERATION;
                    }

                    // The path holds `from`, every position in this list between the two times,
                    // and `to`. `from` may come from the previous group, so it is added
                    // explicitly.
                    var pathPoints = new HashSet<DeviceMetricTelemetryPosition>(new DeviceMetricTelemetryPositionComparer()) { new DeviceMetricTelemetryPosition() { Longitude = positionFrom.Longitude, Latitude = positionFrom.Latitude } };

                    foreach (var p in positions.Where(x => x.CreationTime >= positionFrom.CreationTime && x.CreationTime <= positionTo.CreationTime))
                    {
                        pathPoints.Add(new DeviceMetricTelemetryPosition() { Longitude = p.Longitude, Latitude = p.Latitude });
                    }

                    pathPoints.Add(new DeviceMetricTelemetryPosition() { Longitude = positionTo.Longitude, Latitude = positionTo.Latitude });

                    parameter.Path = pathPoints;

                    // Area is m/s × s × ImplementLength. With no ImplementLength the nullable
                    // arithmetic leaves the area null.
                    if (parameter.Status == EnumPositionStatus.OPERATION && parameter.TimeSpan?.TotalMinutes > 0)
                    {
                        var implementWidth = device.ImplementLength;
                        var speedMeterSecond = Calculator.KilometerHourToMeterSecond(parameter.Speed); // m/s
                        var timeElapsedSeconds = parameter.TimeSpan?.TotalSeconds; // s

                        parameter.TotalArea = speedMeterSecond * timeElapsedSeconds * implementWidth;
                    }

                    // Stopped intervals get no odometer. Moving ones get the straight line between
                    // the endpoints, in kilometres × 1000 rounded, so 0.1234 km gives 123. A NaN
                    // distance is skipped.
                    if (parameter.Status != EnumPositionStatus.STOPPED && parameter.Status != EnumPositionStatus.STOPPED_OFF)
                    {
                        var metersOperation = Geo.GetDistance(Convert.GetLatLngData(positionFrom),
                            Convert.GetLatLngData(positionTo), EnumDistanceType.KILOMETERS);

                        if (!double.IsNaN(metersOperation))
                        {
                            var convert = (int)System.Math.Round(metersOperation * 1000);
                            parameter.OdometerRelative = convert;
                        }
                    }

                    item.Parameters ??= new List<DeviceMetricTelemetryParameter>();

                    item.Parameters.Add(parameter);
                }

                positionFrom = positionTo;
            }

            // Stores the last position reached so the next group continues from it.
            lastValue.Position = positionFrom;
        }
    }
}
