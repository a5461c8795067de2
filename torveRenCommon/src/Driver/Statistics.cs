/*
 * Builds one driver report from a driver's GPS positions, device event logs and road speed
 * summaries. It first counts event types and sorts speeding events into bands by how far they
 * exceed a limit. It then walks a time-ordered list of positions from oldest to newest, pairing
 * each one with the next newer position. From each pair it adds up distance, ignition time, stops,
 * time and distance outside allowed hours, stays inside points of interest and geofences,
 * direction samples and continuous driving spans. All state is held in local variables of the
 * single static method, and the totals are returned in a DriverReportStatisticsData.
 */
using _torveRen.Common.Abstractions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using Convert = _torveRen.Common.Utilities.Convert;

namespace _torveRen.Common.Driver;

public class Statistics
{
    #region Methods
    /// <summary>
    /// Returns the statistics for the given inputs and does not write back to any of its arguments.
    /// The devices list resolves limits, allowed movement periods and RPM support for each position
    /// or event. The user's notification settings decide how short a speeding event can be before
    /// it is ignored.
    /// </summary>
    public static DriverReportStatisticsData Get(Domain.Driver driver, IList<Domain.Device> devices, List<DeviceGpsData> positions, List<DeviceEventLog> events, User user, List<DeviceMetricRoadsSummaryData> roadSummaryData)
    {
        // lstPosition feeds the position walk further down and is emptied one element at a time.
        // positions is used again only to average the speed of speeding positions.
        var lstPosition = Convert.CloneList<DeviceGpsData>(positions);
        var averageSpeed = 0.0;
        var maximumSpeed = 0.0;
        var distanceOutOfAllowedPeriod = 0.0;
        var totalOnMoving = 0;
        var days = 0.0;
        var totalInDay = 0;
        var totalOnMovingInDay = 0;
        var totalOnOutOfAllowedPeriod = 0;
        var totalTimeTraveledOverMaximumSpeed = 0;
        var dateTime = DateTime.MinValue;
        Domain.Device? lastDevice = null;
        var computeDistance = 0.0;
        var distanceTraveledOverMaximumSpeed = 0.0;
        var numberOfSpeedExceed0Percent = 0;
        var numberOfSpeedExceed10Percent = 0;
        var numberOfSpeedExceed20Percent = 0;
        var numberOfSpeedExceed50Percent = 0;
        var numberOfStopsInTrip = 0;
        var numberOfMovingOutsideAllowedPeriod = 0;
        var numberOfAccelerationExceed = 0;
        var numberOfCurveExceed = 0;
        var numberOfDecelerationExceed = 0;
        var numberOfAccelerationExceedDangerous = 0;
        var numberOfCurveExceedDangerous = 0;
        var numberOfDecelerationExceedDangerous = 0;
        var numberOfIdlingTimeExceed = 0;
        var numberOfUninterruptedDrivingExceeded = 0;
        var numberOfRpmMovingExceed = 0;
        var numberOfRpmStoppedExceed = 0;
        var numberOfSpeedRpmExceed = 0;
        var numberOfSpeedExceed10PercentInRoad = 0;
        var numberOfSpeedExceed20PercentInRoad = 0;
        var numberOfSpeedExceed50PercentInRoad = 0;
        var percentExceed = 0.0;
        var percentExceedInRoad = 0.0;
        var travelTimeOutTrip = 0;
        var travelTimeInTripOutPoi = 0;
        var distanceInTripOutPoi = 0.0;
        var distanceOutTripOutPoi = 0.0;
        DeviceGpsData? geoFenceExit = null;
        DateTime? mealStartTime = null;
        var points = new List<DevicePointMetric>();
        var directions = new List<DeviceDirection>();

        // Event counters stay at zero when there are no events. The filter that removes
        // reconstructed positions below also runs only in this case.
        if (events.Any())
        {
            numberOfIdlingTimeExceed = events.Where(x => x.Type == EnumEventLogType.IDLING_TIME)?.Count() ?? 0;
            // IsCriticalValue splits each acceleration, deceleration and curve event type into a
            // normal count and a dangerous count, so no event is counted twice.
            numberOfDecelerationExceed = events.Where(x => x.Type == EnumEventLogType.DECELERATION_EXCEED && x.IsCriticalValue == false)?.Count() ?? 0;
            numberOfCurveExceed = events.Where(x => x.Type == EnumEventLogType.CURVE_EXCEED && x.IsCriticalValue == false)?.Count() ?? 0;
            numberOfAccelerationExceed = events.Where(x => x.Type == EnumEventLogType.ACCELERATION_EXCEED && x.IsCriticalValue == false)?.Count() ?? 0;
            numberOfDecelerationExceedDangerous = events.Where(x => x.Type == EnumEventLogType.DECELERATION_EXCEED && x.IsCriticalValue)?.Count() ?? 0;
            numberOfCurveExceedDangerous = events.Where(x => x.Type == EnumEventLogType.CURVE_EXCEED && x.IsCriticalValue)?.Count() ?? 0;
            numberOfAccelerationExceedDangerous = events.Where(x => x.Type == EnumEventLogType.ACCELERATION_EXCEED && x.IsCriticalValue)?.Count() ?? 0;
            numberOfRpmMovingExceed = events.Where(x => x.Type == EnumEventLogType.RPM_MOVING_EXCEED)?.Count() ?? 0;
            numberOfRpmStoppedExceed = events.Where(x => x.Type == EnumEventLogType.RPM_STOPPED_EXCEED)?.Count() ?? 0;
            numberOfSpeedRpmExceed = events.Where(x => x.Type == EnumEventLogType.SPEED_RPM_EXCEED)?.Count() ?? 0;
            numberOfMovingOutsideAllowedPeriod = events.Where(x => x.Type == EnumEventLogType.MOVING_OUTSIDE_ALLOWED_PERIOD)?.Count() ?? 0;
            numberOfUninterruptedDrivingExceeded = events.Where(x => x.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED)?.Count() ?? 0;
            var speedExceeds = events.Where(x => x.Type == EnumEventLogType.SPEED_EXCEED)?.OrderBy(x => x.CreationTime).ToList() ?? new List<DeviceEventLog>();

            if (speedExceeds.Any())
            {
                // The total speeding time is summed before short events are removed. For example,
                // with a 5-second threshold and events lasting 3 s and 10 s, the total is 13 s,
                // but only the 10 s event reaches the percentage bands.
                totalTimeTraveledOverMaximumSpeed = speedExceeds.Sum(x => x.TotalTimeValue);

                if (user.NotificationSetting is { SecondsToConsiderSpeedExceeded: > 0 })
                    speedExceeds.RemoveAll(x => x.TotalTimeValue < user.NotificationSetting?.SecondsToConsiderSpeedExceeded);
            }

            // Reconstructed positions are dropped here, so they do not affect the
            // speeding-position average used for distance over the limit.
            positions = positions.Where(x => x.IsReconstruction.GetValueOrDefault() == false).ToList();

            foreach (var item in speedExceeds)
            {
                var device = devices.FirstOrDefault(x => x.ID == item.DeviceId);

                // An event whose device is not in the list cannot be compared with a limit, so it
                // falls into the 0 percent band.
                if (device == null)
                {
                    numberOfSpeedExceed0Percent += 1;
                    continue;
                }

                // The excess is measured against the device's own MaxSpeed. Any result below 10,
                // including negative values, goes to the 0 percent band. Every event therefore
                // lands in exactly one band.
                percentExceed = (item.Speed - device.MaxSpeed) / device.MaxSpeed * 100;

                if (percentExceed >= 10 && percentExceed < 20)
                    numberOfSpeedExceed10Percent += 1;
                else if (percentExceed >= 20 && percentExceed < 50)
                    numberOfSpeedExceed20Percent += 1;
                else if (percentExceed >= 50)
                    numberOfSpeedExceed50Percent += 1;
                else
                    numberOfSpeedExceed0Percent += 1;
            }
        }

        // Road events are scored against the road's own limit instead of the device limit. Unlike
        // device events, a road event that exceeds its limit by less than 10 percent is not
        // counted in any band.
        foreach (var summaryData in roadSummaryData)
        {
            foreach (var roadInfo in summaryData.RoadsSummary)
            {
                foreach (var roadEventInfo in roadInfo.Events)
                {
                    // The difference is cast to double before dividing. For example, a peak of 99
                    // on a road allowing 90 gives 9 / 90 * 100 = 10, which is the 10 percent band.
                    // MaximumSpeedAllowed must have a value, because .Value is read directly.
                    percentExceedInRoad = (double)(roadEventInfo.MaximumSpeedReached - roadEventInfo.MaximumSpeedAllowed!.Value) / roadEventInfo.MaximumSpeedAllowed!.Value * 100;

                    if (percentExceedInRoad >= 10 && percentExceedInRoad < 20)
                        numberOfSpeedExceed10PercentInRoad += 1;
                    else if (percentExceedInRoad >= 20 && percentExceedInRoad < 50)
                        numberOfSpeedExceed20PercentInRoad += 1;
                    else if (percentExceedInRoad >= 50)
                        numberOfSpeedExceed50PercentInRoad += 1;
                }
            }
        }

        // These four accumulators cover geofence stays and are reset each time a geofence stay is
        // closed. The InTripOutPoi and OutTrip variables declared earlier do the same job for
        // points of interest.
        var distanceTripInOutPoi = 0.0;
        var distanceTripOutOutPoi = 0.0;
        var travelTimeTripInOutPoi = 0;
        var travelTimeTripOutOutPoi = 0;
        Period? periodOfMovement;
        double sum;
        bool mealTime;
        bool isMoving;

        var meals = new List<DriverTime>();
        var deliveries = new List<DriverTime>();
        var directionsTime = new List<DriverTime>();

        if (lstPosition.Count > 0)
        {
            // Sorting by CreationTime into a new list makes index 0 the oldest position and index
            // 1 the next one in time. Every pairwise calculation below depends on this order.
            lstPosition = lstPosition.OrderBy(x => x.CreationTime).ToList();

            // lastIndex keeps the original count, so the check "lastIndex == lstPosition.Count" is
            // true only on the first pass, before anything has been removed.
            var lastIndex = lstPosition.Count;
            var speedPositions = lstPosition.Where(x => x.Speed > 0 && x.IgnitionOn == true).ToList();
            averageSpeed = speedPositions.Any() ? speedPositions.Average(x => x.Speed) : 0;
            // Readings above 210 are left out of the maximum speed.
            maximumSpeed = lstPosition.Where(x => x.Speed <= 210).Max(x => x.Speed);
            var speedExceedPositions = positions.Where(x => x.SpeedExceed == true && x.IgnitionOn == true).ToList();
            distanceTraveledOverMaximumSpeed = speedExceedPositions.Any() ? speedExceedPositions.Average(x => x.Speed) : 0;
            var lastPosition = lstPosition[lstPosition.Count - 1];
            var firstPosition = lstPosition[0];
            // Days are rounded up. A first position on day 1 at 08:00 and a last one on day 3 at
            // 10:00 span about 2.08 days, which gives 3. A single position gives 0.
            days = Math.Ceiling(lastPosition.CreationTime.Subtract(firstPosition.CreationTime).TotalDays);
            // wayIn holds the newest position. It supplies the end time for any stay or driving
            // span that is still open when the list runs out.
            var wayIn = (DeviceGpsData?)lstPosition.Last().Clone();
            DeviceGpsData? pointOut = null;

            // The loop ends only through the breaks below. Each pass removes the front position,
            // and once the list is empty FirstOrDefault returns null.
            while (lstPosition.Count >= 0)
            {
                var currentPosition = lstPosition.FirstOrDefault();
                // Despite its name, lastPos is the next newer position, or null when the current
                // one is the last.
                var lastPos = lstPosition.Count > 1 ? lstPosition[1] : null;

                // An open point-of-interest stay is closed as soon as the current position is
                // outside it, inside a different one, or when there are no positions left. This
                // check runs before the opening check further down, so a position that moves
                // straight into another point closes the old stay and opens the new one in the
                // same pass.
                if (pointOut != null && (currentPosition?.DevicePointOfInterest == null || currentPosition.DevicePointOfInterest.NotIn == true || currentPosition.DevicePointOfInterest.Id != pointOut.DevicePointOfInterest.Id))
                {
                    // The exit time comes from local time and is converted to UTC for TimeOut.
                    // TotalIn is the difference between the two local times, in seconds.
                    var timeEnding = currentPosition?.LocalCreationTime ?? wayIn.LocalCreationTime;

                    points.Add(new DevicePointMetric
                    {
                        IsPolygon = false,
                        PointCode = pointOut.DevicePointOfInterest.Code,
                        PointName = pointOut.DevicePointOfInterest.Name,
                        PointDescription = pointOut.DevicePointOfInterest.Description,
                        Point = pointOut.DevicePointOfInterest.Point,
                        AreaTypeId = !string.IsNullOrEmpty(pointOut.DevicePointOfInterest?.AreaTypeId) ? ObjectId.Parse(pointOut.DevicePointOfInterest.AreaTypeId) : ObjectId.Empty,
                        PointId = !string.IsNullOrEmpty(pointOut.DevicePointOfInterest?.Id) ? ObjectId.Parse(pointOut.DevicePointOfInterest.Id) : ObjectId.Empty,
                        TimeIn = pointOut.CreationTime,
                        TimeOut = timeEnding.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                        TotalIn = timeEnding.Subtract(pointOut.LocalCreationTime).TotalSeconds,
                        DriverId = driver.ID,
                        DistanceIn = distanceInTripOutPoi,
                        DistanceOut = distanceOutTripOutPoi,
                        TravelTimeIn = travelTimeInTripOutPoi,
                        TravelTimeOut = travelTimeOutTrip,
                        DeviceId = ObjectId.Parse(pointOut.ID_Device)
                    });

                    // Resetting the counters here means each stay record only covers distance and
                    // time gathered since the previous stay ended.
                    pointOut = null;
                    distanceInTripOutPoi = 0;
                    distanceOutTripOutPoi = 0;
                    travelTimeInTripOutPoi = 0;
                    travelTimeOutTrip = 0;
                }

                // Geofence stays follow the same pattern as point-of-interest stays, but they are
                // matched only by geofence Id. Their recorded Point is the coordinate of the
                // position where the stay began.
                if (geoFenceExit != null && (currentPosition?.DeviceGeoFence == null || currentPosition.DeviceGeoFence.Id != geoFenceExit.DeviceGeoFence.Id))
                {
                    var timeEnding = currentPosition?.LocalCreationTime ?? wayIn.LocalCreationTime;

                    points.Add(new DevicePointMetric
                    {
                        IsPolygon = true,
                        PointCode = geoFenceExit.DeviceGeoFence.Code,
                        PointName = geoFenceExit.DeviceGeoFence.Name,
                        PointDescription = geoFenceExit.DeviceGeoFence.Description,
                        Point = new PointData
                        {
                            Latitude = geoFenceExit.Latitude,
                            Longitude = geoFenceExit.Longitude
                        },
                        AreaTypeId = !string.IsNullOrEmpty(geoFenceExit.DeviceGeoFence?.AreaTypeId) ? ObjectId.Parse(geoFenceExit.DeviceGeoFence.AreaTypeId) : ObjectId.Empty,
                        PointId = !string.IsNullOrEmpty(geoFenceExit.DeviceGeoFence?.Id) ? ObjectId.Parse(geoFenceExit.DeviceGeoFence.Id) : ObjectId.Empty,
                        TimeIn = geoFenceExit.CreationTime,
                        TimeOut = timeEnding.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                        TotalIn = timeEnding.Subtract(geoFenceExit.LocalCreationTime).TotalSeconds,
                        DriverId = driver.ID,
                        DistanceIn = distanceTripOutOutPoi,
                        DistanceOut = distanceTripInOutPoi,
                        TravelTimeIn = travelTimeTripOutOutPoi,
                        TravelTimeOut = travelTimeTripInOutPoi,
                        DeviceId = ObjectId.Parse(geoFenceExit.ID_Device)
                    });

                    geoFenceExit = null;
                    distanceTripOutOutPoi = 0;
                    distanceTripInOutPoi = 0;
                    travelTimeTripOutOutPoi = 0;
                    travelTimeTripInOutPoi = 0;
                }

                if (currentPosition == null)
                {
                    // When the list is exhausted, any driving span still open is closed at the
                    // newest position's time before the loop exits.
                    if (mealStartTime == null)
                        break;

                    directionsTime.Add(new DriverTime
                    {
                        Start = mealStartTime.Value,
                        End = wayIn.CreationTime,
                        DeviceId = wayIn.ID_Device
                    });

                    break;
                }

                // A stay opens only when the position is inside a point of interest flagged with
                // NotIn false and no stay is open yet.
                if (currentPosition.DevicePointOfInterest is { NotIn: false } && pointOut == null)
                {
                    pointOut = (DeviceGpsData?)currentPosition.Clone();

                    // If the very first position is already inside the point, the entry time is
                    // moved back to local midnight of that day, so the stay counts from the start
                    // of the day.
                    if (lastIndex == lstPosition.Count)
                    {
                        var newCreationTime = pointOut.LocalCreationTime.Date;
                        pointOut.CreationTime = newCreationTime.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                    }
                }

                if (currentPosition.DeviceGeoFence != null && geoFenceExit == null)
                {
                    geoFenceExit = (DeviceGpsData?)currentPosition.Clone();

                    if (lastIndex == lstPosition.Count)
                    {
                        var newCreationTime = geoFenceExit.LocalCreationTime.Date;
                        geoFenceExit.CreationTime = newCreationTime.ToUtc(EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME);
                    }
                }

                // A position whose device is not found gets an empty Device, so the property reads
                // below still work, just with default values.
                var device = devices.FirstOrDefault(x => x.ID_String == currentPosition.ID_Device) ?? new Domain.Device();

                // The allowed movement period is chosen by the day of week of CreationTime, not
                // LocalCreationTime.
                if (device.PeriodOfMovement != null && device.PeriodOfMovement.Count > 0)
                    periodOfMovement = device.PeriodOfMovement.FirstOrDefault(x => x.DayOfWeek == currentPosition.CreationTime.DayOfWeek);
                else
                    periodOfMovement = null;

                sum = 0;
                var distance1 = 0.0;

                // mealTime is true when the vehicle is stopped with the engine running and the
                // next position has ignition on. It only affects the IsMoving flag of direction
                // samples.
                mealTime = currentPosition.Speed <= 0 && currentPosition.EngineRunning.GetValueOrDefault() && (lastPos?.IgnitionOn ?? false);
                isMoving = false;
                var isIgnitionOn = false;

                if (currentPosition.IgnitionOn)
                {
                    // Removing the seconds component groups positions by minute. Sub-second ticks
                    // are kept, and a new direction sample is added only when no existing sample
                    // has exactly this time.
                    var directionTime = currentPosition.CreationTime.AddSeconds(-currentPosition.CreationTime.Second);
                    // A position counts as moving if either it or the next position has a speed
                    // above zero.
                    isMoving = currentPosition.Speed > 0 || (lastPos?.Speed ?? 0) > 0;
                    isIgnitionOn = isMoving || currentPosition.EngineRunning.GetValueOrDefault();

                    if (directions.All(x => directionTime != x.CreationTime))
                    {
                        directions.Add(new DeviceDirection
                        {
                            Point = new PointData()
                            {
                                Latitude = currentPosition.Latitude,
                                Longitude = currentPosition.Longitude,
                                Id = currentPosition.ID
                            },
                            CreationTime = directionTime,
                            IsMoving = !mealTime,
                            DeviceId = currentPosition.ID_Device

                        });
                    }
                }

                // Distance and elapsed time are measured only between consecutive positions from
                // the same device. sum is the number of seconds until the next position.
                if (lastPos != null && currentPosition.ID_Device == lastPos.ID_Device)
                {
                    sum = TimeSpan.FromTicks(lastPos.CreationTime.Ticks).TotalSeconds - TimeSpan.FromTicks(currentPosition.CreationTime.Ticks).TotalSeconds;

                    //Distancia
                    if (currentPosition.IgnitionOn && sum < 600)
                    {
                        if (currentPosition.Odometer.GetValueOrDefault() == 0 || lastPos.Odometer.GetValueOrDefault() == 0)
                            distance1 = Geo.GetDistance(currentPosition.GetLatLngData(), lastPos.GetLatLngData(), EnumDistanceType.KILOMETERS);
                        else
                            distance1 = lastPos.Odometer.Value - currentPosition.Odometer.Value;

                        // Steps of zero, negative or over 25 are discarded. For example, odometer
                        // readings of 1000.0 and 1003.5 add 3.5, but a jump of 30 adds nothing.
                        if (distance1 > 0 && distance1 <= 25)
                        {
                            computeDistance += distance1;
                            if (pointOut != null)
                                distanceInTripOutPoi += distance1;
                            else
                                distanceOutTripOutPoi += distance1;

                            if (geoFenceExit != null)
                                distanceTripOutOutPoi += distance1;
                            else
                                distanceTripInOutPoi += distance1;
                        }
                    }

                    // && binds tighter than ||. A stop is counted when the ignition goes from on
                    // to off, or when it stays on across a gap of at least 300 s.
                    if (currentPosition.IgnitionOn && !lastPos.IgnitionOn || currentPosition.IgnitionOn && lastPos.IgnitionOn && sum >= 300)
                        numberOfStopsInTrip += 1;
                }

                // Only gaps from 1 to 300 s with ignition on add to the time totals. A 120 s gap
                // adds 120, while a 400 s gap adds nothing.
                if (sum > 0 && sum <= 300 && currentPosition.IgnitionOn)
                {
                    totalInDay += (int)sum;

                    // Devices with RpmEnabled count engine time when RPM is above 100. Otherwise,
                    // including an RPM-enabled device at 100 or below, EngineRunning decides.
                    if (device.RpmEnabled && currentPosition.Rpm > 100)
                        totalOnMovingInDay += (int)sum;
                    else if (currentPosition.EngineRunning == true)
                        totalOnMovingInDay += (int)sum;

                    if (isMoving)
                        totalOnMoving += (int)sum;

                    if (periodOfMovement != null)
                    {
                        var outOfAllowedPeriod = false;

                        if (!periodOfMovement.Enabled)
                            outOfAllowedPeriod = true;
                        else
                        {
                            // Whole hours are compared. With Start 8 and End 18, hour 7 is
                            // outside, hour 18 is inside and hour 19 is outside. InvertHour then
                            // flips the result, and a disabled period makes every hour outside.
                            outOfAllowedPeriod = (periodOfMovement.Start <= currentPosition.CreationTime.Hour && periodOfMovement.End < currentPosition.CreationTime.Hour) || periodOfMovement.Start > currentPosition.CreationTime.Hour;

                            outOfAllowedPeriod = periodOfMovement.InvertHour == true ? !outOfAllowedPeriod : outOfAllowedPeriod;
                        }

                        if (outOfAllowedPeriod)
                        {
                            totalOnOutOfAllowedPeriod += (int)sum;
                            distanceOutOfAllowedPeriod += distance1;
                            // A new violation is counted only when the device or the calendar date
                            // differs from the previous out-of-period position. Consecutive
                            // out-of-period positions from one device on one day count once.
                            var condition = lastDevice != null && lastDevice.ID_String == device?.ID_String && currentPosition.CreationTime.Date == dateTime;

                            if (!condition)
                                numberOfMovingOutsideAllowedPeriod += 1;

                            lastDevice = device;
                            dateTime = currentPosition.CreationTime.Date;
                        }
                    }

                    // Time is split by whether a point-of-interest stay, and separately a geofence
                    // stay, is currently open. These totals are stored on the records when each
                    // stay closes.
                    if (pointOut != null)
                        travelTimeInTripOutPoi += (int)sum;
                    else
                        travelTimeOutTrip += (int)sum;

                    if (geoFenceExit != null)
                        travelTimeTripOutOutPoi += (int)sum;
                    else
                        travelTimeTripInOutPoi += (int)sum;
                }

                // A next position within 10 minutes, or no next position at all, continues span
                // tracking. A longer gap closes any open span at the current position.
                if ((lastPos?.CreationTime.Subtract(currentPosition.CreationTime).TotalMinutes ?? 0) <= 10)
                {
                    // A driving span opens at a position with ignition or engine on and speed
                    // above zero. It closes at the first position that is stopped, has ignition
                    // off, or is the last one.
                    if (mealStartTime == null & isIgnitionOn && currentPosition.Speed > 0)
                    {
                        mealStartTime = currentPosition.CreationTime;
                    }
                    else if (mealStartTime != null && (!isIgnitionOn || currentPosition.Speed == 0 || lastPos == null))
                    {
                        directionsTime.Add(new DriverTime
                        {
                            Start = mealStartTime.Value,
                            End = currentPosition.CreationTime,
                            DeviceId = currentPosition.ID_Device
                        });

                        mealStartTime = null;
                    }
                }
                else
                {
                    if (mealStartTime != null)
                    {
                        directionsTime.Add(new DriverTime
                        {
                            Start = mealStartTime.Value,
                            End = currentPosition.CreationTime,
                            DeviceId = currentPosition.ID_Device
                        });
                    }

                    mealStartTime = null;
                }

                // Removing the front element is what moves the loop forward and eventually empties
                // the list.
                lstPosition.RemoveAt(0);
            }
        }

        // Driving spans shorter than 2 minutes, or with a negative Total, are discarded.
        directionsTime.RemoveAll(x => x.Total.TotalMinutes < 2 || x.Total < TimeSpan.Zero);

        // meals and deliveries are returned as the empty lists created above. TotalOnPercentage
        // receives the ignition-on seconds from totalInDay.
        return new DriverReportStatisticsData
        {
            AverageSpeed = averageSpeed,
            Distance = computeDistance,
            TotalOnPercentage = totalInDay,
            NumberOfStops = numberOfStopsInTrip,
            MaxSpeed = maximumSpeed,
            NumberOfDays = days,
            TotalOnMoving = totalOnMoving,
            DistanceOutOfAllowedPeriod = distanceOutOfAllowedPeriod,
            TotalOnOutOfAllowedPeriod = totalOnOutOfAllowedPeriod,
            NumberOfSpeedExceed = numberOfSpeedExceed0Percent + numberOfSpeedExceed10Percent + numberOfSpeedExceed20Percent + numberOfSpeedExceed50Percent,
            NumberOfSpeedExceed0Percent = numberOfSpeedExceed0Percent,
            NumberOfSpeedExceed10Percent = numberOfSpeedExceed10Percent,
            NumberOfSpeedExceed20Percent = numberOfSpeedExceed20Percent,
            NumberOfSpeedExceed50Percent = numberOfSpeedExceed50Percent,
            NumberOfSpeedRoadExceed10Percent = numberOfSpeedExceed10PercentInRoad,
            NumberOfSpeedRoadExceed20Percent = numberOfSpeedExceed20PercentInRoad,
            NumberOfSpeedRoadExceed50Percent = numberOfSpeedExceed50PercentInRoad,
            NumberOfSpeedRoadExceed = numberOfSpeedExceed10PercentInRoad + numberOfSpeedExceed20PercentInRoad + numberOfSpeedExceed50PercentInRoad,
            NumberOfRpmMovingExceed = numberOfRpmMovingExceed,
            NumberOfRpmStoppedExceed = numberOfRpmStoppedExceed,
            NumberOfSpeedRpmExceed = numberOfSpeedRpmExceed,
            NumberOfMovingOutsideAllowedPeriod = numberOfMovingOutsideAllowedPeriod,
            NumberOfAccelerationExceed = numberOfAccelerationExceed,
            NumberOfCurveExceed = numberOfCurveExceed,
            NumberOfDecelerationExceed = numberOfDecelerationExceed,
            NumberOfAccelerationExceedDangerous = numberOfAccelerationExceedDangerous,
            NumberOfCurveExceedDangerous = numberOfCurveExceedDangerous,
            NumberOfDecelerationExceedDangerous = numberOfDecelerationExceedDangerous,
            NumberOfIdlingTimeExceed = numberOfIdlingTimeExceed,
            NumberOfUninterruptedDrivingExceeded = numberOfUninterruptedDrivingExceeded,
            Points = points,
            Directions = directions,
            TotalEngineOnInSeconds = totalOnMovingInDay,
            DriverMeals = meals,
            DriverDirections = directionsTime.OrderBy(x => x.Start).ToList(),
            DriverDelivery = deliveries,
            TotalTimeTraveledOverMaximumSpeed = totalTimeTraveledOverMaximumSpeed,
            DistanceTraveledOverMaximumSpeed = TimeSpan.FromSeconds(totalTimeTraveledOverMaximumSpeed).TotalHours * distanceTraveledOverMaximumSpeed
        };
    }
    #endregion
}
