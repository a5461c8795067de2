/*
 * Declares storage of scheduled reports with a last-sent time, listed per user, in full or by time
 * zone name.
 */
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IScheduleReport
    {
        void Add(ScheduleReport scheduleReport);
        void Update(ScheduleReport scheduleReport);
        void UpdateLastSent(string id, DateTime dateTime);
        void Delete(string id);
        ScheduleReport Get(string id);
        List<ScheduleReport> GetAll(string userId);
        List<ScheduleReport> GetAll();
        List<ScheduleReport> GetAllByTimeZone(string timeZone);
        /// <summary>
        /// Returns a TimeZoneInfo for the given report.
        /// </summary>
        TimeZoneInfo TimeZoneOrDefault(ScheduleReport rep);
    }
}
