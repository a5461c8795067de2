/*
 * Writes single fields of stored user documents in MongoDB, each selected by its ID, and then
 * pushes the resulting user into UserCache so cached copies follow the store. Most methods parse
 * the string ID, issue one update through the shared mongoFilter and mongoUpdate builders, and
 * then block on the cache refresh before returning, so the write comes before the refresh.
 * GetAllProvider is the one query defined here, returning active users filtered by privilege.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using _torveRen.Common.Domain;
using _torveRen.Common.Enumerator;
using _torveRen.Data.Caching;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using System.Linq;
using System.Threading.Tasks;
using _torveRen.Data.Framework.Criteria;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// Proxy for User Collection
    /// </summary>
    public partial class UserProxy : MongoBaseNew<Common.Domain.User>, IUser
    {
        #region MongoUser
        /// <summary>
        /// Stores one billing entry and mirrors it on the passed user object. That same object is
        /// then written to the cache as is, so the caller's object and the cache both match what
        /// was stored.
        /// </summary>
        public void AddUserBillInformation(UserBillInformation userBillInformation, Common.Domain.User user)
        {
            var filter = mongoFilter.Eq(x => x.ID, user.ID);

            // The branch is chosen from the in-memory object, not the stored document. With an
            // existing list the entry is appended with Push; with null, a one-element list
            // replaces the field through Set.
            if (user.BillingInformations != null)
            {
                MongoUpdate(filter, mongoUpdate.Push(x => x.BillingInformations, userBillInformation));
                user.BillingInformations.Add(userBillInformation);
            }
            else
            {
                var userBillInformations = new List<UserBillInformation>() { userBillInformation };
                MongoUpdate(filter, mongoUpdate.Set(x => x.BillingInformations, userBillInformations));
                user.BillingInformations = userBillInformations;
            }

            // Wait blocks the caller until the cache refresh finishes. A failure there surfaces as
            // an AggregateException after the database write has already been made.
            Task.Run(async () =>
            {
                // Atualiza cache
                await UserCache.Update(user);
            }).Wait();
        }
        #endregion

        /// <summary>
        /// Retorna todos os providers
        /// </summary>
        /// <returns></returns>
        public List<Common.Domain.User> GetAllProvider()
        {
            // Matches documents whose Privileges equals the USER or the PROVIDER value, whose ID
            // is not the empty ObjectId and whose Status is ACTIVE. Sorting by Name happens in
            // memory after the query returns.
            var list = MongoList(mongoFilter.And(new[]
                    {
                        mongoFilter.Or(new[]
                        {
                            mongoFilter.Eq("Privileges", EnumPrivilege.USER.ToInt()),
                            mongoFilter.Eq("Privileges", EnumPrivilege.PROVIDER.ToInt())
                        }),
                        mongoFilter.Ne(x => x.ID, ObjectId.Empty),
                        mongoFilter.Eq(x => x.Status, Common.Enumerator.EnumUserStatus.ACTIVE.ToInt())
                    })).OrderBy(x => x.Name).ToList();

            return list;            
        }

        #region MongoUsers
        /// <summary>
        /// Remove o campo telefone do usuario
        /// </summary>
        public void RemoveUserPhone(string userId)
        {
            // ObjectId.Parse throws on a malformed ID before any update is sent. The field is
            // removed with Unset rather than set to null, and the cache is refreshed from Get
            // after the write.
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Unset(x => x.Telephone));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }
        public void UpdateUserPhone(string userId, string phone)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Set(x => x.Telephone, phone));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Atualiza habilitação da obrigatoriedade do nome em portaria
        /// </summary>
        /// <param name="enabled"></param>
        public void UpdateEnabledEnrolmentWithName(string userId, bool enabled)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Set(x => x.EnabledEnrolmentWithName, enabled));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Atualiza habilitação do modal de atualização de NR
        /// </summary>
        /// <param name="enabled"></param>
        public void UpdateEnabledNewGuideModal(string userId, bool enabled)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Set(x => x.EnabledNewGuideModal, enabled));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Atualiza habilitação da não listagem de veículos em despesa
        /// </summary>
        /// <param name="enabled"></param>
        public void UpdateEnabledNotCreationDevicesForExpense(string userId, bool enabled)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Set(x => x.EnabledNotCreationDevicesForExpense, enabled));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        /// <summary>
        /// Atualiza lista de condutores que o usuário tem acesso
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="driversId"></param>
        public void UpdateDriversIdUser(string userId, List<string> driversId)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The list replaces the stored one whole: an empty list stores an empty array, and a
            // null list stores null.
            MongoUpdate(filter, mongoUpdate.Set(x => x.DriversId, driversId));
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }

        public void UpdateLinkedUserAccountsIds(string userId, List<string> listLinkedUserAccountsIds)
        {
            // The user is loaded before the write and changed locally. The object sent to the
            // cache is therefore this copy with the new list, not a reread after the update.
            Common.Domain.User user = Get(userId);
            user.LinkedUserAccountsIds = listLinkedUserAccountsIds;

            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            MongoUpdate(filter, mongoUpdate.Set(x => x.LinkedUserAccountsIds, user.LinkedUserAccountsIds));
            Task.Run(async () =>
            {
                await UserCache.Update(user);
            }).Wait();
        }

        /// <summary>
        /// Atualiza as permissões de acesso de cada página para os usuários informados.
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="permissions"></param>
        public void UpdatePermissions(List<string> userIds, List<EnumPermission> permissions = null)
        {
            // Each ID gets its own update with the same permissions list, so a malformed ID throws
            // partway and leaves the earlier users already updated. A null permissions argument
            // stores null.
            foreach (var userId in userIds)
            {
                var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
                MongoUpdate(filter, mongoUpdate.Set(x => x.Permissions, permissions));
            }
        }

        public void UpdateCabAppUsePasswordOnLogin(string userId, bool enabled)
        {
            var filter = mongoFilter.Eq(x => x.ID, ObjectId.Parse(userId));
            // The flag is written to CabAppAllowLoginWithoutPassword, which stores the inverse of
            // the enabled value.
            MongoUpdate(filter, mongoUpdate.Set(x => x.CabAppAllowLoginWithoutPassword, !enabled));
            // For example, enabled true stores false in CabAppAllowLoginWithoutPassword. The cache
            // then reloads the user through Get.
            Task.Run(async () =>
            {
                await UserCache.Update(Get(userId));
            }).Wait();
        }
        
        #endregion
    }
}
