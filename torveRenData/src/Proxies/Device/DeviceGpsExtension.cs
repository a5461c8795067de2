/*
 * Turns time-stamped device readings into report data: cleaned speed series, connection-loss
 * flags, hourmeter sessions, per-period statistics, trips, yearly odometer summaries, utilization
 * trips and sensor-on intervals. Most methods sort a copy of their input by time. They then either
 * walk it index by index, comparing each reading with its neighbour, or repeatedly cut a leading
 * run off a working list with TakeWhile and RemoveRange. The methods share no state except the
 * out-of-area constant, but some steps modify the reading objects they work on, such as zeroing
 * speeds or moving a first trip reading's CreationTime. A few steps query proxies for geofences,
 * points of interest or odometer readings.
 */
using _torveRen.Common.Abstractions;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using Domain = _torveRen.Common.Domain;
using MongoDB.Bson;
using _torveRen.Common.Utilities;
using _torveRen.Common.Device;
using _torveRen.Common.Enumerator;
using Convert = _torveRen.Common.Utilities.Convert;

namespace _torveRen.Data.Proxies.Device;

/// <summary>
/// Static extension methods over device reading lists; no state is kept between calls.
/// </summary>
public static class DeviceGpsExtension
{
    /// <summary>
    /// Gap length, in minutes, above which two ignition-on readings count as separated by a lost
    /// connection. The two Materialize overloads that return readings use it; the hourmeter
    /// overload uses its own 300-second limit.
    /// </summary>
    private const int TimeInMinutesDeviceIsOutOfArea = 5;

    /// <summary>
    /// Prepares a speed/RPM series in three steps. It collapses runs of ignition-off readings and
    /// forces speed to zero while ignition is off. It then inserts zero-speed points so a chart
    /// drops to zero across connection gaps and rises from zero when the engine starts moving.
    /// Added points carry only device id, time, ignition and speed. The result is ascending by
    /// CreationTime unless sortByAsc is false.
    /// </summary>
    public static List<DeviceReportSpeedRpmData> Materialize(this IEnumerable<DeviceReportSpeedRpmData> list, bool sortByAsc = true)
    {
        // Newest first, so in the first loop next is the older neighbour of item.
        var orderList = list
            .OrderByDescending(x => x.CreationTime)
            .ToList();

        var ignitionList = new List<DeviceReportSpeedRpmData>();
        var connList = new List<DeviceReportSpeedRpmData>();

        for (var i = 0; i < orderList.Count(); i++)
        {
            var item = orderList[i];
            var next = (i + 1 < orderList.Count) ? orderList[i + 1] : null;
            // An off reading is dropped when its older neighbour is also off, so each run of off
            // readings keeps only its oldest member. Example: off readings at 10:00, 10:01 and
            // 10:02 become just 10:00. The oldest reading overall has no next and is kept by this
            // test.
            if (next != null && item.Ignition != EnumEventType.ON.ToInt() && next.Ignition != EnumEventType.ON.ToInt())
            {
                ignitionList.Add(item);
            }

            // Runs for every reading, including ones queued for removal; any ignition value other
            // than ON counts as off.
            orderList[i].Speed = (orderList[i].Ignition != EnumEventType.ON.ToInt()) ? 0 : orderList[i].Speed;
        }

        // Removal waits until after the scan so the indexes used inside the loop stay valid.
        foreach (var ignition in ignitionList)
        {
            orderList.Remove(ignition);
        }
        // Oldest first from here on, so each gap below is measured forward from item to next.
        orderList = orderList.OrderBy(x => x.CreationTime).ToList();

        for (var i = 0; i < orderList.Count(); i++)
        {
            var item = orderList[i];
            var next = (i + 1 < orderList.Count) ? orderList[i + 1] : null;
            if (next != null)
            {
                var itemTime = item.LocalCreationTime;
                var nextTime = next.LocalCreationTime;

               var diff = nextTime.Subtract(itemTime);

                // TimeSpan.TotalMinutes is the total length of the gap, so this test compares the
                // whole gap with the limit.
                if (diff.TotalMinutes > TimeInMinutesDeviceIsOutOfArea || diff.TotalMinutes < -TimeInMinutesDeviceIsOutOfArea)
                {
                    // Only gaps between two ON readings get markers. Example: ON at 10:00:00 and
                    // ON at 10:07:00 give zero-speed points at 10:00:01 and 10:06:59, so the
                    // series falls to zero inside the gap instead of drawing a line across it. The
                    // gap is measured on LocalCreationTime, while the markers are stamped from
                    // CreationTime.
                    if (item.Ignition == EnumEventType.ON.ToInt() && next.Ignition == EnumEventType.ON.ToInt())
                    {
                        var itemToAdd = new DeviceReportSpeedRpmData()
                        {
                            ID_DeviceGps = item.ID_DeviceGps,
                            CreationTime = item.CreationTime.AddSeconds(1),
                            Ignition = item.Ignition,
                            Speed = 0
                        };
                        var nextToAdd = new DeviceReportSpeedRpmData()
                        {
                            ID_DeviceGps = next.ID_DeviceGps,
                            CreationTime = next.CreationTime.AddSeconds(-1),
                            Ignition = next.Ignition,
                            Speed = 0
                        };
                        // Synthetic points go to connList rather than orderList, so the loop never
                        // visits them and its indexes do not shift.
                        connList.Add(itemToAdd);
                        connList.Add(nextToAdd);
                    }
                }

                // On an off-to-on transition where the engine is already moving, a zero-speed
                // point is placed just before the ON reading so the curve starts from zero.
                if (item.Ignition != EnumEventType.ON.ToInt() && next.Ignition == EnumEventType.ON.ToInt() && next.Speed > 0)
                {
                    if (item.Ignition == EnumEventType.ON.ToInt())
                    {
                        connList.Add(new DeviceReportSpeedRpmData()
                        {
                            ID_DeviceGps = item.ID_DeviceGps,
                            CreationTime = item.CreationTime.AddSeconds(-1),
                            Ignition = item.Ignition,
                            Speed = 0
                        });
                    }
                    else
                    {
                        // The marker is stamped one second before next and copies next's device id
                        // and ON ignition value.
                        connList.Add(new DeviceReportSpeedRpmData()
                        {
                            ID_DeviceGps = next.ID_DeviceGps,
                            CreationTime = next.CreationTime.AddSeconds(-1),
                            Ignition = next.Ignition,
                            Speed = 0
                        });
                    }
                }
            }
        }
        // Markers are merged in here and ordered together with the real readings by the final
        // sort.
        orderList.AddRange(connList);
        return sortByAsc ?
            orderList
            .OrderBy(x => x.CreationTime)
            .ToList()
            : orderList
             .OrderByDescending(x => x.CreationTime)
            .ToList();
    }

