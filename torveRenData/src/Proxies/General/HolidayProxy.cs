/*
 * Keeps user-defined holidays in Mongo and merges them with the shared list from
 * Holidays.GetAll(false). Add and Update convert the given date to UTC as a South America Standard
 * Time value, each after a fixed shift of hours. GetAll(userId) lets a user's holiday replace any
 * shared holiday on the same calendar day and returns the result in date order. GetAll() only
 * concatenates the two lists, without removing duplicates or sorting.
 */
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using MongoDB.Bson;
using MongoDB.Driver.Builders;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace _torveRen.Data.Proxies.General
{
    public class HolidayProxy : MongoBase<Holiday, MongoSecondary>, IHoliday
    {
        public HolidayProxy() : base(true, true, true, false)
        {
        }

        public Holiday Add(string userId, string name, string description, DateTime date, bool optionalHoliday = false)
        {
            Holiday _holiday = new Holiday
            {
                ID_User = ObjectId.Parse(userId),
                Name = name,
                Description = description,
                Date = DateTimeUtil.ToUtc(date.AddHours(6), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME),
                OptionalHoliday = optionalHoliday
            };

            MongoAdd(_holiday);

            return _holiday;
        }

        public Holiday Update(string holidayId, string name, string description, DateTime date, bool optionalHoliday = false)
        {
            Holiday _holiday = Get(holidayId);

            _holiday.Name = name;
            _holiday.Description = description;
            // Update shifts by 12 hours, so the same midnight date becomes 12:00 local here, while
            // Add gives 06:00.
            _holiday.Date = DateTimeUtil.ToUtc(date.AddHours(12), EnumTimeZone.E_SOUTH_AMERICA_STANDARD_TIME); ;
            _holiday.OptionalHoliday = optionalHoliday;

            MongoSave(_holiday);

            return _holiday;
        }

        public void Delete(string holidayId)
        {
            MongoDelete(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(holidayId)));
        }

        public Holiday Get(string holidayId)
        {
            return MongoSingle(Query.EQ(PropertyName(x => x.ID), ObjectId.Parse(holidayId)), true);
        }

        public List<Holiday> GetAll(string userId)
        {
            // Shared holidays are matched on calendar day only, because .Date drops the time of
            // day.
            List<DateTime> holidayNameList = new List<DateTime>();
            List<Holiday> allHolidays = Holidays.GetAll(false);
            holidayNameList = allHolidays.Select(s => s.Date.Date).ToList();

            List<Holiday> userHolidays;

            userHolidays = MongoSelect(x => x.ID_User == ObjectId.Parse(userId)).ToList();
            if (userHolidays.Count > 0)
            {
                // For example, with a shared holiday and a user holiday on the same day, the
                // shared entry is removed and only the user's entry is kept.
                if (userHolidays.Where(w => holidayNameList.IndexOf(w.Date.Date) > -1).ToList().Count > 0)
                {
                    List<DateTime> localHolidayNameList = userHolidays.Select(s => s.Date.Date).ToList();
                    allHolidays.RemoveAll(r => localHolidayNameList.IndexOf(r.Date.Date) > -1);
                }
                allHolidays.AddRange(userHolidays);
            }

            // The sort uses the full Date value, time included, so entries on the same day are
            // ordered by their stored time.
            return allHolidays.OrderBy(x => x.Date).ToList();
        }

        public List<Holiday> GetAll()
        {
            List<Holiday> _allHolidays = Holidays.GetAll(false);
            List<Holiday> temp = MongoSelect().ToList();
            if (temp.Count > 0)
            {
                _allHolidays.AddRange(temp);
            }
            return _allHolidays;
        }

        public List<Holiday> GetAllHolidaysOfUsers(List<string> usersId)
        {
            // Query.In matches holidays of any listed user; an empty list gives an $in over no
            // values, which matches nothing.
            return MongoSelect(Query.In(PropertyName(x => x.ID_User), usersId.Select(x => BsonValue.Create(ObjectId.Parse(x))))).ToList();
        }

        internal void CreateIndexes()
        {
        }
    }
}
