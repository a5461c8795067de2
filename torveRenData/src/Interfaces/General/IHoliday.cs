/*
 * Declares storage of per-user holidays with name, description, date and an optional-holiday flag
 * that defaults to false.
 */
using _torveRen.Common.Domain;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IHoliday
    {
        Holiday Add(string userId, string name, string description, DateTime date, bool optionalHoliday = false);
        Holiday Update(string holidayId, string name, string description, DateTime date, bool optionalHoliday = false);
        void Delete(string holidayId);
        Holiday Get(string holidayId);
        List<Holiday> GetAll(string userId);
        /// <summary>
        /// Accepts several user ids in one call, whereas the parameterless GetAll below takes no
        /// user filter at all.
        /// </summary>
        List<Holiday> GetAllHolidaysOfUsers(List<string> userId);
        List<Holiday> GetAll();
    }
}