    /// <summary>
    /// Sorts GPS readings and marks the reading before a long gap between two ignition-on readings
    /// with HasLostConnection. It can also remove redundant ignition-off readings. Example of the
    /// flag: with readings newest first, an item at 10:07 and a next at 10:00 give a diff of -7
    /// minutes, so the 10:00 reading is flagged. doCheckIfLostConnection false skips flagging;
    /// removeExtraPoints false keeps every reading.
    /// </summary>
    public static List<DeviceGpsData> Materialize(this IEnumerable<DeviceGpsData> list, bool removeExtraPoints = false, bool sortByAsc = true, bool doCheckIfLostConnection = true)
    {

        // Newest first: next is the older neighbour, so diff is normally negative and the lower
        // bound of the gap test is the one that fires.
        var orderList = list.OrderByDescending(x => x.CreationTime).ToList(); //query is downloaded :)

        List<string> idsToRemove = new List<string>();

        for (var i = 0; i < orderList.Count(); i++)
        {
            var item = orderList[i];
            var next = (i + 1 < orderList.Count) ? orderList[i + 1] : null;
            if (next != null)
            {
                var itemTime = orderList[i].LocalCreationTime;
                var nextTime = orderList[i + 1].LocalCreationTime;

                var diff = nextTime.Subtract(itemTime);

                // Same run-collapsing rule as the speed/RPM overload: an off reading whose older
                // neighbour is also off is marked, leaving the oldest reading of each off run. Ids
                // are gathered even when removeExtraPoints is false.
                if (item.Ignition != EnumEventType.ON.ToInt() && next.Ignition != EnumEventType.ON.ToInt())
                {
                    idsToRemove.Add(item.ID);
                }

                if (doCheckIfLostConnection)
                {
                    // TimeSpan.TotalMinutes is the whole length of the gap, so the full gap is
                    // compared with the five-minute limit.
                    if (diff.TotalMinutes > TimeInMinutesDeviceIsOutOfArea || diff.TotalMinutes < -TimeInMinutesDeviceIsOutOfArea)
                    {
                        if (item.Ignition == EnumEventType.ON.ToInt() && next.Ignition == EnumEventType.ON.ToInt())
                        {
                            // The flag goes on the older reading of the pair, the one on the
                            // earlier side of the gap. It is set on the objects held in orderList,
                            // so it survives the later removal and resorting.
                            orderList[i + 1].HasLostConnection = true;
                        }
                    }
                }
            }
        }

        if (removeExtraPoints)
        {
            foreach (var item in idsToRemove)
            {
                // RemoveAll matches by ID, so every reading sharing a marked ID is removed, not
                // only the one that was scanned.
                orderList.RemoveAll(x => x.ID == item);
            }
        }

        return sortByAsc ?
            orderList.OrderBy(x => x.CreationTime).ToList() :
             orderList.OrderByDescending(x => x.CreationTime).ToList();
    }

    /// <summary>
    /// Builds hourmeter sessions from GPS readings. A session opens at the first ignition-on
    /// reading that has a successor and closes at the next reading that is off or is the last one.
    /// For each session it sums ignition time, engine-on time, moving time and distance, then
    /// records start, end and average speed. Sessions come back ordered by StartTime.
    /// </summary>
    public static List<DeviceHourmeterData> Materialize(this IEnumerable<DeviceGpsData> list, Domain.Device device)
    {
        // Ascending order; the loop consumes this copy from the front, so orderList[0] is the
        // current reading and orderList[1] its successor.
        var orderList = list.OrderBy(x => x.CreationTime).ToList();
        var hourmeterList = new List<DeviceHourmeterData>();
        // Session state carried across iterations: onProcess marks an open session and startTime
        // holds its first reading's time. The totals below accumulate until the session closes.
        var onProcess = false;
        var startTime = new DateTime();
        var ignitionHourmeterTotalTime = new TimeSpan(0, 0, 0);
        var rpmHourmeterTotalTime = new TimeSpan(0, 0, 0);
        var movingHourmeterTotalTime = new TimeSpan(0, 0, 0);
        double totalDistance = 0;

        while (orderList.Count > 0)
        {
            var currentPosition = orderList.FirstOrDefault();
            if (currentPosition == null)
                break;

            DeviceGpsData nextPosition = null;

            if (orderList.Count > 1)
            {
                nextPosition = orderList[1];
            }

            // The last reading has no successor, so it falls to the else branch and closes any
            // open session even if its ignition is on.
            if (currentPosition.IgnitionOn && nextPosition != null)
            {
                if (!onProcess)
                {
                    startTime = currentPosition.CreationTime;
                    onProcess = true;
                }

                #region Ignition on

                // Elapsed seconds between the two readings: their difference in ticks converted to
                // seconds.
                var ignitionHourmeterDiff = TimeSpan.FromTicks(nextPosition.CreationTime.Ticks).TotalSeconds - TimeSpan.FromTicks(currentPosition.CreationTime.Ticks).TotalSeconds;

                // Only intervals longer than 0 and at most 300 seconds count; a longer gap adds
                // nothing to any total but does not close the session. Example: ON at 10:00, ON at
                // 10:02 and OFF at 10:03 give 120 + 60 = 180 seconds of ignition time and a
                // session ending at 10:03.
                if (ignitionHourmeterDiff > 0 && ignitionHourmeterDiff <= 300)
                {
                    if (currentPosition.IgnitionOn)
                        ignitionHourmeterTotalTime += TimeSpan.FromSeconds(ignitionHourmeterDiff);

                    var distance = Geo.GetDistance(Convert.GetLatLngData(currentPosition as IDevicePosition), Convert.GetLatLngData(nextPosition as IDevicePosition), EnumDistanceType.KILOMETERS);
                    // Hops of 50 km or more are ignored, so a single jump between distant fixes
                    // does not inflate the session distance.
                    if (distance >= 0 && distance < 50)
                    {
                        totalDistance += distance;
                    }

                    var condition = false;

                    // With RPM support, engine time needs Rpm above 100 or IsMoving on the earlier
                    // reading; without it, engine time equals the counted ignition time.
                    if (device.RpmEnabled)
                    {
                        condition = currentPosition.Rpm > 100 || currentPosition.IsMoving;

                        if (condition)
                        {
                            rpmHourmeterTotalTime += TimeSpan.FromSeconds(ignitionHourmeterDiff);
                        }
                    }
                    else
                    {
                        rpmHourmeterTotalTime += TimeSpan.FromSeconds(ignitionHourmeterDiff);
                    }


                    // Moving time depends on the speed at the start of the interval, not at its
                    // end.
                    if (currentPosition.Speed > 0)
                        movingHourmeterTotalTime += TimeSpan.FromSeconds(ignitionHourmeterDiff);
                }

                #endregion
            }
            else
            {
                if (onProcess)
                {
                    #region Ignition off

                    // The average is taken from the caller's list, because orderList has been
                    // consumed up to here. Only readings with positive speed inside the session's
                    // time range count.
                    var average = list == null ? null : list
                        .Where(x => x.CreationTime >= startTime && x.CreationTime <= currentPosition.CreationTime && x.Speed > 0)
                        .ToList();

                    average ??= new List<DeviceGpsData>();

                    // SpecifyKind tags the times as UTC; it changes only the Kind, not the clock
                    // value.
                    hourmeterList.Add(new DeviceHourmeterData
                    {
                        StartTime = DateTime.SpecifyKind(startTime, DateTimeKind.Utc),
                        EndTime = DateTime.SpecifyKind(currentPosition.CreationTime, DateTimeKind.Utc),
                        Distance = totalDistance,
                        TotalIgnitionOn = ignitionHourmeterTotalTime,
                        TotalMoving = movingHourmeterTotalTime,
                        TotalEngineOn = rpmHourmeterTotalTime,
                        AverageSpeed = average.Count() > 0 ? Math.Round(average.Average(x => x.Speed), 2) : 0
                    });

                    // Totals reset so the next session starts from zero.
                    ignitionHourmeterTotalTime = new TimeSpan(0, 0, 0);
                    rpmHourmeterTotalTime = new TimeSpan(0, 0, 0);
                    movingHourmeterTotalTime = new TimeSpan(0, 0, 0);
                    totalDistance = 0;
                    onProcess = false;

                    #endregion
                }
            }
            orderList.RemoveAt(0);
        }

        return hourmeterList.OrderBy(x => x.StartTime).ToList();
    }

