using _torveRen.Common.Domain;
using _torveRen.Data.Framework.Context;
using _torveRen.Data.Interfaces.User;
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Data.Proxies.User
{
    /// <summary>
    /// The signed platform membership of a user (collection UserPlatformMembership) and its
    /// documents (collection UserPlatformMembershipAttachment: the contract and one authorization
    /// or revocation per device change, kept as history).
    /// </summary>
    public class UserPlatformMembershipProxy : MongoBaseNew<UserPlatformMembership>, IUserPlatformMembership
    {
        private readonly UserPlatformMembershipAttachmentProxy attachmentProxy = new UserPlatformMembershipAttachmentProxy();

        public UserPlatformMembershipProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(UserPlatformMembership upm, List<UserPlatformMembershipAttachment> attachments)
        {
            MongoInsert(upm);
            attachments?.ForEach(a => a.UserId = upm.UserId);
            attachmentProxy.Insert(attachments);
        }

        public UserPlatformMembership GetByUserId(ObjectId userId)
        {
            return MongoFirstOrDefault(mongoFilter.Eq(upm => upm.UserId, userId), mongoSort.Descending(upm => upm.WhenUtc));
        }

        public List<UserPlatformMembershipAttachment> GetAttachments(ObjectId userId)
        {
            return attachmentProxy.GetAll(userId);
        }

        public UserPlatformMembershipAttachment GetContract(ObjectId userId)
        {
            return attachmentProxy.GetAll(userId).FirstOrDefault(a => a.Type == UserPlatformMembershipAttachment.EType.CONTRACT);
        }

        public UserPlatformMembershipAttachment GetDeviceContract(ObjectId userId, ObjectId deviceId)
        {
            return attachmentProxy.GetAll(userId).FirstOrDefault(a => a.DeviceId == deviceId);
        }

        /// <summary>
        /// The latest document of each device, so its Type tells whether sharing is on now.
        /// </summary>
        public List<UserPlatformMembershipAttachment> GetDevicesContracts(ObjectId userId)
        {
            return attachmentProxy.GetAll(userId).Where(a => a.DeviceId.HasValue).GroupBy(a => a.DeviceId).Select(g => g.First()).ToList();
        }

        public void DigitalContractShareDataChange(UserPlatformMembershipAttachment attachment)
        {
            attachmentProxy.Insert(new List<UserPlatformMembershipAttachment> { attachment });
        }

        public bool Exists(ObjectId userId)
        {
            return MongoCount(mongoFilter.Eq(upm => upm.UserId, userId)) > 0;
        }
    }

    internal class UserPlatformMembershipAttachmentProxy : MongoBaseNew<UserPlatformMembershipAttachment>
    {
        public UserPlatformMembershipAttachmentProxy() : base(true, true, true, true, false)
        {
        }

        public void Insert(List<UserPlatformMembershipAttachment> attachments)
        {
            MongoInsert(attachments);
        }

        /// <summary>
        /// Newest first.
        /// </summary>
        public List<UserPlatformMembershipAttachment> GetAll(ObjectId userId)
        {
            return MongoList(mongoFilter.Eq(a => a.UserId, userId), mongoSort.Descending(a => a.WhenUtc));
        }
    }
}
