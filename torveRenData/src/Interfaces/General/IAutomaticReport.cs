/*
 * Declares the data-access contract for automatic report definitions. Definitions are created and
 * edited with report types, periodicities, a user map, devices, e-mails, body text and event
 * filters. The contract also covers stamping the last sent time, deleting, and listing with or
 * without a user id.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IAutomaticReport
    {
        /// <summary>
        /// The users dictionary maps strings to strings; onlySpeedExceeded defaults to false.
        /// </summary>
        void Add(string userId, string updaterId, string updaterName, List<EnumReportType> type, List<EnumReportPeriodicity> periodicity, Dictionary<string, string> users, List<string> devices, List<string> emails, string emailBody, string observation, List<EnumEventLogType> events, bool onlySpeedExceeded = false);
        /// <summary>
        /// Takes the same fields as Add but selects the record by report id instead of user id.
        /// onlySpeedExceeded again defaults to false.
        /// </summary>
        void Update(string reportId, string updaterId, string updaterName, List<EnumReportType> type, List<EnumReportPeriodicity> periodicity, Dictionary<string, string> users, List<string> devices, List<string> emails, string emailBody, string observation, List<EnumEventLogType> events, bool onlySpeedExceeded = false);
        /// <summary>
        /// This overload records only the last sent time, separate from the full field update
        /// above.
        /// </summary>
        void Update(string reportId, DateTime lastSentTime);
        void Delete(string reportId);
        AutomaticReport Get(string reportId);
        List<AutomaticReport> GetAll(string userId);
        /// <summary>
        /// Takes no user id, unlike the overload above.
        /// </summary>
        List<AutomaticReport> GetAll();
    }
}