    /// <summary>
    /// Computes statistics for each day of the interval and groups the results by week. Each day is
    /// split into runs of readings that lie inside the given period. Speed limits from the device's
    /// geofences and points of interest reach the statistics as TagId/MaxSpeed pairs.
    /// </summary>
    public static DeviceMetricGroupedByWeek MaterializeByPeriod(
        this List<DeviceGpsData> list,
        Domain.Device device,
        List<DeviceEventLog> events,
        List<DeviceCommand> commands,
        Period period,
        Interval interval)
    {
        list = list.OrderBy(x => x.CreationTime).ToList();

        var groupedData = new List<DeviceReportStatisticsData>();

        // Only areas the readings actually visited are fetched, using the distinct non-empty
        // PointOfInterestId values.
        var tagId = list.Where(w => !string.IsNullOrEmpty(w.PointOfInterestId)).Select(s => s.PointOfInterestId).Distinct().ToList();

        var customOverSpeeding = new List<dynamic>();

        // Both lookups are scoped to the device owner's user id and drop entries whose
        // IsHistoryOnlyValue is true.
        var geoFences = new GeoFenceProxy().GetAllByAreaIds(device.ID_User.ToString(), tagId).Where(x => x.IsHistoryOnlyValue == false).ToList();
        var pointOfInterests = new PointOfInterestProxy().GetAllByAreaIds(device.ID_User.ToString(), tagId).Where(x => x.IsHistoryOnlyValue == false).ToList();

        foreach (var geoFence in geoFences)
        {
            // A non-line geofence needs at least three points to form an area, so smaller ones are
            // skipped. Line strings are accepted with any point count.
            if (geoFence.IsLineString.HasValue == false || geoFence.IsLineString.Value == false)
            {
                if (geoFence.Points.Count < 3) continue;
            }
            // MaxSpeed comes from the first SpeedControl entry whose DeviceGroupId matches the
            // device's group. It is null when there is no SpeedControl or no match.
            customOverSpeeding.Add(new { TagId = geoFence.ID.ToString(), MaxSpeed = geoFence.SpeedControl?.FirstOrDefault(f => f.DeviceGroupId.ToString() == device.GroupId)?.MaxSpeed });
        }

        foreach (var interest in pointOfInterests)
        {
            customOverSpeeding.Add(new { TagId = interest.ID.ToString(), MaxSpeed = interest.SpeedControl?.FirstOrDefault(f => f.DeviceGroupId.ToString() == device.GroupId)?.MaxSpeed });
        }

        foreach (var date in interval.EachInterval())
        {
            // Readings are matched to the day by CreationTime.Date, while the period test below
            // uses LocalCreationTime.
            var x = list.Where(x => x.CreationTime.Date == date).ToList();

            while (x.Count > 0)
            {
                // Takes the leading run of readings inside the period. Example: readings at 07:50,
                // 08:10, 09:00 and 19:00, with a period that excludes the first and the last, give
                // three steps: drop 07:50, one bulk of 08:10 and 09:00, then drop 19:00. A day can
                // yield several bulks if the period excludes readings in its middle.
                var bulk = x.TakeWhile(x => !Utils.IsOutsidePeriodTime(period, x.LocalCreationTime)).ToList();

                if (bulk.Count == 0)
                {
                    // A leading reading outside the period is discarded one at a time, so x
                    // shrinks on every pass and the loop ends.
                    x.RemoveRange(0, 1);
                }
                else
                {
                    // Events are limited to the bulk's first-to-last CreationTime range; commands
                    // and speed limits are passed whole.
                    var eventItemsFiltered = events.Where(x => x.CreationTime >= bulk.First().CreationTime && x.CreationTime <= bulk.Last().CreationTime).ToList();
                    x.RemoveRange(0, bulk.Count);
                    var reportGroupByWeek = Common.Device.Statistics.Get(device, bulk, eventItemsFiltered, commands, customOverSpeeding);
                    reportGroupByWeek.Date = date;
                    groupedData.Add(reportGroupByWeek);
                }
            }
        }

        return StatisticsExtension.DeviceMetricGroupByWeek(groupedData, device);
    }

