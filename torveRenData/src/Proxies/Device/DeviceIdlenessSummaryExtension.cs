/*
 * Builds per-device idleness report data from stored DeviceIdlenessSummary records and the given
 * device and driver lists. Materialize first fills in device and driver names on each summary, its
 * metrics and their events, in place and in parallel. It then merges the summaries of each device
 * into one and sorts them by device name. MaterializeByDriver and MaterializeDirection turn
 * summaries into anonymous objects, grouped by driver or filtered by period.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace _torveRen.Data.Proxies.Device
{
    public static class DeviceIdlenessSummaryExtension
    {
        public static List<DeviceIdlenessSummary> Materialize(this IEnumerable<DeviceIdlenessSummary> list,
                                                              List<Common.Domain.Device> devices,
                                                              List<Driver> drivers)
        {
            var array = list as DeviceIdlenessSummary[] ?? list.ToArray();

            // Each iteration writes only to its own element and the objects under it, while
            // devices and drivers are only read, so the elements can be handled in parallel.
            Parallel.ForEach(array, element =>
             {
                 var device = devices.FirstOrDefault(d => d.ID == element.DeviceId);

                 // A device that isn't found leaves the name empty, so such entries sort first
                 // after the final OrderBy.
                 element.DeviceName = device?.NameFormatted ?? "";

                 element.WorkingPeriod.DeviceIdlenessMetrics
                        .Concat(element.OutsideWorkingPeriod.DeviceIdlenessMetrics)
                        .ToList()
                        .ForEach(x =>
                        {
                            // A metric whose DriverId is the empty ObjectId string never matches a
                            // driver. That case, or no matching driver, gives the fallback name.
                            var driverName = drivers.FirstOrDefault(driver => x.DriverId != ObjectId.Empty.ToString() && driver.ID.ToString() == x.DriverId)?.Name ?? "MOTORISTA SEM CADASTRO";

                            // Multiplies MaxIdlingTime by 60 to fill a value in seconds, so 5
                            // gives 300. A missing device gives 0.
                            x.DeviceIdlingToleranceInSeconds = device?.MaxIdlingTime * 60 ?? 0;
                            x.DriverName = driverName;
                            // If IdlingEvents is null, the whole chain is skipped, so
                            // UninterruptedDrivingEvents are left unnamed as well.
                            x.IdlingEvents?.Concat(x.UninterruptedDrivingEvents ?? new List<DeviceEventLog>()).ToList()
                                          .ForEach(i =>
                                          {
                                              // An event with an empty DriverId always gets the
                                              // fallback name, even if it already has one.
                                              // Otherwise it keeps its own name and falls back to
                                              // the metric's driver name.
                                              i.DriverName = i.DriverId.ToString() != ObjectId.Empty.ToString() ? i.DriverName ?? driverName : "MOTORISTA SEM CADASTRO";
                                              i.DeviceName = element.DeviceName;
                                          });
                        });
             });

            // Several summaries of one device, such as one per saved interval, become a single
            // entry. Their metric lists are joined and their durations summed by ticks, so 2h plus
            // 30m gives 2h30m.
            return array.GroupBy(x => x.DeviceId)
                        .Select(x => new DeviceIdlenessSummary()
                        {
                            DeviceId = x.Key,
                            DeviceName = x.First()?.DeviceName,
                            OutsideWorkingPeriod = new DeviceMetricIdleness()
                            {
                                DeviceIdlenessMetrics = x.SelectMany(a => a.OutsideWorkingPeriod.DeviceIdlenessMetrics).ToList(),
                                TotalDuration = TimeSpan.FromTicks(x.Sum(c => c.OutsideWorkingPeriod.TotalDuration.Ticks))
                            },
                            WorkingPeriod = new DeviceMetricIdleness()
                            {
                                DeviceIdlenessMetrics = x.SelectMany(d => d.WorkingPeriod.DeviceIdlenessMetrics).ToList(),
                                TotalDuration = TimeSpan.FromTicks(x.Sum(e => e.WorkingPeriod.TotalDuration.Ticks))
                            }
                        })
                        .OrderBy(x => x.DeviceName)
                        .ToList();
        }

        public static dynamic MaterializeByDriver(this IEnumerable<DeviceIdlenessSummary> list)
        {
            // Flattens the events of every summary, so one driver's events from several devices
            // land in the same group.
            var events = list.SelectMany(x => x.Events)
                             .ToList();

            // The idling total over all drivers is both the report total and the denominator of
            // each driver's percentage.
            var totalTimeIdlingEvents = TimeSpan.FromSeconds(events.Where(x => x.Type == EnumEventLogType.IDLING_TIME)
                                                                   .Sum(x => x.TotalTimeValue));

            // The percentage is the driver's IDLING_TIME TotalTimeSpan ticks over the overall
            // total, times 100, rounded to 2 places, so 30 min of 120 min gives 25. A driver with
            // no idling ticks gets 0, which avoids dividing when the total is zero. Drivers are
            // ordered by their idling plus uninterrupted-driving event count, highest first.
            var dailyDriving = events.GroupBy(x => x.DriverId)
                                     .Select(x => new
                                     {
                                         DriverId = x.Key,
                                         DriverName = x.FirstOrDefault()?.DriverName ?? "",
                                         IdlingEvents = x.Where(c => c.Type == EnumEventLogType.IDLING_TIME).ToList(),
                                         UninterrupedDrivingEvents = x.Where(d => d.Type == EnumEventLogType.MAX_DRIVING_TIME_EXCEEDED).ToList(),
                                         TotalTimeDriving = DateTimeUtil.GetFormattedTimeSpan(TimeSpan.FromSeconds(x.Where(f => f.Type == EnumEventLogType.IDLING_TIME).Sum(e => e.TotalTimeValue)), false, true, false, false, false),
                                         TotalPercentageOfLeisureTime = x.Sum(e => x.Where(g => g.Type == EnumEventLogType.IDLING_TIME).Sum(a => a.TotalTimeSpan.Ticks)) > 0 ? Math.Round((double)x.Where(h => h.Type == EnumEventLogType.IDLING_TIME).Sum(e => e.TotalTimeSpan.Ticks) / totalTimeIdlingEvents.Ticks * 100, 2) : 0
                                     })
                                     .OrderByDescending(x => x.IdlingEvents.Count() + x.UninterrupedDrivingEvents.Count())
                                     .ToList();

            return new
            {
                TotalTimeIdlingEvents = DateTimeUtil.GetFormattedTimeSpan(totalTimeIdlingEvents, false, true, false, false, false),
                DailyDriving = dailyDriving
            };
        }

        public static dynamic MaterializeDirection(this DeviceIdlenessSummary deviceIdlenessSummary, EnumIdlenessDirectionType idlenessDirectionType)
        {
            List<DeviceIdlenessTripMetric> metrics = new List<DeviceIdlenessTripMetric>();

            // Tags every metric with the period it came from before selecting, so that merged
            // lists keep that flag. This changes the caller's summary in place.
            deviceIdlenessSummary.WorkingPeriod.DeviceIdlenessMetrics.ForEach(x => x.OutsidePeriod = false);
            deviceIdlenessSummary.OutsideWorkingPeriod.DeviceIdlenessMetrics.ForEach(x => x.OutsidePeriod = true);

            switch (idlenessDirectionType)
            {
                case EnumIdlenessDirectionType.ALL:
                    // The concat order does not matter, because the result is sorted by StartTime
                    // below.
                    metrics.AddRange(deviceIdlenessSummary.OutsideWorkingPeriod.DeviceIdlenessMetrics.Concat(deviceIdlenessSummary.WorkingPeriod.DeviceIdlenessMetrics));
                    break;
                case EnumIdlenessDirectionType.ALLOWEDPERIOD:
                    metrics.AddRange(deviceIdlenessSummary.WorkingPeriod.DeviceIdlenessMetrics);
                    break;
                // Any value other than ALL or ALLOWEDPERIOD selects only the outside-period
                // metrics.
                default:
                    metrics.AddRange(deviceIdlenessSummary.OutsideWorkingPeriod.DeviceIdlenessMetrics);
                    break;
            }

            return new
            {
                deviceIdlenessSummary.DeviceName, deviceIdlenessSummary.DeviceId,
                DriverMetrics = metrics.OrderBy(x => x.StartTime).ToList()
            };
        }
    }
}
