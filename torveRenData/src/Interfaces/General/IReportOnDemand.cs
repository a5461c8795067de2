/*
 * Declares on-demand reports. Add takes type, Interval, users, devices, recipient emails and
 * optional drivers. Processing is tracked through start and end dates, percentage progress and a
 * download link.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IReportOnDemand
    {
        void Add(string userId, EnumReportType type, Interval interval, Dictionary<string, string> users, List<string> devices, List<string> emails, List<string> drivers = null);
        void Delete(string reportId);
        ReportOnDemand Get(string reportId);
        List<ReportOnDemand> GetAll(string userId, bool? isProcessed = null, bool orderByMostRecent = false);
        List<ReportOnDemand> GetAll(bool? isProcessed = null);
        void UpdateStatus(string reportId, bool isProcessed);
        void UpdateProcessStartDate(string reportId, DateTime startDate);
        void UpdateProcessEndDate(string reportId, DateTime endDate);
        /// <summary>
        /// FinishProcess takes the end date and download link together, alongside the separate
        /// UpdateProcessEndDate and UpdateDownloadLink calls.
        /// </summary>
        void FinishProcess(string reportId, DateTime endDate, string downloadLink);
        void UpdateProcessedPercentage(string reportId, double percentage);
        void UpdateDownloadLink(string reportId, string downloadLink);
    }
}
