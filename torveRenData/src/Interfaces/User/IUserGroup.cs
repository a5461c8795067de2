/*
 * Declares the storage contract for user groups: groups are fetched, deleted and checked by string
 * ids, created under a user id with a name, a permission list and lists of group and driver ids,
 * and then have single members added or removed.
 */
using _torveRen.Common.Domain;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserGroup
    {
        UserGroup Get(string groupId);
        List<UserGroup> GetAll(string userId);
        void Delete(string groupId);
        void DeleteUser(string groupId, string userId); 
        bool DoesUserBelongToAnyGroup(string userId, string groupId);
        bool IsGroup(string userId, string name);
        UserGroup Add(string userId, string name, List<EnumPermission> permissions, List<string> groupsList, List<string> driversList);
        UserGroup Update(string groupId, string name, List<EnumPermission> permissions, List<string> groupsList, List<string> driversList);
        UserGroup AddUser(string groupId, string deviceId);
        
        /// <summary>
        /// Two overloads: one takes only the group id, the other also takes a user id.
        /// </summary>
        void DeleteFromAnyGroup(string userGroupId);
        void DeleteFromAnyGroup(string userGroupId, string userId);



    }
}
