/*
 * Declares storage for DefaultSolution records, built from loose field values instead of a domain
 * object and listed per user.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.General
{
    public interface IDefaultSolution
    {
        void Add(string userId, string userName, string solutionName, int value, int monthlyValue, int validityValue, int reinstallationValue, int uninstallValue, int maintenanceValue);
        /// <summary>
        /// Update takes the same value fields as Add, but is keyed by the record id instead of a
        /// user id.
        /// </summary>
        void Update(string id, string userName, string solutionName, int value, int monthlyValue, int validityValue, int reinstallationValue, int uninstallValue, int maintenanceValue);
        DefaultSolution Get(string id);
        List<DefaultSolution> GetAll(string userId);
        void Delete(string id);
    }
}
