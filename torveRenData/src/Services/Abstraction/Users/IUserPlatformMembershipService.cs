/*
 * Declares the platform membership service: eligibility and signature checks on a User, reads by
 * ObjectId user id, and a registration pair. RegistreBegin takes membership info and returns a
 * string, and RegistreEnd takes the user, the company and the same info type.
 * ReconfigDeviceShareData takes a bool for one device.
 */
using _torveRen.Common.Domain;
using MongoDB.Bson;
using System.Collections.Generic;

namespace _torveRen.Data.Services.Abstraction.Users
{
    public interface IUserPlatformMembershipService
    {
        bool IsEligible(User user);
        void ReconfigDeviceShareData(User user, Company company, ObjectId deviceId, bool allow);
        bool HasSigned(User user);
        UserPlatformMembership Get(ObjectId userId);
        List<UserPlatformMembershipAttachment> GetAttachments(ObjectId userId);
        UserPlatformMembershipAttachment GetContract(ObjectId userId);
        UserPlatformMembershipAttachment GetDeviceContract(ObjectId userId, ObjectId deviceId);
        UserPlatformMembershipInfo GetUserPlatformMembershipInfo(User user);
        UserPlatformMembershipInfo GetUserPlatformMembershipInfoIfRequireAssign(User user);
        string RegistreBegin(UserPlatformMembershipInfo info);
        void RegistreEnd(User user, Company company, UserPlatformMembershipInfo info);
    }
}
