/*
 * Manages workspaces that link a user to an area, storing both ids as ObjectIds parsed from
 * strings. CreateIndexes adds a unique index on the user and area pair. Once that index exists,
 * the server rejects a second workspace for the same pair, and Exists lets callers check the pair
 * first.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.Device;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.Device
{
    public class WorkspaceProxy: MongoBaseNew<Workspace>, IWorkspace
    {
        public Workspace Add(string userId, string areaId, string areaName, string workspaceName)
        {
            var workspace = new Workspace()
            {
                UserId = ObjectId.Parse( userId ),
                AreaId = ObjectId.Parse( areaId ),
                AreaName = areaName,
                Name = workspaceName
            };

            this.MongoInsert(workspace);

            return workspace;
        }

        public void Delete(string workspaceId)
        {
            this.MongoDelete(this.mongoFilter.Eq( x=> x.Id, ObjectId.Parse( workspaceId )));
        }

        public bool Exists(string userId, string areaId)
        {
            // Counts the workspaces for the user and area pair; any count above zero gives true.
            return this.MongoCount(this.mongoFilter.And(this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                                                         this.mongoFilter.Eq(x => x.AreaId, ObjectId.Parse(areaId)))) > 0;
        }

        public Workspace Get(string workspaceId)
        {
            return this.MongoFirstOrDefault(this.mongoFilter.Eq(x => x.Id, ObjectId.Parse(workspaceId)));
        }

        public List<Workspace> GetAll(string userId)
        {
            return this.MongoList(this.mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)));
        }

        internal void CreateIndexes()
        {
            // The compound key is UserId then AreaId, both ascending. Unique applies to the pair,
            // so one user may hold many areas and one area may belong to many users.
            this.MongoIndex(this.mongoIndexKeys.Ascending(x => x.UserId).Ascending(x => x.AreaId), new CreateIndexOptions() { Unique = true });
        }
    }
}
