/*
 * Declares storage for platform membership records and their attachments, looked up by MongoDB
 * ObjectId user ids. Insert takes a membership and its attachment list together. The two contract
 * reads return single attachments, and the other attachment reads return lists.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Interfaces.User
{
    public interface IUserPlatformMembership
    {
        void Insert(UserPlatformMembership upm, List<UserPlatformMembershipAttachment> attachments);
        UserPlatformMembership GetByUserId(ObjectId userId);
        List<UserPlatformMembershipAttachment> GetAttachments(ObjectId userId);
        UserPlatformMembershipAttachment GetContract(ObjectId userId);
        UserPlatformMembershipAttachment GetDeviceContract(ObjectId userId, ObjectId deviceId);
        List<UserPlatformMembershipAttachment> GetDevicesContracts(ObjectId userId);
        void DigitalContractShareDataChange(UserPlatformMembershipAttachment attachment);
        bool Exists(ObjectId userId);
    }
}
