/*
 * Builds device report statistics from a time-ordered list of GPS positions, and creates or
 * updates event logs from those positions. Get is the main entry point. It totals the existing
 * events, asks ProcessSpeedByRoad and ProcessDeviceIdlenessSummary for their summaries on copies
 * of the positions, and then takes positions off the front of the list one by one to build stops,
 * area and geofence visits, directions, macros, driver assignments, times and distances.
 * ProcessEvents runs the event steps in a fixed order, and each step edits and returns the same
 * list. Most helpers split positions into runs of consecutive engine-running positions, using
 * TakeWhile and then RemoveRange on a working copy. Road metrics pass from ProcessSpeedByRoad
 * through UpdateRoadMetric to SummaryOfRoadMetric, which calls GetOnlySpeedExceeds and
 * FillDeviceMetricRoadEvent.
 */
using _torveRen.Common.Abstractions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Log;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Device
{
    /// <summary>
    /// Has only static members; the constant below is the only value the methods share.
    /// </summary>
    public class Statistics
    {
        /// <summary>
        /// Get uses this as the longest gap in seconds between two consecutive positions that still
        /// counts toward ignition, engine, slow-running, moving, out-of-period and area times. For
        /// example, a 310 s gap adds nothing to any of these totals, while a 300 s gap is counted
        /// in full.
        /// </summary>
        private const int maxOutOfAreaTimeInSeconds = 300;

        /// <summary>
        /// Expects positions sorted by CreationTime in ascending order, because the day count reads
        /// the first and last items and every gap is next minus current. The method removes every
        /// item from the caller's positions list. It also rewrites CreationTime on the position
        /// that opens an area or geofence visit at the start of the list. The areas list is passed
        /// on as the dynamic list that ProcessSpeedByRoad reads by reflection.
        /// </summary>
        public static DeviceReportStatisticsData Get(Domain.Device device, List<DeviceGpsData> positions, List<DeviceEventLog> events, List<DeviceCommand> commands, List<object> areas)
        {
            // Running totals: distances are in kilometres and the integer times are whole seconds,
            // because every gap is cast to int before it is added.
            double averageSpeed = 0, averageSpeedExceeted = 0, maximumSpeedReached = 0, totalOdometer = 0, distanceOutOfAllowedPeriod = 0, distanceTraveledOnSlowRunning = 0;
            int totalOn = 0, TotalEngineOnInSeconds = 0, TotalOnMoving = 0, totalTimeTraveledOverMaximumSpeed = 0, totalTimeOnSlowRunningInSeconds = 0, totalIdlingTimeWithToleranceInSeconds = 0, totalIdlingOnlyOverTolerance = 0, totalOnOutOfAllowedPeriod = 0;
            // startLevel and endLevel hold the CAN fuel level at the start and end of one
            // ignition-on stretch. FuelWaste adds up the drop for each stretch when ignition turns
            // off.
            int startLevel = 0, endLevel = 0, FuelWaste = 0;
            double FuelConsumption = 0;
            int numberOfStops = 0;
            double numberOfDays = 0;
            int numberOfSpeedExceed = 0, numberOfRpmMovingExceed = 0, numberOfRpmStoppedExceed = 0, numberOfSpeedRpmExceed = 0, numberOfIdlingTimeAlerts = 0;

            // Totals for the point-of-interest visit that is open now. They are copied into a
            // DevicePointMetric and set back to zero when the visit closes.
            int totalOnInPoint = 0, engineOnInPoint = 0, movingOnInPoint = 0;
            double totalOdometerInPoint = 0, totalOdometerOutPoint = 0;
            int timeOdometerInPoint = 0, timeOdometerOutPoint = 0;

            // Same totals as above, but for the geofence (polygon) visit that is open now. They
            // are kept apart so that a position can be inside a point and a polygon at the same
            // time.
            int totalOnInPolygon = 0, engineOnInPolygon = 0, movingOnInPolygon = 0;
            double totalOdometerInPolygon = 0, totalOdometerOutPolygon = 0;
            int timeOdometerInPolygon = 0, timeOdometerOutPolygon = 0;

            // Carries the last known iButton from one position to the next, so that positions
            // after a TrueDriver position are credited to that driver.
            string iButton = null;
            int maxTolerenceIdling = 65; //Em minutos

            // The stop that is still open, built up over consecutive zero-speed positions and
            // added to stops when the vehicle moves or the list ends.
            DeviceStop deviceStop = null;
            List<DevicePointMetric> points = new();
            List<DeviceMacro> macros = new();
            List<DeviceDirection> directions = new();
            List<DeviceStop> stops = new();

            // True only while the first position is handled. A stop that starts there is counted
            // from local midnight instead of from the position's own time.
            bool isFirst = true;
            bool fuelLevelAvaliable = false;
            // fuelLevelAvaliable is set when some position has a CAN FuelTotal, and it gates the
            // FuelTotal-based consumption. canAvaliable is set when some position has a CAN
            // FuelLevel, and it gates endLevel and replaces FuelConsumption with the FuelWaste
            // formula at the end.
            bool canAvaliable = false;

            // Maps a driver key to the IDs of the positions credited to it. The key is an iButton
            // value, or "-1" for positions that carry a DriverId when no iButton is known. A
            // HashSet keeps each ID once.
            Dictionary<string, HashSet<string>> drivers = new();

            DeviceMetricRoadsSummary metricRoadsSummary;
            DeviceIdlenessSummary deviceIdlenessSummary;

            // These totals come only from the event list and do not depend on positions, so they
            // are set even when there are no positions.
            if (events.Any())
            {
                var idlingEvents = events.Where(x => x.Type == EnumEventLogType.IDLING_TIME).ToList();
                var speedExceedEvents = events.Where(x => x.Type == EnumEventLogType.SPEED_EXCEED).ToList();
                totalTimeTraveledOverMaximumSpeed = speedExceedEvents.Sum(x => x.TotalTimeValue);
                totalIdlingTimeWithToleranceInSeconds = idlingEvents.Sum(x => x.TotalTimeValue);
                // MaxIdlingTime is in minutes, so it is multiplied by 60. Only the part of each
                // idling event above that limit is added. Example: MaxIdlingTime 5 with events of
                // 400 s and 250 s gives 400 - 300 = 100 s; the 250 s event adds nothing.
                totalIdlingOnlyOverTolerance = device.MaxIdlingTime > 0 ? idlingEvents.Where(x => x.TotalTimeValue > device.MaxIdlingTime * 60).Sum(x => x.TotalTimeValue - device.MaxIdlingTime * 60) : 0;
                numberOfIdlingTimeAlerts = idlingEvents.Count;
                numberOfSpeedExceed = speedExceedEvents.Count;

                // Plain counts by type. These event types add no durations here.
                numberOfRpmMovingExceed = events.Count(x => x.Type == EnumEventLogType.RPM_MOVING_EXCEED);
                numberOfRpmStoppedExceed = events.Count(x => x.Type == EnumEventLogType.RPM_STOPPED_EXCEED);
                numberOfSpeedRpmExceed = events.Count(x => x.Type == EnumEventLogType.SPEED_RPM_EXCEED);
            }

            // Velocidade por tipo de estrada
            metricRoadsSummary = ProcessSpeedByRoad(device, positions.CloneList(), areas);

            // Uses the events exactly as passed in. Any change made by ProcessEvents must already
            // be applied for it to show up in the idleness trips.
            deviceIdlenessSummary = ProcessDeviceIdlenessSummary(device, positions.CloneList(), events, commands);

            if (positions.Count > 0)
            {
                // Saved before the loop starts removing items, so that "positions.Count equals
                // this value" is true only on the first pass.
                var initialPositionsCount = positions.Count;
                // Average and maximum speed use only positions with ignition on and speed above
                // zero, so parked or idle samples do not pull the average down.
                var positiveSpeedPosition = positions.Where(x => x.Speed > 0 && x.IgnitionOn).ToList();
                if (positiveSpeedPosition.Count > 0)
                {
                    averageSpeed = positiveSpeedPosition.Average(x => x.Speed);
                    maximumSpeedReached = positiveSpeedPosition.Max(x => x.Speed);
                }

                // Uses Speed >= MaxSpeed whatever the ignition state, so a position exactly at the
                // limit counts as exceeding. The result later turns time over the limit into
                // distance.
                var positionExceeds = positions.Where(x => x.Speed >= device.MaxSpeed).ToList();
                averageSpeedExceeted = positionExceeds.Any() ? positionExceeds.Average(x => x.Speed) : 0;

                // Rounds the span from the first to the last position up to whole days. Example:
                // 1.2 days gives 2. If all positions share one timestamp the result is 0.
                numberOfDays = Math.Ceiling(((positions[^1].CreationTime).Subtract(positions[0].CreationTime)).TotalDays);

                // Kept before the loop because the loop empties the list. The closing time of
                // visits still open at the end depends on it.
                var lastPosition = positions.Last();

                // Both fuel flags stay false unless CAN is enabled on the device, and that turns
                // off every fuel calculation below.
                if (device.CanEnabled)
                {
                    fuelLevelAvaliable = positions.FirstOrDefault(x => x.DeviceCanBus?.FuelTotal > 0) != null;
                    canAvaliable = positions.FirstOrDefault(x => x.DeviceCanBus?.FuelLevel > 0) != null;
                }

                // Each holds the position where the current area or geofence visit began, or null
                // when the vehicle is outside one.
                DeviceGpsData lastPositionWithArea = null, lastPositionWithGeofence = null;
                // The condition never stops the loop. One extra pass runs after the last position
                // is removed: currentPosition is then null, which closes any open area or geofence
                // visit before the break below.
                while (positions.Count >= 0)
                {
                    // The front of the list is the position being handled, and the second item is
                    // its successor. Removing item 0 at the end of the pass moves the window
                    // forward.
                    var currentPosition = positions.FirstOrDefault();
                    DeviceGpsData nextPosition = null;
                    if (positions.Count > 1)
                        nextPosition = positions[1];

                    // Local time used to close visits. While positions remain, it is the current
                    // position's local time. After the last one, it is the last position's local
                    // time if ignition was on or the last report is more than maxTolerenceIdling
                    // minutes old, and otherwise now. Example: ignition off, last report 10
                    // minutes ago, gives now; 70 minutes ago gives the last position's time.
                    DateTime currentDate = currentPosition?.LocalCreationTime ?? (lastPosition.IgnitionOn || DateTimeUtil.Now.Subtract(lastPosition.CreationTime).TotalMinutes > maxTolerenceIdling ? lastPosition.LocalCreationTime : DateTimeUtil.Now);


                    // An area visit closes when there is no current position, the position has no
                    // point of interest or is marked NotIn, the point's Id changes, or ignition
                    // goes from on to off. In that last case the vehicle may still be inside the
                    // same point.
                    if (lastPositionWithArea != null && (currentPosition?.DevicePointOfInterest == null || currentPosition.DevicePointOfInterest.NotIn || currentPosition.DevicePointOfInterest.Id != lastPositionWithArea.DevicePointOfInterest.Id || (lastPositionWithArea?.IgnitionOn == true && !currentPosition.IgnitionOn)))
                    {
                        // TimeIn is the UTC CreationTime of the opening position. TimeOut converts
                        // the local closing time to UTC, and TotalIn is the difference in seconds
                        // measured in local time.
                        points.Add(new DevicePointMetric
                        {
                            IsPolygon = false,
                            DeviceGpsId = MongoDB.Bson.ObjectId.Parse(lastPositionWithArea.ID),
                            PointCode = lastPositionWithArea.DevicePointOfInterest.Code,
                            PointName = lastPositionWithArea.DevicePointOfInterest.Name,
                            PointDescription = lastPositionWithArea.DevicePointOfInterest.Description,
                            Point = lastPositionWithArea.DevicePointOfInterest.Point,
                            AreaTypeId = lastPositionWithArea.DevicePointOfInterest != null && !string.IsNullOrEmpty(lastPositionWithArea.DevicePointOfInterest.AreaTypeId) ? MongoDB.Bson.ObjectId.Parse(lastPositionWithArea.DevicePointOfInterest.AreaTypeId) : MongoDB.Bson.ObjectId.Empty,
                            PointId = MongoDB.Bson.ObjectId.Parse(lastPositionWithArea.DevicePointOfInterest.Id),
                            TimeIn = lastPositionWithArea.CreationTime,
                            TimeOut = DateTimeUtil.ToUtc(currentDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                            TotalIn = (currentDate.Subtract(lastPositionWithArea.LocalCreationTime)).TotalSeconds,
                            DeviceId = device.ID,
                            DriverId = !string.IsNullOrEmpty(lastPositionWithArea.DriverId) ? MongoDB.Bson.ObjectId.Parse(lastPositionWithArea.DriverId) : MongoDB.Bson.ObjectId.Empty,
                            DistanceIn = totalOdometerInPoint,
                            DistanceOut = totalOdometerOutPoint,
                            TravelTimeIn = timeOdometerInPoint,
                            TravelTimeOut = timeOdometerOutPoint,
                            TotalIgnitionOn = totalOnInPoint,
                            TotalEngineRunning = engineOnInPoint,
                            TotalMoving = movingOnInPoint,
                            MaxAllowedTimeIn = lastPositionWithArea.DevicePointOfInterest.MaxTimeIn
                        });
                        // Clearing this lets the next position inside a point open a new visit
                        // with a fresh start time.
                        lastPositionWithArea = null;

                        // Set back to zero so that the next visit's distance and time totals start
                        // empty.
                        totalOnInPoint = 0;
                        engineOnInPoint = 0;
                        movingOnInPoint = 0;
                        totalOdometerInPoint = 0;
                        totalOdometerOutPoint = 0;
                        timeOdometerInPoint = 0;
                        timeOdometerOutPoint = 0;
                    }
                    // Geofence visits close by the same rules as area visits, except there is no
                    // NotIn check. The recorded Point is the opening position's own coordinates,
                    // not a stored point of the area.
                    if (lastPositionWithGeofence != null && (currentPosition?.DeviceGeoFence == null || currentPosition.DeviceGeoFence.Id != lastPositionWithGeofence.DeviceGeoFence.Id || (lastPositionWithGeofence?.IgnitionOn == true && !currentPosition.IgnitionOn)))
                    {
                        points.Add(new DevicePointMetric
                        {
                            IsPolygon = true,
                            DeviceGpsId = MongoDB.Bson.ObjectId.Parse(lastPositionWithGeofence.ID),
                            PointCode = lastPositionWithGeofence.DeviceGeoFence.Code,
                            PointName = lastPositionWithGeofence.DeviceGeoFence.Name,
                            PointDescription = lastPositionWithGeofence.DeviceGeoFence.Description,
                            Point = new PointData { Latitude = lastPositionWithGeofence.Latitude, Longitude = lastPositionWithGeofence.Longitude },
                            AreaTypeId = lastPositionWithGeofence.DeviceGeoFence != null && !string.IsNullOrEmpty(lastPositionWithGeofence.DeviceGeoFence.AreaTypeId) ? MongoDB.Bson.ObjectId.Parse(lastPositionWithGeofence.DeviceGeoFence.AreaTypeId) : MongoDB.Bson.ObjectId.Empty,
                            PointId = lastPositionWithGeofence.DeviceGeoFence.Id == null ? MongoDB.Bson.ObjectId.Empty : MongoDB.Bson.ObjectId.Parse(lastPositionWithGeofence.DeviceGeoFence.Id),
                            TimeIn = lastPositionWithGeofence.CreationTime,
                            TimeOut = DateTimeUtil.ToUtc(currentDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                            TotalIn = (currentDate.Subtract(lastPositionWithGeofence.LocalCreationTime)).TotalSeconds,
                            DeviceId = device.ID,
                            DriverId = !string.IsNullOrEmpty(lastPositionWithGeofence.DriverId) ? MongoDB.Bson.ObjectId.Parse(lastPositionWithGeofence.DriverId) : MongoDB.Bson.ObjectId.Empty,
                            DistanceIn = totalOdometerInPolygon,
                            DistanceOut = totalOdometerOutPolygon,
                            TravelTimeIn = timeOdometerInPolygon,
                            TravelTimeOut = timeOdometerOutPolygon,
                            TotalIgnitionOn = totalOnInPolygon,
                            TotalEngineRunning = engineOnInPolygon,
                            TotalMoving = movingOnInPolygon,
                            MaxAllowedTimeIn = lastPositionWithGeofence.DeviceGeoFence.MaxTimeIn
                        });
                        // Clearing this lets the next position inside a geofence open a new visit.
                        lastPositionWithGeofence = null;

                        // Set back to zero for the next polygon visit.
                        totalOnInPolygon = 0;
                        engineOnInPolygon = 0;
                        movingOnInPolygon = 0;
                        totalOdometerInPolygon = 0;
                        totalOdometerOutPolygon = 0;
                        timeOdometerInPolygon = 0;
                        timeOdometerOutPolygon = 0;
                    }

                    // Only the extra pass after the list is empty reaches this with null. Every
                    // step below can therefore use currentPosition without a null check.
                    if (currentPosition == null)
                        break;

                    // A TrueDriver position sets the iButton and is not recorded itself. Later
                    // positions go under that iButton. Without an iButton, positions with a
                    // DriverId go under "-1". Ignition-on positions with neither look ahead for
                    // the next TrueDriver position and use its iButton.
                    if (device.iButtonEnabled)
                    {
                        if (currentPosition.TrueDriver)
                        {
                            iButton = currentPosition.IButton;
                        }
                        else if (!string.IsNullOrEmpty(iButton))
                        {
                            if (drivers.ContainsKey(iButton))
                                drivers[iButton].Add(currentPosition.ID);
                            else
                                drivers.Add(iButton, new HashSet<string> { currentPosition.ID });
                        }
                        else if (!string.IsNullOrEmpty(currentPosition.DriverId) && currentPosition.DriverId != MongoDB.Bson.ObjectId.Empty.ToString())
                        {
                            if (drivers.ContainsKey("-1"))
                                drivers["-1"].Add(currentPosition.ID);
                            else
                                drivers.Add("-1", new HashSet<string> { currentPosition.ID });
                        }
                        else if (string.IsNullOrEmpty(iButton) && currentPosition.IgnitionOn)
                        {
                            // Searches the remaining positions, the current one included, so a
                            // driver who identifies later is also credited with the ignition-on
                            // positions before that moment.
                            var nextPositionDriver = positions.FirstOrDefault(x => x.TrueDriver);
                            if (nextPositionDriver != null)
                            {
                                iButton = nextPositionDriver.IButton;
                                if (drivers.ContainsKey(iButton))
                                    drivers[iButton].Add(currentPosition.ID);
                                else
                                    drivers.Add(iButton, new HashSet<string> { currentPosition.ID });
                            }
                        }
                    }
                    // Only the first position inside a point opens a visit. Later positions inside
                    // any point keep the visit's start until the closing check above ends it.
                    if (currentPosition.DevicePointOfInterest != null && !currentPosition.DevicePointOfInterest.NotIn)
                    {
                        if (lastPositionWithArea == null)
                        {
                            lastPositionWithArea = currentPosition;
                            // True only on the first pass. A vehicle already inside at the start
                            // of the list is credited from local midnight of that day, converted
                            // to UTC. Example: first position at 08:15 local inside a point gives
                            // a TimeIn of 00:00 local that day. This changes the position object
                            // itself.
                            if (initialPositionsCount == positions.Count)
                                lastPositionWithArea.CreationTime = DateTimeUtil.ToUtc(lastPositionWithArea.LocalCreationTime.Date, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                        }
                    }
                    if (currentPosition.DeviceGeoFence != null)
                    {
                        if (lastPositionWithGeofence == null)
                        {
                            lastPositionWithGeofence = currentPosition;
                            // Same start-of-day adjustment as for areas, applied to the position
                            // that opens the geofence visit.
                            if (initialPositionsCount == positions.Count)
                                lastPositionWithGeofence.CreationTime = DateTimeUtil.ToUtc(lastPositionWithGeofence.LocalCreationTime.Date, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                        }
                    }
                    // The movement period for the weekday of the position's local date. It stays
                    // null when the device has no periods or none matches that weekday.
                    Period currentPeriod = null;
                    if (device.PeriodOfMovement != null && device.PeriodOfMovement.Count > 0)
                        currentPeriod = device.PeriodOfMovement.FirstOrDefault(x => x.DayOfWeek == currentPosition.LocalCreationTime.DayOfWeek);

                    // Both start at zero, so on the last position, which has no successor, no time
                    // or distance is added below.
                    double numberOfSecondsBetweenNext = 0, distance = 0;

                    // A direction is marked as not moving when the vehicle has zero speed, the
                    // engine is running and the next position still has ignition on.
                    var isStopped = (currentPosition.Speed <= 0 && currentPosition.EngineRunning == true && nextPosition != null && nextPosition.IgnitionOn);

                    if (currentPosition.IgnitionOn)
                    {
                        // Subtracts the whole seconds from the timestamp, so at most one direction
                        // is kept per minute of CreationTime. Example: 10:23:47 gives 10:23:00,
                        // and a later position at 10:23:55 is skipped.
                        DateTime directionTime = currentPosition.CreationTime.AddSeconds(-currentPosition.CreationTime.Second);
                        if (directions.All(x => directionTime != x.CreationTime))
                            directions.Add(new DeviceDirection
                            {
                                Point = new PointData() { Latitude = currentPosition.Latitude, Longitude = currentPosition.Longitude, Id = currentPosition.ID },
                                CreationTime = directionTime,
                                IsMoving = !isStopped,
                                IsBlocked = currentPosition.BlockerOn
                            });
                    }
                    // Zero or negative speed opens a stop or extends the open one.
                    if (currentPosition.Speed <= 0)
                    {
                        var stopTime = currentPosition.CreationTime;
                        // A stop on the very first position is counted from local midnight of that
                        // date, converted to UTC, matching the start-of-day rule for area visits.
                        if (isFirst)
                        {
                            stopTime = currentPosition.LocalCreationTime;
                            stopTime = DateTimeUtil.ToUtc(new DateTime(stopTime.Year, stopTime.Month, stopTime.Day), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                        }
                        // A new stop is created only when none is open, so its position, address
                        // and driver come from the first stopped sample.
                        if (deviceStop == null)
                        {
                            deviceStop = new DeviceStop
                            {
                                DeviceGpsId = MongoDB.Bson.ObjectId.Parse(currentPosition.ID),
                                Point = new PointData() { Latitude = currentPosition.Latitude, Longitude = currentPosition.Longitude },
                                AreaName = currentPosition.PointOfInterest,
                                Address = currentPosition.Address,
                                StopTime = stopTime,
                                DriverId = string.IsNullOrEmpty(currentPosition.DriverId) ? null : MongoDB.Bson.ObjectId.Parse(currentPosition.DriverId)
                            };
                        }
                        if (nextPosition != null)
                        {
                            // stopTime is the current position's time. The next position's time is
                            // used when the next position is also stopped or the stop has no time
                            // yet. Otherwise the current time is used, which makes the added
                            // duration zero when the vehicle moves after a stop that already has
                            // time.
                            var nextStopDateTime = nextPosition.Speed == 0 || deviceStop.TotalTime == 0 ? nextPosition.CreationTime : currentPosition.CreationTime;

                            // A count of 2 means nextPosition is the final one. The stop is then
                            // extended to now if the final position's local date is today or
                            // later, and otherwise to 23:59:59 of that date, in both cases
                            // converted to UTC.
                            if (positions.Count == 2)
                            {
                                nextStopDateTime = nextPosition.LocalCreationTime;
                                nextStopDateTime = DateTimeUtil.Now.Date <= nextStopDateTime.Date ? DateTimeUtil.ToUtc(DateTimeUtil.Now, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME) : DateTimeUtil.ToUtc(new DateTime(nextStopDateTime.Year, nextStopDateTime.Month, nextStopDateTime.Day, 23, 59, 59), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                            }

                            double diffStop = nextStopDateTime.Subtract(stopTime).TotalSeconds;

                            deviceStop.TotalTime += diffStop;
                            // Engine-running and idling time are added only for gaps under 600 s.
                            // Longer gaps count toward TotalTime only. Example: a 700 s gap adds
                            // 700 to TotalTime and nothing to EngineRunning or IdlingTime.
                            if (currentPosition.IgnitionOn && currentPosition.EngineRunning == true && diffStop < 600)
                            {
                                deviceStop.EngineRunning += (nextStopDateTime.Subtract(stopTime)).TotalSeconds;
                                deviceStop.IdlingTime += (nextStopDateTime.Subtract(stopTime)).TotalSeconds;
                            }
                            if (currentPosition.IgnitionOn && diffStop < 600)
                                deviceStop.IgnitionOn += (nextStopDateTime.Subtract(stopTime)).TotalSeconds;
                        }
                    }
                    // The stop is saved and closed when the vehicle moves or when there is no next
                    // position, so a stop open at the end of the list is still recorded.
                    if (deviceStop != null && (nextPosition == null || currentPosition.Speed > 0))
                    {
                        stops.Add(deviceStop);
                        deviceStop = null;
                    }

                    if (nextPosition != null)
                    {
                        // Seconds from the current to the next position, found by converting each
                        // CreationTime's ticks to seconds.
                        numberOfSecondsBetweenNext = TimeSpan.FromTicks(nextPosition.CreationTime.Ticks).TotalSeconds - TimeSpan.FromTicks(currentPosition.CreationTime.Ticks).TotalSeconds;
                        if (currentPosition.IgnitionOn)
                        {
                            // Records the fuel level at the start of the stretch once, from the
                            // first engine-running position with a CAN FuelLevel. It stays fixed
                            // until ignition off sets it back to 0.
                            if (startLevel == 0 && currentPosition.DeviceCanBus?.FuelLevel > 0 && currentPosition?.EngineRunning == true)
                                startLevel = currentPosition.DeviceCanBus.FuelLevel.Value;

                            // Distance is counted only with ignition on. Otherwise it stays 0,
                            // which also stops the area and polygon distances below for this gap.
                            // Only values above 0 and up to 25 km are added, so negative odometer
                            // steps and large jumps are left out.
                            distance = GetDistanceInKilometers(currentPosition, nextPosition);
                            if (distance > 0 && distance <= 25)
                            {
                                totalOdometer += distance;

                                // Adds only increases in CAN FuelTotal between consecutive
                                // positions and ignores decreases. When canAvaliable is true, this
                                // total is later replaced by the FuelWaste formula.
                                if (fuelLevelAvaliable && nextPosition?.DeviceCanBus?.FuelTotal > 0 && currentPosition?.DeviceCanBus?.FuelTotal > 0)
                                {
                                    if (nextPosition?.DeviceCanBus?.FuelTotal > currentPosition?.DeviceCanBus?.FuelTotal)
                                    {
                                        FuelConsumption += (nextPosition.DeviceCanBus.FuelTotal.Value - currentPosition.DeviceCanBus.FuelTotal.Value);
                                    }
                                }
                                // Slow-running distance needs both ends of the gap to be slow
                                // running.
                                if (currentPosition?.SlowRunning == true && nextPosition?.SlowRunning == true)
                                    distanceTraveledOnSlowRunning += distance;
                            }
                            // endLevel follows the latest CAN FuelLevel of an engine-running next
                            // position, so when ignition turns off it holds the level at the end
                            // of the stretch.
                            if (canAvaliable && nextPosition?.DeviceCanBus?.FuelLevel > 0 && nextPosition?.EngineRunning == true)
                                endLevel = nextPosition?.DeviceCanBus?.FuelLevel.Value ?? 0;

                            // A stop is counted when the next position has ignition off, or when
                            // it has ignition on but arrives 300 s or more later. Example: a 320 s
                            // gap with ignition on at both ends counts one stop.
                            if (!nextPosition.IgnitionOn || (nextPosition.IgnitionOn && numberOfSecondsBetweenNext >= 300))
                                numberOfStops++;
                        }
                        // The area and polygon distances always use the geographic distance. The
                        // odometer-or-geographic distance above only decides whether this gap
                        // counts at all.
                        var distanceTotal = GetDistanceInKilometers(currentPosition, nextPosition, true);

                        if (distance > 0 && distance <= 25)
                        {
                            if (lastPositionWithArea != null)
                                totalOdometerInPoint += distanceTotal;
                            else
                                totalOdometerOutPoint += distanceTotal;

                            if (lastPositionWithGeofence != null)
                                totalOdometerInPolygon += distanceTotal;
                            else
                                totalOdometerOutPolygon += distanceTotal;
                        }
                    }

                    // Only gaps above 0 and up to 300 s that start with ignition on are counted.
                    // Example: a 120 s gap with engine running and speed 0 adds 120 to totalOn and
                    // to engine time, and nothing to moving time.
                    if (numberOfSecondsBetweenNext > 0 && numberOfSecondsBetweenNext <= maxOutOfAreaTimeInSeconds && currentPosition.IgnitionOn)
                    {
                        totalOn += (int)numberOfSecondsBetweenNext;
                        if (currentPosition.EngineRunning == true)
                            TotalEngineOnInSeconds += (int)numberOfSecondsBetweenNext;
                        if (currentPosition.SlowRunning == true)
                            totalTimeOnSlowRunningInSeconds += (int)numberOfSecondsBetweenNext;
                        if (currentPosition.Speed > 0)
                            TotalOnMoving += (int)numberOfSecondsBetweenNext;
                        // Out-of-period time uses the current period. The distance added here is
                        // the raw distance computed above, which the 25 km window does not limit
                        // at this point.
                        if (Utils.IsOutsidePeriod(currentPeriod, currentPosition.LocalCreationTime))
                        {
                            totalOnOutOfAllowedPeriod += (int)numberOfSecondsBetweenNext;
                            distanceOutOfAllowedPeriod += distance;
                        }

                        // Time goes into the open area visit, or into the "outside" travel time
                        // when no visit is open.
                        if (lastPositionWithArea != null)
                        {
                            timeOdometerInPoint += (int)numberOfSecondsBetweenNext;
                            totalOnInPoint += (int)numberOfSecondsBetweenNext;
                            if (currentPosition.EngineRunning == true)
                                engineOnInPoint += (int)numberOfSecondsBetweenNext;
                            if (currentPosition.Speed > 0)
                                movingOnInPoint += (int)numberOfSecondsBetweenNext;
                        }
                        else
                        {
                            timeOdometerOutPoint += (int)numberOfSecondsBetweenNext;
                        }

                        // The same split into inside and outside time, for the geofence visit.
                        if (lastPositionWithGeofence != null)
                        {
                            timeOdometerInPolygon += (int)numberOfSecondsBetweenNext;
                            totalOnInPolygon += (int)numberOfSecondsBetweenNext;
                            if (currentPosition.EngineRunning == true)
                                engineOnInPolygon += (int)numberOfSecondsBetweenNext;
                            if (currentPosition.Speed > 0)
                                movingOnInPolygon += (int)numberOfSecondsBetweenNext;
                        }
                        else
                        {
                            timeOdometerOutPolygon += (int)numberOfSecondsBetweenNext;
                        }
                    }
                    else if (!currentPosition.IgnitionOn)
                    {
                        // Reached only for ignition-off positions whose gap was not counted above.
                        // It closes the fuel stretch. Example: start level 60 and end level 52 add
                        // 8 to FuelWaste.
                        if (startLevel > 0 && endLevel > 0)
                            FuelWaste += (startLevel - endLevel);
                        // Set back to zero so the next ignition-on stretch records its own start
                        // level.
                        startLevel = 0;
                        endLevel = 0;
                    }

                    // A macro is recorded for each position that carries one, with that position's
                    // time and coordinates.
                    if (currentPosition.Macro != null)
                    {
                        macros.Add(new DeviceMacro
                        {
                            Code = currentPosition.Macro.Code,
                            Name = currentPosition.Macro.Name,
                            DateTime = currentPosition.CreationTime,
                            DeviceId = MongoDB.Bson.ObjectId.Parse(currentPosition.ID_Device),
                            AreaName = currentPosition.PointOfInterest,
                            IsAlert = currentPosition.Macro.IsAlert,
                            Point = new PointData() { Latitude = currentPosition.Latitude, Longitude = currentPosition.Longitude },
                            GroupId = currentPosition.Macro.GroupId,
                            GroupName = currentPosition.Macro.GroupName,
                        });
                    }

                    // Removes the handled position so the next pass sees the successor at index 0.
                    // This removal is also what ends the loop through the null pass above.
                    positions.RemoveAt(0);

                    isFirst = false;
                }
            }

            // FuelWaste is treated as a percentage of the tank. Example: FuelWaste 8 with
            // FuelCapacity 200 gives 8 / 100 * 200 = 16, which replaces the FuelTotal-based value.
            if (canAvaliable)
                FuelConsumption = FuelWaste / 100d * device.FuelCapacity;

            // TotalOnPercentage gets the ignition-on seconds in totalOn. Distance over the limit
            // is hours over the limit times the average exceeding speed. Example: 1800 s at an
            // average of 90 gives 0.5 * 90 = 45.
            return new DeviceReportStatisticsData
            {
                MaxSpeed = maximumSpeedReached,
                AverageSpeed = averageSpeed,
                AverageSpeedExceeded = averageSpeedExceeted,
                NumberOfStops = numberOfStops,

                NumberOfDays = numberOfDays,
                NumberOfSpeedExceed = numberOfSpeedExceed,
                NumberOfRpmMovingExceed = numberOfRpmMovingExceed,
                NumberOfRpmStoppedExceed = numberOfRpmStoppedExceed,
                NumberOfSpeedRpmExceed = numberOfSpeedRpmExceed,
                NumberIdlingTimeAlerts = numberOfIdlingTimeAlerts,
                TotalOnPercentage = totalOn,
                TotalOnMoving = TotalOnMoving,
                TotalEngineOnInSeconds = TotalEngineOnInSeconds,
                TotalFuelConsumption = FuelConsumption,
                DistanceTraveledOnSlowRunning = distanceTraveledOnSlowRunning,
                TotalOnOutOfAllowedPeriod = totalOnOutOfAllowedPeriod,
                TotalTimeOnSlowRunningInSeconds = totalTimeOnSlowRunningInSeconds,
                TotalIdlingTimeWithToleranceInSeconds = totalIdlingTimeWithToleranceInSeconds,
                DistanceOutOfAllowedPeriod = distanceOutOfAllowedPeriod,
                TotalTimeTraveledOverMaximumSpeed = totalTimeTraveledOverMaximumSpeed,
                DistanceTraveledOverMaximumSpeed = totalTimeTraveledOverMaximumSpeed <= 0 ? 0 : ((TimeSpan.FromSeconds(totalTimeTraveledOverMaximumSpeed).TotalHours) * averageSpeedExceeted),
                TotalIdlingOnlyOverTolerance = totalIdlingOnlyOverTolerance,
                Points = points,
                Directions = directions,
                Macros = macros,
                Drivers = drivers,
                Stops = stops,
                DeviceMetricRoadsSummary = metricRoadsSummary,
                DeviceIdlenessSummary = deviceIdlenessSummary,
            };
        }

        /// <summary>
        /// The order matters. Speed events get their durations first, then time-based events are
        /// added, locations are filled in, and then the period and telemetry events are added.
        /// Because each step edits the same list, an exception leaves the changes of the earlier
        /// steps in place, and the list is returned after logging.
        /// </summary>
        public static List<DeviceEventLog> ProcessEvents(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            try
            {
                //Calcula a velocidade excedida
                events = ProcessEventsSpeed(events, device, positions);

                //Calcula a marcha lenta e o tempo de direção contínua
                events = ProcessEventsBasedOnTime(events, device, positions);

                //Preenche a localização dos eventos
                events = ProcessEventsLocation(events, device, positions);


                // Calcula o tempo em movimento fora do periodo
                events = ProcessEventsBasedOnPeriod(events, device, positions);


                // Runs last, so its fuel-drop and supply events are not part of the location or
                // period processing above.
                events = ProcessEventsBasedOnTelemetry(events, device, positions);

                return events;
            }
            catch (Exception ex)
            {
                // The error is logged and the events are still returned, so a caller always gets a
                // list back.
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return events;
            }
        }

        /// <summary>
        /// Two independent passes, one for fuel-level drops and one for refuelling. Both need CAN
        /// enabled, NFL in the device's CAN code list and a threshold set, and both look only
        /// inside runs of engine-running, non-reconstructed positions.
        /// </summary>
        private static List<DeviceEventLog> ProcessEventsBasedOnTelemetry(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            #region FUEL_LEVEL_DROP Nivel de combustível caiu mais que a quantidade indicada
            if (positions.Count > 0 && device.CanEnabled && device.CanInformationCodeList.Contains(EnumCanInformation.NFL) && device.MaxFuelLevelDrop != null)
            {
                // Reconstructed positions are left out, and the copy is sorted by time so that
                // runs follow the real order.
                var positionsClone =
                (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();

                // Working list that is used up from the front. A leading non-engine position is
                // dropped one at a time, and an engine-running run is taken and removed as a
                // whole.
                var checkPositions = positionsClone.CloneList();
                // Starts null and is kept across runs. Any comparison against null is false, so no
                // drop can fire until a level has been stored, and the first position of the first
                // run never sets it.
                int? previousFuelLevel = null;
                while (checkPositions.Count > 0)
                {
                    DeviceGpsData positionFrom = null;
                    var aux = checkPositions.TakeWhile(x => x.EngineRunning == true).ToList();
                    if (aux.Count == 0)
                    {
                        checkPositions.RemoveRange(0, 1);
                        continue;
                    }
                    positionsClone.RemoveRange(0, aux.Count);
                    foreach (var positionTo in aux)
                    {
                        if (positionFrom != null)
                        {
                            // Fires when the stored level minus this level is at least
                            // MaxFuelLevelDrop and there is no FUEL_LEVEL_DROP event from 2
                            // minutes before positionFrom up to positionTo. The event is placed at
                            // positionFrom. Example: stored 70, now 55, limit 10: the drop of 15
                            // creates an event.
                            if ((previousFuelLevel - positionTo.DeviceCanBus?.FuelLevel) >= device.MaxFuelLevelDrop && events.FirstOrDefault(x => x.Type == EnumEventLogType.FUEL_LEVEL_DROP && x.CreationTime >= positionFrom.CreationTime.AddMinutes(-2) && x.CreationTime <= positionTo.CreationTime) == null)
                            {
                                events.Add(new DeviceEventLog(EnumEventLogType.FUEL_LEVEL_DROP, device, positionFrom, 0));
                            }

                            // Keeps the last known level when a position reports none, so a gap in
                            // CAN data does not break the comparison.
                            previousFuelLevel = positionTo?.DeviceCanBus?.FuelLevel != null ? positionTo.DeviceCanBus.FuelLevel : previousFuelLevel;
                        }
                        positionFrom = positionTo;
                    }
                    checkPositions.RemoveRange(0, aux.Count);
                }
            }
            #endregion
            #region SUPPLY - Cálculo abastecimentos
            if (positions.Count > 0 && device.CanEnabled && device.CanInformationCodeList.Contains(EnumCanInformation.NFL) && device.ToleranceToConsiderFuelSupply != null)
            {
                // Starts null, so the first reading in a run is only stored, and the value is kept
                // across runs.
                int? FuelLevelSupply = null;
                var positionsClone =
               (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();

                var checkPositions = positionsClone.CloneList();
                while (checkPositions.Count > 0)
                {
                    DeviceGpsData positionFrom = null;

                    var aux = checkPositions.TakeWhile(x => x.EngineRunning == true).ToList();
                    if (aux.Count == 0)
                    {
                        checkPositions.RemoveRange(0, 1);
                        continue;
                    }
                    positionsClone.RemoveRange(0, aux.Count);
                    foreach (var positionTo in aux)
                    {
                        if (positionFrom != null)
                        {
                            // Positions without a fuel level are skipped and do not change the
                            // stored level.
                            if (positionTo.DeviceCanBus?.FuelLevel != null)
                            {
                                // A rise of at least ToleranceToConsiderFuelSupply creates a
                                // SUPPLY event at positionFrom, unless one already exists from 2
                                // minutes before positionFrom up to positionTo. Example: 30 then
                                // 75 with tolerance 20 gives one event.
                                if (((positionTo.DeviceCanBus?.FuelLevel - FuelLevelSupply) >= device.ToleranceToConsiderFuelSupply) && events.FirstOrDefault(x => x.Type == EnumEventLogType.SUPPLY && x.CreationTime >= positionFrom.CreationTime.AddMinutes(-2) && x.CreationTime <= positionTo.CreationTime) == null)
                                {
                                    events.Add(new DeviceEventLog(EnumEventLogType.SUPPLY, device, positionFrom, 0));
                                }
                                FuelLevelSupply = positionTo.DeviceCanBus?.FuelLevel != null ? positionTo.DeviceCanBus.FuelLevel : FuelLevelSupply;
                            }
                        }
                        positionFrom = positionTo;
                    }
                    checkPositions.RemoveRange(0, aux.Count);
                }
            }
            #endregion
            return events;
        }

        #region REGISTRA O MAIOR TEMPO EXCEDIDO DE OVERSPEED
        /// <summary>
        /// For each SPEED_EXCEED event in time order, finds the first later position at or below
        /// MaxSpeed and uses the whole seconds until then as the duration. For IsMaxPb devices and
        /// the listed manufacturer, the tolerance is added, and the first event that already has a
        /// duration ends the method for all remaining events.
        /// </summary>
        public static List<DeviceEventLog> ProcessEventsSpeed(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            var speedExceedList =
                (from p in new List<DeviceEventLog>(events) where p.Type == EnumEventLogType.SPEED_EXCEED orderby p.CreationTime ascending select p).ToList();

            foreach (var eventSpeedExceed in speedExceedList)
            {
                // Para a Xirgo e Max PB é necessário desconsiderar o evento de velocidade antes de calcular o tempo excedido
                if ((device.IsMaxPb || device.Manufacturer == EnumManufacturer.XIRGO.ToInt()))
                {
                    if (eventSpeedExceed.TotalTime > 0) return events;
                }

                // Relies on positions being in time order. If no later slower position exists, the
                // duration becomes 0 before any tolerance is added.
                var nextPosition = positions.FirstOrDefault(x => x.CreationTime > eventSpeedExceed.CreationTime && x.Speed <= device.MaxSpeed);
                int diffTime = nextPosition != null ? (int)Math.Floor((nextPosition.CreationTime.Subtract(eventSpeedExceed.CreationTime)).TotalSeconds) : 0;
                if (device.IsMaxPb || device.Manufacturer == EnumManufacturer.XIRGO.ToInt())
                {
                    diffTime += device.MaxSpeedTolerance;
                }

                // A duration is accepted only if it is positive, below 240 s plus the tolerance,
                // and different from the stored one. Example: tolerance 10, event at 12:00:00,
                // slower position at 12:01:30 gives 90 s, which is below 250, so the event is
                // changed.
                if (diffTime > 0 && diffTime < (240 + device.MaxSpeedTolerance) && diffTime != eventSpeedExceed.TotalTime)
                {
                    // Marks the event as changed so callers can tell which events to write back.
                    eventSpeedExceed.Update = true;
                    eventSpeedExceed.TotalTime = diffTime;
                }
            }

            return events;
        }
        #endregion

        #region Função que irá processar eventos relacionados a periodo de movimentação
        /// <summary>
        /// Every position is judged against the period of the weekday of the first position only,
        /// so a list that crosses midnight into another weekday keeps the first day's period.
        /// </summary>
        public static List<DeviceEventLog> ProcessEventsBasedOnPeriod(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            /* Calcula o tempo em movimento fora do periodo */
            if (positions.Count > 0)
            {
                Period period = device.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == positions.FirstOrDefault().LocalCreationTime.DayOfWeek);

                if (period != null)
                {
                    // Desconsiderando posições reconstruídas
                    var positionsClone =
                    (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();

                    var checkPositions = positionsClone.CloneList();

                    while (checkPositions.Count > 0)
                    {
                        DeviceGpsData firstPosition, lastPosition;
                        // Runs are consecutive positions that are both outside the period and have
                        // the engine running. Any other position ends the run.
                        var aux = checkPositions.TakeWhile(x => Utils.IsOutsidePeriod(period, x.LocalCreationTime) && x.EngineRunning == true).ToList();

                        if (aux.Count == 0)
                        {
                            checkPositions.RemoveRange(0, 1);
                            continue;
                        }

                        positionsClone.RemoveRange(0, aux.Count);

                        firstPosition = aux.First();
                        lastPosition = aux.Last();
                        // Nullable odometer change over the run. If either odometer is null, the
                        // comparison below is false and no new event is created.
                        double? deltaOdometer = lastPosition.Odometer - firstPosition.Odometer;
                        // An existing event inside the run's time span is updated with the run's
                        // duration and last location. Otherwise a new event is created only when
                        // KmToleranceOutOfHours is above 0 and the odometer change exceeds it.
                        // Example: tolerance 2 with odometer 100.0 then 103.5 gives an event.
                        DeviceEventLog deviceEvent = events.FirstOrDefault(x => x.Type == EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD && x.CreationTime >= firstPosition.CreationTime && x.CreationTime <= lastPosition.CreationTime);
                        // event de movimento fora do periodo
                        if (deviceEvent != null)
                        {
                            deviceEvent.Update = true;
                            deviceEvent.TotalTime = (int)(lastPosition.CreationTime.Subtract(firstPosition.CreationTime)).TotalSeconds;
                            deviceEvent.Location = lastPosition.Location;
                        }
                        if (deviceEvent == null && device.KmToleranceOutOfHours > 0 && (deltaOdometer > device.KmToleranceOutOfHours))
                        {
                            events.Add(new DeviceEventLog(EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD, device, lastPosition, (int)lastPosition.CreationTime.Subtract(firstPosition.CreationTime).TotalSeconds));
                        }
                        checkPositions.RemoveRange(0, aux.Count);
                    }




                    // Calcula o evento de off durante o período de trabalho
                    if (device.EnableEngineOffAlertInWorkPeriod)
                    {
                        var positionsClone2 =
                        (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();
                        if (positionsClone2.Count > 0)
                        {
                            // period.Start is compared with the current hour, so the check waits
                            // until the work period has started today.
                            if (DateTimeUtil.Now.Hour >= period.Start)
                            {
                                // An OFF_DURING_WORKING_PERIOD event is added only if no
                                // ignition-on position passes Utils.IsOutsidePeriodTime and no
                                // such event exists yet. It is placed at the last position, with
                                // period.Start as the value.
                                var ignitionOn = positionsClone2.FirstOrDefault(x => Utils.IsOutsidePeriodTime(period, x.LocalCreationTime) && x.IgnitionOn);
                                if (ignitionOn == null)
                                {
                                    var offEvent = events.FirstOrDefault(x => x.Type == EnumEventLogType.OFF_DURING_WORKING_PERIOD);
                                    if (offEvent == null)
                                        events.Add(new DeviceEventLog(EnumEventLogType.OFF_DURING_WORKING_PERIOD, device, positions.LastOrDefault(), period.Start));
                                }
                            }
                        }
                    }
                }
            }
            return events;
        }
        #endregion
        #region Função que irá processar eventos relacionados a tempo (Marcha lenta, Máx tempo de direção continua exedido)
        /// <summary>
        /// Walks runs of engine-running, non-reconstructed positions. Inside a run it builds idling
        /// stretches for IDLING_TIME events, and over the whole run it checks the limit for
        /// uninterrupted driving.
        /// </summary>
        public static List<DeviceEventLog> ProcessEventsBasedOnTime(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            if (positions.Count > 0)
            {
                var positionsClone =
                (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();

                while (positionsClone.Count > 0)
                {
                    var aux = positionsClone.TakeWhile(x => x.EngineRunning == true).ToList();
                    if (aux.Count == 0)
                    {
                        positionsClone.RemoveRange(0, 1);
                        continue;
                    }

                    positionsClone.RemoveRange(0, aux.Count);
                    // Both totals belong to one run. totalIdlingTime goes back to zero each time a
                    // stopped stretch ends.
                    double totalEngineRunning = 0;
                    double totalIdlingTime = 0;
                    DeviceGpsData positionFrom = null;
                    LatLngData lastPointLocation = null;
                    foreach (var positionTo in aux)
                    {
                        if (positionFrom != null)
                        {
                            var diffTime = (positionTo.CreationTime.Subtract(positionFrom.CreationTime).TotalSeconds);
                            totalEngineRunning += diffTime;
                            // Leaving out the run's last element makes the final pair go to the
                            // else branch, so an idling stretch that lasts to the end of the run
                            // is still checked and closed.
                            if (positionFrom.Speed == 0 && positionTo.Speed == 0 && aux.IndexOf(positionTo) != aux.Count - 1)
                            {
                                // Gaps longer than 150 s still count as engine time, but not as
                                // idling. The place where idling began is kept from the first
                                // stopped pair.
                                if (diffTime <= 150)
                                {
                                    totalIdlingTime += diffTime;
                                }
                                if (lastPointLocation == null)
                                {
                                    lastPointLocation = positionFrom.GetLatLngData();
                                }
                            }
                            else
                            {
                                // An event needs MaxIdlingTime above 0, idling of at least
                                // MaxIdlingTime minutes, and positionTo within 0.3 km of where
                                // idling began. A vehicle that drove off during a gap therefore
                                // does not count.
                                if (device.MaxIdlingTime > 0 && totalIdlingTime >= (device.MaxIdlingTime * 60) && Geo.GetDistance(lastPointLocation, positionTo.GetLatLngData(), EnumDistanceType.KILOMETERS) < 0.3)
                                {
                                    // Looks for an existing IDLING_TIME event from (120 + idle)
                                    // seconds before positionTo up to positionTo. Example: 600 s
                                    // of idling searches back 720 s.
                                    var deviceEventLog = events.FirstOrDefault(x => x.Type == EnumEventLogType.IDLING_TIME && x.CreationTime >= positionTo.CreationTime.AddSeconds((120 + totalIdlingTime) * -1) && x.CreationTime <= positionTo.CreationTime);
                                    if (deviceEventLog != null)
                                    {
                                        // Only events with a non-empty Id and a different duration
                                        // are updated, and their time moves to the end of the
                                        // idling stretch.
                                        if (deviceEventLog.Id != MongoDB.Bson.ObjectId.Empty && deviceEventLog.TotalTime != (int)totalIdlingTime)
                                        {
                                            deviceEventLog.TotalTime = (int)totalIdlingTime;
                                            deviceEventLog.Update = true;
                                            deviceEventLog.CreationTime = positionTo.CreationTime;
                                        }
                                    }
                                    else
                                    {
                                        // A new event is placed at the last stopped position, with
                                        // the idle seconds as its duration.
                                        events.Add(new DeviceEventLog(EnumEventLogType.IDLING_TIME, device, positionFrom, (int)totalIdlingTime));
                                    }
                                }
                                totalIdlingTime = 0;
                                lastPointLocation = null;
                            }
                        }
                        positionFrom = positionTo;
                    }

                    // The run's summed gaps must exceed MaxTimeInUninterruptedDriving minutes, and
                    // the run must contain some movement. No event is added if one already exists
                    // from 10 minutes before the run to 10 minutes after it.
                    if (device.MaxTimeInUninterruptedDriving > 0 && totalEngineRunning > (device.MaxTimeInUninterruptedDriving * 60) && aux.Any(x => x.Speed > 0))
                    {
                        DeviceGpsData firstPosition = aux.First();
                        DeviceGpsData lastPosition = aux.Last();

                        if (events.FirstOrDefault(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED && x.CreationTime >= firstPosition.CreationTime.AddMinutes(-10) && x.CreationTime <= lastPosition.CreationTime.AddMinutes(10)) == null)
                        {
                            events.Add(new DeviceEventLog(EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED, device, lastPosition, (int)(lastPosition.CreationTime.Subtract(firstPosition.CreationTime)).TotalSeconds));
                        }
                    }
                }

                // Após processar todos os eventos de IDLING TIME, irá ajustar o mínimo estabelecido na configurações do veículo
                foreach (var idlingEvent in events.Where(x => x.Type == EnumEventLogType.IDLING_TIME))
                {
                    if (idlingEvent.TotalTimeValue < device.MaxIdlingTime)
                        idlingEvent.TotalTime = device.MaxIdlingTime * 60;
                }
            }
            return events;
        }
        #endregion

        #region Função que irá processar eventos relacionados a localização do veículo
        /// <summary>
        /// Fills a missing Location for speed, acceleration, deceleration and curve events from the
        /// position whose ID equals the event's DeviceGpsId, and marks those events as changed.
        /// </summary>
        public static List<DeviceEventLog> ProcessEventsLocation(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            var eventsTypes = new List<EnumEventLogType> { EnumEventLogType.SPEED_EXCEED, EnumEventLogType.ACCELERATION_EXCEED, EnumEventLogType.DECELERATION_EXCEED, EnumEventLogType.CURVE_EXCEED };
            foreach (var current in events.Where(x => x.Location == null && eventsTypes.Contains(x.Type)))
            {
                if (current.Location == null)
                {
                    var lastPosition = positions.FirstOrDefault(x => x.ID == current.DeviceGpsId.ToString());
                    if (lastPosition != null)
                    {
                        current.Location = lastPosition.Location;
                        current.Update = true;
                    }
                }
            }

            return events;
        }
        #endregion
        #region Função que irá processar eventos relacionados a tempo de direção continua(Driver time)
        public static List<DeviceEventLog> ProcessEventsUninterruptedDriving(List<DeviceEventLog> events, Domain.Device device, List<DeviceGpsData> positions)
        {
            #region Evento Driver Time
            if (positions.Count > 0)
            {
                var positionsClone =
                (from p in new List<DeviceGpsData>(positions) where p.IsReconstruction != true orderby p.CreationTime ascending select p).ToList();

                while (positionsClone.Count > 0)
                {
                    var aux = positionsClone.TakeWhile(x => x.EngineRunning == true).ToList();
                    if (aux.Count == 0)
                    {
                        positionsClone.RemoveRange(0, 1);
                        continue;
                    }
                    positionsClone.RemoveRange(0, aux.Count);
                }
            }
            #endregion
            return events;
        }
        #endregion

        #region Statistics by road

        /// <summary>
        /// Splits engine-running runs into road segments of the same road type. Each consecutive
        /// pair from 0 to 10 km apart becomes one speed sample with its allowed limit. Segments go
        /// to UpdateRoadMetric, and SummaryOfRoadMetric reduces them to speed-excess intervals.
        /// After an exception, RoadsSummary stays the empty list.
        /// </summary>
        public static DeviceMetricRoadsSummary ProcessSpeedByRoad(Domain.Device device, List<DeviceGpsData> positions, List<dynamic> areas)
        {
            var speedExcessByRoad = new DeviceMetricRoadsSummary
            {
                RoadsSummary = new List<DeviceMetricRoad>(),
            };
            try
            {
                if (positions.Count == 0)
                    return speedExcessByRoad;

                // Unlike the event methods, this copy keeps reconstructed positions. It only sorts
                // by time.
                var positionsClone =
               (from p in new List<DeviceGpsData>(positions) orderby p.CreationTime ascending select p).ToList();

                // One entry for every EnumRoadType value, so UpdateRoadMetric always finds a
                // matching road type.
                var deviceMetricRoad =
                    Enum.GetValues(typeof(EnumRoadType))
                        .Cast<EnumRoadType>()
                        .Select(road => new DeviceMetricRoad
                        {
                            RoadType = road,
                            MaxSpeedConfigured = Utils.GetMaxSpeedConfigurated(device.RoadSpeedSetting, road),
                        })
                        .ToList();

                while (positionsClone.Count > 0)
                {
                    var aux = positionsClone.TakeWhile(x => x.EngineRunning == true).ToList();

                    DeviceGpsData positionFrom = null;
                    if (aux.Count == 0)
                    {
                        positionsClone.RemoveRange(0, 1);
                        continue;
                    }

                    positionsClone.RemoveRange(0, aux.Count);

                    EnumRoadType? RoadTypeMetric = null;

                    // One driver for the whole run: the first position with a DriverId that is
                    // neither empty nor the string form of an empty ObjectId.
                    var deviceGpsDataWithDriver = aux.FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.DriverId != MongoDB.Bson.ObjectId.Empty.ToString());
                    string driverValue = deviceGpsDataWithDriver?.DriverId;

                    MongoDB.Bson.ObjectId? driverId = string.IsNullOrEmpty(driverValue) ? null : MongoDB.Bson.ObjectId.Parse(driverValue);

                    var events = new List<DeviceMetricRoadEventInfo>();
                    #region Foreach
                    foreach (var currentPosition in aux)
                    {
                        // A sample needs Location on both positions, because the road type and
                        // address come from positionFrom's Location.
                        if (positionFrom?.Location != null && currentPosition?.Location != null)
                        {
                            var durationSec = (currentPosition.CreationTime.Subtract(positionFrom.CreationTime)).TotalSeconds;

                            // Calculate speed: Verificar se tem alguma área que tem o estado da velocidade diferente da que esta na configuração
                            var area = areas.Where(w => w.GetType().GetProperty("AreaMaxSpeed").GetValue(w) != null && w.GetType().GetProperty("Id").GetValue(w) == positionFrom.PointOfInterestId).FirstOrDefault();

                            var maxSpeedByPath = Utils.GetMaxSpeedByRoute(device.RoadSpeedSetting, positionFrom.Location, device.MaxSpeed);

                            var distance = GetDistanceInKilometers(positionFrom, currentPosition);
                            // Zero distance is accepted, so stationary engine-running pairs become
                            // samples too. Pairs more than 10 km apart are dropped as jumps.
                            if (distance >= 0 && distance <= 10)
                            {
                                // The segment's road type is fixed by its first accepted sample.
                                if (RoadTypeMetric == null)
                                    RoadTypeMetric = positionFrom?.Location.RoadType;

                                events.Add(new DeviceMetricRoadEventInfo
                                {
                                    MaximumSpeedReached = (int)positionFrom.Speed,
                                    MaximumSpeedAllowed = area != null ? area.GetType().GetProperty("AreaMaxSpeed").GetValue(area) : (maxSpeedByPath > 0 ? (int)maxSpeedByPath.Value : (int?)null),
                                    Location = new DeviceMetricRoadEventInfoLocation
                                    {
                                        FullAddress = positionFrom.Location.FullAddress,
                                        Longitude = positionFrom.Longitude,
                                        Latitude = positionFrom.Latitude,
                                        RoadMaxSpeed = area != null ? area.GetType().GetProperty("AreaMaxSpeed").GetValue(area) : positionFrom.Location.RoadInfo?.Speed,
                                    },
                                    CreationTime = positionFrom.CreationTime,
                                    Duration = TimeSpan.FromSeconds(durationSec),
                                    Distance = (float)distance,
                                    DriverId = driverId,
                                    LatLngData = new LatLngData { Lat = positionFrom.Latitude, Lng = positionFrom.Longitude },
                                });
                            }
                        }

                        // If the road type stays the same, the segment is extended. A change of
                        // road type, or a missing Location, flushes the segment. On the first
                        // position of a run, positionFrom is null, so an empty list is flushed,
                        // which UpdateRoadMetric ignores.
                        if (positionFrom?.Location != null && currentPosition?.Location != null)
                        {
                            var roadType = positionFrom.Location.RoadType;
                            var roadTypeTo = currentPosition.Location?.RoadType;
                            if (roadType == roadTypeTo)
                            {
                                positionFrom = currentPosition;
                                continue;
                            }
                        }

                        // Hands the finished segment over and starts a new one from the current
                        // position.
                        UpdateRoadMetric(ref deviceMetricRoad, RoadTypeMetric, events);
                        events = new List<DeviceMetricRoadEventInfo>();
                        RoadTypeMetric = null;
                        positionFrom = currentPosition;
                    }

                    // Flushes the segment still open when the run ends.
                    UpdateRoadMetric(ref deviceMetricRoad, RoadTypeMetric, events);
                    #endregion
                }
                // Replaces each road's raw samples with merged speed-excess intervals and fills in
                // that road's totals.
                speedExcessByRoad.RoadsSummary = SummaryOfRoadMetric(deviceMetricRoad, device.RoadSpeedSetting);


                return speedExcessByRoad;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return speedExcessByRoad;
            }
        }
        #endregion

        #region Function to process idling time
        /// <summary>
        /// The summary uses the period of the weekday of the first position's local date, or today
        /// when there are no positions. Example: an enabled period of 10 hours gives 10 h working
        /// time and 14 h outside it; a disabled period gives 0 h and 24 h.
        /// </summary>
        public static DeviceIdlenessSummary ProcessDeviceIdlenessSummary(Domain.Device device, List<DeviceGpsData> positions, List<DeviceEventLog> events, List<DeviceCommand> commands)
        {
            Period period = null;
            TimeSpan somatoryWorkTime = TimeSpan.FromHours(24);
            TimeSpan somatoryOutWorkTime = TimeSpan.FromHours(0);
            var firstDate = positions.Count > 0 ? positions.First().LocalCreationTime.Date : DateTimeUtil.Now.Date;
            // When no period matches the weekday, the defaults above are kept.
            period = device.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == firstDate.DayOfWeek);
            if (period != null)
            {
                if (period.Enabled)
                {
                    somatoryWorkTime = TimeSpan.FromHours(period.PeriodOfMovimentInHours);
                    somatoryOutWorkTime = TimeSpan.FromHours(24 - period.PeriodOfMovimentInHours);
                }
                else
                {
                    somatoryWorkTime = TimeSpan.FromHours(0);
                    somatoryOutWorkTime = TimeSpan.FromHours(24);
                }
            }

            // Built before the try block so that the same object, with durations and no trips, is
            // returned for an empty list or after an exception.
            var deviceIdlenessSummary = new DeviceIdlenessSummary
            {
                WorkingPeriod = new DeviceMetricIdleness
                {
                    DeviceIdlenessMetrics = new List<DeviceIdlenessTripMetric>(),
                    TotalDuration = somatoryWorkTime,
                },
                OutsideWorkingPeriod = new DeviceMetricIdleness
                {
                    DeviceIdlenessMetrics = new List<DeviceIdlenessTripMetric>(),
                    TotalDuration = somatoryOutWorkTime,
                },
                PeriodOfMovement = period,
                DeviceId = device.ID,
                Commands = commands
            };

            try
            {
                if (positions.Count == 0)
                    return deviceIdlenessSummary;

                var positionsClone = (from p in new List<DeviceGpsData>(positions) orderby p.CreationTime ascending select p).ToList();

                var checkPositions = positionsClone.CloneList();

                // First pass: runs of positions inside the period, each split into engine trips by
                // ProcessDeviceIdlenessTripe.
                while (checkPositions.Count > 0)
                {
                    var aux = checkPositions.TakeWhile(x => !Utils.IsOutsidePeriod(period, x.LocalCreationTime)).ToList();
                    if (aux.Count == 0)
                    {
                        checkPositions.RemoveRange(0, 1);
                        continue;
                    }

                    checkPositions.RemoveRange(0, aux.Count);

                    // The helper uses up the list it is given, so it gets a new sorted list and
                    // checkPositions is not changed by it.
                    deviceIdlenessSummary.WorkingPeriod.DeviceIdlenessMetrics.AddRange(ProcessDeviceIdlenessTripe(device, aux.OrderBy(x => x.CreationTime).ToList(), events));
                }

                // Second pass over a new copy: runs outside the period go to the
                // OutsideWorkingPeriod trips.
                var checkOutsideWorkTimePositions = positionsClone.CloneList();
                while (checkOutsideWorkTimePositions.Count > 0)
                {
                    var aux = checkOutsideWorkTimePositions.TakeWhile(x => Utils.IsOutsidePeriod(period, x.LocalCreationTime)).ToList();
                    if (aux.Count == 0)
                    {
                        checkOutsideWorkTimePositions.RemoveRange(0, 1);
                        continue;
                    }

                    checkOutsideWorkTimePositions.RemoveRange(0, aux.Count);

                    deviceIdlenessSummary.OutsideWorkingPeriod.DeviceIdlenessMetrics.AddRange(ProcessDeviceIdlenessTripe(device, aux.OrderBy(x => x.CreationTime).ToList(), events));
                }


                return deviceIdlenessSummary;
            }
            catch (Exception ex)
            {
                Logger.CaptureException(ex, Logger.LogLevel.ERROR, Logger.Application.ALIVE);
                return deviceIdlenessSummary;
            }
        }

        /// <summary>
        /// Uses up the given list. Each run of EngineRunningValue positions becomes one trip with
        /// start and end data, odometers, a driver, engine and idling durations, and the
        /// IDLING_TIME and MAX_DRIVING_TIME_EXCEEDED events inside its time span.
        /// </summary>
        public static List<DeviceIdlenessTripMetric> ProcessDeviceIdlenessTripe(Domain.Device device, List<DeviceGpsData> positions, List<DeviceEventLog> events)
        {
            List<DeviceIdlenessTripMetric> deviceIdlenessTripMetrics = new List<DeviceIdlenessTripMetric>();
            while (positions.Count > 0)
            {
                List<DeviceGpsData> aux = positions.TakeWhile(x => x.EngineRunningValue).ToList();
                if (aux.Count == 0)
                {
                    positions.RemoveRange(0, 1);
                    continue;
                }

                positions.RemoveRange(0, aux.Count);

                double totalEngineRunning = 0;
                double totalIdlingTime = 0;

                // The CAN odometer is used when CAN is enabled, and the linear-input odometer
                // otherwise. Start is the first reading above 0, or 0 if there is none.
                double startOdometer = (device.CanEnabled
                    ? aux.FirstOrDefault(x => x.EngineRunning == true && x.DeviceCanBus?.Odometer > 0)?.DeviceCanBus?.Odometer
                    : aux.FirstOrDefault(x => x.EngineRunning == true && x.DeviceLinearInput?.Odometer > 0)?.DeviceLinearInput?.Odometer) ?? 0;
                // End is the last reading at or above the start, so a lower glitch reading near
                // the end is skipped. Example: readings 1200.5, 1210.0, 1199.9 give an end of
                // 1210.0.
                double endOdometer = (device.CanEnabled
                    ? aux.LastOrDefault(x => x.EngineRunning == true && x.DeviceCanBus?.Odometer >= startOdometer)?.DeviceCanBus?.Odometer
                    : aux.LastOrDefault(x => x.EngineRunning == true && x.DeviceLinearInput?.Odometer >= startOdometer)?.DeviceLinearInput?.Odometer) ?? 0;

                DeviceIdlenessTripMetric deviceIdleness = new DeviceIdlenessTripMetric
                {
                    StartTime = aux.First().CreationTime,
                    EndTime = aux.Last().CreationTime,
                    StartLocation = aux.First()?.Location,
                    EndLocation = aux.Last()?.Location,
                    StartAreaName = aux.First()?.PointOfInterest,
                    EndAreaName = aux.Last()?.PointOfInterest,
                    IsInsideLastArea = !string.IsNullOrEmpty(aux.Last()?.PointOfInterest),
                    StartOdometer = startOdometer,
                    EndOdometer = endOdometer,
                    DriverId = aux.FirstOrDefault(x => Validate.IsValidObjectId(x.DriverId))?.DriverId,
                };

                DeviceGpsData positionFrom = null;
                for (int i = 0; i < aux.Count; i++)
                {
                    var positionTo = aux[i];
                    if (positionFrom != null)
                    {
                        var diffTime = (positionTo.CreationTime.Subtract(positionFrom.CreationTime).TotalSeconds);
                        // Gaps longer than 300 s are left out of both durations. The previous
                        // position still moves forward to the current one.
                        if (diffTime <= 300)
                        {
                            if (!positionFrom.EngineRunningValue)
                            {
                                positionFrom = positionTo;
                                continue;
                            }

                            totalEngineRunning += diffTime;

                            // Idling is counted from the earlier position's speed. Example: a 60 s
                            // gap from a stopped position and a 60 s gap from a moving one give
                            // 120 s engine time and 60 s idling.
                            if (positionFrom.Speed <= 0)
                                totalIdlingTime += diffTime;
                        }
                    }
                    positionFrom = positionTo;
                }

                deviceIdleness.TotalEngineOnDuration = TimeSpan.FromSeconds(totalEngineRunning);
                deviceIdleness.TotalIdlingDuration = TimeSpan.FromSeconds(totalIdlingTime);

                // Both ends of the range are inclusive, so events exactly at the trip's start or
                // end are attached.
                var tripEvents = events.Where(x => x.CreationTime <= deviceIdleness.EndTime && x.CreationTime >= deviceIdleness.StartTime).ToList();
                deviceIdleness.IdlingEvents = tripEvents.Where(x => x.Type == EnumEventLogType.IDLING_TIME).ToList();
                deviceIdleness.UninterruptedDrivingEvents = tripEvents.Where(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED).ToList();

                deviceIdlenessTripMetrics.Add(deviceIdleness);
            }
            return deviceIdlenessTripMetrics;
        }
        #endregion



        public static void UpdateRoadMetric(ref List<DeviceMetricRoad> deviceMetricRoad, EnumRoadType? roadType, List<DeviceMetricRoadEventInfo> events)
        {
            var minEvents = 3; // SRQS-1359 - Foi necessário fazer essa alteração por influencia do GPS (muitos trip distante para o mesmo trip)

            // A segment is kept only when it has a road type and more than minEvents samples, that
            // is at least 4. Shorter segments are dropped.
            if (roadType != null == true && events.Count > minEvents)
            {
                var deviceMetric = deviceMetricRoad.First(x => x.RoadType == roadType);
                // Events is created on first use, so road types that never received a segment keep
                // a null list, which the summary checks for.
                deviceMetric.Events ??= new List<DeviceMetricRoadEventInfo>();
                deviceMetric.Events.AddRange(events);
            }
        }

        /// <summary>
        /// Replaces each road's samples with merged intervals that exceed the limit, then computes
        /// the totals. Because the list is already filtered, Duration equals
        /// DurationWithSpeedExceeded and Distance equals DistanceWithSpeedExceeded. AverageSpeed
        /// leaves out zero speeds, while AverageSpeedExceeded does not.
        /// </summary>
        public static List<DeviceMetricRoad> SummaryOfRoadMetric(List<DeviceMetricRoad> deviceMetricRoad, DeviceRoadSpeedSetting setting)
        {
            foreach (var group in deviceMetricRoad)
            {

                group.Events = GetOnlySpeedExceeds(group.Events, setting);

                // Avarage Speed
                group.AverageSpeed = group.Events?.Count(x => x.MaximumSpeedReached > 0) > 0
                    ? (float)Math.Round(group.Events.Where(x => x.MaximumSpeedReached > 0)
                        .Select(x => x.MaximumSpeedReached).Average(x => x), 2)
                    : 0;

                // Maximum Speed
                group.MaximumSpeedReached = group.Events?.Count > 0 ? group.Events.Select(x => x.MaximumSpeedReached).Max(x => x) : 0;

                // Duration
                group.Duration = group.Events?.Count > 0 ? TimeSpan.FromSeconds(group.Events.Sum(x => x.Duration.TotalSeconds)) : TimeSpan.Zero;

                // Distance
                group.Distance = group.Events?.Count > 0 ? group.Events.Sum(x => x.Distance) : 0;

                // Average Speed Exceeded
                group.AverageSpeedExceeded = group.Events?.Count > 0
                    ? (float)Math.Round(group.Events.Select(x => x.MaximumSpeedReached).Average(x => x), 2)
                    : 0;

                // Duration Of Speed Exceed
                group.DurationWithSpeedExceeded = group.Events?.Count > 0 ? TimeSpan.FromSeconds(@group.Events.Sum(x => x.Duration.TotalSeconds)) : TimeSpan.Zero;

                // Distance With SpeedExceeded
                group.DistanceWithSpeedExceeded = group.Events?.Count > 0 ? @group.Events.Sum(x => x.Distance) : 0;
            }

            return deviceMetricRoad;
        }


        /// <summary>
        /// Three steps. Each sample's Distance is reset to the rounded geographic distance to the
        /// next sample. Samples are grouped while the allowed limit stays the same and samples are
        /// 80 s apart or less. Inside each group, consecutive samples flagged IsSpeedExceed are
        /// merged. Example: samples at 0, 30 and 60 s with the same limit and a fourth at 200 s
        /// form two groups.
        /// </summary>
        private static List<DeviceMetricRoadEventInfo> GetOnlySpeedExceeds(List<DeviceMetricRoadEventInfo> speeds, DeviceRoadSpeedSetting setting)
        {
            var oldList = new List<DeviceMetricRoadEventInfo>();
            var eventInfoOnRoad = new List<DeviceMetricRoadEventInfo>();
            // Returning the empty list keeps SummaryOfRoadMetric's null checks on a non-null list
            // for roads that had no segments.
            if (speeds == null)
                return oldList;

            var separatedList = new List<List<DeviceMetricRoadEventInfo>>();
            for (int i = 0; i < speeds.Count - 1; i++)
            {
                var current = speeds[i];
                var next = speeds[i + 1];
                current.Distance = (float)Math.Round(Geo.GetDistance(current.LatLngData, next.LatLngData, EnumDistanceType.KILOMETERS), 2);

                eventInfoOnRoad.Add(current);

                if (current.MaximumSpeedAllowed == next.MaximumSpeedAllowed && next.CreationTime.Subtract(current.CreationTime).TotalSeconds <= 80)
                    continue;

                separatedList.Add(eventInfoOnRoad);
                eventInfoOnRoad = new List<DeviceMetricRoadEventInfo>();
            }

            if (eventInfoOnRoad.Any())
                separatedList.Add(eventInfoOnRoad);

            foreach (var group in separatedList)
            {
                eventInfoOnRoad = new List<DeviceMetricRoadEventInfo>();
                foreach (var speed in group)
                {
                    // A sample that is not over the limit ends the open excess run, so one group
                    // can yield several merged intervals.
                    if (speed.IsSpeedExceed)
                    {
                        eventInfoOnRoad.Add(speed);
                    }
                    else if (eventInfoOnRoad.Any())
                    {
                        oldList.Add(FillDeviceMetricRoadEvent(eventInfoOnRoad));
                        eventInfoOnRoad = new List<DeviceMetricRoadEventInfo>();
                    }
                }

                if (eventInfoOnRoad.Any())
                {
                    oldList.Add(FillDeviceMetricRoadEvent(eventInfoOnRoad));
                }
            }

            // Merged intervals shorter than the road setting's Tolerance in seconds are dropped.
            // With no setting, the tolerance is 0 and all of them are kept.
            return
                oldList.Where(x => (x != null && x.Duration.TotalSeconds >= (setting?.Tolerance ?? 0))).ToList();
        }

        /// <summary>
        /// Merges a run of samples into one. Time, location and allowed limit come from the first
        /// sample, distance and duration are summed, and the driver is the first non-empty one.
        /// Example: speeds 92, 97 and 95 give a maximum of 97 and an average of 94.67.
        /// </summary>
        private static DeviceMetricRoadEventInfo FillDeviceMetricRoadEvent(List<DeviceMetricRoadEventInfo> speeds)
        {
            return new DeviceMetricRoadEventInfo
            {
                CreationTime = speeds.First().CreationTime,
                Location = speeds.First().Location,
                MaximumSpeedAllowed = speeds.First().MaximumSpeedAllowed,
                Distance = (float)Math.Round(speeds.Sum(x => x.Distance), 2),
                MaximumSpeedReached = speeds.Max(x => x.MaximumSpeedReached),
                AverageSpeedExceeded = (float)Math.Round(speeds.Average(x => x.MaximumSpeedReached), 2),
                Duration = TimeSpan.FromSeconds(speeds.Sum(x => x.Duration.TotalSeconds)),
                DriverId = speeds.FirstOrDefault(x => x.DriverId != null && x.DriverId != MongoDB.Bson.ObjectId.Empty)?.DriverId
            };
        }

        /// <summary>
        /// Returns 0 if either position is null. Otherwise it returns the odometer difference,
        /// unless forceValue is set or either odometer is missing or zero, in which case it returns
        /// the geographic distance in kilometres. The odometer difference can be negative. Example:
        /// 1500.2 then 1501.0 gives about 0.8.
        /// </summary>
        private static double GetDistanceInKilometers(DeviceGpsData currentPosition, DeviceGpsData nextPosition, bool forceValue = false)
        {
            double distance = 0;
            if (nextPosition == null || currentPosition == null)
                return distance;

            //backward compatibility
            double currentPositionOdometer = currentPosition?.Odometer ?? 0;
            double nextPositionOdometer = nextPosition?.Odometer ?? 0;

            if (forceValue || currentPositionOdometer == 0 || nextPositionOdometer == 0)
                distance = Geo.GetDistance(currentPosition.GetLatLngData(), nextPosition.GetLatLngData(), EnumDistanceType.KILOMETERS);
            else
                distance = (double)(nextPosition.Odometer - currentPosition.Odometer);

            return distance;
        }
    }
}
