/*
 * Declares storage of passbook entries that record a product application over an area, flagged as
 * polygon or not, with product endurance and an application end time. Status changes go through
 * Update with the updater's id and name.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IPassbook
    {
        Passbook Get(string passbookId);
        /// <summary>
        /// GetAllByPeriod narrows GetAll by an Interval; GetAllTotal counts with the same user and
        /// status filter.
        /// </summary>
        List<Passbook> GetAllByPeriod(string userId, EnumPassbookStatus status, Interval interval);
        List<Passbook> GetAll(string userId, EnumPassbookStatus status);
        long GetAllTotal(string userId, EnumPassbookStatus status);
        void Add(string userId, string updaterId, string updaterName, string areaId, string areaName, bool isPolygon, string productId, string productName, int endurance, string field, string description, DateTime applicationEndTime);
        void Update(string passbookId, string updaterId, string updaterName, EnumPassbookStatus status);
    }
}
