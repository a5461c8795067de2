/*
 * Keeps per-user default solutions, each with a name and a group of integer value fields, in a
 * Mongo collection through the shared base class. Add builds the whole document itself: it
 * generates the id, parses the owner id and stamps the UTC creation time. Update changes only the
 * name and value fields of an existing document and leaves Id, UserId and CreationTime untouched.
 * Reads and the delete address one document by id or all documents of one user, and every id
 * string goes through ObjectId.Parse, so it must be a valid ObjectId.
 */
using _torveRen.Common.Domain;
using _torveRen.Common.Utilities;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Proxies.General
{
    public class DefaultSolutionProxy : MongoBaseNew<DefaultSolution>, IDefaultSolution
    {
        public DefaultSolutionProxy() : base(true, true, true, true, false)
        {
        }

        public void Add(string userId, string userName, string solutionName, int value, int monthlyValue, int lifeTimeValue, int reinstallationValue, int uninstallValue, int maintenanceValue)
        {
            // The id is generated here rather than taken from the caller, so two calls with
            // identical arguments create two separate documents. CreationTime is set only at this
            // point.
            DefaultSolution e = new DefaultSolution
            {
                Id = ObjectId.GenerateNewId(),
                UserId = ObjectId.Parse(userId),
                CreationTime = DateTimeUtil.UtcNow,
                UserName = userName,
                SolutionName = solutionName,
                Value = value,
                MonthlyValue = monthlyValue,
                LifeTimeValue = lifeTimeValue,
                ReinstallationValue = reinstallationValue,
                UninstallValue = uninstallValue,
                MaintenanceValue = maintenanceValue

            };
            MongoInsert(e);
        }

        public void Update(string id, string userName, string solutionName, int value, int monthlyValue, int lifeTimeValue, int reinstallationValue, int uninstallValue, int maintenanceValue)
        {
            // Combine sends all eight assignments as one update on the document matched by id, so
            // the name and the seven values change together instead of field by field.
            MongoUpdate(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)), update: mongoUpdate.Combine(mongoUpdate.Set(x => x.UserName, userName),
                                                                                                                           mongoUpdate.Set(x => x.SolutionName, solutionName),
                                                                                                                           mongoUpdate.Set(x => x.Value, value),
                                                                                                                           mongoUpdate.Set(x => x.MonthlyValue, monthlyValue),
                                                                                                                           mongoUpdate.Set(x => x.LifeTimeValue, lifeTimeValue),
                                                                                                                           mongoUpdate.Set(x => x.ReinstallationValue, reinstallationValue),
                                                                                                                           mongoUpdate.Set(x => x.UninstallValue, uninstallValue),
                                                                                                                           mongoUpdate.Set(x => x.MaintenanceValue, maintenanceValue)
                                                                                                                           ));
        }


        public DefaultSolution Get(string id)
        {
            // Uses the same parsed-id filter as Update and Delete, so all three address the same
            // document for a given id string.
            return MongoFirstOrDefault(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }


        public List<DefaultSolution> GetAll(string userId)
        {
            // An And with a single condition matches exactly the documents that the inner Eq on
            // UserId would match alone.
            return MongoList(filter: mongoFilter.And(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId))));
        }

        public void Delete(string id)
        {

            // There is no null guard here: a null or malformed id makes ObjectId.Parse throw
            // before any delete is issued.
            MongoDelete(filter: mongoFilter.Eq(x => x.Id, ObjectId.Parse(id)));
        }


    }
}
