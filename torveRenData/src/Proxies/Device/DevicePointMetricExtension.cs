/*
 * Turns raw device visit metrics into report rows. MaterializeNew splits each visit into rows per
 * day and flags whether each row falls inside an hour window. It then merges rows per device,
 * point and day, applies the area and area-type exclusions, and fills in names and allowed time
 * from the lists passed in. MaterializeSummary counts visits, time in and visits that need
 * justification per device, overall and per weekday span from GetWeeklyIntervals. The methods
 * share no state and read everything from their arguments.
 */
using _torveRen.Common;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using System;
using MongoDB.Driver.Linq;
using MongoDB.Bson.Serialization.IdGenerators;

namespace _torveRen.Data.Proxies.Device
{
    public static class DevicePointMetricExtension
    {
        /// <summary>
        /// permanenceStart and permanenceEnd are hour offsets from a day's midnight that define the
        /// window. includePermanence decides whether rows inside that window or rows outside it are
        /// flagged as Inside.
        /// </summary>
        public static List<DevicePointMetricDataNew> MaterializeNew(this List<DevicePointMetric> list,
             List<_torveRen.Common.Domain.Device> devices, DateTime starDate, DateTime endDate,
             List<string> areas,
             List<string> areasType,
             List<AreaType> allAreastypes,
             int permanenceStart,
             int permanenceEnd,
             bool includePermanence,
            bool includeAreas,
            bool includeAreasType)
        {
            // The capacity is one row per metric, but visits that cross midnight add one row for
            // each date they span.
            List<DevicePointMetricDataNew> returnList = new List<DevicePointMetricDataNew>(list.Count);
            foreach (var metric in list)
            {
                var date = metric.LocalTimeIn.Date;
                // The visit ends on a later local day than it started, so it is split into several
                // rows.
                if ((metric.LocalTimeOut.Date - date).TotalDays > 0)
                {
                    // Rows come from the dates yielded by Interval.Each() over the visit's UTC
                    // span. Here Inside compares TimeOut with the date plus permanenceEnd hours,
                    // or plus permanenceStart hours when includePermanence is false. The flag only
                    // chooses which offset to use. Each row carries the visit's full TotalIn.
                    returnList.AddRange(new Interval(DateTimeUtil.ToUtc(metric.LocalTimeIn, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME), DateTimeUtil.ToUtc(metric.LocalTimeOut, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME))
                            .Each()
                            .Select(x => new { date = x, inside = metric.TimeOut <= x.AddHours(includePermanence ? permanenceEnd : permanenceStart) })
                            .Select(a => new DevicePointMetricDataNew
                            {
                                PointName = metric.PointName,
                                DeviceName = "",
                                DeviceId = metric.DeviceId.ToString(),
                                Inside = a.inside,
                                Date = a.date,
                                TotalTime = metric.TotalIn,
                                AreaTypeId = metric.AreaTypeId.ToString(),
                                PointId = metric.PointId.ToString()
                            }));
                }
                else
                {
                    // The visit counts as inside when it overlaps the window. With a start of 8
                    // and an end of 18, a visit from 07:30 to 09:00 overlaps 08:00–18:00 and gives
                    // true, while a visit from 19:00 to 20:00 gives false.
                    var inside = metric.LocalTimeIn <= date.AddHours(permanenceEnd) && metric.LocalTimeOut >= date.AddHours(permanenceStart);
                    // When includePermanence is false the flag is inverted, so visits outside the
                    // window are the ones marked Inside.
                    inside = includePermanence ? inside : !inside;
                    returnList.Add(new DevicePointMetricDataNew
                    {
                        PointName = metric.PointName,
                        DeviceName = "",
                        DeviceId = metric.DeviceId.ToString(),
                        Inside = inside,
                        Date = date,
                        TotalTime = metric.TotalIn,
                        AreaTypeId = metric.AreaTypeId.ToString(),
                        PointId = metric.PointId.ToString()
                    });
                }
            }

            // Only rows dated before the start day are dropped; endDate sets no upper bound here.
            returnList.RemoveAll(x => x.Date < starDate.Date);

            // Rows for the same device, point and day merge into one. Times of 300 and 200 seconds
            // become 500. Inside is true if any row was inside, and the other fields come from the
            // first row.
            returnList = returnList.GroupBy(x => new { x.DeviceId, x.PointId, x.Date })
                                   .Select(cl => new DevicePointMetricDataNew
                                   {
                                       Date = cl.First().Date,
                                       TotalTime = cl.Sum(c => c.TotalTime),
                                       Inside = cl.FirstOrDefault(y => y.Inside) != null,
                                       DeviceName = cl.First().DeviceName,
                                       PointName = cl.First().PointName,
                                       DeviceId = cl.First().DeviceId,
                                       AreaTypeId = cl.First().AreaTypeId,
                                       PointId = cl.First().PointId
                                   }).ToList();

            // Because && binds tighter than ||, this branch runs when either exclusion flag is off
            // and its list is non-empty.
            if (!includeAreasType && areasType.Any() || !includeAreas && areas.Any())
            {
                var listRemoved = new List<DevicePointMetricDataNew>();
                if (!includeAreasType && areasType.Any())
                {
                    // Matching rows are copied into listRemoved before RemoveAll, so the step
                    // below can tell which devices had excluded records on which days.
                    listRemoved.AddRange(returnList.Where(x => x.AreaTypeId.In(areasType) && x.Inside).ToList());
                    returnList.RemoveAll(x => x.AreaTypeId.In(areasType) && x.Inside);
                }

                if (!includeAreas && areas.Any())
                {
                    // A row that was already removed by area type is no longer in returnList, so
                    // it is not added twice.
                    listRemoved.AddRange(returnList.Where(x => x.PointId.In(areas) && x.Inside).ToList());
                    returnList.RemoveAll(x => x.PointId.In(areas) && x.Inside);
                }

                // For each date from start to end and each device, a zero-time row marked Inside
                // is added unless that device has an excluded row on that date. For example, 3
                // dates, 2 devices and one excluded row for device A on day 2 add 5 rows. PointId
                // and AreaTypeId stay unset on these rows.
                returnList.AddRange(new Interval(DateTimeUtil.ToUtc(starDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME), DateTimeUtil.ToUtc(endDate, EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME))
                                    .Each()
                                    .Select(date => new { date, listOfDevicesWithRegistry = listRemoved.Where(x => x.Date == date).ToArray() })
                                    .SelectMany(a => devices, (a, device) => new { a, device })
                                    .Where(a => !a.a.listOfDevicesWithRegistry.Select(x => x.DeviceId).ToArray().Contains(a.device.ID_String))
                                    .Select(a => new DevicePointMetricDataNew
                                    {
                                        Date = a.a.date,
                                        Inside = true,
                                        PointName = null,
                                        TotalTime = 0,
                                        DeviceId = a.device.ID_String,
                                        DeviceName = a.device.NameFormatted
                                    }));
            }
            else
            {
                // Without exclusions, only rows flagged Inside are returned.
                returnList.RemoveAll(x => !x.Inside);
            }

            foreach (var pointMetricDataNew in returnList)
            {
                // Lookups compare the string form of the ID. An unknown device leaves the name
                // null and the period description empty.
                var device = devices.FirstOrDefault(x => x.ID.ToString() == pointMetricDataNew.DeviceId);
                // The first movement period whose weekday matches the row's date is used.
                var devicePeriodOfMovement = (device?.PeriodOfMovement?.FirstOrDefault(x => x.DayOfWeek == pointMetricDataNew.Date.DayOfWeek));
                pointMetricDataNew.DeviceName = devices.FirstOrDefault(x => x.ID.ToString() == pointMetricDataNew.DeviceId)?.NameFormatted;
                pointMetricDataNew.AreaTypeName = allAreastypes.FirstOrDefault(x => x.Id.ToString() == pointMetricDataNew.AreaTypeId)?.Name;
                pointMetricDataNew.DevicePeriodOfMovement = devicePeriodOfMovement?.Description ?? "";
                // Hours are turned into seconds, so 8 becomes 28800. The value stays null when
                // there is no matching period.
                pointMetricDataNew.TotalTimeAllowed = devicePeriodOfMovement?.PeriodOfMovimentInHours * 60 * 60;
            }

            return returnList;
        }

