/*
 * Bulk-assigns service orders to a responsible collaborator and a tester, and maintains the
 * attachment list of the production order embedded in a service order. Assignment goes through the
 * shared Update helper with a fixed change description. The attachment methods call MongoUpdate
 * with a filter on the nested ProductionOrder.Id.
 */
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.General;
using System.Collections.Generic;

using MongoDB.Bson;
using MongoDB.Driver;


namespace _torveRen.Data.Proxies.General
{
    public partial class ServiceOrderProxy : MongoBaseNew<ServiceOrder>, IServiceOrder
    {
        #region Methods
        public void UpdateAssignedBulk(string updaterId, string updaterName, List<string> ordersId, string assignedToId, string assignedToName, string testerId, string testerName)
        {
            // A null or empty id is stored as ObjectId.Empty, which clears that assignment; a
            // non-empty malformed id makes ObjectId.Parse throw before anything is written.
            Update(updaterId, updaterName, ordersId, "Colaborador responsável atualizado",
                mongoUpdate.Set(x => x.AssignedToId, !string.IsNullOrEmpty(assignedToId) ? ObjectId.Parse(assignedToId) : ObjectId.Empty),
                mongoUpdate.Set(x => x.AssignedToName, assignedToName),
                mongoUpdate.Set(x => x.TesterId, !string.IsNullOrEmpty(testerId) ? ObjectId.Parse(testerId) : ObjectId.Empty),
                mongoUpdate.Set(x => x.TesterName, testerName)
            );
        }

        public void UpdateProductionOrderAttachments(string id, List<string> attachments = null)
        {
            // Set replaces the whole list, so with the default null the field becomes null rather
            // than an empty list.
            MongoUpdate(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(id)),
                mongoUpdate.Set(x => x.ProductionOrder.Attachments, attachments),
                null
            );
        }

        public void DeleteProductionOrderFile(string id, string url)
        {
            // Pull removes every element equal to url and leaves the list unchanged when none
            // matches.
            MongoUpdate(
                mongoFilter.Eq(x => x.ProductionOrder.Id, ObjectId.Parse(id)),
                mongoUpdate.Pull(x => x.ProductionOrder.Attachments, url),
                null
            );
        }
        #endregion
    }
}
