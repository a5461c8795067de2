/*
 * Declares the lead repository. It covers creating and editing leads with contact and address
 * fields, moving them through EnumLeadStatus, assigning owners and scheduling reminders. It also
 * reads activity, funnel statistics and search results. Reminder handling is split across setting
 * a reminder, listing a user's reminders or all expired ones, and marking one as sent.
 */
using _torveRen.Common.Data.General;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Common.Utilities;
using System;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface ILead
    {
        /// <summary>
        /// Add takes no responsible id; the full Update adds responsableId as its last parameter,
        /// after watchers.
        /// </summary>
        Lead Add(string userId, EnumOriginType origin, string name, string document, string email, string contactName, int numberOfVehicles, string mobile, string landline, string website, string postcode, string street, string county, string city, string state, string comment, EnumLeadStatus status, DateTime? reminder, List<string> watchers);
        Lead Update(string leadId, string userId, EnumOriginType origin, string name, string document, string email, string contactName, int numberOfVehicles, string mobile, string landline, string website, string postcode, string street, string county, string city, string state, string comment, EnumLeadStatus status, DateTime? reminder, List<string> watchers, string responsableId);
        /// <summary>
        /// A narrow overload that takes only a lead id, a user id and a status, in place of the
        /// full field set.
        /// </summary>
        void Update(string leadId, string userId, EnumLeadStatus status);
        void UpdateReminder(string leadId, DateTime? dateTime);
        void UpdateReminderAsSent(string leadId);
        void Assign(string leadId, string userId);
        /// <summary>
        /// AssignBulk takes the target user first and the lead ids second, the reverse of Assign's
        /// argument order.
        /// </summary>
        void AssignBulk(string userId, List<string> leads);
        Lead Get(string leadId);
        List<Lead> GetAll(string userId, EnumLeadStatus status);
        List<Lead> GetAll(EnumLeadStatus status);
        List<Lead> GetAllReminder(string userId);
        List<Lead> GetAllReminderExpired();
        /// <summary>
        /// Activity comes back as MapReduceActivity rows over an Interval; statistics and funnels
        /// come back as LeadStatData, and GetSalesFunnel takes no user.
        /// </summary>
        List<MapReduceActivity> GetActivity(string userId, Interval interval);
        List<LeadStatData> GetUserCurrentStatistics(string userId);
        List<LeadStatData> GetUserFunnel(string userId);
        List<LeadStatData> GetSalesFunnel();
        List<SearchData> Search(string query);
        long GetTotalExpired(string userId);
    }
}