        /// <summary>
        /// One summary is produced per entry in devicesId, in order. An ID with no metrics gets
        /// zero counts, and a duplicated ID gets a duplicate summary.
        /// </summary>
        public static List<DevicePointMetricSummary> MaterializeSummary(this List<DevicePointMetric> list, List<string> devicesId, Interval interval)
        {
            List<DevicePointMetricSummary> retLst = new List<DevicePointMetricSummary>(devicesId.Count);
            var weeklyIntervals = GetWeeklyIntervals(interval);
            foreach (var item in devicesId)
            {
                var listDevicesFiltered = list.Where(x => x.DeviceId.ToString() == item).ToList();
                // The overall totals count every metric of the device, including visits that fall
                // outside all weekly spans.
                var totalVisits = listDevicesFiltered.Count;
                var summaryByWeek = new List<DevicePointMetricByWeekSummary>();
                foreach (var weeklyInterval in weeklyIntervals)
                {
                    // Both ends are inclusive. Spans end at Saturday midnight and the next one
                    // starts on Monday, so no visit is counted in two weeks.
                    var filtered = listDevicesFiltered.Where(x => x.TimeIn >= weeklyInterval.Start && x.TimeIn <= weeklyInterval.End).ToList();
                    var visits = filtered.Count;
                    summaryByWeek.Add(new DevicePointMetricByWeekSummary
                    {
                        Start = DateTimeUtil.ToLocal(weeklyInterval.Start).ToShortDateString().Substring(0, 5),
                        End = DateTimeUtil.ToLocal(weeklyInterval.End).ToShortDateString().Substring(0, 5),
                        TotalIn = filtered.Sum(x => x.TotalIn),
                        Visits = visits,
                        VisitsWithoutJustification = filtered.Where(x => x.DoNeedJustifyVisit.HasValue && x.DoNeedJustifyVisit.Value).Count()
                    });
                }

                retLst.Add(new DevicePointMetricSummary
                {
                    DeviceId = item,
                    SummaryByWeek = summaryByWeek,
                    TotalIn = listDevicesFiltered.Sum(x => x.TotalIn),
                    Visits = totalVisits,
                    VisitsWithoutJustification = listDevicesFiltered.Where(x => x.DoNeedJustifyVisit.HasValue && x.DoNeedJustifyVisit.Value).Count()
                });
            }

            return retLst;
        }

        /// <summary>
        /// Each Monday yielded by interval.Each() starts a span at that Monday's midnight,
        /// converted to UTC. Days before the first Monday belong to no span.
        /// </summary>
        public static List<Interval> GetWeeklyIntervals(Interval interval)
        {
            var list = new List<Interval>();
            interval.Each().ToList().ForEach(date =>
            {
                if (date.DayOfWeek == DayOfWeek.Monday)
                {
                    // A 5-day span ends at Saturday 00:00, so it covers Monday to Friday.
                    var daysToConsiderInWeek = 5;
                    double dateDiff = (interval.End.Date).Subtract(date.Date).TotalDays;
                    // Near the end of the range the span is shortened to end at the midnight after
                    // the last day; with 3 days left it ends 4 days after Monday, and with 0 days
                    // left it covers the Monday alone.
                    if (dateDiff < daysToConsiderInWeek)
                    {
                        daysToConsiderInWeek = (int)dateDiff + 1;
                    }

                    // ToUtc is called here without a time zone argument.
                    list.Add(new Interval(DateTimeUtil.ToUtc(date.Date), DateTimeUtil.ToUtc(date.Date.AddDays(daysToConsiderInWeek))));
                }
            });

            return list;
        }
    }
}
