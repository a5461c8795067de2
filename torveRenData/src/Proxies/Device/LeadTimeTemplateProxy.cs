/*
 * Persists lead-time templates in MongoDB, each owned by a user and holding areas, distance,
 * duration, a point path and a separately written compressed route. Add builds the document with a
 * client-generated ObjectId and returns its hex string, which the other methods take back and
 * parse. Any string that is not a valid ObjectId makes ObjectId.Parse throw before the database is
 * touched. Listing by user leaves Path out, while GetAllWithPath returns full documents for chosen
 * ids.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using Newtonsoft.Json;
using _torveRen.Common.Domain;
using static _torveRen.Common.Maps.GoogleNew;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using _torveRen.Common.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace _torveRen.Data.Proxies.Device
{
    public class LeadTimeTemplateProxy : MongoBaseNew<LeadTimeTemplate>, ILeadTimeTemplate
    {
        public LeadTimeTemplateProxy() : base(true, true, true, true, false)
        {
        }

        /// <summary>
        /// Route is not set here; it is written later by UpdateLeadTimeTemplateRoute using the id
        /// this method returns.
        /// </summary>
        public string Add(string userId, string name, List<LeadTimeArea> areas, int distance, int duration, List<GoogleAddressGeometryLocation> path)
        {
            var leadTimeTemplate = new LeadTimeTemplate()
            {
                Id = ObjectId.GenerateNewId(),
                UserId = ObjectId.Parse(userId),
                Name = name,
                Areas = areas,
                Duration = duration,
                Distance = distance,
                Path = path,
            };

            MongoInsert(leadTimeTemplate);

            return leadTimeTemplate.Id.ToString();
        }

        public void Update(string templateId, string name, List<LeadTimeArea> areas, int distance, int duration, List<GoogleAddressGeometryLocation> path)
        {
            // All five fields are overwritten together, so callers must pass the full areas and
            // path lists rather than changes only; UserId and Route are left as they were.
            MongoUpdate(
                mongoFilter.Eq(x => x.Id, ObjectId.Parse(templateId)),
                mongoUpdate.Combine(
                    mongoUpdate.Set(x => x.Areas, areas),
                    mongoUpdate.Set(x => x.Path, path),
                    mongoUpdate.Set(x => x.Name, name),
                    mongoUpdate.Set(x => x.Distance, distance),
                    mongoUpdate.Set (x => x.Duration, duration)
                    )            
                );
        }

        public void Delete(string leadTimeTemplateId)
        {
            MongoDelete(mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeTemplateId)));
        }


        public LeadTimeTemplate Get(string leadTimeTemplateId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Id, ObjectId.Parse(leadTimeTemplateId)));
        }

        public LeadTimeTemplate GetByName(string leadTimeName)
        {
            // Matches on Name alone with no user filter, so when several templates share a name
            // the first one found is returned.
            return MongoFirstOrDefault(mongoFilter.Eq(x => x.Name, leadTimeName));
        }
        public List<LeadTimeTemplate> GetAll(string userId)
        {
            // Returned templates have Path unset, so callers that need the points must use
            // GetAllWithPath; Route is not excluded.
            return MongoList(
                mongoFilter.And(
                    mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))
                ),
                mongoProjection.Combine(
                    // exclui os pontos aqui
                    mongoProjection.Exclude(p => p.Path)
                )
            );
        }


        public List<LeadTimeTemplate> GetAllWithPath(List<string> Ids)
        {
            // Every id is parsed, so one malformed string throws; an empty id list yields an $in
            // with no values, which matches nothing.
            return MongoList(
                mongoFilter.In(x => x.Id, Ids.Select(ObjectId.Parse))
                );
        }

        public long GetAllTotal(string userId)
        {
            return MongoCount(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        public void UpdateLeadTimeTemplateRoute(string id, LeadTimeRoute route)
        {
            // The route is stored as compressed UTF-8 JSON, so readers must decompress, decode and
            // deserialize it as LeadTimeRoute in that order.
            var serialize = JsonConvert.SerializeObject(route);
            var routeByteArray = Utils.Compress(Encoding.UTF8.GetBytes(serialize));

            MongoUpdate(
                    mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)),
                    mongoUpdate.Set(x => x.Route, routeByteArray)
                );
        }
    }
}
