/*
 * Declares per-user report email addresses, updated from a list and read back per user.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IReportEmail
    {
        void Update(string userId, List<string> emails);
        List<ReportEmail> GetAll(string userId);
    }
}