    /// <summary>
    /// Cuts the readings into consecutive segments and builds one trip row per segment. Each row
    /// holds times, places, speeds, distance, moving time, odometers and the driver active in it. A
    /// segment is a run with the same ignition state or, when groupPoints is true, a run inside the
    /// same point of interest.
    /// </summary>
    public static List<DeviceReportTripData> Trip(this IEnumerable<DeviceGpsSimpleData> list, Domain.Device device, bool groupPoints)
    {
        var orderList = list
            .OrderBy(x => x.CreationTime)
            .ToList();

        var report = new List<DeviceReportTripData>();

        var count = 0;

        // Driver and iButton start from the first readings in the whole list that carry them, and
        // each segment then keeps, replaces or clears them. An empty ObjectId string does not
        // count as a driver.
        var driverId = orderList.FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.DriverId != ObjectId.Empty.ToString())?.DriverId ?? "";
        var iButton = orderList.FirstOrDefault(x => !string.IsNullOrEmpty(x.IButton))?.IButton ?? "";

        while (orderList.Count > 0)
        {
            var item = orderList.First();
            List<DeviceGpsSimpleData> itemList;

            // The head reading satisfies its own TakeWhile condition in both branches, so itemList
            // has at least one reading.
            if (groupPoints && item.DevicePointOfInterest != null && !item.DevicePointOfInterest.NotIn)
            {
                itemList = orderList
                .TakeWhile(x => x.DevicePointOfInterest != null && !x.DevicePointOfInterest.NotIn && x.DevicePointOfInterest.Id == item.DevicePointOfInterest.Id)
                .ToList();
            }
            else
            {
                itemList = orderList
                .TakeWhile(x => x.IgnitionOn == item.IgnitionOn)
                .ToList();
            }
            // Only the segment's own readings are removed; the next head is appended below but
            // stays in orderList.
            orderList.RemoveRange(0, itemList.Count);

            if (orderList.Count > 0)
            {
                var next = orderList.First();
                // The appended reading is the first of the next segment. Each segment therefore
                // ends where the next begins, and its speeds and distance include that boundary
                // reading.
                itemList.Add(next);
            }

            var first = itemList.First();
            var second = itemList.Last();

            // A valid driver id different from the current one switches driverId and iButton to
            // that reading's values. If no reading in the segment carries the current id, both are
            // cleared. Example: with current driver A, a segment with readings from B switches to
            // B; a later segment with no reading for B clears both.
            var firstWithNewDriver = itemList.FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.DriverId != driverId && x.DriverId != ObjectId.Empty.ToString());

            if (firstWithNewDriver == null)
            {
                if (itemList.FirstOrDefault(x => x.DriverId == driverId) == null)
                {
                    driverId = "";
                    iButton = "";
                }
            }
            else
            {
                driverId = firstWithNewDriver.DriverId;
                iButton = firstWithNewDriver.IButton;
            }

            // When the first segment has ignition off, its first reading's CreationTime is moved
            // to the start of its calendar day and passed through ToUtc. This changes the reading
            // object itself.
            if (count == 0 && !first.IgnitionOn)
            {
                first.CreationTime = new DateTime(first.CreationTime.Year, first.CreationTime.Month, first.CreationTime.Day).ToUtc();
            }

            var ignitionOn = item.IgnitionOn;
            var point = new Common.Data.General.PointData() { Latitude = item.Latitude, Longitude = item.Longitude };
            var start = first.LocalCreationTime;
            var end = second.LocalCreationTime;
            var place = first.Address;
            var endPlace = second.Address;
            var poi = first.PointOfInterest;

            // Speed figures are computed only for ignition-on segments, and the average is
            // truncated to int.
            var maxSpeed = ignitionOn ? itemList.Max(x => x.Speed) : 0;
            var avgSpeed = ignitionOn ? (int)itemList.Average(x => x.Speed) : 0;

            double totalDistance = 0;
            var totalTimeMovingInSeconds = 0.00;

