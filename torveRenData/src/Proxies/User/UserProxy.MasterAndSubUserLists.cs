/*
 * Reads user documents from a MongoDB collection through the base class's filter, projection and
 * sort builders and its MongoList helpers, splitting users into masters and sub-users by the
 * ID_User field. A sub-user's ID_User holds its master's ObjectId, while a master's is
 * ObjectId.Empty. Each method builds one filter, optionally adds a projection or sort, runs the
 * query and often orders the results by Name in memory. The async methods check their ids before
 * querying; the others call ObjectId.Parse, which throws on a malformed id before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Framework.Criteria;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;

namespace _torveRen.Data.Proxies.User
{
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        /// <summary>
        /// Returns the sub-users of the master userId, narrowed by privilege when one is given,
        /// with only the projected fields filled. If userId is ObjectId.Empty, the Eq on ID_User
        /// and the sub-user filter's Ne on Empty exclude each other, so the list comes back empty.
        /// </summary>
        public async Task<List<Common.Domain.User>> GetAllSubUsersForManagementListAsync(string userId, EnumPrivilege? privilege = null)
        {
            // Rejects a malformed id with an ArgumentException naming the parameter, instead of
            // the FormatException that ObjectId.Parse would raise.
            if (!ObjectId.TryParse(userId, out var userObjectId))
            {
                throw new ArgumentException("Invalid userId for management sub-user list.", nameof(userId));
            }

            var filters = new List<FilterDefinition<Common.Domain.User>>
            {
                GetSubUserFilter(),
                mongoFilter.Eq(x => x.ID_User, userObjectId)
            };

            if (privilege.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Privileges, privilege.Value));
            }

            var projection = mongoProjection
                .Include(user => user.ID)
                .Include(user => user.Guid)
                .Include(user => user.ID_User)
                .Include(user => user.CompanyId)
                .Include(user => user.Name)
                .Include(user => user.IsCompany)
                .Include(user => user.Email)
                .Include(user => user.Password)
                .Include(user => user.Document)
                .Include(user => user.Status)
                .Include(user => user.CreationTime)
                .Include(user => user.Contacts)
                .Include(user => user.Privileges);

            // Sorting runs in memory after the fetch; the default string comparer puts users with
            // a null Name first.
            var entities = await MongoListAsync(mongoFilter.And(filters), projection);
            return entities.OrderBy(user => user.Name).ToList();
        }

        /// <summary>
        /// Fetches users by id with a narrower projection that leaves CompanyId and Contacts out.
        /// Results keep store order.
        /// </summary>
        public async Task<List<Common.Domain.User>> GetAllByIdForManagementListAsync(List<string> usersId, EnumPrivilege? privilege = null)
        {
            // A null or empty input returns a new empty list without touching the database.
            if (usersId == null || usersId.Count == 0)
            {
                return new List<Common.Domain.User>();
            }

            // Blank and unparseable ids are dropped silently, as is the text of ObjectId.Empty,
            // because it maps to the same sentinel. For example, ["", "abc", one valid id] leaves
            // one id. Duplicates stay, but In still matches each document once.
            var ids = usersId
                .Where(id => !string.IsNullOrWhiteSpace(id))
                .Select(id => ObjectId.TryParse(id, out var parsed) ? parsed : ObjectId.Empty)
                .Where(objectId => objectId != ObjectId.Empty)
                .ToList();

            // Stops before running an In query with an empty list when every id was dropped.
            if (ids.Count == 0)
            {
                return new List<Common.Domain.User>();
            }

            var filters = new List<FilterDefinition<Common.Domain.User>>
            {
                mongoFilter.In(user => user.ID, ids)
            };

            if (privilege.HasValue)
            {
                filters.Add(mongoFilter.Eq(x => x.Privileges, privilege.Value));
            }

            var projection = mongoProjection
                .Include(user => user.ID)
                .Include(user => user.Guid)
                .Include(user => user.ID_User)
                .Include(user => user.Name)
                .Include(user => user.IsCompany)
                .Include(user => user.Email)
                .Include(user => user.Password)
                .Include(user => user.Document)
                .Include(user => user.Status)
                .Include(user => user.CreationTime)
                .Include(user => user.Privileges);

            return await MongoListAsync(mongoFilter.And(filters), projection);
        }

        /// <summary>
        /// Master condition: ID_User is ObjectId.Empty or the field is absent.
        /// </summary>
        private FilterDefinition<Common.Domain.User> GetUserFilter()
        {
            return mongoFilter.Or(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Empty),
                mongoFilter.Exists(x => x.ID_User, false));
        }

        /// <summary>
        /// Sub-user condition: ID_User is present and not ObjectId.Empty, the complement of the
        /// master condition for documents that carry an ObjectId there.
        /// </summary>
        private FilterDefinition<Common.Domain.User> GetSubUserFilter()
        {
            return mongoFilter.And(
                mongoFilter.Exists(x => x.ID_User),
                mongoFilter.Ne(x => x.ID_User, ObjectId.Empty));
        }

        public List<Common.Domain.User> GetAllMasters()
        {
            // Matches only ID_User equal to ObjectId.Empty, so documents without the field are not
            // counted as masters here. Permissions is excluded from the result. A null result from
            // MongoList becomes an empty list.
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Empty), mongoProjection.Exclude(p => p.Permissions))?.ToList()
                ?? new List<Common.Domain.User>();
        }
        /// <summary>
        /// Same as GetAllMasters, limited to one company. A malformed companyId throws before the
        /// query runs.
        /// </summary>
        public List<Common.Domain.User> GetAllMastersByCompany(string companyId)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Empty), mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId))), mongoProjection.Exclude(p => p.Permissions))?.ToList()
                ?? new List<Common.Domain.User>();
        }

        public List<Common.Domain.User> GetAllMaster(string companyId, EnumUserStatus status)
        {
            var mongoFilters = new List<FilterDefinition<Common.Domain.User>>();
            mongoFilters.Add(mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId)));
            
            // Asking for ACTIVE also returns BLOCKED masters, so both show together; any other
            // status matches exactly.
            if (status == EnumUserStatus.ACTIVE)
                mongoFilters.Add(mongoFilter.Or(mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()), mongoFilter.Eq(x => x.Status, EnumUserStatus.BLOCKED.ToInt())));
            else
                mongoFilters.Add(mongoFilter.Eq(x => x.Status, status.ToInt()));

            // Restricts the result to masters. No projection is passed, so Permissions is loaded,
            // and no sort is applied.
            mongoFilters.Add(mongoFilter.Eq(x => x.ID_User, ObjectId.Empty));
            return MongoList(mongoFilter.And(mongoFilters)).ToList();
        }
        /// <summary>
        /// Matches users whose Responsables array holds userId as a string value, so entries stored
        /// as ObjectId do not match. The field is named by text, so renaming the property will not
        /// update this filter. The store sorts the results by Name.
        /// </summary>
        public List<Common.Domain.User> GetMyUsers(string userId)
        {
            var filter = mongoFilter.In("Responsables", new List<BsonValue> { userId });
            return MongoList(filter, mongoSort.Ascending(x => x.Name)).ToList();
        }

        public List<Common.Domain.User> GetAllForBilling(string companyId)
        {
            // The company filter binds only to the ACTIVE branch of the Or; users in
            // NOT_VERIFIED, ON_TRIAL or BLOCKED status match from any company.
            return MongoList(mongoFilter.Or(
                                    mongoFilter.And(mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()), mongoFilter.Eq(x => x.CompanyId, ObjectId.Parse(companyId))),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.NOT_VERIFIED.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.NOT_VERIFIED.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ON_TRIAL.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.BLOCKED.ToInt())),
                               mongoSort.Ascending(x => x.Name)).ToList();
        }
        /// <summary>
        /// Returns users of every company in ACTIVE, NOT_VERIFIED, ON_TRIAL or BLOCKED status,
        /// sorted by Name in the query.
        /// </summary>
        public List<Common.Domain.User> GetAllForBilling()
        {
            return MongoList(mongoFilter.Or(
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.NOT_VERIFIED.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.NOT_VERIFIED.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ON_TRIAL.ToInt()),
                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.BLOCKED.ToInt())),
                               mongoSort.Ascending(x => x.Name)).ToList();
        }

        public List<Common.Domain.User> GetAll(Paging paging, Sorting<Common.Domain.User> sorting)
        {
            // Paging and sorting are not applied; every user whose status is not DELETED is
            // returned in store order.
            return MongoList(mongoFilter.Ne(x => x.Status, EnumUserStatus.DELETED.ToInt())).ToList();
        }

        /// <summary>
        /// Paging is not applied. Eq with null matches documents where LastCampaignDate is null or
        /// missing. Results are ordered oldest CreationTime first in memory.
        /// </summary>
        public List<Common.Domain.User> GetUsersAfterSales(Paging paging)
        {
            return MongoList(mongoFilter.And(
                                                    mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
                                                    mongoFilter.Eq(x => x.LastCampaignDate, null)))
                        .OrderBy(x => x.CreationTime).ToList();
        }

        /// <summary>
        /// Returns sub-users of the given master in any status, sorted by Name in memory.
        /// </summary>
        public List<Common.Domain.User> GetAllSubUsers(string userId)
        {
            return MongoList(mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId))).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Status is stored as an integer, so the enum is compared through ToInt, as in the other
        /// status filters.
        /// </summary>
        public List<Common.Domain.User> GetAllSubUsers(string userId, EnumUserStatus status)
        {
            return MongoList(mongoFilter.And(
                mongoFilter.Eq(x => x.ID_User, ObjectId.Parse(userId)),
                mongoFilter.Eq(x => x.Status, status.ToInt()))).OrderBy(x => x.Name).ToList();
        }
        public List<Common.Domain.User> GetAllWithIntegrations()
        {
            // Ne null drops documents where Integrations is missing or null. The in-memory Any()
            // then removes users whose integration list is empty.
            return MongoList(mongoFilter.And(
               mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
               mongoFilter.Ne(x => x.Integrations, null))).Where(x => x.Integrations.Any()).OrderBy(x => x.Name).ToList();
        }
        /// <summary>
        /// Recuperamos todos los usuarios Debit activados por la función SaaSSetting.
        /// </summary>
        public List<Common.Domain.User> GetAllWithDebitIntegration()
        {
            // Both Ne null checks keep the in-memory Enabled read from dereferencing a missing
            // SaaSSetting or DebitIntegration. GetValueOrDefault treats an unset Enabled as false.
            return MongoList(mongoFilter.And(
               mongoFilter.Eq(x => x.Status, EnumUserStatus.ACTIVE.ToInt()),
               mongoFilter.Ne(x => x.SaaSSetting, null),
               mongoFilter.Ne(x => x.SaaSSetting.DebitIntegration, null))).Where(x => x.SaaSSetting.DebitIntegration.Enabled.GetValueOrDefault()).OrderBy(x => x.Name).ToList();
        }
    }
}
