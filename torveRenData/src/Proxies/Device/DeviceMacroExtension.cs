/*
 * Extension methods that turn per-device timelines of macro change events into durations and
 * percentages. Overview pads each device's events with entries at the interval edges, fetched
 * through DeviceMacroProxy. It then credits the gap between each pair of consecutive events to the
 * earlier event's group, and turns each group's sum into a share of all counted time.
 * ComputeElapsedTime, PushStartItem and SetEndTimeItem work on one DeviceMacro list: the latter
 * two add boundary entries, and the first fills each entry's end, duration, running total and
 * percentage. The grouping methods then sum ActivatedTimeSeconds into minutes.
 */
using MongoDB.Bson;
using _torveRen.Common;
using _torveRen.Common.Data.Device;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.Device
{
    public static class DeviceMacroExtension
    {
        /// <summary>
        /// Mutates the caller's data: closing and edge entries are added to each item's Macros, and
        /// ids of handled devices are removed from devices. Result rows are keyed by GroupId only,
        /// so time from all devices is merged per group; Time is summed and Total is that group's
        /// percentage of all summed time.
        /// </summary>
        public static List<DeviceMacroOverview> Overview(this IEnumerable<DeviceMacroItems> list, List<string> devices, Interval interval, List<int> macrosToExclude)
        {
            var deviceMacroProxy = new DeviceMacroProxy();
            var deviceMacroOverview = new List<DeviceMacroOverview>();

            foreach (var item in list)
            {
                var macros = item.Macros;

                // A device with no events is skipped here and its id stays in devices, so it is
                // handled by the second loop from edge lookups alone.
                if (macros.Count == 0)
                    continue;

                var priorDeviceMacroStart = deviceMacroProxy.GetPrior(item.DeviceId.ToString(), interval.Start);

                // The start entry is only added when the prior macro's time is before
                // interval.Start.
                if (priorDeviceMacroStart is not null && interval.Start > priorDeviceMacroStart.DateTime)
                {
                    // The copied entry is dated at interval.Start, so the first counted span
                    // begins at the interval edge rather than at the earlier event.
                    item.Macros.Add(new DeviceMacroItem
                    {
                        DateTime = interval.Start,
                        Code = priorDeviceMacroStart.Code,
                        Name = priorDeviceMacroStart.Name,
                        GroupId = priorDeviceMacroStart.GroupId,
                        GroupName = priorDeviceMacroStart.GroupName
                    });
                }

                // When GetNext finds an entry, a copy of it dated interval.End is added. It sorts
                // last, so it only closes the previous span; the pair loop stops at Count - 1 and
                // never credits its own group.
                var priorDeviceMacroEnd = deviceMacroProxy.GetNext(item.DeviceId.ToString(), interval.End);

                if (priorDeviceMacroEnd is not null)
                {
                    item.Macros.Add(new DeviceMacroItem
                    {
                        DateTime = interval.End,
                        Code = priorDeviceMacroEnd.Code,
                        Name = priorDeviceMacroEnd.Name,
                        GroupId = priorDeviceMacroEnd.GroupId,
                        GroupName = priorDeviceMacroEnd.GroupName
                    });
                }
                else
                {
                    // With nothing found after the end, the latest event is repeated as the
                    // closing entry, dated at interval.End or at the current UTC time if the end
                    // is later. For example, with the interval ending at 18:00 and the time now
                    // 15:00, the close is at 15:00, so no future time is counted.
                    var itemMacros = item.Macros.OrderBy(x => x.DateTime).Last();

                    item.Macros.Add(new DeviceMacroItem
                    {
                        DateTime = interval.End > DateTimeUtil.UtcNow ? DateTimeUtil.UtcNow : interval.End,
                        Code = itemMacros.Code,
                        Name = itemMacros.Name,
                        GroupId = itemMacros.GroupId,
                        GroupName = itemMacros.GroupName
                    });
                }

                macros = item.Macros.OrderBy(x => x.DateTime).ToList().OrderBy(x => x.DateTime).ToList();

                // Each span runs from one event to the next. Example: A at 08:00, B at 09:30,
                // close at 10:00 gives A 1.5 h and B 0.5 h.
                for (var i = 0; i < macros.Count - 1; i++)
                {
                    var current = macros[i];
                    var next = macros[i + 1];

                    // The group found here keeps the GroupName of the first span that created it.
                    var macroOverview = deviceMacroOverview.FirstOrDefault(x => x.GroupId == current.GroupId);

                    // Exclusion is by the event's Code, not its group. A skipped span adds nothing
                    // to any group and so also stays out of the total behind Total.
                    if (macrosToExclude.Contains(current.Code)) continue;

                    if (macroOverview is not null)
                    {
                        macroOverview.Time += (next.DateTime.Subtract(current.DateTime));
                        continue;
                    }

                    deviceMacroOverview.Add(new DeviceMacroOverview
                    {
                        GroupId = current.GroupId,
                        GroupName = current.GroupName,
                        Time = next.DateTime.Subtract(current.DateTime)
                    });
                }

                // This removal leaves the second loop only the devices that had no events in the
                // list.
                devices.Remove(item.DeviceId.ToString());
            }

            // Here at most two entries exist, at interval.Start and interval.End, so at most one
            // span is counted, credited to the group found before the start. Unlike the first
            // loop, the start entry is added without comparing its time to interval.Start.
            foreach (var device in devices)
            {
                var macrosToSum = new List<DeviceMacroItem>();
                var priorDeviceMacroStart = deviceMacroProxy.GetPrior(device, interval.Start);

                if (priorDeviceMacroStart is not null)
                {
                    macrosToSum.Add(new DeviceMacroItem
                    {
                        DateTime = interval.Start,
                        Code = priorDeviceMacroStart.Code,
                        Name = priorDeviceMacroStart.Name,
                        GroupId = priorDeviceMacroStart.GroupId,
                        GroupName = priorDeviceMacroStart.GroupName
                    });
                }

                var priorDeviceMacroEnd = deviceMacroProxy.GetNext(device, interval.End);

                if (priorDeviceMacroEnd is not null)
                {
                    macrosToSum.Add(new DeviceMacroItem
                    {
                        DateTime = interval.End,
                        Code = priorDeviceMacroEnd.Code,
                        Name = priorDeviceMacroEnd.Name,
                        GroupId = priorDeviceMacroEnd.GroupId,
                        GroupName = priorDeviceMacroEnd.GroupName
                    });
                }
                else if (priorDeviceMacroStart is not null)
                {
                    // With no entry found after the end, the span is closed with the start entry's
                    // own data, at interval.End or the current UTC time, whichever is earlier.
                    macrosToSum.Add(new DeviceMacroItem
                    {
                        DateTime = interval.End > DateTimeUtil.UtcNow ? DateTimeUtil.UtcNow : interval.End,
                        Code = priorDeviceMacroStart.Code,
                        Name = priorDeviceMacroStart.Name,
                        GroupId = priorDeviceMacroStart.GroupId,
                        GroupName = priorDeviceMacroStart.GroupName
                    });
                }

                macrosToSum = macrosToSum.OrderBy(x => x.DateTime).ToList();

                for (var i = 0; i < macrosToSum.Count - 1; i++)
                {
                    var current = macrosToSum[i];
                    var next = macrosToSum[i + 1];

                    var macroOverview = deviceMacroOverview.FirstOrDefault(x => x.GroupId == current.GroupId);

                    if (macrosToExclude.Contains(current.Code)) continue;

                    if (macroOverview is not null)
                    {
                        macroOverview.Time += (next.DateTime.Subtract(current.DateTime));
                        continue;
                    }

                    deviceMacroOverview.Add(new DeviceMacroOverview
                    {
                        GroupId = current.GroupId,
                        GroupName = current.GroupName,
                        Time = next.DateTime.Subtract(current.DateTime)
                    });
                }
            }


            // Holds ticks, not milliseconds; when the sum is zero every Total is 0.
            var totalMillisecond = TimeSpan.FromTicks(deviceMacroOverview.Sum(x => x.Time.Ticks));

            foreach (var instanceMacroOverview in deviceMacroOverview)
            {
                // Example: group times of 3 h and 1 h give Totals of 75 and 25.
                instanceMacroOverview.Total = totalMillisecond.Ticks == 0 ? 0 : ((double)instanceMacroOverview.Time.Ticks / totalMillisecond.Ticks) * 100;
            }

            return deviceMacroOverview;
        }

        /// <summary>
        /// Null or empty input is returned as is, with totalOfTime zero. Otherwise a new sorted
        /// list without null-Name entries is returned, but its elements are the caller's objects
        /// and are changed in place.
        /// </summary>
        public static List<DeviceMacro> ComputeElapsedTime(this List<DeviceMacro> list, DateTime? finishTime, out TimeSpan totalOfTime)
        {
            var accumulateSeconds = 0.0;
            totalOfTime = new TimeSpan();

            if (list == null || !list.Any())
            {
                return list;
            }

            var macros = list.OrderBy(x => x.DateTime).ToList();

            macros.RemoveAll(x => x.Name == null);

            if (!macros.Any())
            {
                return macros;
            }

            // Without finishTime, the last entry ends at its own start and gets zero duration.
            var finishTimeExists = finishTime ?? macros.Last().DateTime;

            totalOfTime = (finishTimeExists.Subtract(macros[0].DateTime));

            for (var i = 0; i < macros.Count; i++)
            {
                var dateTimeNext = i + 1 == macros.Count ? finishTimeExists : macros[i + 1].DateTime;

                macros[i].EndTime = dateTimeNext;
                macros[i].ActivatedTime = dateTimeNext.Subtract(macros[i].DateTime);
                accumulateSeconds += macros[i].ActivatedTime.TotalSeconds;
                // Example: entries at 10:00, 10:20 and 11:00 with finish 11:30 get 20, 40 and 30
                // minutes. Running totals are 20, 60 and 90 minutes, and against a 90-minute total
                // the percentages are about 22.2, 44.4 and 33.3.
                macros[i].ActivatedHourMotorTime = TimeSpan.FromSeconds(accumulateSeconds);
                macros[i].ActivatedPercentage = totalOfTime.Ticks == 0 ? 0 : ((double)macros[i].ActivatedTime.Ticks / totalOfTime.Ticks) * 100;
            }

            return macros;
        }

        /// <summary>
        /// Strips NUL characters from names in place and returns the same list; null items and null
        /// names are passed over.
        /// </summary>
        public static List<DeviceMacro> ClearMacroNameInvalidChar(this List<DeviceMacro> list)
        {
            foreach (var item in list)
            {
                if (item?.Name != null)
                {
                    item.Name = item.Name.Replace("\0", "");
                }
            }

            return list;
        }

        /// <summary>
        /// Shared by PushStartItem and SetEndTimeItem.
        /// </summary>
        private static readonly DeviceMacroProxy deviceMacroProxy = new DeviceMacroProxy();

        public static List<DeviceMacro> PushStartItem(this List<DeviceMacro> list, string deviceId, DateTime startTime)
        {
            // The check reads the list's first element as given, before any sorting.
            if (list.Count != 0 && list.First().DateTime <= startTime)
            {
                return list;
            }

            list = list.OrderBy(x => x.DateTime).ToList();

            // The entry from GetPrior is re-dated to startTime and added, and the re-sort puts it
            // first. On an empty list it becomes the only entry.
            var macroPriorBeginning = deviceMacroProxy.GetPrior(deviceId, startTime);

            if (macroPriorBeginning is not null)
            {
                macroPriorBeginning.DateTime = startTime;

                list.Add(macroPriorBeginning);
            }

            list = list.OrderBy(x => x.DateTime).ToList();

            return list;
        }

        /// <summary>
        /// Case order: if the last entry is at or after endTime, its time is overwritten with
        /// endTime. If GetNext finds an entry after endTime, a copy of the last entry dated endTime
        /// is appended. If endTime is given but nothing follows, nothing is added. Without endTime,
        /// the next stored entry after the last one is appended unchanged.
        /// </summary>
        public static List<DeviceMacro> SetEndTimeItem(this List<DeviceMacro> list, string deviceId, DateTime? endTime = null)
        {
            if (list == null)
            {
                return list;
            }

            list = list.OrderBy(x => x.DateTime).ToList();

            if (list.Count == 0)
            {
                return list;
            }

            if (endTime != null && list.Last().DateTime >= endTime)
            {
                list.Last().DateTime = endTime.Value;
                return list;
            }

            // endTime is converted with ToUtc only for the lookup; the appended copy keeps endTime
            // as passed.
            if (endTime.HasValue && deviceMacroProxy.GetNext(deviceId, endTime.Value.ToUtc()) is not null)
            {
                // A shallow copy is added so the last entry keeps its own start time and the copy
                // marks the end of its span.
                var macroForEnd = (list.Last()).Clone();
                macroForEnd.DateTime = endTime.Value;

                list.Add(macroForEnd);
            }
            else if (!endTime.HasValue)
            {
                var macroNext = deviceMacroProxy.GetNext(deviceId, list.Last().DateTime);

                if (macroNext is not null)
                {
                    list.Add(macroNext);
                }
            }

            return list;
        }

        /// <summary>
        /// Rows are keyed by group, code, name and local calendar date. The same code under two
        /// names therefore gives two rows, and TimeElapsed is the seconds sum divided by 60, in
        /// minutes.
        /// </summary>
        public static List<DeviceMacroGroupedByDeviceAndMacroAndDate> ComputeTotalGroupedByMacroAndDate(this List<DeviceMacro> list)
        {
            var result = new List<DeviceMacroGroupedByDeviceAndMacroAndDate>();

            foreach (var resultGroupedByDevice in list.GroupBy(x => new { x.GroupId, x.GroupName, x.Code, x.Name, x.LocalDateTime.Date }).ToList())
            {
                var deviceMacroTotal = new DeviceMacroGroupedByDeviceAndMacroAndDate
                {
                    Date = resultGroupedByDevice.Key.Date,
                    GroupId = resultGroupedByDevice.Key.GroupId.ToString(),
                    GroupName = resultGroupedByDevice.Key.GroupName,
                    Code = resultGroupedByDevice.Key.Code,
                    Name = resultGroupedByDevice.Key.Name,
                    TimeElapsed = resultGroupedByDevice.Sum(x => x.ActivatedTimeSeconds) / 60
                };

                result.Add(deviceMacroTotal);
            }

            return result.OrderBy(x => x.Date).ToList();
        }

        public static List<DeviceMacroGroupedByDeviceAndMacro> ComputeTotalGroupedByDeviceAndMacro(this List<DeviceMacro> list)
        {
            var result = new List<DeviceMacroGroupedByDeviceAndMacro>();

            // GroupName and Name come from the last element of each group in list order, since
            // they are not part of the key.
            foreach (var resultGroupedByDevice in list.GroupBy(x => new { x.DeviceId, x.GroupId, x.Code }).ToList())
            {
                var deviceMacroTotal = new DeviceMacroGroupedByDeviceAndMacro
                {
                    DeviceId = resultGroupedByDevice.Key.DeviceId,
                    GroupId = resultGroupedByDevice.Key.GroupId.ToString(),
                    GroupName = resultGroupedByDevice.LastOrDefault()?.GroupName,
                    Code = resultGroupedByDevice.Key.Code,
                    Name = resultGroupedByDevice.LastOrDefault()?.Name,
                    TimeElapsed = resultGroupedByDevice.Sum(x => x.ActivatedTimeSeconds) / 60
                };

                result.Add(deviceMacroTotal);
            }

            return result;
        }

        public static List<DeviceMacroGroupedByDeviceAndMacroAndDate> ComputeTotalGroupedByDeviceAndMacroAndDate(this List<DeviceMacro> list)
        {
            var result = new List<DeviceMacroGroupedByDeviceAndMacroAndDate>();

            // The date key is made by formatting LocalDateTime as a short date with "d" and
            // parsing it back, which drops the time of day.
            foreach (var resultGroupedByDevice in list.GroupBy(x => new { x.DeviceId, x.GroupId, x.Code, Date = DateTime.Parse(x.LocalDateTime.ToString("d")) }).ToList())
            {
                var deviceMacroTotal = new DeviceMacroGroupedByDeviceAndMacroAndDate
                {
                    DeviceId = resultGroupedByDevice.Key.DeviceId,
                    Date = resultGroupedByDevice.Key.Date,
                    GroupId = resultGroupedByDevice.Key.GroupId.ToString(),
                    GroupName = resultGroupedByDevice.LastOrDefault()?.GroupName,
                    Code = resultGroupedByDevice.Key.Code,
                    Name = resultGroupedByDevice.LastOrDefault()?.Name,
                    TimeElapsed = resultGroupedByDevice.Sum(x => x.ActivatedTimeSeconds) / 60
                };

                result.Add(deviceMacroTotal);
            }

            return result;
        }

        /// <summary>
        /// The last fetched name is reused while DeviceId matches the previous item, so lookups
        /// happen only when the id changes: the order A, A, B, A makes three lookups.
        /// </summary>
        public static List<DeviceMacro> FillDeviceName(this List<DeviceMacro> list)
        {
            var deviceProxy = new DeviceProxy();

            string id = null;
            var name = "";

            foreach (var item in list)
            {
                name = id != item.DeviceId.ToString() ? deviceProxy.Get(item.DeviceId.ToString()).Name : name;
                item.DeviceName = name;
                id = item.DeviceId.ToString();
            }

            return list;
        }

        /// <summary>
        /// Calls Object.MemberwiseClone through reflection, giving a shallow copy of the same
        /// runtime type; referenced objects are shared with the source.
        /// </summary>
        public static T Clone<T>(this T obj)
        {
            return (T)obj.GetType().GetMethod("MemberwiseClone",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.Invoke(obj, null);
        }
    }
}