            // Distance sums consecutive hops under 8 km, for ignition-on segments only.
            if (ignitionOn)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    if (i < itemList.Count - 1)
                    {
                        var now = itemList[i];
                        var next = itemList[i + 1];

                        var loc = new Common.Data.General.LatLngData();

                        loc.Lat = now.Latitude;
                        loc.Lng = now.Longitude;

                        var nextLoc = new Common.Data.General.LatLngData()
                        {
                            Lat = next.Latitude,
                            Lng = next.Longitude
                        };

                        var distance = Geo.GetDistance(loc, nextLoc, EnumDistanceType.KILOMETERS);
                        if (distance >= 0 && distance < 8)
                        {
                            totalDistance += distance;
                        }
                    }
                }
            }

            // Moving time adds the gaps between consecutive readings with positive speed, even
            // when stopped readings lie between them. Example: speeds of 30 at 10:00, 0 at 10:01
            // and 20 at 10:03 give 180 seconds.
            var itemListOnlyMoving = itemList.Where(x => x.Speed > 0).ToList();
            if (itemListOnlyMoving.Count > 0)
            {
                for (int i = 0; i < itemListOnlyMoving.Count; i++)
                {
                    if (i < itemListOnlyMoving.Count - 1)
                    {
                        var now = itemListOnlyMoving[i];
                        var next = itemListOnlyMoving[i + 1];
                        totalTimeMovingInSeconds += (next.CreationTime - now.CreationTime).TotalSeconds;
                    }
                }
            }

            // The start odometer is the first non-zero reading with ignition on; the end odometer
            // is the last non-zero reading in any ignition state. Either is 0 when no reading
            // qualifies.
            var startOdometer = itemList.FirstOrDefault(x => x.IgnitionOn != false && x.Odometer != 0)?.Odometer ?? 0;
            var endOdometer = itemList.LastOrDefault(x => x.Odometer != 0)?.Odometer ?? 0;

            // Driver data is kept only on ignition-on rows; Id and Point come from the segment's
            // head reading.
            report.Add(new DeviceReportTripData
            {
                IgnitionOn = ignitionOn,
                Start = start,
                End = end,
                PointOfInterest = poi,
                AverageSpeed = avgSpeed,
                MaxSpeed = maxSpeed,
                Place = place,
                Distance = Math.Round(totalDistance, 2),
                Id = item.Id,
                Point = point,
                DriverId = ignitionOn ? driverId : "",
                iButton = ignitionOn ? iButton : "",
                StartOdometer = startOdometer,
                EndOdometer = endOdometer,
                TotalTimeMovingInSeconds = totalTimeMovingInSeconds,
                EndAddress = endPlace
            });
            count++;
        }
        return report;
    }

    /// <summary>
    /// Builds, for each device with data, twelve monthly odometer deltas for the given year, with
    /// running totals and each month's share of the year. It then builds the same figures summed
    /// over all devices. Devices without rows in list are left out of DevicesYearlySummary. An
    /// odometer reset command in a month changes how that month is computed.
    /// </summary>
    public static DeviceGpsDataYearlySummary GroupYearlySummary(this IEnumerable<DeviceData> list, List<DeviceData> devices, int year, List<DeviceCommand> commands)
    {
        // The current month and year decide which months are still open and reported as zero.
        var nowLocalDate = DateTimeUtil.Now.ToUtc();

        DeviceGpsDataYearlySummary respose = new DeviceGpsDataYearlySummary()
        {
            DevicesYearlySummary = new List<DeviceGpsDataYearlySummary.YearlySummary>(),
            GroupYearlySummary = new List<DeviceGpsDataYearlySummary.MonthSummary>()
        };

        List<DeviceGpsDataYearlySummary.MonthSummary> temp = new List<DeviceGpsDataYearlySummary.MonthSummary>();

        int max = 12;

        var month = nowLocalDate.Month;

        foreach (var device in devices)
        {
            var orderList = list.Where(x => x.Id == device.Id).OrderBy(x => x.Date).ToList();

            // Commands are matched to the device by serial number; a null commands list becomes
            // empty.
            var deviceCommands = commands?.Where(x => x.SerialNumber == device.SerialNumber).ToList() ?? new List<DeviceCommand>();
            if (orderList.Count == 0) continue;
            var monthSummary = new List<DeviceGpsDataYearlySummary.MonthSummary>();

            // The starting reading is the device's stored odometer or, for devices registered
            // before this year, the first row at or above it.
            var firstOdometer = device.Odometer;

            if (device.Date.Year < year)
            {
                firstOdometer = orderList.FirstOrDefault(x => x.Odometer >= device.Odometer)?.Odometer ?? firstOdometer;
            }

            // The end reading is the last row not below the start; the year total is end minus
            // start.
            var endOdometer = orderList.LastOrDefault(x => x.Odometer >= firstOdometer)?.Odometer ?? firstOdometer;

            var globalOdometer = endOdometer - firstOdometer;
            double accumulated = 0;
            double lastOdometer = 0;
            double firstOdometerOfMonth = 0;
            // lastInterval carries each month's closing reading forward as the next month's
            // opening reading.
            var lastInterval = firstOdometer;

            var firstDate = new DateTime(year, 1, 1).ToUtc();

            for (int i = 1; i <= max; i++)
            {
                // Months that are current, future or before the device's registration get a zero
                // row and do not move lastInterval.
                if (VerifyDate(i, year, nowLocalDate.Month, nowLocalDate.Year, device))
                {
                    monthSummary.Add(new DeviceGpsDataYearlySummary.MonthSummary()
                    {
                        Month = i,
                        Odometer = 0,
                        AccumulatedOdometer = 0,
                        PercentageYearly = 0

                    });
                    continue;
                }

                // AddMonths(i) gives the first day of the month after month i, so
                // nextMonthInterval covers the following month and its first reading closes month
                // i. Example: i = 3 gives a window from the first of April to the first of May,
                // and its first qualifying reading is March's closing value.
                var iterationMonthDate = firstDate.AddMonths(i);
                var nextMonthInterval = new Interval(iterationMonthDate, iterationMonthDate.AddMonths(1).ToUtc());

                firstOdometerOfMonth = lastInterval;

                // The last closed month, the one just before the current month of the current
                // year, closes on the year's end reading instead of a search. Example: in month 6,
                // i = 5 maps to month 6 here.
                if (iterationMonthDate.Month == month && year == nowLocalDate.Year)
                {
                    lastOdometer = endOdometer;
                }
                else
                {
                    // The closing reading must lie between the month's opening reading and the
                    // year's end reading. Otherwise the month closes where it opened and counts
                    // zero.
                    lastOdometer = orderList.FirstOrDefault(x => x.Date >= nextMonthInterval.Start && x.Date <= nextMonthInterval.End && x.Odometer >= firstOdometerOfMonth && x.Odometer <= endOdometer)?.Odometer ?? firstOdometerOfMonth;
                }

                // Shifting the next-month window back one month matches commands created within
                // month i itself.
                var startingOdometerCommand = deviceCommands?.FirstOrDefault(x => x.CreationTime >= nextMonthInterval.Start.AddMonths(-1) && x.CreationTime <= nextMonthInterval.End.AddMonths(-1));

                var odometer = (double)0;
                if (startingOdometerCommand != null)
                {
                    // With a positive value, the month is split at the reset. Distance before it
                    // is the odometer last known before the command minus the opening reading.
                    // Distance after it is the closing reading minus the new start, which is the
                    // value divided by 1000. Example: opening 10,000, before-reset 10,400, new
                    // start 2,000 and closing 2,350 give 400 + 350 = 750.
                    if (startingOdometerCommand.Packet?.Value > 0)
                    {
                        lastOdometer = orderList.FirstOrDefault(x => x.Date >= nextMonthInterval.Start && x.Date <= nextMonthInterval.End)?.Odometer ?? firstOdometerOfMonth;
                        var newStartingOdometer = startingOdometerCommand.Packet.Value / 1000;
                        // The lookup time is three hours before the command's CreationTime. A CAN
                        // bus odometer is preferred over the linear input one, and 0 means none
                        // was found.
                        var lastKnowPositionBeforeOdometerCommand = new DeviceGpsProxy(false).GetOdometerByDate(device.Id, startingOdometerCommand.CreationTime.AddHours(-3), device.HasCan, false, device.Odometer);
                        double lastKmOdometerBeforeOdometerCommand = lastKnowPositionBeforeOdometerCommand?.DeviceCanBus?.Odometer ??
                                                                     lastKnowPositionBeforeOdometerCommand?.DeviceLinearInput?.Odometer ?? 0;
                        if (lastKmOdometerBeforeOdometerCommand > 0 && firstOdometerOfMonth > 0)
                        {
                            odometer = lastKmOdometerBeforeOdometerCommand - firstOdometerOfMonth;
                        }
                        if (lastOdometer > 0)
                        {
                            odometer += lastOdometer - newStartingOdometer;
                        }
                    }
                }
                else
                {
                    odometer = (double)(lastOdometer - firstOdometerOfMonth);
                }

                // accumulated is this device's running total; the PercentageYearly set here is
                // replaced by the loop below.
                accumulated += odometer;
                lastInterval = lastOdometer;
                monthSummary.Add(new DeviceGpsDataYearlySummary.MonthSummary()
                {
                    Month = i,
                    Odometer = odometer,
                    AccumulatedOdometer = accumulated,
                    PercentageYearly = (globalOdometer > 0) ? Math.Round((odometer / globalOdometer) * 100, 2) : 0
                });
            }

            var totalGrouped = monthSummary.Sum(x => x.Odometer);

            for (int i = 1; i <= max; i++)
            {
                var item = monthSummary.FirstOrDefault(x => x.Month == i);
                // Each month 1 to 12 is added once above, so every lookup finds a row. Shares are
                // recomputed against the sum of the monthly deltas rather than end minus start.
                item.PercentageYearly = (totalGrouped != 0) ? Math.Round((item.Odometer / (double)totalGrouped) * 100, 2) : 0;
            }

            respose.DevicesYearlySummary.Add(new DeviceGpsDataYearlySummary.YearlySummary()
            {
                DeviceId = device.Id,
                Summary = monthSummary
            });

            temp.AddRange(monthSummary);
        }

        var totalGroupedGlobal = respose.DevicesYearlySummary.Sum(x => x.Odometer);
        double accumulatedGlobal = 0;

        // Group rows add every device's delta for the same month, with a running total and a share
        // of totalGroupedGlobal.
        for (int i = 1; i <= max; i++)
        {
            var globalOdometerMonth = temp.ToList().Where(x => x.Month == i).Sum(x => x.Odometer);
            accumulatedGlobal += globalOdometerMonth;

            respose.GroupYearlySummary.Add(new DeviceGpsDataYearlySummary.MonthSummary()
            {
                Month = i,
                Odometer = globalOdometerMonth,
                AccumulatedOdometer = accumulatedGlobal,
                PercentageYearly = (totalGroupedGlobal > 0) ? Math.Round((globalOdometerMonth / totalGroupedGlobal) * 100, 2) : 0,
            });
        }

        return respose;
    }

    /// <summary>
    /// Returns true for months that get a zero row. These are month numbers at or after the current
    /// month in the current year, and every month when the device date is in a later year. They
    /// also include months before the device's month when it was registered in the current year.
    /// Example: current month 6 and a device registered in month 3 of this year give zero rows for
    /// months 1, 2 and 6 to 12.
    /// </summary>
    private static bool VerifyDate(int interationMonth, int interationYear, int currentMonth, int currentYear, DeviceData device)
    {
        if (interationMonth >= currentMonth && interationYear == currentYear ||
            device.Date.Year > currentYear ||
            device.Date.Year == currentYear && device.Date.Month > interationMonth)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Walks the readings in the given order, without sorting. It emits a trip each time an
    /// ignition-on reading enters a point of interest different from the one the trip started from.
    /// Readings that are off or have no point of interest are ignored.
    /// </summary>
    public static List<DeviceUtilizationTripData> GroupTripByPointOfInsterest(this IEnumerable<DeviceGpsData> list, Domain.Device device)
    {
        var report = new List<DeviceUtilizationTripData>();

        DeviceGpsSimpleData.NewDevicePointAndGeoOfInterest start = null;
        DateTime? startDate = null;
        double? startOdometer = 0;
        foreach (var item in list)
        {
            if (!string.IsNullOrEmpty(item.PointOfInterestId) && item.IgnitionOn)
            {
                // Repeated readings in the same point move the start forward, so a trip departs
                // from the last reading seen there. Example: A 10:00, A 10:05, B 10:40, B 10:45, C
                // 11:30 give A 10:05 to B 10:40 and B 10:45 to C 11:30.
                if (start == null || item.PointOfInterestId == start.Id)
                {
                    start = new DeviceGpsSimpleData.NewDevicePointAndGeoOfInterest()
                    {
                        Name = item.PointOfInterest,
                        Id = item.PointOfInterestId
                    };
                    startDate = item.LocalCreationTime;
                    startOdometer = item.Odometer;
                }
                else if (item.PointOfInterestId != start.Id)
                {
                    // The driver is the first non-empty driver id between the trip's start and end
                    // times, or null when none is found.
                    var driverId = list.FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.LocalCreationTime >= startDate && x.LocalCreationTime <= item.LocalCreationTime)?.DriverId;

                    report.Add(new DeviceUtilizationTripData()
                    {
                        DeviceName = device.NameFormatted,
                        DeviceId = device.ID.ToString(),
                        Plate = device.Plate,
                        Start = new UtilizationTrip()
                        {
                            PointOfInterest = start.Name,
                            Odometer = startOdometer ?? 0,
                            Date = startDate.Value,
                        },
                        End = new UtilizationTrip()
                        {
                            PointOfInterest = item.PointOfInterest,
                            Odometer = item.Odometer ?? 0,
                            Date = item.LocalCreationTime,
                        },
                        Driver = new DriverUtilization()
                        {
                            Id = driverId,
                        }
                    });

                    // The arrival point becomes the origin of the next trip.
                    start = new DeviceGpsSimpleData.NewDevicePointAndGeoOfInterest()
                    {
                        Name = item.PointOfInterest,
                        Id = item.PointOfInterestId
                    };
                    startOdometer = item.Odometer;
                    startDate = item.LocalCreationTime;
                }
            }
        }

        return report;
    }

    /// <summary>
    /// Builds trips between stops from the odometer values of ignition-off readings, scanned in the
    /// given order. A stop ends a trip when the odometer has risen by at least minimumDistance
    /// since the reference and the value stayed unchanged for at least minimumTime minutes. Trips
    /// with implausible distance for their duration are then removed, and odometer reset commands
    /// override the next trip's start odometer.
    /// </summary>
    public static List<DeviceUtilizationTripData> GroupTripByStops(this List<DeviceGpsData> list, Domain.Device device, int minimumTime, int minimumDistance, List<DeviceCommand> commands)
    {
        var report = new List<DeviceUtilizationTripData>();

        // Nothing is produced when no reading has a positive odometer.
        var first = list.FirstOrDefault(x => x.Odometer > 0);

        if (first == null)
            return report;

        var address = !string.IsNullOrEmpty(first.PointOfInterest) ? first.PointOfInterest : first.Address;

        DateTime? start = first.LocalCreationTime;

        var odometer = first.Odometer;

        // An odometer drop of more than 500 rebases the reference to the lower value instead of
        // being ignored.
        var odometerPeriodLimit = 500;

        foreach (var item in list.Where(x => !x.IgnitionOn).ToList())
        {
            // No progress since the reference odometer: this stop becomes the current origin,
            // moving start and address to it.
            if (odometer >= item.Odometer)
            {
                address = !string.IsNullOrEmpty(item.PointOfInterest) ? item.PointOfInterest : item.Address;
                start = item.LocalCreationTime;

                if (odometer - item.Odometer > odometerPeriodLimit)
                {
                    odometer = item.Odometer;
                }
            }
            else
            {
                // The last reading in the list with the same odometer value shows how long the
                // vehicle stayed there; minutesBetween is that dwell time.
                var nextLastPosition =  list.LastOrDefault(x => x.Odometer == item.Odometer);

                if (nextLastPosition != null)
                {
                    var minutesBetween = nextLastPosition.LocalCreationTime.Subtract(item.LocalCreationTime).TotalMinutes;

                    if (minutesBetween >= minimumTime)
                    {
                        var odometerDistance = item.Odometer - odometer;
                        // A move shorter than minimumDistance is absorbed: the reference odometer
                        // advances, but start and address stay at the earlier origin.
                        if (odometerDistance < minimumDistance)
                        {
                            odometer = item.Odometer;
                        }
                        else
                        {
                            // The departure time is the first ignition-on reading at or after the
                            // origin, falling back to the origin time.
                            var positionWhenIgnitionTurnOnAfterInterval = list.FirstOrDefault(x => x.IgnitionOn && x.LocalCreationTime >= start.Value);
                            start = positionWhenIgnitionTurnOnAfterInterval?.LocalCreationTime ?? start;

                            var minutesDiff = item.LocalCreationTime.Subtract(start.Value).TotalMinutes;
                            // Trips of two minutes or less are not recorded and do not update the
                            // reference odometer, though the origin still moves to this stop.
                            var hasIntervalGreaterThanTwo = (minutesDiff > 2);

                            if (hasIntervalGreaterThanTwo)
                            {
                                var driverId = list.FirstOrDefault(x => !string.IsNullOrEmpty(x.DriverId) && x.LocalCreationTime >= start && x.LocalCreationTime <= item.LocalCreationTime)?.DriverId;
                                var iButton = "";
                                // iButton is looked up only when no driver id was found in the
                                // trip's time range.
                                if (string.IsNullOrEmpty(driverId))
                                {
                                    iButton = list.FirstOrDefault(x => !string.IsNullOrEmpty(x.IButton) && x.LocalCreationTime >= start && x.LocalCreationTime <= item.LocalCreationTime)?.IButton;
                                }

                                report.Add(new DeviceUtilizationTripData()
                                {
                                    DeviceName = device.NameFormatted,
                                    DeviceId = device.ID.ToString(),
                                    Plate = device.Plate,
                                    Start = new UtilizationTrip()
                                    {
                                        PointOfInterest = address,
                                        Odometer = odometer.Value,
                                        Date = start.Value,
                                    },
                                    End = new UtilizationTrip()
                                    {
                                        PointOfInterest = !string.IsNullOrEmpty(item.PointOfInterest) ? item.PointOfInterest : item.Address,
                                        Odometer = item.Odometer.Value,
                                        Date = item.LocalCreationTime,
                                        HasPointOfInterest = !string.IsNullOrEmpty(item.PointOfInterest),
                                    },
                                    Driver = new DriverUtilization()
                                    {
                                        Id = driverId,
                                        iButton = iButton
                                    }
                                });
                                odometer = item.Odometer;
                            }
                            address = !string.IsNullOrEmpty(item.PointOfInterest) ? item.PointOfInterest : item.Address;
                            start = item.LocalCreationTime;
                        }
                    }
                }
            }
        }

        // Removes trips under 10 minutes with GetDistance above 20, and trips under 60 minutes
        // with GetDistance above 3000.
        report.RemoveAll(x => x.End.Date.Subtract(x.Start.Date).TotalMinutes < 10 && x.GetDistance > 20 || x.End.Date.Subtract(x.Start.Date).TotalMinutes < 60 && x.GetDistance > 3000);

        if (commands.Any())
        {
            for (int i = 0; i < report.Count - 1; i++)
            {
                var current = report[i];
                var next = report[i + 1];
                // The first command after one trip's end and up to the next trip's end sets that
                // next trip's start odometer to Packet.Value divided by 1000. The matched command
                // is removed from the caller's list, so it applies only once.
                var command = commands.FirstOrDefault(x => x.LocalCreationTime > current.End.Date && x.LocalCreationTime <= next.End.Date);

                if (command != null)
                {
                    next.Start.Odometer = (double)(command.Packet.Value / 1000);
                    commands.Remove(command);
                }
            }
        }

        return report;
    }

    /// <summary>
    /// Builds trip rows for a driver across several devices. It cuts the readings into blocks
    /// wherever two consecutive readings are 3 minutes or more apart. Blocks are not split by
    /// ignition state or device; each row takes those from its first reading and looks up the
    /// device name in devices.
    /// </summary>
    public static List<DeviceReportTripData> Trip(this IEnumerable<DeviceGpsSimpleData> list, Domain.Driver driver, List<Domain.Device> devices)
    {
        // Sorted by LocalCreationTime, then DeviceId so same-time readings of one device stay
        // together, then CreationTime.
        var orderList = list
            .OrderBy(x => x.LocalCreationTime)
            .ThenBy(x => x.DeviceId)
            .ThenBy(x => x.CreationTime)
            .ToList();

        var report = new List<DeviceReportTripData>();
        var previousItem = (DeviceGpsSimpleData)null;
        DeviceGpsSimpleData current = null;

        var count = 0;

        while (orderList.Count > 0)
        {
            var item = orderList.First();
            // current is captured by the TakeWhile lambda and advanced on each reading, so every
            // reading is compared with the one before it. The first reading compares with itself
            // and is always taken.
            current = item;

            var itemList = orderList.TakeWhile(x =>
            {
                // A point joins the current block when its total distance in time from the
                // previous point is under 3 minutes.
                var result = x.LocalCreationTime.Subtract(current.LocalCreationTime).TotalMinutes < 3;
                current = x;
                return result;
            }).ToList();

            itemList = itemList.OrderBy(x => x.LocalCreationTime).ToList();
            orderList.RemoveRange(0, itemList.Count);

            var first = itemList.First();
            var second = itemList.Last();

            // Same first-block rule as the device Trip: an ignition-off first block has its first
            // reading's CreationTime moved to the start of its day.
            if (count == 0 && !first.IgnitionOn)
            {
                first.CreationTime = new DateTime(first.CreationTime.Year, first.CreationTime.Month, first.CreationTime.Day).ToUtc();
            }

            var ignitionOn = item.IgnitionOn;
            var point = new Common.Data.General.PointData() { Latitude = item.Latitude, Longitude = item.Longitude };
            var start = first.LocalCreationTime;
            var end = second.LocalCreationTime;
            var place = first.Address;
            var poi = first.PointOfInterest;

            var maxSpeed = ignitionOn ? itemList.Max(x => x.Speed) : 0;
            var avgSpeed = ignitionOn ? (int)itemList.Average(x => x.Speed) : 0;

            double totalDistance = 0;

            // Distance is summed for ignition-on blocks and for blocks whose device differs from
            // the previous block's, ignoring hops of 50 km or more.
            if (ignitionOn || previousItem != null && previousItem.DeviceId != first.DeviceId)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    if (i < itemList.Count - 1)
                    {
                        var now = itemList[i];
                        var next2 = itemList[i + 1];

                        var loc = new Common.Data.General.LatLngData();

                        loc.Lat = now.Latitude;
                        loc.Lng = now.Longitude;

                        var nextLoc = new Common.Data.General.LatLngData()
                        {
                            Lat = next2.Latitude,
                            Lng = next2.Longitude
                        };

                        var distance = Geo.GetDistance(loc, nextLoc, EnumDistanceType.KILOMETERS);

                        if (distance >= 0 && distance < 50)
                            totalDistance += distance;
                    }
                }
            }


            var deviceName = devices.FirstOrDefault(x => x.ID.ToString() == first.DeviceId)?.NameFormatted ?? "";

            // previousItem holds the first reading of the block just processed, for the device
            // test on the next iteration.
            previousItem = first;

            report.Add(new DeviceReportTripData
            {
                IgnitionOn = ignitionOn,
                Start = start,
                End = end,
                PointOfInterest = poi,
                AverageSpeed = avgSpeed,
                MaxSpeed = maxSpeed,
                Place = place,
                Distance = Math.Round(totalDistance, 2),
                Id = first.DeviceId,
                Point = point,
                DeviceName = deviceName
            });
            count++;
        }
        // Rows are returned ordered by start time.
        return report.OrderBy(x => x.Start).ToList();
    }

    /// <summary>
    /// Lists the intervals in which the EDN2 or EDN3 input was on. When groupByDevice is true,
    /// intervals are merged per device and per calendar day of Start. Each merged row joins the
    /// intervals' point-of-interest names and sums their durations into a formatted total.
    /// </summary>
    public static List<DeviceReportSensorData> Sensor(this IEnumerable<DeviceGpsSimpleData> list, bool groupByDevice)
    {
        var data = new List<DeviceReportSensorData>();

        data.AddRange(list.SensorRendering(EnumSensorType.EDN2));
        data.AddRange(list.SensorRendering(EnumSensorType.EDN3));

        if (!groupByDevice) return data;

        // Names are made distinct and empty ones dropped before joining with commas. The total
        // adds the TotalTimeSpan seconds of the grouped intervals.
        return data.GroupBy(x => new { id = x.DeviceId, date = x.Start.Date }).Select(group => new
        {
            group,
            events = data.Where(x => x.DeviceId == group.Key.id && group.Key.date == x.Start.Date).ToList()
        }).Where(a => a.events.Any()).Select(a => new DeviceReportSensorData()
        {
            DeviceId = a.group.Key.id,
            Start = a.group.Key.date,
            PointOfInterest = string.Join(", ", a.events.Select(x => x.PointOfInterest).Distinct().ToList().Where(y => y != "")),
            TotalGrouped = TimeSpan.FromSeconds(a.events.Sum(x => x.TotalTimeSpan.TotalSeconds)).GetFormattedTimeSpan(false, true, false, false, false),
        }).ToList();
    }

    /// <summary>
    /// Splits the readings, in CreationTime order, into runs where the chosen sensor flag is true
    /// and returns one row per run.
    /// </summary>
    private static IEnumerable<DeviceReportSensorData> SensorRendering(this IEnumerable<DeviceGpsSimpleData> list, EnumSensorType type)
    {
        var orderList = list.OrderBy(x => x.CreationTime).ToList();

        var report = new List<DeviceReportSensorData>();
        while (orderList.Count > 0)
        {
            var first = orderList.First();

            // Readings with the sensor off are dropped one at a time until a run starts.
            if ((type == EnumSensorType.EDN2 && first.Edn2 == false) || (type == EnumSensorType.EDN3 && first.Edn3 == false))
            {
                orderList.RemoveAt(0);
                continue;
            }

            var itemList = orderList.TakeWhile(x => (type == EnumSensorType.EDN2 && x.Edn2 == true) || (type == EnumSensorType.EDN3 && x.Edn3 == true)).ToList();
            orderList.RemoveRange(0, itemList.Count);

            var firstOn = itemList.First();
            var lastOn = itemList.Last();

            var start = firstOn.LocalCreationTime;

            // End is the time of the first reading after the run, whose flag is no longer true, or
            // the run's last reading when nothing follows. Example: EDN2 on at 10:00 and 10:05 and
            // off at 10:20 gives an interval from 10:00 to 10:20.
            var end = lastOn.LocalCreationTime;
            if (orderList.Count > 0)
                end = orderList.First().LocalCreationTime;

            var place = firstOn.Address;

            var poi = firstOn.PointOfInterest;

            report.Add(new DeviceReportSensorData
            {
                Start = start,
                End = end,
                PointOfInterest = poi,
                Place = place,
                SensorType = type,
                DeviceId = first.DeviceId
            });
        }
        return report;
    }
}
