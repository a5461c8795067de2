/*
 * Keeps, for each user, the email addresses that receive periodic reports, with one document per
 * user and address. Update upserts each address in turn, and the unique index that CreateIndexes
 * builds on user plus email keeps any pair from being stored twice. GetAll returns a user's
 * addresses in alphabetical order.
 */
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Driver;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.General;

namespace _torveRen.Data.Proxies.General
{
    public class ReportEmailProxy : MongoBaseNew<ReportEmail>, IReportEmail
    {
        public ReportEmailProxy() : base(true, true, true, true, false)
        {
        }

        #region Public Methods

        /// <summary>
        /// Atualiza os emails que recebem relatórios periodicamente
        /// </summary>
        public void Update(string userId, List<string> emails)
        {
            foreach (var item in emails)
            {
                // Upsert keyed on the user and address: an existing pair is rewritten with the
                // same values and a new pair is inserted. Addresses missing from the list are left
                // in place, and an empty list writes nothing.
                MongoUpdate(mongoFilter.And(
                    mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                    mongoFilter.Eq(x => x.Email, item)),
                    mongoUpdate.Combine(
                        mongoUpdate.Set(x => x.UserId, ObjectId.Parse(userId)),
                        mongoUpdate.Set(x => x.Email, item)), new UpdateOptions() { IsUpsert = true });
            }
        }

        /// <summary>
        /// Retorna os emails que recebem periodicamente os relatórios gerados
        /// </summary>
        public List<ReportEmail> GetAll(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.UserId, ObjectId.Parse(userId)),
                mongoSort.Ascending(x => x.Email));
        }

        #endregion

        #region Private Methods

        internal void CreateIndexes()
        {
            MongoIndex(mongoIndexKeys
                .Ascending(x => x.UserId)
                .Ascending(x => x.Email),
                new CreateIndexOptions() { Unique = true });
        }

        #endregion
    }
}
