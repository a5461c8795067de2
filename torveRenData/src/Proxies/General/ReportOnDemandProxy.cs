/*
 * Tracks on-demand report requests in MongoDB from creation through processing. Add records who
 * asked, which users, devices and drivers are covered, the period, and where to send the result. A
 * processor then finds pending requests through GetAll, reports progress with the update methods,
 * and marks completion with FinishProcess, which also stores the download link. Each update
 * targets one report by its id and changes only the fields it names.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

namespace _torveRen.Data.Proxies.General
{
    public class ReportOnDemandProxy : MongoBaseNew<ReportOnDemand>, IReportOnDemand
    {
        public ReportOnDemandProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Methods

        public void Add(string userId, EnumReportType type, Interval interval, Dictionary<string, string> users, List<string> devices, List<string> emails,
            List<string> drivers = null)
        {
            ReportOnDemand item = new ReportOnDemand()
            {
                Type = type,
                Users = users,
                UserId = ObjectId.Parse(userId),
                Emails = emails,
                Devices = devices,
                Drivers = drivers,
                PeriodStartDate = interval.Start,
                PeriodEndDate = interval.End,
                CreationDateTime = DateTime.UtcNow,
            };

            // IsProcessed, the process dates, the percentage and the download link are not set
            // here; the update methods fill them in later.
            MongoInsert(item);
        }

        public void Delete(string reportId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)));
        }

        public ReportOnDemand Get(string reportId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)));
        }

        public List<ReportOnDemand> GetAll(string userId, bool? isProcessed = null, bool orderByMostRecent = false)
        {
            // Filters are collected in a list and combined with And, so the user filter always
            // applies and the processed filter applies only when a value is given. With null, both
            // processed and pending reports are returned.
            List<FilterDefinition<ReportOnDemand>> filter = new()
            {
                mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
            };

            if (isProcessed != null)
            {
                filter.Add(mongoFilter.Eq(x => x.IsProcessed, isProcessed));
            }

            // Descending returns the newest first; the default ascending order returns the oldest
            // first.
            if (orderByMostRecent)
            {
                return MongoList(mongoFilter.And(filter), mongoSort.Descending(x => x.CreationDateTime));
            }

            return MongoList(mongoFilter.And(filter), mongoSort.Ascending(x => x.CreationDateTime));
        }

        public List<ReportOnDemand> GetAll(bool? isProcessed = null)
        {
            // With null, the empty filter matches every report of every user, oldest first; with
            // true or false, only reports in that state are returned.
            return MongoList(isProcessed == null ? mongoFilter.Empty : mongoFilter.Eq(x => x.IsProcessed, isProcessed), mongoSort.Ascending(x => x.CreationDateTime));
        }

        public void UpdateStatus(string reportId, bool isProcessed)
        {
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                mongoUpdate.Set(x => x.IsProcessed, isProcessed));
        }

        public void UpdateProcessStartDate(string reportId, DateTime startDate)
        {
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                mongoUpdate.Set(x => x.ProcessStartDate, startDate));
        }

        public void UpdateProcessEndDate(string reportId, DateTime endDate)
        {
            // Combine holds a single Set here, so this has the same effect as setting
            // ProcessEndDate alone, and IsProcessed is left unchanged.
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                mongoUpdate.Combine(mongoUpdate.Set(x => x.ProcessEndDate, endDate)));
        }

        public void FinishProcess(string reportId, DateTime endDate, string downloadLink)
        {
            // The end date, processed flag and link go in one update to a single document, so a
            // reader never sees the report marked processed without its link.
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                mongoUpdate.Combine(
                mongoUpdate.Set(x => x.ProcessEndDate, endDate),
                mongoUpdate.Set(x => x.IsProcessed, true),
                mongoUpdate.Set(x => x.DownloadLink, downloadLink)));
        }

        public void UpdateDownloadLink(string reportId, string downloadLink)
        {
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                mongoUpdate.Set(x => x.DownloadLink, downloadLink));
        }

        public void UpdateProcessedPercentage(string reportId, double percentage)
        {
            // The value is stored exactly as passed; no range is checked here.
            MongoUpdateOne(mongoFilter.Eq(x => x.Id, ObjectId.Parse(reportId)),
                    mongoUpdate.Set(x => x.ProcessedPercentage, percentage));
        }

        #endregion
    }
}
