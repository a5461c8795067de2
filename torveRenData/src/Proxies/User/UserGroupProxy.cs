using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Builders;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// Proxy para grupos de usuários.
    /// </summary>
    public class UserGroupProxy : MongoBase<UserGroup, MongoPrimary>, IUserGroup
    {
        public UserGroupProxy() : base(true, true, true, false)
        {
        }

        /// <summary>
        /// Adiciona um grupo ao usuário.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        /// <param name="name">Nome do grupo.</param>
        /// <param name="permissions">Permissões do grupo.</param>
        /// <param name="groupsList">Grupos.</param>
        /// <param name="driversList">Drivers.</param>
        /// <returns>UserGroup.</returns>
        public UserGroup Add(string userId, string name, List<EnumPermission> permissions, List<string> groupsList, List<string> driversList)
        {
            // Only the name is trimmed. Users always starts as an empty list, so AddUser can
            // append to it without a null check.
            var group = new UserGroup
            {
                Id_User = ObjectId.Parse(userId),
                Name = name.Trim(),
                Permissions = permissions,
                Users = new List<string>(),
                DeviceGroups = groupsList,
                DriversGroup = driversList,
            };

            MongoAdd(group);

            return group;
        }

        /// <summary>
        /// Atualiza os dados de um grupo do usuário.
        /// </summary>
        /// <param name="groupId">Identificador do grupo.</param>
        /// <param name="name">Nome do grupo.</param>
        /// <param name="permissions">Permissões do grupo.</param>
        /// <param name="groupsList">Grupos Id.</param>
        /// <param name="driversList">Drivers Id.</param>
        /// <returns>UserGroup.</returns>
        public UserGroup Update(string groupId, string name, List<EnumPermission> permissions, List<string> groupsList, List<string> driversList)
        {
            var group = Get(groupId);

            // Unlike Add, the name here is stored without trimming.
            group.Name = name;
            group.Permissions = permissions;
            // The previous device-group list is kept in OldDeviceGroups before it is replaced, so
            // the old and new assignments can be compared after the save. Only the list from the
            // latest update is kept.
            group.OldDeviceGroups = group.DeviceGroups;
            group.DeviceGroups = groupsList;
            group.DriversGroup = driversList;

            MongoSave(group);

            return group;
        }

        /// <summary>
        /// Adiciona um usuário (Cliente/Motorista) a um grupo do cliente pai.
        /// </summary>
        /// <param name="groupId">Identificador do grupo do cliente pai.</param>
        /// <param name="userId">Identificador do usuário que será adicionado.</param>
        /// <returns>UserGroup.</returns>
        public UserGroup AddUser(string groupId, string userId)
        {
            // A null result for an unknown group makes the next line throw.
            var group = Get(groupId);

            // There is no duplicate check, so adding the same user twice stores that id twice.
            group.Users.Add(userId);

            MongoSave(group);

            return group;
        }

        /// <summary>
        /// Verifica se o usuário pertence a algum grupo.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        /// <param name="driverId">Indentificador do Driver/Motorista.</param>
        /// <returns>Retorna verdadeiro caso pertença.</returns>
        public bool DoesUserBelongToAnyGroup(string userId, string driverId)
        {
            // This is true only if a group owned by userId lists driverId among its Users. Groups
            // owned by other users are ignored.
            return MongoSingle(Query.And(
                Query.EQ(PropertyName<UserGroup>(x => x.Id_User), ObjectId.Parse(userId)),
                Query.In(PropertyName<UserGroup>(x => x.Users), new List<BsonValue> { driverId })), true) != null;
        }

        /// <summary>
        /// Verifica se o userId possui o grupo no nome.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        /// <param name="name">Nome.</param>
        /// <returns>Boolean.</returns>
        public bool IsGroup(string userId, string name)
        {
            // The name is escaped and anchored, so only the whole name matches, ignoring case.
            return MongoSingle(Query.And(
                Query.EQ(PropertyName<UserGroup>(x => x.Id_User), ObjectId.Parse(userId)),
                Query.Matches(PropertyName<UserGroup>(x => x.Name), BsonRegularExpression.Create(new Regex("^" + Regex.Escape(name) + "$", RegexOptions.IgnoreCase)))), true) != null;
        }

        /// <summary>
        /// Remove um usuário (Cliente/Motorista) de um grupo.
        /// </summary>
        /// <param name="groupId">Identificador do grupo.</param>
        /// <param name="userOfGroupId">Identificador do usuário a ser removido.</param>
        public void DeleteUser(string groupId, string userOfGroupId)
        {
            var group = Get(groupId);

            // Remove deletes only the first occurrence, so an id added twice is left in the list
            // once. The group is saved even when nothing was removed.
            if (group.Users != null && group.Users.Any())
            {
                group.Users.Remove(userOfGroupId);
            }

            MongoSave(group);
        }

        /// <summary>
        /// Remove um usuário de todos os grupos.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        public void DeleteFromAnyGroup(string userId)
        {
            // This search covers groups of every owner. Each group is then reloaded and saved on
            // its own, so a failure part-way leaves earlier groups already updated.
            var groupsContainsUser = MongoSelect(x => x.Users.Contains(userId)).ToList();

            foreach (var grp in groupsContainsUser)
            {
                DeleteUser(grp.Id_String, userId);
            }
        }

        /// <summary>
        /// Remove um user de de um grupo por todos os grupos que pertence
        /// </summary>
        /// <param name="groupUserId">Identificador do usuário a ser removido dos grupos.</param>
        /// <param name="userId">Identificador do usuário dono dos grupos.</param>
        public void DeleteFromAnyGroup(string groupUserId, string userId)
        {
            // The search is limited to groups owned by userId, and only groupUserId is removed
            // from those groups.
            var groupsContainsUser = MongoSelect(x => x.Id_User == ObjectId.Parse(userId) && x.Users.Contains(groupUserId)).ToList();

            foreach (var grp in groupsContainsUser)
            {
                DeleteUser(grp.Id_String, groupUserId);
            }
        }

        /// <summary>
        /// Remove um grupo.
        /// </summary>
        /// <param name="groupId">Identificador do grupo.</param>
        public void Delete(string groupId)
        {
            // Only the group document is deleted. The users, devices and drivers it lists are left
            // unchanged.
            MongoDelete(Query.EQ(PropertyName<UserGroup>(x => x.Id), ObjectId.Parse(groupId)));
        }

        /// <summary>
        /// Seleciona um grupo pelo Id.
        /// </summary>
        /// <param name="groupId">Identificador do grupo.</param>
        /// <returns>UserGroup.</returns>
        public UserGroup Get(string groupId)
        {
            // A missing group returns null, and callers such as Update, AddUser and DeleteUser
            // dereference it without checking.
            return MongoSingle(Query.EQ(PropertyName<UserGroup>(x => x.Id), ObjectId.Parse(groupId)), true);
        }

        /// <summary>
        /// Seleciona todos os grupos do usuário.
        /// </summary>
        /// <param name="userId">Identificador do usuário.</param>
        /// <returns>List<UserGroup>.</returns>
        public List<UserGroup> GetAll(string userId)
        {
            // Sorting by name is done in memory using the default string comparison of the current
            // culture.
            return MongoSelect(x => x.Id_User == ObjectId.Parse(userId)).OrderBy(x => x.Name).ToList();
        }

        #region [ Indexes ]

        internal void CreateIndexes()
        {

        }

        #endregion
    }
}
