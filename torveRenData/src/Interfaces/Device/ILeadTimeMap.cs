/*
 * Declares add, update, delete and read of lead-time map items. Add returns the new id as a
 * string, GetAll takes no filter, and GetAllTotal returns a long per user.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;

namespace _torveRen.Data.Interfaces.Device;

public interface ILeadTimeMap
{
    string Add(LeadTimeMap item);
    void Update(string leadMapTimeId, LeadTimeMap item);
    void Delete(string leadTimeMapId);
    LeadTimeMap Get(string leadTimeMapId);
    List<LeadTimeMap> GetAll();
    List<LeadTimeMap> GetAllByUser(string userId);
    long GetAllTotal(string userId);
}
