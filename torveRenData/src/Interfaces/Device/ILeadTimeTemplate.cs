/*
 * Declares storage for lead-time templates. Each template has a name, a list of areas, int
 * distance and duration, and a geometry-location path. Add returns the new id as a string. Reads
 * fetch one template by id or name, all templates for a user, or several by id with their path.
 * UpdateLeadTimeTemplateRoute sets a route apart from the full Update.
 */
using System.Collections.Generic;
using _torveRen.Common.Domain;
using static _torveRen.Common.Maps.GoogleNew;

namespace _torveRen.Data.Interfaces.Device
{
    public interface ILeadTimeTemplate
    {
        string Add(string userId, string name, List<LeadTimeArea> areas, int distance, int duration, List<GoogleAddressGeometryLocation> path);
        void Update(string templateId, string name, List<LeadTimeArea> areas, int distance, int duration, List<GoogleAddressGeometryLocation> path);
        void Delete(string leadTimeTemplateId);
        LeadTimeTemplate Get(string leadTimeTemplateId);
        /// <summary>
        /// GetByName takes only the name and no userId, unlike GetAll and GetAllTotal.
        /// </summary>
        LeadTimeTemplate GetByName(string leadTimeName);
        List<LeadTimeTemplate> GetAllWithPath(List<string> Ids);
        List<LeadTimeTemplate> GetAll(string userId);
        long GetAllTotal(string userId);
        void UpdateLeadTimeTemplateRoute(
           string id,
               LeadTimeRoute route);
    }
}
